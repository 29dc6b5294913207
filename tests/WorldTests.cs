/*
 * Checks World's per-frame rules and shared services: delta-time capping, game status and AI time,
 * Escape handling, light visibility tests, quality settings and shader globals, cursor focus, and
 * how DataTransfer survives scene changes. Each test starts a scene, changes one input or object,
 * and steps frames before asserting.
 */
using UnityEngine;
using UnityStandardAssets.ImageEffects;
using Xunit;

public class WorldTests
{
	[Fact]
	public void FrameRulesStatusAndSceneChange()
	{
		World world = Scene.Start("=House");
		Scene.Run(1);
		EngineLoop.Frame(0.1f);
		// A 0.1-second frame yields DeltaTime 1/30, so long frames are capped.
		Assert.Equal(1f / 30, world.DeltaTime, 5);
		Assert.Equal("GAME", world.GameStatus);
		world.Interact = Scene.Interact("Box", Vector3.zero);
		Scene.Run(1);
		Assert.Equal("INTERACT", world.GameStatus);
		// While an interaction is set, status becomes "INTERACT" and AI time stops.
		Assert.Equal(0f, world.DeltaTimeAI);
		world.Interact = null;
		Scene.Run(1);
		Assert.Equal("GAME", world.GameStatus);
		UnityEngine.Input.Press(KeyCode.M);
		Scene.Run(1);
		// Holding M runs AI time at five times DeltaTime.
		Assert.Equal(world.DeltaTime * 5, world.DeltaTimeAI, 5);
		UnityEngine.Input.Release(KeyCode.M);
		Scene.Tap(KeyCode.Escape);
		Scene.Run(1);
		// Escape on a game scene loads "=MainMenu" one frame later, not in the same frame.
		Assert.Null(Scene.Loaded);
		Scene.Run(1);
		Assert.Equal("=MainMenu", Scene.Loaded);
	}

	[Fact]
	public void EscapeDoesNothingOnTheMenu()
	{
		World world = Scene.Start("=MainMenu");
		Scene.Run(1);
		Scene.Tap(KeyCode.Escape);
		Scene.Run(3);
		Assert.Null(Scene.Loaded);
	}

	[Fact]
	public void LightRangeConeWallsAndToggle()
	{
		World world = Scene.Start("=House");
		Light light = Scene.Add<Light>("Lamp", new Vector3(0, 1, 0));
		Scene.Run(1);
		Assert.True(world.PositionInLightRange(new Vector3(0, 1, 3), light));
		Assert.False(world.PositionInLightRange(new Vector3(0, 1, 8), light));
		// A lamp at (0, 1, 0) reaches a point 3 units ahead, but not one 8 ahead or one off to the
		// side at (3, 1, 3).
		Assert.False(world.PositionInLightRange(new Vector3(3, 1, 3), light));
		BoxCollider wall = Scene.Box("Wall", new Vector3(0, 1, 1.5f), new Vector3(2, 2, 0.2f));
		// A box between the lamp and the point blocks it. It still blocks on layer 9, and with the
		// box disabled the point stays out of light after N is tapped.
		Assert.False(world.PositionInLightRange(new Vector3(0, 1, 3), light));
		wall.gameObject.layer = 9;
		Assert.False(world.PositionInLightRange(new Vector3(0, 1, 3), light));
		wall.enabled = false;
		Scene.Tap(KeyCode.N);
		Assert.False(world.PositionInLightRange(new Vector3(0, 1, 3), light));
	}

	[Fact]
	public void QualityFromPrefsShaderGlobalsAndFocus()
	{
		Scene.Start("=House");
		PlayerPrefs.SetInt("Quality", 2);
		World world = Scene.World;
		Scene.GasAreas(new Vector3(4, 0, 2));
		Scene.Add<Transform>("Lamp", new Vector3(6, 0, 2), world.GasArea);
		GameGasArea area = world.GasArea.GetChild(0).GetComponent<GameGasArea>();
		area.LightScale = 3;
		area.OnFire = true;
		Scene.Run(20);
		Assert.True(Camera.main.GetComponent<CC_RGBSplit>().enabled);
		Assert.Equal(DepthTextureMode.Depth, Camera.main.depthTextureMode);
		Vector4[] fires = Shader.GetGlobalVectorArray("_LightFirePos");
		Assert.Equal(9, fires.Length);
		// The first of nine fire entries is expected to be (4, 2, 3) for an area at (4, 0, 2) with
		// LightScale 3. Its w lies in 0.55–1 and changes on the next frame.
		Assert.Equal(new Vector4(4, 2, 3, fires[0].w), fires[0]);
		Assert.InRange(fires[0].w, 0.55f, 1f);
		Scene.Run(1);
		Assert.NotEqual(fires[0].w, Shader.GetGlobalVectorArray("_LightFirePos")[0].w);
		EngineLoop.Focus(true);
		// Gaining focus locks and hides the cursor, and losing focus shows it again.
		Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
		Assert.False(Cursor.visible);
		EngineLoop.Focus(false);
		Assert.True(Cursor.visible);
	}

	[Fact]
	public void StateCarriesAcrossScenes()
	{
		Scene.Start("=House");
		Scene.Floor();
		Scene.Player(new Vector3(2, 0, 3));
		Scene.Run(1);
		GameDataTransfer data = Scene.World.DataTransfer;
		Assert.NotNull(data);
		GamePlayer next = null;
		// A custom builder rebuilds each loaded scene and gives "=House" a fresh player at the
		// origin.
		EngineLoop.SceneBuilder = name =>
		{
			Scene.Loaded = name;
			Scene.Build();
			if (name != "=House") return;
			Scene.Floor();
			next = Scene.Player(Vector3.zero);
		};
		Scene.World.ChangeScene = "=House";
		Assert.True(Scene.Until(() => Scene.Loaded != null, 5));
		Scene.Run(1);
		Assert.Same(data, Scene.World.DataTransfer);
		// On reload the same DataTransfer object is kept, and the new player is restored to (2, 0,
		// 3) in the "Idle" animation.
		Assert.Equal(new Vector3(2, 0, 3), next.transform.position);
		Assert.Equal("Idle", next.Anim);
		data.Ints.Add("Kept", 1);
		Scene.Loaded = null;
		Scene.World.ChangeScene = "=MainMenu";
		Assert.True(Scene.Until(() => Scene.Loaded != null, 5));
		Scene.Run(1);
		Assert.Same(data, Scene.World.DataTransfer);
		// Going to "=MainMenu" keeps the same object but empties its Ints.
		Assert.Empty(data.Ints);
	}
}

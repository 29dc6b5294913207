/*
 * Drives sound, balloon and screen-effect components through scenes built in code. Each test
 * starts a scene with Scene.Start and builds objects on it, then steps frames with Scene.Run or
 * Scene.Until. It then checks the resulting AudioSource, transform, material or log state.
 */
using UnityEngine;
using Xunit;

public class EffectsTests
{
	/// <summary>A sound object as a scene holds it: its fields are set before it wakes.</summary>
	static T Sound<T>(string name, params AudioClip[] clips) where T : MonoBehaviour
	{
		GameObject go = new GameObject(name);
		// The object is deactivated before its components are added, so Attach skips Awake; the
		// clip fields set below are in place when SetActive(true) later wakes everything.
		go.SetActive(false);
		// The AudioSource loops only for AudioLoop, since the comparison is true just for that
		// type.
		go.AddComponent<AudioSource>().loop = typeof(T) == typeof(AudioLoop);
		T sound = go.AddComponent<T>();
		if (sound is AudioLoop loop) loop.Clip = clips;
		if (sound is AudioPlay play) play.Clip = clips;
		return sound;
	}

	[Fact]
	public void LoopingSoundFollowsTheWorldVolumes()
	{
		World world = Scene.Start("=House");
		AudioClip wind = AudioClip.Create("Wind", 44100 * 4, 1, 44100, false);
		// 44100 * 4 samples at 44100 Hz make a 4-second clip, the wrap length used for source.time
		// below.
		AudioLoop loop = Sound<AudioLoop>("Wind Loop", wind);
		loop.TypeBgm = true;
		loop.TypeSfx = false;
		loop.Volume = 0.5f;
		loop.gameObject.SetActive(true);
		AudioSource source = loop.GetComponent<AudioSource>();
		Assert.Same(wind, source.clip);
		Assert.True(source.isPlaying);
		float start = source.time;
		world.VolumeBGM = 0.4f;
		Scene.Run(2);
		// Volume 0.5 times the world's BGM volume 0.4 gives the expected 0.2.
		Assert.Equal(0.2f, source.volume, 4);
		// After two frames the play head has moved 2 * Scene.Dt and wraps at the clip's 4 seconds.
		Assert.Equal(Mathf.Repeat(start + 2 * Scene.Dt, 4), source.time, 3);
		loop.TypeSfx = true;
		world.VolumeSFX = 0.8f;
		Scene.Run(1);
		// With both flags set the expected 0.4 equals 0.5 times the SFX volume 0.8.
		Assert.Equal(0.4f, source.volume, 4);
	}

	[Fact]
	public void OneShotPlaysAtTheWorldVolumeAndRemovesItself()
	{
		World world = Scene.Start("=House");
		world.VolumeSFX = 0.5f;
		Transform lamp = new GameObject("Lamp").transform;
		AudioPlay play = Sound<AudioPlay>("Click", AudioClip.Create("Click", 11025, 1, 44100, false));
		play.transform.parent = lamp;
		play.ParentToWorld = true;
		play.gameObject.SetActive(true);
		// ParentToWorld detaches the sound from the lamp when it wakes.
		Assert.Null(play.transform.parent);
		world.VolumeSFX = 1;
		Scene.Run(2);
		// The volume stays at the 0.5 the SFX volume had at wake time, though it is now 1.
		Assert.Equal(0.5f, play.GetComponent<AudioSource>().volume);
		Assert.True(play);
		// The clip is 11025 samples at 44100 Hz, a quarter second, after which the object must be
		// destroyed within the limit given to Scene.Until.
		Assert.True(Scene.Until(() => !play, 10));
	}

	[Fact]
	public void MissingClipsAreLoggedAndRemoved()
	{
		Scene.Start("=House");
		AudioPlay play = Sound<AudioPlay>("Silent Click", new AudioClip[1]);
		AudioLoop loop = Sound<AudioLoop>("Silent Wind", new AudioClip[1]);
		play.gameObject.SetActive(true);
		loop.gameObject.SetActive(true);
		Scene.Run(1);
		Assert.Contains("AudioPlay \"Silent Click\" have a missing audio clip.", Scene.Log.ToString());
		// The loop's message is expected with the same AudioPlay prefix as the one-shot's.
		Assert.Contains("AudioPlay \"Silent Wind\" have a missing audio clip.", Scene.Log.ToString());
		Assert.False(play);
		Assert.False(loop);
		// No stack frame from AudioLoop may appear, so the missing clip is logged without an
		// exception.
		Assert.DoesNotContain("at AudioLoop", Scene.Log.ToString());
	}

	[Fact]
	public void BalloonRisesHoldsFallsAndFacesTheCamera()
	{
		World world = Scene.Start("=House");
		Camera.main.transform.position = new Vector3(0, 1, -5);
		GameBalloon balloon = Scene.Add<GameBalloon>("Balloon", Vector3.zero);
		Renderer rnd = balloon.gameObject.AddComponent<MeshRenderer>();
		balloon.Position = new Vector3(0, 1, 0);
		balloon.Life = 0.5f;
		Scene.Run(1);
		Assert.InRange(balloon.transform.position.y, 1.01f, 1.249f);
		Scene.Run(4);
		Assert.Equal(new Vector3(0, 1.25f, 0), balloon.transform.position);
		Assert.Equal(0.25f, rnd.material.GetColor("_TintColor").a);
		Assert.True(Vector3.Angle(balloon.transform.forward, Camera.main.transform.position - balloon.transform.position) < 0.1f);
		Scene.Run(14);
		Assert.Equal(1.25f, balloon.transform.position.y);
		// Once its life has run out the balloon must remove itself within 8 more frames.
		Assert.True(Scene.Until(() => !balloon, 8));
		GameBalloon cut = Scene.Add<GameBalloon>("Balloon", Vector3.zero);
		cut.gameObject.AddComponent<MeshRenderer>();
		cut.Life = 10;
		Scene.Run(6);
		// Remove ends the 10-second balloon early, so it must be gone within 6 frames.
		cut.Remove();
		Assert.True(Scene.Until(() => !cut, 6));
	}

	[Fact]
	public void ScreenImageEffectSetsItsLayersEveryFrame()
	{
		Scene.Start("=House");
		// The camera object is active, so the effect wakes as soon as it is attached.
		CamFXImage fx = Camera.main.gameObject.AddComponent<CamFXImage>();
		fx.material = new Material();
		fx.m_Mul = new Texture();
		fx.m_MulStrength = 0.3f;
		Scene.Run(1);
		Assert.Equal(0.3f, fx.material.GetFloat("_MulUse"));
		Assert.Same(fx.m_Mul, fx.material.GetTexture("_Mul"));
		Assert.Equal(0f, fx.material.GetFloat("_AddUse"));
		Assert.Null(fx.material.GetTexture("_Tex"));
		fx.m_Mul = null;
		Scene.Run(1);
		// With no texture the layer's use value drops to 0 and its texture slot is cleared on the
		// next frame.
		Assert.Equal(0f, fx.material.GetFloat("_MulUse"));
		Assert.Null(fx.material.GetTexture("_Mul"));
	}
}

/*
 * Drives the house scene through Scene, one behaviour per test. Each test builds a fresh level
 * with the player, a standing-by Santa and a distant gas area, and adds only the objects it needs.
 * It then runs frames of 1/30 s and checks animation names, positions and world status. Single
 * presses go through Scene.Tap, and held keys through UnityEngine.Input.Press and Release. Several
 * tests swap EngineLoop.SceneBuilder and set World.ChangeScene to check what a rebuilt scene
 * keeps, such as door locks, clue codes and an opened padlock.
 */
using System.Linq;
using Pathfinding;
using UnityEngine;
using Xunit;

public class HouseTests
{
	/// <summary>
	/// The player stands at the given spot. Santa is at (-20, 0, -20) with his script disabled, and
	/// his gas area is at (-25, 0, -25).
	/// </summary>
	static GamePlayer House(Vector3 at) => Scene.Level("=House", at, new Vector3(-20, 0, -20));

	[Fact]
	public void PlayerWakesRunsAlongTheCameraAndStopsAtWalls()
	{
		GamePlayer player = House(Vector3.zero);
		// This floor's top is at y = 0.2 (centre -0.3, height 1), which is the height the running
		// player must settle at.
		Scene.Box("Floor", new Vector3(0, -0.3f, 0), new Vector3(60, 1, 60));
		// The wall's near face is at x = 3.0. With the player's collider radius of 0.25, the run
		// should stop near x = 2.75, inside the 2.7 to 2.76 range checked after 60 frames.
		Scene.Box("Wall", new Vector3(3.1f, 1, 0), new Vector3(0.2f, 2, 4));
		player.CameraParent = Scene.Add<Transform>("Camera Pivot", Vector3.zero);
		// With the pivot turned 90 degrees about y, the up arrow is expected to run along +x and
		// leave z at 0.
		player.CameraParent.eulerAngles = new Vector3(0, 90, 0);
		Scene.Run(2);
		Assert.Equal("Wake", player.Anim);
		// A single key tap is expected to end the wake-up and take the player to Idle.
		Scene.Tap(KeyCode.Backspace);
		Scene.Run(1);
		Assert.Equal("Idle", player.Anim);
		UnityEngine.Input.Press(KeyCode.UpArrow);
		Scene.Run(3);
		Assert.Equal("Run", player.Anim);
		Assert.Equal(0.2f, player.transform.position.y, 3);
		Assert.Equal(0f, player.transform.position.z, 3);
		Assert.InRange(player.transform.position.x, 0.3f, 0.6f);
		Scene.Run(60);
		Assert.InRange(player.transform.position.x, 2.7f, 2.76f);
		UnityEngine.Input.Release(KeyCode.UpArrow);
		// Two throws in a row check that the throw can repeat. Each time, 10 frames push the
		// player 0.1 to 0.3 towards -x, away from the wall, and he is back in Idle within 40
		// frames.
		for (int i = 0; i < 2; i++)
		{
			float x = player.transform.position.x;
			player.Anim = "Thrown";
			Scene.Run(10);
			Assert.InRange(player.transform.position.x, x - 0.3f, x - 0.1f);
			Assert.True(Scene.Until(() => player.Anim == "Idle", 40));
		}
	}

	[Fact]
	public void PlayerTakesItemsAndPutsThemBack()
	{
		GamePlayer player = House(Vector3.zero);
		// The shelf is 0.5 from the player, so Return reaches it. The shed at x = 5 stays out of
		// reach until the player is moved there.
		GameInteract shelf = Scene.Interact("Shelf", new Vector3(0, 0, 0.5f));
		Transform knife = Scene.Item("Knife", shelf);
		GameInteract shed = Scene.Interact("Shed", new Vector3(5, 0, 0));
		Transform shovel = Scene.Item("Shovel", shed);
		Assert.True(Scene.Ready());
		// The first Return enters the interaction and hides the player's renderer. The second,
		// with no frame between, leaves it and hands over the knife, parented to the hand.
		Scene.Tap(KeyCode.Return);
		Scene.Run(1);
		Assert.Equal("INTERACT", Scene.World.GameStatus);
		Assert.False(player.m_Renderer.enabled);
		Scene.Tap(KeyCode.Return);
		Assert.Equal("GAME", Scene.World.GameStatus);
		Assert.Same(knife, player.Item);
		Assert.Same(player.ItemReparent, knife.parent);
		// While its item is held the shelf is expected to be inactive, and it turns active again a
		// frame after the knife is back.
		player.transform.position = new Vector3(5, 0, 0);
		Scene.Run(1);
		Assert.False(shelf.Active);
		// Taking the shovel swaps items: the knife is unparented and returned to the shelf's exact
		// position, (0, 0, 0.5).
		Scene.Tap(KeyCode.Return);
		Scene.Run(1);
		Scene.Tap(KeyCode.Return);
		Assert.Same(shovel, player.Item);
		Assert.Null(knife.parent);
		Assert.Equal(new Vector3(0, 0, 0.5f), knife.position);
		Scene.Run(1);
		Assert.True(shelf.Active);
	}

	[Fact]
	public void PlayerCaughtInFireEndsTheGame()
	{
		// Starting on the gas area's spot puts the player inside the fire once the area is lit,
		// and game over follows within 60 frames.
		GamePlayer player = House(new Vector3(-25, 0, -25));
		Assert.True(Scene.Ready());
		Scene.World.GasArea.GetChild(0).GetComponent<GameGasArea>().OnFire = true;
		Scene.Run(2);
		Assert.Equal("Fire", player.Anim);
		Assert.True(player.FireParticles.isPlaying);
		Assert.True(Scene.Until(() => Scene.Loaded != null, 60));
		Assert.Equal("=GameOver", Scene.Loaded);
	}

	[Fact]
	public void CameraFollowsFocusesPeeksAndViewsInteractions()
	{
		GamePlayer player = House(Vector3.zero);
		Camera cam = Camera.main;
		World world = Scene.World;
		// The roof and inside area let the test check that the roof is hidden once the player
		// stands in the room.
		world.Roof = Scene.Add<MeshRenderer>("Roof", Vector3.zero);
		world.InsideArea = new GameObject("Inside").transform;
		Scene.Add<Transform>("Room", new Vector3(10, 0, 0), world.InsideArea).localScale = new Vector3(4, 3, 4);
		Assert.True(Scene.Ready());
		Scene.Run(60);
		// With the player at the origin, the camera is expected to settle at (0, 2, -2) with a
		// field of view of 45.
		Assert.True((cam.transform.position - new Vector3(0, 2, -2)).magnitude < 0.01f);
		Assert.True(world.Roof.enabled);
		Assert.Equal(45f, cam.fieldOfView, 1);
		// The wall spans z from -1.5 to -0.5, between the player and the camera. The camera must
		// then sit at (0, 3, -1.5).
		Scene.Box("Wall", new Vector3(0, 1, -1), new Vector3(4, 3, 1));
		Scene.Run(60);
		Assert.True((cam.transform.position - new Vector3(0, 3, -1.5f)).magnitude < 0.01f);
		// An interactable 0.5 away narrows the view to 40, and entering it puts the camera exactly
		// at its view transform, (1, 2, 3).
		GameInteract box = Scene.Interact("Box", new Vector3(0.5f, 0, 0), Scene.Add<Transform>("Box View", new Vector3(1, 2, 3)));
		Scene.Run(60);
		Assert.Equal(40f, cam.fieldOfView, 1);
		Scene.Tap(KeyCode.Return);
		Scene.Run(1);
		Assert.Equal(new Vector3(1, 2, 3), cam.transform.position);
		Scene.Tap(KeyCode.Return);
		// Holding F in the room at (10, 0, 0) gives the head view: position plus PlayerHeadOffset
		// gives (10, 1.5, 0), with the player hidden.
		player.transform.position = new Vector3(10, 0, 0);
		UnityEngine.Input.Press(KeyCode.F);
		Scene.Run(2);
		Assert.Equal(new Vector3(10, 1.5f, 0), cam.transform.position);
		Assert.False(player.m_Renderer.enabled);
		// Adding D peeks right. After 40 frames the camera is 0.5 to the side with a roll of 350
		// degrees, which is -10.
		UnityEngine.Input.Press(KeyCode.D);
		Scene.Run(40);
		Assert.Equal(10.5f, cam.transform.position.x, 2);
		Assert.Equal(350f, cam.transform.eulerAngles.z, 0);
		UnityEngine.Input.Release(KeyCode.F);
		UnityEngine.Input.Release(KeyCode.D);
		Scene.Run(1);
		Assert.False(world.Roof.enabled);
	}

	[Fact]
	public void NearestInteractableHighlightsAndBagGating()
	{
		GamePlayer player = House(Vector3.zero);
		World world = Scene.World;
		// Far is 0.8 away and Near 0.5. The bag interactable is also 0.5 away but starts inactive,
		// so Near must be chosen.
		GameInteract far = Scene.Interact("Far", new Vector3(0.8f, 0, 0));
		GameInteract near = Scene.Interact("Near", new Vector3(0, 0, 0.5f));
		near.Highlight = Scene.Add<MeshRenderer>("Glow", Vector3.zero).transform;
		// The highlight's _White value is expected to equal HighlightAmount while Near is current,
		// and to fall back to 0 once nothing is.
		near.HighlightAmount = 0.5f;
		GameInteract bag = Scene.Interact("Bag Use", new Vector3(-0.5f, 0, 0));
		bag.BagAnimation = world.BagAni;
		Scene.Run(10);
		Assert.Same(near, player.Interactable);
		Assert.Equal(0.5f, near.Highlight.GetComponent<Renderer>().material.GetFloat("_White"));
		Assert.False(bag.Active);
		// Bag-Down is a one-second clip (30 frames), so 31 frames cover all of it, after which the
		// bag interactable is expected to be active.
		world.BagAniPlay = "Bag-Down";
		world.BagAni.Play("Bag-Down");
		Scene.Run(31);
		Assert.True(bag.Active);
		bag.CameraView = new GameObject("Bag View").transform;
		// At x = -1.3 the bag is 0.8 away and Near about 1.39, so the bag is nearest.
		player.transform.position = new Vector3(-1.3f, 0, 0);
		Scene.Run(1);
		Scene.Tap(KeyCode.Return);
		Scene.Run(10);
		Assert.Equal("INTERACT", world.GameStatus);
		Assert.Null(player.Interactable);
		Scene.Tap(KeyCode.Return);
		Assert.Equal("GAME", world.GameStatus);
		// Scene.Log holds the console output since Start, so no exception text may appear after
		// leaving the bag interaction.
		Assert.DoesNotContain("Exception", Scene.Log.ToString());
		Assert.True(Scene.Until(() => bag.Active, 40));
		// At x = 5 every interactable is over 4 away, so none is current and the highlight is
		// cleared.
		player.transform.position = new Vector3(5, 0, 0);
		Scene.Run(10);
		Assert.Null(player.Interactable);
		Assert.Equal(0f, near.Highlight.GetComponent<Renderer>().material.GetFloat("_White"));
	}

	/// <summary>
	/// The leaf is a child at the door's spot and carries both a NavMeshObstacle and a NavmeshCut,
	/// so tests can see both switch off when the door opens.
	/// </summary>
	static GameDoor Door(string name, Vector3 at, bool lock1, bool lock2)
	{
		GameDoor door = Scene.Add<GameDoor>(name, at);
		door.World = Scene.World;
		door.Door = Scene.Add<NavMeshObstacle>(name + " Leaf", at, door.transform).transform;
		door.Door.gameObject.AddComponent<NavmeshCut>();
		door.Lock1 = lock1;
		door.Lock2 = lock2;
		return door;
	}

	[Fact]
	public void DoorsUnlockFromTheOpenSideOrWithTheKeys()
	{
		GamePlayer player = House(new Vector3(0, 0, 0.3f));
		// Door has only Lock1 and Back Door has both locks. The player starts at z = 0.3, on one
		// side of Door.
		GameDoor door = Door("Door", Vector3.zero, true, false);
		GameDoor back = Door("Back Door", new Vector3(5, 0, 0), true, true);
		Scene.Run(30);
		// After 30 frames on that side, Door stays shut: the leaf is on layer 8, the cut is on and
		// the yaw is 0.
		Assert.Equal(8, door.Door.gameObject.layer);
		Assert.True(door.Door.GetComponent<NavmeshCut>().enabled);
		Assert.Equal(0f, door.Door.localEulerAngles.y);
		// From z = -0.3, the other side, the lock is still set after 7 frames but gone after 9.
		// The door is then open, with the leaf on layer 9 and both blockers off, and 5 frames
		// later it has swung to 270 degrees.
		player.transform.position = new Vector3(0, 0, -0.3f);
		Scene.Run(7);
		Assert.True(door.Lock1);
		Scene.Run(2);
		Assert.False(door.Lock1);
		Assert.True(door.Open);
		Assert.Equal(9, door.Door.gameObject.layer);
		Assert.False(door.Door.GetComponent<NavMeshObstacle>().enabled);
		Assert.False(door.Door.GetComponent<NavmeshCut>().enabled);
		Scene.Run(5);
		Assert.Equal(270f, door.Door.localEulerAngles.y, 1);
		// An item named Keys is expected to clear both locks of Back Door once the player stands
		// by it.
		player.Item = new GameObject("Keys").transform;
		player.transform.position = new Vector3(5, 0, 0.3f);
		Scene.Run(10);
		Assert.False(back.Lock1 || back.Lock2);
		GameDoor next = null;
		// The rebuilt scene gets a Door with both locks set, and the test expects it unlocked
		// within 4 frames, as the Door of that name was left.
		EngineLoop.SceneBuilder = name => { Scene.Build(); next = Door("Door", Vector3.zero, true, true); };
		Scene.World.ChangeScene = "=House";
		Scene.Run(4);
		Assert.False(next.Lock1 || next.Lock2);
	}

	[Fact]
	public void GasAreaFireAndPoints()
	{
		House(new Vector3(10, 0, 10));
		GameGasArea area = Scene.World.GasArea.GetChild(0).GetComponent<GameGasArea>();
		Scene.Run(1);
		// Until the area is lit, its collider, cut and obstacle are all off.
		Assert.False(area.m_Collision.enabled || area.m_Cut.enabled || area.m_Obstacle.enabled);
		area.OnFire = true;
		Scene.Run(3);
		Assert.True(area.m_Collision.enabled && area.m_Cut.enabled && area.m_Obstacle.enabled);
		Assert.True(area.m_Particles.isPlaying);
		Assert.Equal(0.2f, area.OnFireAlpha, 3);
		Assert.Equal(area.transform.GetChild(0).position, area.NextPointPosition());
		// The area has three points. Three ProgressPoint calls wrap NextPointPosition back to the
		// first point without finishing, and the fourth, childCount + 1, makes Done true.
		for (int i = 1; i <= 3; i++)
		{
			area.ProgressPoint();
			Assert.False(area.Done());
		}
		Assert.Equal(area.transform.GetChild(0).position, area.NextPointPosition());
		area.ProgressPoint();
		Assert.True(area.Done());
		// The bag spot is the area's own position, and the toss spot is 2 to its -x side.
		Assert.Equal(area.transform.position, area.BagPosition());
		Assert.Equal(area.transform.position + new Vector3(-2, 0, 0), area.TossFirePosition());
	}

	[Fact]
	public void FireBucketPutsOutTheFireAndFuseboxFlickers()
	{
		House(new Vector3(10, 0, 10));
		GameGasArea area = Scene.World.GasArea.GetChild(0).GetComponent<GameGasArea>();
		FireBucket bucket = Scene.Add<FireBucket>("Fire Bucket", Vector3.zero);
		bucket._Animation = bucket.gameObject.AddComponent<Animation>();
		bucket._Animation.clip = new AnimationClip { name = "Bucket", length = 2 };
		// In the 2 s clip the splash grows from 0.9 s to 1 s, holds to 1.2 s and is gone at 1.3 s,
		// which is frames 27 to 39.
		bucket._Animation.clip.SetCurve("Splash", typeof(Transform), "localScale.x", new AnimationCurve(new Keyframe(0.9f, 0), new Keyframe(1, 1), new Keyframe(1.2f, 1), new Keyframe(1.3f, 0)));
		bucket.Bucket = Scene.Add<Transform>("Bucket", Vector3.zero, bucket.transform);
		bucket.BucketFrame = 15;
		bucket.SplashTransform = Scene.Add<Transform>("Splash", Vector3.zero, bucket.transform);
		bucket.Splash = bucket.SplashTransform.gameObject.AddComponent<ParticleSystem>();
		bucket.Smoke = Scene.Add<ParticleSystem>("Smoke", Vector3.zero);
		bucket.Fire = area;
		bucket.FireFrame = 45;
		GameFusebox fuse = Scene.Add<GameFusebox>("Fusebox", Vector3.zero);
		fuse.World = Scene.World;
		fuse.PFX = fuse.gameObject.AddComponent<ParticleSystem>();
		fuse.Lit = fuse.gameObject.AddComponent<Light>();
		// After two frames the area is alight and the fusebox light is 4/30 below full with its
		// particles playing. By frame 9 the light is dark.
		Scene.Run(2);
		Assert.True(area.OnFire);
		Assert.Equal(1f - 4f / 30, fuse.Lit.intensity, 3);
		Assert.True(fuse.PFX.isPlaying);
		Scene.Run(7);
		Assert.Equal(0f, fuse.Lit.intensity);
		// By frame 17, past BucketFrame 15, the bucket has left its parent.
		Scene.Run(8);
		Assert.Null(bucket.Bucket.parent);
		// At frame 32 the splash plays while the fire still burns. By frame 47, past FireFrame 45,
		// the fire is out, smoke plays and the splash has stopped.
		Scene.Run(15);
		Assert.True(bucket.Splash.isPlaying);
		Assert.True(area.OnFire);
		Scene.Run(15);
		Assert.False(area.OnFire);
		Assert.True(bucket.Smoke.isPlaying);
		Assert.False(bucket.Splash.isPlaying);
		Assert.True(Scene.Until(() => fuse.Lit.intensity == 1, 60));
	}

	/// <summary>
	/// Nine spawns in a row at z = 20 and seven notes for clues A, B and C, registered on the
	/// World.
	/// </summary>
	static GameClues Clues()
	{
		GameClues clues = Scene.Add<GameClues>("Clue Spawns", Vector3.zero);
		clues.World = Scene.World;
		Scene.World.Clues = clues;
		for (int i = 0; i < 9; i++) Scene.Add<GameClueLocation>("Spawn " + i, new Vector3(i, 0, 20), clues.transform);
		GameObject[] notes = Enumerable.Range(0, 7).Select(i => new GameObject("Note " + i)).ToArray();
		clues.ClueA1 = notes[0]; clues.ClueA2 = notes[1]; clues.ClueA3 = notes[2];
		clues.ClueB1 = notes[3]; clues.ClueB2 = notes[4]; clues.ClueC1 = notes[5]; clues.ClueC2 = notes[6];
		return clues;
	}

	[Fact]
	public void CluesArePlacedOneAFrameAndThePadlockOpensOnItsCode()
	{
		GamePlayer player = House(new Vector3(0, 0, 5));
		GameClues clues = Clues();
		// ClueA2Number is expected to take a texture offset from the second digit of code A. For a
		// digit of 3 the offset is (0, 0.6).
		MeshRenderer strip = Scene.Add<MeshRenderer>("ClueA2Number", Vector3.zero);
		GamePadlock padlock = Scene.Add<GamePadlock>("Padlock", new Vector3(0, 0, 5));
		padlock.World = Scene.World;
		padlock.INPUT = Scene.Input;
		padlock.PadLockA = true;
		padlock.Interact = Scene.Interact("Padlock Use", new Vector3(0, 0, 5), new GameObject("Padlock View").transform);
		padlock.DialToDelete = new GameObject("Dials");
		for (int i = 0; i < 3; i++) padlock.DialRnd[i] = Scene.Add<MeshRenderer>("Dial " + i, Vector3.zero, padlock.transform);
		padlock.DialTra = padlock.DialRnd.Select(r => r.transform).ToArray();
		// After one frame, no spawn keeps its GameClueLocation and one of the nine is gone. With
		// one clue placed per frame, 8 frames leave 2, which is 9 minus the 7 notes.
		Scene.Run(1);
		Assert.Equal(8, clues.transform.childCount);
		Assert.Empty(clues.transform.GetComponentsInChildren<GameClueLocation>());
		Scene.Run(1);
		Assert.Equal(new Vector2(0, (9 - clues.ClueA[1]) * 0.1f), strip.material.GetTextureOffset("_MainTex"));
		Scene.Run(6);
		Assert.Equal(2, clues.transform.childCount);
		Assert.True(Scene.Ready());
		Scene.Tap(KeyCode.Return);
		Scene.Run(1);
		// Each dial is set by tapping Up as many times as its digit, and Right then moves to the
		// next dial.
		for (int dial = 0; dial < 3; dial++)
		{
			for (int i = 0; i < clues.ClueA[dial]; i++) Scene.Tap(KeyCode.UpArrow);
			Scene.Tap(KeyCode.RightArrow);
		}
		Assert.Equal(clues.ClueA, padlock.Dial);
		// The right code is expected to destroy the padlock within 40 frames, together with
		// DialToDelete.
		Assert.True(Scene.Until(() => !padlock, 40));
		Assert.False(padlock.DialToDelete);
		int[] code = clues.ClueA;
		GamePadlock again = null;
		GameClues next = null;
		// In the rebuilt scene the test expects the same code A as before and the newly built
		// padlock already gone.
		EngineLoop.SceneBuilder = name =>
		{
			Scene.Build();
			Scene.Floor();
			Scene.Player(Vector3.zero);
			next = Clues();
			again = Scene.Add<GamePadlock>("Padlock", Vector3.zero);
			again.World = Scene.World;
			again.DialRnd[0] = again.gameObject.AddComponent<MeshRenderer>();
		};
		Scene.World.Interact = null;
		Scene.World.ChangeScene = "=House";
		Scene.Run(5);
		Assert.Equal(code, next.ClueA);
		Assert.False(again);
		bool lastSpot = false, nine = false;
		// Ten seeded runs check that the placement uses the last spawn, and produces a 9 in some
		// code, at least once each.
		for (int run = 0; run < 10; run++)
		{
			Scene.Start("=House");
			UnityEngine.Random.InitState(run);
			GameClues fresh = Clues();
			Scene.Run(8);
			lastSpot |= !fresh.transform.Find("Spawn 8");
			nine |= fresh.ClueA.Concat(fresh.ClueB).Concat(fresh.ClueC).Contains(9);
		}
		Assert.True(lastSpot);
		Assert.True(nine);
	}

	[Fact]
	public void ExploreAreasCloseWhileSantaWorksThemOrTheirDoorIsLocked()
	{
		House(Vector3.zero);
		// Hall is closed while Santa works gas area 0, and Attic while its door's Lock2 holds.
		GameExploreArea hall = Scene.Add<GameExploreArea>("Hall", Vector3.zero);
		hall.World = Scene.World;
		hall.DisableOnGasArea = Scene.World.GasArea.GetChild(0).GetComponent<GameGasArea>();
		GameExploreArea attic = Scene.Add<GameExploreArea>("Attic", Vector3.zero);
		attic.World = Scene.World;
		attic.DisableOnDoorLock = Door("Attic Door", new Vector3(9, 0, 9), false, true);
		Scene.Run(2);
		Assert.False(hall.Explorable);
		Assert.False(attic.Explorable);
		// Moving Santa on to area 1 and lifting Lock2 opens both after one frame.
		Scene.World.SantaScr.GasAreaID = 1;
		attic.DisableOnDoorLock.Lock2 = false;
		Scene.Run(1);
		Assert.True(hall.Explorable && attic.Explorable);
	}
}

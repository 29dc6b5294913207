/*
 * Checks Santa and the kid through Scene. Each test builds a level, runs up to thousands of frames
 * and follows their state through animation names, gas area and point counters, Inspect and Listen
 * targets and the scene that gets loaded. Santa() places an active Santa at the origin with gas
 * areas at (4, 0, 0) and (-20, 0, 20). Kid() uses a level where Santa stands by. Several tests
 * rebuild the scene through EngineLoop.SceneBuilder to check that positions and progress carry
 * over.
 */
using System;
using UnityEngine;
using Xunit;

public class SantaKidTests
{
	static GameSanta Santa(Vector3 player, Vector3 bag)
	{
		Scene.Start("=House");
		Scene.Floor();
		Scene.Player(player);
		GameSanta santa = Scene.Santa(Vector3.zero, bag, Scene.GasAreas(new Vector3(4, 0, 0), new Vector3(-20, 0, 20)));
		santa.HouseTransition = Scene.House();
		return santa;
	}

	static float Yaw(Transform t) => t.eulerAngles.y;

	[Fact]
	public void SantaPoursAndBurnsTheFirstAreaThroughALockedDoor()
	{
		GameSanta santa = Santa(new Vector3(-10, 0, -10), new Vector3(0.4f, 0, 0));
		World world = Scene.World;
		GameGasArea area = world.GasArea.GetChild(0).GetComponent<GameGasArea>();
		// The locked door at x = 2.6 stands between Santa at the origin and the first gas area at
		// x = 4.
		GameDoor door = Scene.Add<GameDoor>("Door", new Vector3(2.6f, 0, 0));
		door.World = world;
		door.Door = Scene.Add<Pathfinding.NavmeshCut>("Door Leaf", door.transform.position, door.transform).transform;
		door.Door.localScale = new Vector3(0.2f, 2, 0.8f);
		door.Lock1 = door.Lock2 = true;
		area.Door = door;
		Assert.True(Scene.Until(() => world.BagAniPlay == "Bag-Start", 300));
		Assert.True(Scene.Ready());
		Scene.Run(20);
		// Twenty frames after Bag-Start, Santa is expected to face +x (yaw 90), towards the area.
		Assert.Equal(90f, Yaw(santa.transform), 0);
		bool doorOpened = false, poured = false;
		// While waiting for the fire, the flags record that Santa cleared both locks during
		// Bag-Door and left more than two puddles.
		Assert.True(Scene.Until(() =>
		{
			doorOpened |= santa.StatusAnimation == "Bag-Door" && !door.Lock1 && !door.Lock2;
			poured |= world.DropGasParent.childCount > 2;
			return area.OnFire;
		}, 3000));
		Assert.True(doorOpened);
		Assert.True(poured);
		// Three points give a PointID of 4. One frame later the puddles are cleared and Santa is
		// on area 1.
		Assert.Equal(area.transform.childCount + 1, area.PointID);
		Scene.Run(1);
		Assert.Equal(0, world.DropGasParent.childCount);
		Assert.Equal(1, santa.GasAreaID);
		world.Interact = santa.HouseTransition.InteractBasement;
		Scene.Run(1);
		Vector3 at = santa.transform.position, bagAt = world.BagTra.position;
		GameSanta next = null;
		// The rebuilt Santa and bag start elsewhere, and are expected back within 0.1 and 1 of
		// where they were, with the same gas area.
		EngineLoop.SceneBuilder = name =>
		{
			Scene.Build();
			Scene.Player(new Vector3(-10, 0, -10));
			next = Scene.Santa(new Vector3(9, 0, 9), new Vector3(8, 0, 8), Scene.GasAreas(new Vector3(4, 0, 0), new Vector3(-20, 0, 20)));
		};
		world.ChangeScene = "=House";
		Scene.Run(4);
		Assert.Equal(1, next.GasAreaID);
		Assert.True((next.transform.position - at).magnitude < 0.1f);
		Assert.True((Scene.World.BagTra.position - bagAt).magnitude < 1f);
	}

	[Fact]
	public void SantaSkipsAnEmptyLastAreaAndTheEndingFollows()
	{
		GameSanta santa = Santa(new Vector3(-10, 0, -10), new Vector3(0.4f, 0, 0));
		// With every point detached the second area is empty. Santa is expected to skip it, reach
		// ID 2 and load =EndingFire with no exception logged.
		Transform last = Scene.World.GasArea.GetChild(1);
		while (last.childCount > 0) last.GetChild(0).parent = null;
		Assert.True(Scene.Until(() => Scene.Loaded != null, 3000));
		Assert.Equal(2, santa.GasAreaID);
		Assert.Equal("=EndingFire", Scene.Loaded);
		Assert.DoesNotContain("Exception", Scene.Log.ToString());
	}

	[Fact]
	public void SantaChasesAPlayerHeSees()
	{
		// Seen at (0, 0, 3), the player becomes Santa's Inspect target within two frames, and the
		// chase ends in game over without a throw.
		GameSanta santa = Santa(new Vector3(0, 0, 3), new Vector3(-5, 0, 0));
		Scene.Run(2);
		Assert.Equal(new Vector3(0, 0, 3), santa.Inspect);
		Assert.True(Scene.Until(() => Scene.Loaded != null, 300));
		Assert.Equal("=GameOver", Scene.Loaded);
		Assert.NotEqual("Thrown", Scene.World.PlayerScr.Anim);
	}

	[Fact]
	public void SantaThrowsAPlayerWhoWalksIntoHim()
	{
		GameSanta santa = Santa(new Vector3(0, 0, -5), new Vector3(-5, 0, 0));
		Assert.True(Scene.Ready());
		// Putting the player 0.3 behind Santa throws him on the next frame with no scene change
		// queued yet, and game over follows within 120 frames.
		Scene.World.PlayerTra.position = santa.transform.position - santa.transform.forward * 0.3f;
		Scene.Run(1);
		Assert.Equal("Thrown", Scene.World.PlayerScr.Anim);
		Assert.Equal("Reg-Throw", santa.StatusAnimation);
		Assert.Null(Scene.World.ChangeScene);
		Assert.True(Scene.Until(() => Scene.Loaded != null, 120));
		Assert.Equal("=GameOver", Scene.Loaded);
	}

	[Fact]
	public void TouchingSantaWithTheKnifeIsTheKnifeEnding()
	{
		GameSanta santa = Santa(new Vector3(0, 0, -0.3f), new Vector3(-5, 0, 0));
		// Holding an item named knife 0.3 from Santa leads to =EndingKnife within 60 frames.
		Scene.World.PlayerScr.Item = new GameObject("knife").transform;
		Assert.True(Scene.Until(() => Scene.Loaded != null, 60));
		Assert.Equal("=EndingKnife", Scene.Loaded);
	}

	static GameKid Kid(Vector3 player, Vector3 santa)
	{
		Scene.Level("=House", player, santa);
		return Scene.Kid(Vector3.zero, new Vector3(5, 0, 0));
	}

	[Fact]
	public void KidWandersToAnExploreArea()
	{
		GameKid kid = Kid(new Vector3(-10, 0, -10), new Vector3(20, 0, 20));
		// Area 0 moves to x = -5 and closes through gas area 0, and another open area is added at
		// x = 5. For 60 frames the kid must stay at the origin.
		GameExploreArea closed = Scene.World.ExploreArea.GetChild(0).GetComponent<GameExploreArea>();
		closed.transform.position = new Vector3(-5, 0, 0);
		closed.DisableOnGasArea = Scene.World.GasArea.GetChild(0).GetComponent<GameGasArea>();
		Scene.Add<GameExploreArea>("Explore Area", new Vector3(5, 0, 0), Scene.World.ExploreArea).World = Scene.World;
		Scene.Run(60);
		Assert.Equal(Vector3.zero, kid.transform.position);
		Vector3 at = kid.transform.position;
		bool arrived = false;
		// With only the last area open, a search that misses it never ends: the frames run aside.
		System.Threading.Thread frames = new System.Threading.Thread(() => arrived = Scene.Until(() =>
		{
			// A frame counts as arrival once the kid has not moved since the previous frame and is
			// past x = 4.
			bool still = kid.transform.position == at && at.x > 4;
			at = kid.transform.position;
			return still;
		}, 400)) { IsBackground = true };
		frames.Start();
		// The frames get 10 s of wall time. The kid must end within 0.5 of (5, 0, 0) and stay
		// there.
		Assert.True(frames.Join(10000) && arrived);
		Assert.InRange(at.x, 4.5f, 5.5f);
		Assert.InRange(at.z, -0.5f, 0.5f);
		Scene.Run(10);
		Assert.Equal(at, kid.transform.position);
		GameKid next = null;
		EngineLoop.SceneBuilder = name =>
		{
			Scene.Build();
			Scene.Player(new Vector3(-10, 0, -10));
			// The rebuilt kid starts at (9, 0, 9) but is expected back where the old one stopped.
			Scene.Santa(Vector3.zero, new Vector3(-20, 0, -20), Scene.GasAreas(new Vector3(-25, 0, -25)), false);
			next = Scene.Kid(new Vector3(9, 0, 9), new Vector3(5, 0, 0));
		};
		Scene.World.ChangeScene = "=House";
		Scene.Run(4);
		Assert.Equal(at, next.transform.position);
	}

	[Fact]
	public void KidSpotsThePlayerKnocksHimDownAndTattles()
	{
		// The player stands between the kid at the origin and Santa at (0, 0, 6). The kid is
		// expected to knock him down and point Santa near z = 3, leaving Listen untouched.
		GameKid kid = Kid(new Vector3(0, 0, 3), new Vector3(0, 0, 6));
		GameSanta santa = Scene.World.SantaScr;
		bool thrown = false;
		Assert.True(Scene.Until(() =>
		{
			thrown |= Scene.World.PlayerScr.Anim == "Thrown";
			return santa.Inspect != Vector3.zero;
		}, 900));
		Assert.True(thrown);
		Assert.Equal(0f, santa.Inspect.x, 1);
		Assert.InRange(santa.Inspect.z, 2.5f, 3.1f);
		Assert.Equal(Vector3.zero, santa.Listen);
	}

	[Fact]
	public void KidWalksRoundALockedDoorAndStraightThroughAnOpenOne()
	{
		GameKid kid = Kid(new Vector3(-10, 0, -10), new Vector3(20, 0, 20));
		// The target area is shrunk to a point at (0, 0, 4), behind a locked door 2 wide at z = 2.
		Transform area = Scene.World.ExploreArea.GetChild(0);
		area.position = new Vector3(0, 0, 4);
		area.localScale = Vector3.one * 0.01f;
		GameDoor door = Scene.Add<GameDoor>("Door", new Vector3(0, 0, 2));
		door.World = Scene.World;
		door.Door = Scene.Add<Pathfinding.NavmeshCut>("Door Leaf", new Vector3(0, 0, 2), door.transform).transform;
		door.Door.localScale = new Vector3(2, 2, 0.1f);
		door.Lock1 = door.Lock2 = true;
		bool through = false;
		// through marks any frame in the doorway (|x| < 1, within 0.1 of z = 2). Arrival means
		// within 0.05 of the area.
		Func<bool> arrived = () =>
		{
			Vector3 p = kid.transform.position;
			through |= Mathf.Abs(p.x) < 1 && Mathf.Abs(p.z - 2) < 0.1f;
			return (p - area.position).magnitude < 0.05f;
		};
		Assert.True(Scene.Until(arrived, 600));
		Assert.False(through);
		// Once the door is unlocked, the target moved to the origin and a new location forced, the
		// kid must walk through the doorway on a two-point, straight path.
		door.Lock1 = door.Lock2 = false;
		area.position = Vector3.zero;
		kid.GetNewLocation = true;
		Assert.True(Scene.Until(arrived, 600));
		Assert.True(through);
		Assert.Equal(2, kid.SeekPath.Count);
	}
}

/*
 * Exercises the story components (credits, ending cutscene, house transitions, ladder, flashbacks,
 * inferno background, controls hint) inside the Scene test harness. Each test builds a scene with
 * Scene helpers, steps frames with Scene.Run or Scene.Until, and then checks component state or
 * the scene name recorded in Scene.Loaded. Story progress moves between steps through keys in the
 * world's DataTransfer.Ints, which a test either seeds before acting or checks afterwards. The
 * static helpers build fixtures that several tests reuse.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class StoryTests
{
	/// <summary>
	/// Builds a parent transform with count TextMesh children named "name i", each given a
	/// MeshRenderer. The credits assertions read the column texts back in child order through
	/// GetComponentsInChildren.
	/// </summary>
	static Transform Columns(string name, int count)
	{
		Transform parent = new GameObject(name).transform;
		for (int i = 0; i < count; i++)
		{
			TextMesh column = Scene.Add<TextMesh>(name + " " + i, Vector3.zero, parent);
			column.gameObject.AddComponent<MeshRenderer>();
		}
		return parent;
	}

	/// <summary>
	/// Starts "=Credits" and wires a CreditsScroll with a two-line credits text and 60 supporter
	/// lines. The credits text uses the single child of a one-column parent, while the top and
	/// remaining supporter blocks get three columns each.
	/// </summary>
	static CreditsScroll Credits()
	{
		World world = Scene.Start("=Credits");
		CreditsScroll credits = Scene.Add<CreditsScroll>("Credits", Vector3.zero);
		credits.World = world;
		credits.CreditsAsset = new TextAsset("Made by\nsomebody\n");
		// Names run in descending order: i = 0 gives "name59" and i = 59 gives "name00". The
		// assertions depend on this order to tell which column each name went to.
		credits.PatreonAsset = new TextAsset(string.Join("\n", Enumerable.Range(0, 60).Select(i => "name" + (59 - i).ToString("00"))));
		credits.CreditsTransform = Columns("Credits Text", 1).GetChild(0);
		credits.PatreonTopTransform = Columns("Top", 3);
		credits.PatreonTransform = Columns("Rest", 3);
		credits.SceneNext = "=EndingFinal";
		return credits;
	}

	[Fact]
	public void CreditsDealNamesScrollAndEnd()
	{
		CreditsScroll credits = Credits();
		// One frame lets the scroll fill its columns before their text is read.
		Scene.Run(1);
		TextMesh[] top = credits.PatreonTopTransform.GetComponentsInChildren<TextMesh>();
		Assert.StartsWith("Top 50 Patreon Support", top[1].text);
		// The expected text shows names upper-cased and the first column taking every third name
		// (NAME59, then NAME56), after two leading blank lines.
		Assert.Equal("\n\nNAME59\nNAME56\n", top[0].text.Substring(0, 16));
		// Only upper-case 'N' is counted, and the heading has none, so the total equals the number
		// of names placed in the top block: 50 of the 60.
		Assert.Equal(50, top.Sum(t => t.text.Count(c => c == 'N')));
		string rest = string.Concat(credits.PatreonTransform.GetComponentsInChildren<TextMesh>().Select(t => t.text));
		// The remaining 10 names go to the three "Rest" columns.
		Assert.Equal(10, rest.Split('\n').Count(line => line.StartsWith("NAME")));
		// The three rest columns are joined, and NAME00 must sit directly before NAME03, which
		// fixes how the last names are laid out across the columns.
		Assert.Contains("NAME00\nNAME03", rest);
		float y = credits.CreditsTransform.position.y;
		Scene.Run(60);
		Assert.True(credits.CreditsTransform.position.y > y);
		// After scrolling, the top supporter block must still sit 2.5 units below the credits
		// text, to three decimal places, so both blocks move together.
		Assert.Equal(credits.CreditsTransform.position.y - 2.5f, credits.PatreonTopTransform.position.y, 3);
		// No ShowEndingFinal key is set here, and the finished scroll is expected to load
		// "=MainMenu" within 900 frames rather than SceneNext.
		Assert.True(Scene.Until(() => Scene.Loaded != null, 900));
		Assert.Equal("=MainMenu", Scene.Loaded);
	}

	[Fact]
	public void CreditsCancelSkipsToTheFinalEnding()
	{
		CreditsScroll credits = Credits();
		Scene.Run(1);
		// The key is added after the first frame, and Backspace then cancels the credits into
		// SceneNext within three frames.
		Scene.World.DataTransfer.Ints.Add("ShowEndingFinal", 0);
		Scene.Tap(KeyCode.Backspace);
		Scene.Run(3);
		Assert.Equal("=EndingFinal", Scene.Loaded);
	}

	[Fact]
	public void CutsceneRunsSkipsMarksAndMovesOn()
	{
		World world = Scene.Start("=EndingA");
		GameCutscene cut = Scene.Add<GameCutscene>("Cutscene", Vector3.zero);
		cut.World = world;
		cut._Camera = Camera.main.transform;
		cut.m_Animation = cut.gameObject.AddComponent<Animation>();
		// A 4-second clip named "Ending", so its playback time can be checked partway through.
		cut.m_Animation.clip = new AnimationClip { name = "Ending", length = 4 };
		cut.TransitionRenderer = cut.gameObject.AddComponent<MeshRenderer>();
		cut.EndText = Scene.Add<MeshRenderer>("End Text", Vector3.zero);
		cut.SceneNext = "=Credits";
		cut.AddTransferData = "ShowEndingFinal";
		cut.AddPref = "A";
		Scene.Run(1);
		// On the first frame the transition overlay is almost opaque, so the cutscene starts
		// covered and fades in.
		Assert.InRange(cut.TransitionRenderer.material.GetColor("_Color").a, 0.95f, 1f);
		Scene.Run(45);
		// By now the overlay is fully transparent and the animation has run for about one second.
		Assert.Equal(0f, cut.TransitionRenderer.material.GetColor("_Color").a);
		Assert.InRange(cut.m_Animation["Ending"].time, 1f, 1.1f);
		// The AddTransferData key is already stored during playback, before any skip.
		Assert.True(world.DataTransfer.Ints.ContainsKey("ShowEndingFinal"));
		Scene.Tap(KeyCode.Backspace);
		// Backspace makes the overlay fully opaque in the same step.
		Assert.Equal(1f, cut.TransitionRenderer.material.GetColor("_Color").a);
		Scene.Run(30);
		Assert.Equal(1f, cut.EndText.material.GetColor("_Color").a);
		// Thirty frames later the end text is fully shown, but no scene change has been requested
		// yet.
		Assert.Null(world.ChangeScene);
		Assert.True(Scene.Until(() => Scene.Loaded != null, 200));
		Assert.Equal("=Credits", Scene.Loaded);
		// The ending is recorded in prefs under AddPref "A", and MenuTests.Example reports it as
		// "ending A: alpha 1".
		Assert.Contains("ending A: alpha 1", MenuTests.Example(Scene.Prefs));
	}

	/// <summary>
	/// Returns only the World of a Scene.Level build, so every level test starts from the same two
	/// fixed positions.
	/// </summary>
	static World Level(string name) => Scene.Level(name, Vector3.zero, new Vector3(-20, 0, -20)).World;

	/// <summary>Opens the interaction at the player's interactable and closes it again, taking its item.</summary>
	static void UseInteraction()
	{
		Scene.Tap(KeyCode.Return);
		Scene.Run(1);
		Scene.Tap(KeyCode.Return);
	}

	[Fact]
	public void HouseFadesInFromWhiteAndTheKnifeCutsTheRopesForGood()
	{
		World world = Level("=House");
		// TransitionWhite is seeded before the first frame. The house must then fade from white
		// and remove the key, so the fade happens only once.
		new GameObject("Data Transfer").AddComponent<GameDataTransfer>().Ints.Add("TransitionWhite", 0);
		HouseTransition house = Scene.House();
		GameInteract drawer = Scene.Interact("Drawer", new Vector3(0, 0, 5));
		Transform knife = Scene.Item("Knife", drawer);
		Scene.Run(1);
		Assert.Equal(Color.white, house.TransitionColor);
		Assert.False(world.DataTransfer.Ints.ContainsKey("TransitionWhite"));
		Assert.True(Scene.Ready());
		// The left hatch stays inactive until the ropes are done.
		Assert.False(house.InteractHatchL.Active);
		world.PlayerTra.position = drawer.transform.position;
		Scene.Run(1);
		UseInteraction();
		Assert.Equal(knife, world.PlayerScr.Item);
		world.PlayerTra.position = house.InteractRopes.transform.position;
		Scene.Run(1);
		Scene.Tap(KeyCode.Return);
		// Return at the ropes while holding the knife starts the "ROPES" transition.
		Assert.Equal("ROPES", house.Transition);
		// Unity's overloaded null check turns true once the ropes interaction is destroyed.
		Assert.True(Scene.Until(() => !house.InteractRopes, 30));
		Assert.True(world.DataTransfer.Ints.ContainsKey("RopesDone"));
		Assert.Null(world.PlayerScr.Item);
		// The knife is taken from the player and returned to the drawer's position.
		Assert.Equal(drawer.transform.position, knife.position);
		Scene.Run(1);
		Assert.True(house.InteractHatchL.Active);
		Assert.False(house.RenderRopes.enabled);
	}

	[Fact]
	public void HatchesMoveThePlayerAndTheShovelOpensTheDigSpot()
	{
		World world = Level("=House");
		HouseTransition house = Scene.House();
		GameInteract shed = Scene.Interact("Shed", new Vector3(0, 0, 5));
		Scene.Item("Shovel", shed);
		Scene.Run(1);
		// RopesDone is added after the first frame, and Start is called again so the house reads
		// the key and opens the hatches.
		world.DataTransfer.Ints.Add("RopesDone", 0);
		house.Start();
		Assert.True(Scene.Ready());
		world.PlayerTra.position = house.InteractHatchL.transform.position;
		Scene.Run(1);
		Scene.Tap(KeyCode.Return);
		// An empty Transition string means the hatch move has finished. The player must then be at
		// the right hatch's x position.
		Assert.True(Scene.Until(() => house.Transition == "", 30));
		Assert.Equal(house.InteractHatchR.transform.position.x, world.PlayerTra.position.x, 3);
		world.PlayerTra.position = shed.transform.position;
		Assert.True(Scene.Ready());
		UseInteraction();
		world.PlayerTra.position = house.InteractDigClose.transform.position;
		Scene.Run(1);
		// The open dig spot stays inactive until the shovel is used on the closed one.
		Assert.False(house.InteractDigOpen.Active);
		Scene.Tap(KeyCode.Return);
		Assert.True(Scene.Until(() => !house.InteractDigClose, 30));
		Scene.Run(1);
		Assert.True(house.InteractDigOpen.Active);
		Assert.True(house.RenderDigOpen.enabled);
		Assert.True(world.DataTransfer.Ints.ContainsKey("DigDone"));
	}

	[Fact]
	public void ClosingTheTreeLoadsTheInferno()
	{
		World world = Level("=House");
		HouseTransition house = Scene.House();
		world.PlayerTra.position = house.InteractTree.transform.position;
		Assert.True(Scene.Ready());
		UseInteraction();
		// Closing the tree interaction starts the "INFERNO" transition, which loads "=Inferno"
		// within 90 frames.
		Assert.Equal("INFERNO", house.Transition);
		Assert.True(Scene.Until(() => Scene.Loaded != null, 90));
		Assert.Equal("=Inferno", Scene.Loaded);
	}

	[Theory]
	[InlineData(true, "=EndingFire")]
	[InlineData(false, "=EndingOut")]
	public void BurnedHouseEndsInsideOrOutside(bool inside, string ending)
	{
		World world = Level("=House");
		Scene.House();
		world.InsideArea = new GameObject("Inside").transform;
		// A 4×3×4 room is placed at the origin or moved out to (10, 0, 10). The two cases expect
		// "=EndingFire" and "=EndingOut" respectively.
		Scene.Add<Transform>("Room", inside ? Vector3.zero : new Vector3(10, 0, 10), world.InsideArea).localScale = new Vector3(4, 3, 4);
		Scene.Run(1);
		// Setting GasAreaID to 1 must lead to one of the two burned endings within 60 frames.
		world.SantaScr.GasAreaID = 1;
		Assert.True(Scene.Until(() => Scene.Loaded != null, 60));
		Assert.Equal(ending, Scene.Loaded);
	}

	[Theory]
	[InlineData(3, "=Burned-Inside")]
	[InlineData(2, "=EndingFail")]
	public void LadderFrameNeedsAllThreeFlashbacks(int seen, string next)
	{
		World world = Level("=House-Basement");
		LadderTransition ladder = Scene.Add<LadderTransition>("Ladder Transition", Vector3.zero);
		ladder.World = world;
		ladder.TransitionRenderer = ladder.gameObject.AddComponent<MeshRenderer>();
		ladder.InteractLadder = Scene.Interact("Ladder", new Vector3(5, 0, 0));
		// The frame sits at the origin and the ladder five units away, so the interaction used is
		// the frame's.
		ladder.InteractFrame = Scene.Interact("Frame", Vector3.zero, new GameObject("Frame View").transform);
		Scene.Run(1);
		// Adds FlashBack1 up to FlashBack{seen}. Three keys lead to "=Burned-Inside", and two keys
		// lead to "=EndingFail".
		for (int i = 1; i <= seen; i++) world.DataTransfer.Ints.Add("FlashBack" + i, 0);
		Assert.True(Scene.Ready());
		UseInteraction();
		Assert.True(Scene.Until(() => Scene.Loaded != null, 90));
		Assert.Equal(next, Scene.Loaded);
	}

	[Fact]
	public void LadderLeadsBackToTheHouse()
	{
		World world = Level("=House-Basement");
		LadderTransition ladder = Scene.Add<LadderTransition>("Ladder Transition", Vector3.zero);
		ladder.World = world;
		ladder.TransitionRenderer = ladder.gameObject.AddComponent<MeshRenderer>();
		ladder.InteractLadder = Scene.Interact("Ladder", Vector3.zero);
		Assert.True(Scene.Ready());
		Scene.Tap(KeyCode.Return);
		Assert.True(Scene.Until(() => Scene.Loaded != null, 60));
		Assert.Equal("=House", Scene.Loaded);
	}

	[Fact]
	public void FlashbacksStepThroughTheMemories()
	{
		World world = Level("=Orphan-Inside");
		FlashbackSequence memories = Scene.Add<FlashbackSequence>("Flashbacks", Vector3.zero);
		memories.World = world;
		memories._Camera = Scene.Add<Transform>("Memory Camera", new Vector3(0, 20, 0));
		memories.TransitionRenderer = memories.gameObject.AddComponent<MeshRenderer>();
		memories.SaveOnDataTransfer = "FlashBack2";
		memories.SceneNext = "=House";
		memories.FlashbackInteract = new GameInteract[3];
		for (int i = 0; i < 3; i++)
		{
			// Memories sit at x = 4, 8 and 12. Each memory's transfer point is four units further
			// on, at x = 8, 12 and 16 with z = 0.5.
			GameInteract memory = memories.FlashbackInteract[i] = Scene.Interact("Memory " + i, new Vector3(4 * i + 4, 0, 0));
			memory.gameObject.AddComponent<MeshRenderer>();
			memory.gameObject.AddComponent<BoxCollider>();
			memory.FlashBackTransfer = Scene.Add<Transform>("Transfer " + i, new Vector3(4 * i + 8, 0, 0.5f));
		}
		memories.BGOIWindows = Scene.Add<MeshRenderer>("Windows", Vector3.zero);
		memories.BGOIWindowsMorning = new Material();
		memories.BGOIWindowsEvening = new Material();
		memories.BGOIDoorGlow = Scene.Add<MeshRenderer>("Door Glow", Vector3.zero);
		memories.BGOIDoor1 = Scene.Add<Transform>("Door 1", Vector3.zero);
		memories.BGOIDoor2 = Scene.Add<Transform>("Door 2", Vector3.zero);
		memories.BGOILight = Scene.Add<Light>("Light", Vector3.zero);
		// The player starts on the first memory.
		world.PlayerTra.position = new Vector3(4, 0, 0);
		Scene.Run(2);
		// Within two frames the SaveOnDataTransfer key is stored. Only the current memory is
		// visible, later ones have their renderer and collider off, and the windows use the
		// morning material.
		Assert.True(world.DataTransfer.Ints.ContainsKey("FlashBack2"));
		Assert.True(memories.FlashbackInteract[0].GetComponent<Renderer>().enabled);
		Assert.False(memories.FlashbackInteract[1].GetComponent<Renderer>().enabled);
		Assert.False(memories.FlashbackInteract[1].GetComponent<Collider>().enabled);
		Assert.Same(memories.BGOIWindowsMorning, memories.BGOIWindows.material);
		Assert.InRange(world.SnowTra.position.z, -5f, 5f);
		for (int i = 0; i < 3; i++)
		{
			Assert.Equal(i, memories.Flashback);
			Scene.Tap(KeyCode.Return);
			// Each Return advances Flashback by one within 60 frames. After one more frame the
			// player stands exactly on that memory's transfer point and the memory is hidden.
			Assert.True(Scene.Until(() => memories.Flashback == i + 1, 60));
			Scene.Run(1);
			Assert.Equal(new Vector3(4 * i + 8, 0, 0.5f), world.PlayerTra.position);
			Assert.False(memories.FlashbackInteract[i].GetComponent<Renderer>().enabled);
			// The light is expected to be on after the second memory.
			if (i == 1) Assert.True(memories.BGOILight.enabled);
		}
		Assert.True(Scene.Until(() => Scene.Loaded != null, 90));
		Assert.Equal("=House", Scene.Loaded);
		// The last memory loads SceneNext with TransitionWhite set, which is the key the house
		// consumes to fade in from white.
		Assert.True(world.DataTransfer.Ints.ContainsKey("TransitionWhite"));
	}

	[Fact]
	public void InfernoColoursFollowThePlayerAndInteractingLeavesInWhite()
	{
		World world = Level("=Inferno");
		BGInferno inferno = Scene.Add<BGInferno>("Inferno", Vector3.zero);
		inferno.World = world;
		inferno.TransitionRenderer = inferno.gameObject.AddComponent<MeshRenderer>();
		// The gradient runs from black to red.
		inferno.ColorBG.SetKeys(new[] { new GradientColorKey(Color.black, 0), new GradientColorKey(Color.red, 1) }, new[] { new GradientAlphaKey(1, 0) });
		world.PlayerTra.position = new Vector3(0, 0, 2.5f);
		Scene.Run(2);
		// With the player at z = 2.5, the expected camera and _WorldColor value is the gradient
		// sampled a quarter of the way: (0.25, 0, 0).
		Assert.Equal(new Color(0.25f, 0, 0), Camera.main.backgroundColor);
		Assert.Equal(new Color(0.25f, 0, 0), Shader.GetGlobalColor("_WorldColor"));
		Scene.Interact("Door", new Vector3(0, 0, 2.5f));
		Scene.Run(1);
		Assert.True(Scene.Ready());
		Scene.Tap(KeyCode.Return);
		// Return at the door sets Transition, which then loads "=House" with TransitionWhite
		// stored.
		Assert.True(inferno.Transition);
		Assert.True(Scene.Until(() => Scene.Loaded != null, 200));
		Assert.Equal("=House", Scene.Loaded);
		Assert.True(world.DataTransfer.Ints.ContainsKey("TransitionWhite"));
	}

	[Fact]
	public void ControlsHintShowsOncePerRun()
	{
		World world = Level("=MorningA");
		Controls hint = Scene.Add<Controls>("Controls", Vector3.zero);
		hint.World = world;
		hint.Life = 0.5f;
		MeshRenderer rnd = hint.gameObject.AddComponent<MeshRenderer>();
		Scene.Run(8);
		// Life is set to 0.5. After 8 frames the hint is fully opaque, and 5 frames later Life has
		// dropped into 0.01–0.4.
		Assert.Equal(1f, rnd.material.GetColor("_Color").a);
		Scene.Run(5);
		Assert.InRange(hint.Life, 0.01f, 0.4f);
		Assert.True(Scene.Until(() => !hint, 60));
		Controls again = Scene.Add<Controls>("Controls", Vector3.zero);
		again.World = world;
		again.gameObject.AddComponent<MeshRenderer>();
		Scene.Run(1);
		// A second hint in the same world is destroyed within one frame, so the hint shows once
		// per run. The log must also contain no exception.
		Assert.False(again);
		Assert.DoesNotContain("Exception", Scene.Log.ToString());
	}
}

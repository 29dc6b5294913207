// The start: does the engine's part for the game's first scene, "=MainMenu". It builds the scene's
// objects as the scene holds them, runs frames at 1/30 s and presses the keys named on the command
// line, one a press, once the menu has faded in. The other scenes are built by the tests.
using System;
using UnityEngine;
using UnityStandardAssets.ImageEffects;

public static class Program
{
	static readonly string[] Choices = { "PLAY", "QUALITY", "CREDITS", "EXIT" };

	/// <summary>What every scene starts with: main camera with its effects, InputManager, World.</summary>
	public static World BuildWorld()
	{
		GameObject cam = new GameObject("Main Camera") { tag = "MainCamera" };
		cam.AddComponent<Camera>();
		cam.AddComponent<EdgeDetection>();
		cam.AddComponent<ContrastEnhance>();
		cam.AddComponent<Antialiasing>();
		cam.AddComponent<NoiseAndScratches>();
		cam.AddComponent<CC_DoubleVision>();
		cam.AddComponent<CC_RGBSplit>();
		cam.AddComponent<CC_AnalogTV>();
		cam.AddComponent<BloomOptimized>();
		InputManager input = new GameObject("Input").AddComponent<InputManager>();
		World world = new GameObject("World").AddComponent<World>();
		world.INPUT = input;
		world.SnowTra = new GameObject("Snow").transform;
		return world;
	}

	/// <summary>The "=MainMenu" scene: the world, then the menu.</summary>
	public static TitleMenu BuildMainMenu()
	{
		EngineLoop.Reset("=MainMenu");
		World world = BuildWorld();
		TitleMenu menu = new GameObject("Title Menu").AddComponent<TitleMenu>();
		menu.World = world;
		menu.Menu = new Transform[Choices.Length];
		for (int i = 0; i < Choices.Length; i++)
		{
			menu.Menu[i] = new GameObject(Choices[i]).transform;
			menu.Menu[i].position = new Vector3(0, -i, 0);
		}
		menu.MenuSelect = new GameObject("Menu Select").transform;
		menu.Endings = new TextMesh[6];
		for (int i = 0; i < 6; i++) menu.Endings[i] = new GameObject("Ending " + (char)('A' + i)).AddComponent<TextMesh>();
		menu.MenuQuality = new GameObject("Menu Quality").AddComponent<TextMesh>();
		menu.TransitionRenderer = new GameObject("Transition").AddComponent<MeshRenderer>();
		return menu;
	}

	public static int Main(string[] args)
	{
		TitleMenu menu = BuildMainMenu();
		string loaded = null;
		EngineLoop.SceneBuilder = name => loaded = name;
		int choice = -1, next = 0;
		string quality = null;
		KeyCode? held = null;
		for (int frame = 0; frame < 30 * 60 && loaded == null && !EngineLoop.QuitRequested; frame++)
		{
			if (held != null) { Input.Release(held.Value); held = null; }
			// The fade-in takes 1.5 s; then a key every fourth frame.
			if (frame >= 50 && frame % 4 == 0 && next < args.Length)
			{
				string key = args[next++];
				if (Enum.TryParse(key, out KeyCode code)) { Input.Press(code); held = code; }
				else Console.WriteLine("unknown key " + key + ", skipped");
			}
			EngineLoop.Frame(1f / 30);
			if (frame == 0)
				for (int i = 0; i < menu.Endings.Length; i++) Console.WriteLine("ending " + (char)('A' + i) + ": alpha " + menu.Endings[i].color.a);
			if (menu.MenuChoice != choice) Console.WriteLine("choice: " + Choices[choice = menu.MenuChoice]);
			if (menu.MenuQuality.text != quality) Console.WriteLine(quality = menu.MenuQuality.text);
		}
		Console.WriteLine(EngineLoop.QuitRequested ? "quit" : loaded ?? "no scene loaded");
		return 0;
	}
}

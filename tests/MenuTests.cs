/*
 * Checks the title menu through Scene. Menu() starts the main-menu scene, records any scene load
 * in Scene.Loaded and runs 50 frames. The tests then move the choice with keys and pads, cycle the
 * quality setting and read the ending marks. The last test runs the example program twice as a
 * separate process with one prefs folder, to see whether a quality chosen in the first run is kept
 * in the second.
 */
using System.Diagnostics;
using System.IO;
using UnityEngine;
using UnityStandardAssets.ImageEffects;
using Xunit;

public class MenuTests
{
	static TitleMenu Menu()
	{
		Scene.Start("=MainMenu");
		TitleMenu menu = Program.BuildMainMenu();
		EngineLoop.SceneBuilder = scene => Scene.Loaded = scene;
		Scene.Run(50);
		return menu;
	}

	[Fact]
	public void QualityCyclesAndCreditsLoad()
	{
		TitleMenu menu = Menu();
		// Quality starts at MID. Choice 1 is the quality row, where Right steps MID, HIGH, LOW and
		// wraps round. LOW turns off edge detection and bloom and stores 0 under Quality.
		Assert.Equal("QUALITY: MID", menu.MenuQuality.text);
		Scene.Tap(KeyCode.DownArrow);
		Assert.Equal(1, menu.MenuChoice);
		Scene.Tap(KeyCode.RightArrow);
		Assert.Equal("QUALITY: HIGH", menu.MenuQuality.text);
		Assert.True(Camera.main.GetComponent<CC_RGBSplit>().enabled);
		Scene.Tap(KeyCode.RightArrow);
		Assert.Equal("QUALITY: LOW", menu.MenuQuality.text);
		Assert.False(Camera.main.GetComponent<EdgeDetection>().enabled);
		Assert.False(Camera.main.GetComponent<BloomOptimized>().enabled);
		Assert.Equal(0, PlayerPrefs.GetInt("Quality"));
		// Choice 2 is expected to load =Credits.
		Scene.Tap(KeyCode.DownArrow);
		Scene.Tap(KeyCode.Return);
		Assert.True(Scene.Until(() => Scene.Loaded != null, 90));
		Assert.Equal("=Credits", Scene.Loaded);
	}

	[Fact]
	public void UpWrapsAndExitQuits()
	{
		TitleMenu menu = Menu();
		// Up from choice 0 wraps round to 3, which Space confirms as a quit request.
		Scene.Tap(KeyCode.UpArrow);
		Assert.Equal(3, menu.MenuChoice);
		Scene.Tap(KeyCode.Space);
		Assert.True(Scene.Until(() => EngineLoop.QuitRequested, 90));
	}

	[Fact]
	public void AnyKeySkipsTheFadeIn()
	{
		Scene.Start("=MainMenu");
		TitleMenu menu = Program.BuildMainMenu();
		Scene.Run(2);
		// A key tapped during the fade-in is expected to clear the transition at once, and the
		// next key already moves the choice.
		Scene.Tap(KeyCode.Backspace);
		Assert.Equal(new Color(0, 0, 0, 0), menu.TransitionRenderer.material.GetColor("_Color"));
		Scene.Tap(KeyCode.DownArrow);
		Assert.Equal(1, menu.MenuChoice);
	}

	[Theory]
	[InlineData("key")]
	[InlineData("PadDY")]
	[InlineData("PadLY")]
	public void DownMovesTheChoiceOnceFromEveryDevice(string device)
	{
		TitleMenu menu = Menu();
		// Holding down for 5 frames, from keyboard, d-pad or stick, must move the choice one step
		// only.
		if (device == "key") UnityEngine.Input.Press(KeyCode.DownArrow);
		else UnityEngine.Input.SetAxis(device, -1);
		Scene.Run(5);
		Assert.Equal(1, menu.MenuChoice);
	}

	[Fact]
	public void EndingMarksShowAtFullAlpha()
	{
		Scene.Start("=MainMenu");
		TitleMenu menu = Program.BuildMainMenu();
		// Prefs key C marks ending index 2 at full alpha, while unseen endings show at 0.25.
		PlayerPrefs.SetInt("C", 1);
		Scene.Run(1);
		Assert.Equal(1f, menu.Endings[2].color.a);
		Assert.Equal(0.25f, menu.Endings[0].color.a);
	}

	/// <summary>A run of the example with its prefs under the given folder.</summary>
	internal static string Example(string prefs, params string[] keys)
	{
		// Output is read to its end before waiting, so the child cannot stall on a full pipe.
		// XDG_CONFIG_HOME points the child's prefs at the given folder.
		ProcessStartInfo start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true };
		start.ArgumentList.Add(Path.Combine(System.AppContext.BaseDirectory, "Example.dll"));
		foreach (string key in keys) start.ArgumentList.Add(key);
		start.Environment["XDG_CONFIG_HOME"] = prefs;
		using Process run = Process.Start(start);
		string output = run.StandardOutput.ReadToEnd();
		run.WaitForExit();
		return output.Trim();
	}

	[Fact]
	public void ExampleStartsTheGameAndTheNextRunKeepsTheQuality()
	{
		string prefs = Path.Combine(Scene.Prefs, "example");
		// Down then Left steps quality back to LOW, the unknown key is reported and skipped, and
		// Down then Return picks Credits.
		string first = Example(prefs, "DownArrow", "LeftArrow", "Nope", "DownArrow", "Return");
		Assert.Contains("QUALITY: LOW", first);
		Assert.Contains("unknown key Nope, skipped", first);
		Assert.Contains("ending F: alpha 0.25", first);
		Assert.EndsWith("=Credits", first);
		// The second run shares the prefs folder, still shows LOW, and Return on choice 0 starts
		// =MorningA.
		string second = Example(prefs, "Return");
		Assert.Contains("QUALITY: LOW", second);
		Assert.EndsWith("=MorningA", second);
	}
}

// Stand-in for the Unity engine's runtime services (Time, Input, Cursor, Application, Debug,
// PlayerPrefs, SceneManager): not Unity itself. Input is fed by the host (Press, Release, SetAxis);
// PlayerPrefs are saved to one file in the user's application-data folder.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Time
	{
		public static float deltaTime { get; internal set; }
		public static float unscaledDeltaTime { get; internal set; }
		public static float timeScale { get; set; } = 1;
	}

	public enum KeyCode
	{
		Backspace, Return, Escape, Space,
		Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6,
		A, D, F, M, N, S, W,
		UpArrow, DownArrow, RightArrow, LeftArrow,
		Mouse1, JoystickButton0, JoystickButton1, JoystickButton3
	}

	public static class Input
	{
		static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
		static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

		public static bool GetKey(KeyCode key) => held.Contains(key);
		public static bool GetKeyDown(KeyCode key) => down.Contains(key);
		public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out float v) ? v : 0;

		/// <summary>Host side: the key is held from now on and is down on the next frame.</summary>
		public static void Press(KeyCode key) { held.Add(key); pressed.Add(key); }
		public static void Release(KeyCode key) { held.Remove(key); }
		public static void SetAxis(string axisName, float value) { axes[axisName] = value; }

		internal static void BeginFrame()
		{
			down.Clear();
			down.UnionWith(pressed);
			pressed.Clear();
		}

		internal static void Clear() { held.Clear(); pressed.Clear(); down.Clear(); axes.Clear(); }
	}

	public enum CursorLockMode { None, Locked }

	public static class Cursor
	{
		public static CursorLockMode lockState { get; set; }
		public static bool visible { get; set; } = true;
	}

	public static class Application
	{
		public static int targetFrameRate { get; set; } = -1;
		public static void Quit() { EngineLoop.QuitRequested = true; }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
	}

	/// <summary>Kept in memory; Save writes them all to one file that the next run reads back.</summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, int> prefs;

		static string FilePath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.Create), "unity-stand-in", "PlayerPrefs.txt");

		static Dictionary<string, int> Prefs
		{
			get
			{
				if (prefs != null) return prefs;
				prefs = new Dictionary<string, int>();
				if (File.Exists(FilePath))
					foreach (string line in File.ReadAllLines(FilePath))
					{
						int cut = line.LastIndexOf('=');
						if (cut > 0 && int.TryParse(line.Substring(cut + 1), out int v)) prefs[line.Substring(0, cut)] = v;
					}
				return prefs;
			}
		}

		public static bool HasKey(string key) => Prefs.ContainsKey(key);
		public static int GetInt(string key) => Prefs.TryGetValue(key, out int v) ? v : 0;
		public static void SetInt(string key, int value) { Prefs[key] = value; }
		public static void DeleteAll() { prefs = new Dictionary<string, int>(); }

		public static void Save()
		{
			Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, int> kv in Prefs) lines.Add(kv.Key + "=" + kv.Value);
			File.WriteAllLines(FilePath, lines);
		}
	}
}

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public string name { get; internal set; }
	}

	public static class SceneManager
	{
		public static Scene GetActiveScene() => new Scene { name = EngineLoop.activeScene };

		/// <summary>Takes effect at the end of the frame.</summary>
		public static void LoadScene(string sceneName) { EngineLoop.pendingScene = sceneName; }
	}
}

namespace UnityEngine.EventSystems
{
	// Only named by `using` in src/.
	internal static class Namespace { }
}

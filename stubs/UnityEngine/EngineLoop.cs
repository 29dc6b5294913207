// Stand-in for the Unity engine's player loop: not engine API. A host (the example, a test) builds a
// scene's objects in code and calls Frame to run them frame by frame, in the engine's order
// (shared/engine.md, "Frame loop").
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>A component that the engine moves on in time each frame (animation, sound, paths).</summary>
	internal interface IFrameTimed
	{
		void Advance();
	}

	public static class EngineLoop
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Component> components = new List<Component>();
		static readonly List<Object> pendingDestroy = new List<Object>();
		static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
		internal static string pendingScene;
		internal static string activeScene = "";
		internal static int frameCount;

		/// <summary>Builds the scene whose name it is given, after a LoadScene.</summary>
		public static Action<string> SceneBuilder;

		public static bool QuitRequested { get; internal set; }

		public static void Frame(float deltaTime)
		{
			frameCount++;
			Time.unscaledDeltaTime = deltaTime;
			Time.deltaTime = deltaTime * Time.timeScale;
			Input.BeginFrame();
			bool startedAny = true;
			while (startedAny)
			{
				startedAny = false;
				foreach (Component c in components.ToArray())
					if (c is MonoBehaviour b && !b.started && b.awoken && Live(b))
					{
						b.started = true;
						startedAny = true;
						Send(b, "Start");
					}
			}
			Each("Update");
			foreach (Component c in components.ToArray())
				if (c is IFrameTimed timed && c && c.gameObject.activeInHierarchy) timed.Advance();
			Each("LateUpdate");
			// Each started, live script on a live camera's object gets OnRenderImage with two
			// newly made RenderTextures, not the camera's rendered image and its destination as in
			// Unity.
			foreach (Component c in components.ToArray())
				if (c is Camera cam && Live(cam))
					foreach (Component fx in cam.gameObject.components.ToArray())
						if (fx is MonoBehaviour b && b.started && Live(b)) Send(b, "OnRenderImage", new RenderTexture(), new RenderTexture());
			EndOfFrame();
		}

		/// <summary>Destroys everything, clears shader globals, input and time, names the active scene.</summary>
		public static void Reset(string sceneName)
		{
			foreach (GameObject go in objects) go.destroyed = true;
			foreach (Component c in components) c.destroyed = true;
			objects.Clear();
			components.Clear();
			pendingDestroy.Clear();
			pendingScene = null;
			activeScene = sceneName;
			QuitRequested = false;
			Shader.globals.Clear();
			Input.Clear();
			Time.deltaTime = Time.unscaledDeltaTime = 0;
			Time.timeScale = 1;
		}

		public static void Focus(bool focus)
		{
			foreach (Component c in components.ToArray())
				if (c is MonoBehaviour b && c) Send(b, "OnApplicationFocus", focus);
		}

		static bool Live(Behaviour b) => b && b.enabled && b.gameObject.activeInHierarchy;

		static void Each(string message)
		{
			foreach (Component c in components.ToArray())
				if (c is MonoBehaviour b && b.started && Live(b)) Send(b, message);
		}

		internal static void Awake(Component c)
		{
			if (c.awoken) return;
			c.awoken = true;
			if (c is MonoBehaviour b) Send(b, "Awake");
		}

		internal static void AwakeTree(Transform t)
		{
			if (!t.gameObject.activeInHierarchy) return;
			foreach (Component c in t.gameObject.components.ToArray()) Awake(c);
			foreach (Transform child in t.children.ToArray()) AwakeTree(child);
		}

		/// <summary>Runs a message found by name, public or not, declared or inherited; logs what it throws.</summary>
		static void Send(MonoBehaviour target, string message, params object[] args)
		{
			Type type = target.GetType();
			if (!messages.TryGetValue((type, message), out MethodInfo method))
			{
				for (Type t = type; t != null && method == null; t = t.BaseType)
					method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Array.ConvertAll(args, a => a.GetType()), null);
				messages[(type, message)] = method;
			}
			if (method == null) return;
			try
			{
				method.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				Console.WriteLine(e.InnerException);
			}
		}

		internal static void QueueDestroy(Object obj) { if (!pendingDestroy.Contains(obj)) pendingDestroy.Add(obj); }

		static void EndOfFrame()
		{
			while (pendingDestroy.Count > 0)
			{
				Object obj = pendingDestroy[0];
				pendingDestroy.RemoveAt(0);
				if (obj is GameObject go) DestroyTree(go, true);
				else if (obj is Component c && c) DestroyComponent(c);
			}
			if (pendingScene != null)
			{
				string scene = pendingScene;
				pendingScene = null;
				foreach (GameObject go in objects.ToArray())
					if (go && go.transform.parent == null && !go.keepOnLoad) DestroyTree(go, true);
				activeScene = scene;
				SceneBuilder?.Invoke(scene);
			}
		}

		static void DestroyComponent(Component c)
		{
			if (c is MonoBehaviour b && b.awoken) Send(b, "OnDestroy");
			c.destroyed = true;
			c.gameObject.components.Remove(c);
			components.Remove(c);
		}

		static void DestroyTree(GameObject go, bool detach)
		{
			if (!go) return;
			foreach (Transform child in go.transform.children.ToArray()) DestroyTree(child.gameObject, false);
			foreach (Component c in go.components.ToArray())
				if (c is MonoBehaviour b && b.awoken && c) Send(b, "OnDestroy");
			if (detach) go.transform.parent?.children.Remove(go.transform);
			foreach (Component c in go.components) { c.destroyed = true; components.Remove(c); }
			go.destroyed = true;
			objects.Remove(go);
		}

		/// <summary>A deep copy of the object and its children; each component a shallow copy bound to its clone.</summary>
		internal static GameObject Clone(GameObject original)
		{
			GameObject clone = CloneTree(original, null);
			clone.name = original.name + "(Clone)";
			AwakeTree(clone.transform);
			return clone;
		}

		static GameObject CloneTree(GameObject original, Transform parent)
		{
			GameObject clone = new GameObject(original.name) { layer = original.layer, tag = original.tag };
			clone.SetActive(false);
			Transform from = original.transform, to = clone.transform;
			if (parent != null) { to.parent = parent; }
			to.localPosition = from.localPosition;
			to.localRotation = from.localRotation;
			to.localScale = from.localScale;
			for (int i = 1; i < original.components.Count; i++)
			{
				Component c = (Component)original.components[i].ShallowCopy();
				c.awoken = false;
				if (c is MonoBehaviour b) b.started = false;
				(c as ICloneBound)?.Rebind();
				c.gameObject = clone;
				clone.components.Add(c);
				components.Add(c);
			}
			foreach (Transform child in from.children) CloneTree(child.gameObject, to);
			clone.SetActiveSilently(original.activeSelf);
			return clone;
		}
	}

	/// <summary>A component whose own state must not be shared with the original it was cloned from.</summary>
	internal interface ICloneBound
	{
		void Rebind();
	}
}

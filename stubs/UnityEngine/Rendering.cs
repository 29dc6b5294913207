// Stand-in for the Unity engine's drawing types (Renderer, Material, Shader, Camera, Light, TextMesh,
// ParticleSystem, ...): not Unity itself. No pixel is drawn; each keeps the state that src/ reads back.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Texture : Object { }

	public class RenderTexture : Texture { }

	public class Material : Object
	{
		readonly Dictionary<string, object> values = new Dictionary<string, object>();

		public Material() { }
		public Material(Material source) { name = source.name; values = new Dictionary<string, object>(source.values); }

		T Get<T>(string key, T fallback) => values.TryGetValue(key, out object v) && v is T t ? t : fallback;
		public void SetColor(string key, Color value) { values[key] = value; }
		public Color GetColor(string key) => Get(key, new Color(0, 0, 0, 0));
		public void SetFloat(string key, float value) { values[key] = value; }
		public float GetFloat(string key) => Get(key, 0f);
		public void SetInt(string key, int value) { values[key] = value; }
		public int GetInt(string key) => Get(key, 0);
		public void SetTexture(string key, Texture value) { values[key] = value; }
		public Texture GetTexture(string key) => Get<Texture>(key, null);
		public void SetTextureOffset(string key, Vector2 value) { values[key + "_ST"] = value; }
		public Vector2 GetTextureOffset(string key) => Get(key + "_ST", Vector2.zero);
	}

	public class Renderer : Component, ICloneBound
	{
		Material[] shared = { new Material() };
		Material[] own;
		public bool enabled { get; set; } = true;

		public Material sharedMaterial { get => shared[0]; set { shared = new[] { value }; own = null; } }

		/// <summary>This renderer's own instances, made from the shared materials on first use.</summary>
		public Material[] materials
		{
			get
			{
				if (own == null) own = System.Array.ConvertAll(shared, m => new Material(m));
				return (Material[])own.Clone();
			}
		}

		public Material material { get => materials[0]; set { own = new[] { value }; } }

		/// <summary>The transform's world box; a text's height is its line count times its character size.</summary>
		public Bounds bounds
		{
			get
			{
				Vector3 size = transform.lossyScale;
				TextMesh text = GetComponent<TextMesh>();
				if (text != null) size.y = (text.text ?? "").Split('\n').Length * text.characterSize * size.y;
				return new Bounds(transform.position, size);
			}
		}

		void ICloneBound.Rebind() { if (own != null) own = System.Array.ConvertAll(own, m => new Material(m)); }
	}

	public class MeshRenderer : Renderer { }

	public static class Shader
	{
		internal static readonly Dictionary<string, object> globals = new Dictionary<string, object>();

		static T Get<T>(string key) => globals.TryGetValue(key, out object v) && v is T t ? t : default(T);
		public static void SetGlobalColor(string key, Color value) { globals[key] = value; }
		public static Color GetGlobalColor(string key) => Get<Color>(key);
		public static void SetGlobalFloat(string key, float value) { globals[key] = value; }
		public static float GetGlobalFloat(string key) => Get<float>(key);
		public static void SetGlobalInt(string key, int value) { globals[key] = value; }
		public static int GetGlobalInt(string key) => Get<int>(key);
		public static void SetGlobalTexture(string key, Texture value) { globals[key] = value; }
		public static Texture GetGlobalTexture(string key) => Get<Texture>(key);
		public static void SetGlobalVector(string key, Vector4 value) { globals[key] = value; }
		public static Vector4 GetGlobalVector(string key) => Get<Vector4>(key);
		/// <summary>The first set fixes the array's size; later sets fill it from the start.</summary>
		public static void SetGlobalVectorArray(string key, Vector4[] values)
		{
			if (globals.TryGetValue(key, out object old) && old is Vector4[] array) System.Array.Copy(values, array, System.Math.Min(values.Length, array.Length));
			else globals[key] = (Vector4[])values.Clone();
		}
		public static Vector4[] GetGlobalVectorArray(string key) => (Vector4[])Get<Vector4[]>(key)?.Clone();
	}

	public static class Graphics
	{
		/// <summary>
		/// Empty body: unlike Unity, which draws source into dest through the material's shader,
		/// nothing is copied and dest keeps what it held.
		/// </summary>
		public static void Blit(Texture source, RenderTexture dest, Material mat) { }
	}

	public enum CameraClearFlags { Skybox = 1, SolidColor = 2 }

	public enum DepthTextureMode { None = 0, Depth = 1 }

	public class Camera : Behaviour
	{
		public float fieldOfView = 60;
		public float nearClipPlane = 0.3f;
		public Color backgroundColor;
		public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
		public DepthTextureMode depthTextureMode;

		/// <summary>The first enabled camera whose object is tagged "MainCamera".</summary>
		public static Camera main
		{
			get
			{
				foreach (Component c in EngineLoop.components)
					if (c is Camera cam && cam && cam.enabled && cam.gameObject.tag == "MainCamera" && cam.gameObject.activeInHierarchy) return cam;
				return null;
			}
		}

		public void ResetFieldOfView() { fieldOfView = 60; }
	}

	public class Light : Behaviour
	{
		public float range = 10;
		public float spotAngle = 30;
		public float intensity = 1;
		public Color color = Color.white;
	}

	public class TextMesh : Component
	{
		public string text = "";
		public Color color = Color.white;
		public float characterSize = 1;
	}

	public class TextAsset : Object
	{
		public TextAsset(string text) { this.text = text; }
		public string text { get; }
	}

	public class ParticleSystem : Component
	{
		public bool isPlaying { get; private set; }
		/// <summary>
		/// withChildren is ignored: only this system's flag changes, while Unity also starts child
		/// particle systems.
		/// </summary>
		public void Play(bool withChildren = true) { isPlaying = true; }
		public void Stop(bool withChildren = true) { isPlaying = false; }
		/// <summary>
		/// Does nothing, where Unity removes every live particle.
		/// </summary>
		public void Clear(bool withChildren = true) { }
	}

	[System.AttributeUsage(System.AttributeTargets.Field)]
	public class RangeAttribute : System.Attribute
	{
		/// <summary>
		/// The bounds are dropped, unlike Unity, which keeps them in the attribute's min and max
		/// fields.
		/// </summary>
		public RangeAttribute(float min, float max) { }
	}
}

// Test host: builds a scene's objects in code and wires their fields as the game's scenes do, then
// runs frames on the engine stand-in at 1/30 s.
using System;
using Pathfinding;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Holds one scene at a time in static fields, which is why the assembly turns off parallel tests.
/// </summary>
static class Scene
{
	/// <summary>
	/// One frame is 1/30 s, so 30 frames make one second and play one of the one-second test clips
	/// through.
	/// </summary>
	public const float Dt = 1f / 30;
	/// <summary>
	/// The prefs folder is unique per test process under the temp folder.
	/// </summary>
	public static readonly string Prefs = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "game-tests-" + Environment.ProcessId);
	public static World World;
	public static Camera Camera;
	public static InputManager Input;
	/// <summary>
	/// Null until a scene load is requested, then the requested scene's name, as stored by the
	/// builder set in Start.
	/// </summary>
	public static string Loaded;

	/// <summary>
	/// Replaced on each Start, so it only holds the console output of the current test.
	/// </summary>
	public static System.IO.StringWriter Log;

	/// <summary>
	/// Sets the prefs folder before any prefs are read.
	/// </summary>
	static Scene() { Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Prefs); }

	/// <summary>A new scene: main camera with its effects, InputManager and World, in that order.</summary>
	public static World Start(string name)
	{
		// The order matters. The engine is reset first, then the console, prefs, random seed and
		// load record are cleared, so each test starts alike. Seed 7 makes random picks repeat
		// from run to run.
		EngineLoop.Reset(name);
		Console.SetOut(Log = new System.IO.StringWriter());
		PlayerPrefs.DeleteAll();
		UnityEngine.Random.InitState(7);
		Loaded = null;
		EngineLoop.SceneBuilder = scene => Loaded = scene;
		return Build();
	}

	/// <summary>Main camera with its effects, InputManager and World, as every scene starts.</summary>
	public static World Build()
	{
		// Also called by SceneBuilder callbacks to rebuild a scene after World.ChangeScene.
		World = Program.BuildWorld();
		Camera = Camera.main;
		Input = World.INPUT;
		return World;
	}

	public static void Run(int frames) { for (int i = 0; i < frames; i++) EngineLoop.Frame(Dt); }

	/// <summary>Runs frames until the condition holds; false when it never does.</summary>
	public static bool Until(Func<bool> done, int max = 3000)
	{
		// The condition is checked before each frame and once after the last. A max of 0 therefore
		// checks once without running a frame.
		for (int i = 0; i < max; i++)
		{
			if (done()) return true;
			EngineLoop.Frame(Dt);
		}
		return done();
	}

	/// <summary>Runs until the player is up and the scene's fade-in has handed over to the game.</summary>
	public static bool Ready() => Until(() => World.GameStatus == "GAME" && World.PlayerScr.Anim != "Wake", 150);

	/// <summary>The key is down for one frame.</summary>
	public static void Tap(KeyCode key)
	{
		// The key is released after the frame, so the next frame already sees it up.
		UnityEngine.Input.Press(key);
		EngineLoop.Frame(Dt);
		UnityEngine.Input.Release(key);
	}

	public static T Add<T>(string name, Vector3 at, Transform parent = null) where T : Component
	{
		GameObject go = new GameObject(name);
		// The parent is set before the position, so the position is in world space.
		if (parent) go.transform.parent = parent;
		go.transform.position = at;
		// A GameObject already has a Transform and cannot take a second one, so Transform requests
		// return the existing one.
		return typeof(T) == typeof(Transform) ? (T)(Component)go.transform : go.AddComponent<T>();
	}

	/// <summary>
	/// Layer 8 unless given, the layer a closed door's leaf is expected on.
	/// </summary>
	public static BoxCollider Box(string name, Vector3 at, Vector3 size, int layer = 8)
	{
		BoxCollider box = Add<BoxCollider>(name, at);
		box.transform.localScale = size;
		box.gameObject.layer = layer;
		return box;
	}

	/// <summary>
	/// Centre -0.5 and height 1 put the top at y = 0.
	/// </summary>
	public static BoxCollider Floor() => Box("Floor", new Vector3(0, -0.5f, 0), new Vector3(60, 1, 60));

	/// <summary>Step curves: "0" and "1" hold, "01" and "10" switch half way.</summary>
	static AnimationCurve Curve(string shape) => shape.Length == 1
		? AnimationCurve.Linear(0, shape[0] - '0', 1, shape[0] - '0')
		: new AnimationCurve(new Keyframe(0, shape[0] - '0'), new Keyframe(0.5f, shape[0] - '0'), new Keyframe(0.51f, shape[1] - '0'), new Keyframe(1, shape[1] - '0'));

	/// <summary>One-second clips; each "name path=shape ..." drives those markers' scale.</summary>
	public static Animation Anim(GameObject go, params string[] clips)
	{
		Animation anim = go.AddComponent<Animation>();
		foreach (string spec in clips)
		{
			string[] parts = spec.Split(' ');
			AnimationClip clip = new AnimationClip { name = parts[0] };
			for (int i = 1; i < parts.Length; i++)
			{
				string[] curve = parts[i].Split('=');
				// A "Fire" part has no "=" shape, so it gets a fixed pulse (1 from 0.31 s to 0.7
				// s). That test comes first, so curve[1] is never read for it.
				clip.SetCurve(curve[0], typeof(Transform), "localScale.x", curve[0] == "Fire" ? new AnimationCurve(new Keyframe(0.3f, 0), new Keyframe(0.31f, 1), new Keyframe(0.7f, 1), new Keyframe(0.71f, 0)) : Curve(curve[1]));
			}
			anim.AddClip(clip, clip.name);
		}
		return anim;
	}

	public static GameInteract Interact(string name, Vector3 at, Transform cameraView = null)
	{
		GameInteract i = Add<GameInteract>(name, at);
		i.World = World;
		i.CameraView = cameraView;
		return i;
	}

	public static GamePlayer Player(Vector3 at)
	{
		GameObject go = new GameObject("Player");
		go.transform.position = at;
		GamePlayer p = go.AddComponent<GamePlayer>();
		p.World = World;
		// The camera parent and the main camera are both the scene camera. A GameCamera is added
		// to it on each call and tied to this player.
		p.m_Renderer = go.AddComponent<MeshRenderer>();
		p.m_Animation = Anim(go, "Wake", "Idle", "Walk", "Run", "Thrown", "Fire");
		p.FireParticles = go.AddComponent<ParticleSystem>();
		p.ColliderRadius = 0.25f;
		p.CameraParent = p.CameraMain = Camera.transform;
		p.ItemReparent = new GameObject("Hand").transform;
		p.ItemReparent.parent = go.transform;
		GameCamera gc = Camera.gameObject.AddComponent<GameCamera>();
		gc.World = World;
		gc.m_Camera = Camera;
		gc.PlayerScr = p;
		gc.PlayerTra = go.transform;
		gc.PlayerHeadOffset = new Vector3(0, 1.5f, 0);
		p.m_Camera = gc;
		World.PlayerScr = p;
		World.PlayerTra = go.transform;
		// The player is the only transform given to doors for detection.
		World.DoorDetect = new[] { go.transform };
		return p;
	}

	/// <summary>A level with a floor, the player and Santa standing by, his bag and gas area far off.</summary>
	public static GamePlayer Level(string name, Vector3 player, Vector3 santa)
	{
		Start(name);
		Floor();
		GamePlayer p = Player(player);
		// Santa is built with his script disabled, so he only stands by.
		Santa(santa, new Vector3(-20, 0, -20), GasAreas(new Vector3(-25, 0, -25)), false);
		return p;
	}

	/// <summary>Gas areas under one parent, each with three pour points, a bag point and a toss point.</summary>
	public static Transform GasAreas(params Vector3[] at)
	{
		Transform parent = new GameObject("Gas Areas").transform;
		for (int a = 0; a < at.Length; a++)
		{
			GameGasArea area = Add<GameGasArea>("Gas Area " + a, at[a], parent);
			area.World = World;
			// Three pour points per area, at offsets (-1, 0, 1), (0, 0, 1) and (1, 0, 1).
			for (int i = 0; i < 3; i++) Add<Transform>("Point " + i, at[a] + new Vector3(i - 1, 0, 1), area.transform);
			area.PointTossFire = new Vector3(-2, 0, 90);
			// The fire's particles, collider, obstacle and cut sit on a separate object at the
			// area's spot, not under the area.
			area.m_Particles = Add<ParticleSystem>("Fire " + a, at[a]);
			area.m_Collision = area.m_Particles.gameObject.AddComponent<BoxCollider>();
			area.m_Collision.transform.localScale = new Vector3(3, 1, 3);
			area.m_Obstacle = area.m_Particles.gameObject.AddComponent<NavMeshObstacle>();
			area.m_Cut = area.m_Particles.gameObject.AddComponent<NavmeshCut>();
		}
		World.GasArea = parent;
		return parent;
	}

	/// <summary>Santa with his markers and clips, the bag, the gas can and the puddles; active or standing by.</summary>
	public static GameSanta Santa(Vector3 at, Vector3 bagAt, Transform gasAreas, bool active = true)
	{
		GameObject bag = new GameObject("Bag");
		bag.transform.position = bagAt;
		bag.transform.localScale = Vector3.one * 0.3f;
		World.BagTra = bag.transform;
		World.BagRnd = bag.AddComponent<MeshRenderer>();
		World.BagCol = bag.AddComponent<BoxCollider>();
		World.BagCut = bag.AddComponent<NavmeshCut>();
		World.BagAni = Anim(bag, "Bag-Start", "Bag-Down", "Gas-StartBag", "Gas-Done", "Interact", "InteractDone");
		World.GasRnd = Add<MeshRenderer>("Gas Can", bagAt);
		World.GasTra = World.GasRnd.transform;
		World.DropGas = new GameObject("Drop Gas");
		World.DropGasParent = new GameObject("Drop Gas Parent").transform;

		GameObject go = new GameObject("Santa");
		go.transform.position = at;
		GameSanta s = go.AddComponent<GameSanta>();
		s.enabled = active;
		s.World = World;
		s.GasAreaParent = gasAreas;
		s.Seek = go.AddComponent<Seeker>();
		s.m_Light = Add<Light>("Santa Light", at + Vector3.up, go.transform);
		s.TransformMove = Add<Transform>("Move", at + new Vector3(0, 0, 0.1f), go.transform);
		s.TransformBagVisible = Add<Transform>("BagVisible", at, go.transform);
		s.TransformGasVisible = Add<Transform>("GasVisible", at, go.transform);
		s.TransformGasEmit = Add<Transform>("GasEmit", at, go.transform);
		s.TransformFire = Add<Transform>("Fire", at, go.transform);
		// The fire marker starts at scale zero.
		s.TransformFire.localScale = Vector3.zero;
		s.TransformFireMatch = Add<Transform>("FireMatch", at, go.transform);
		s.m_RendererBag = Add<MeshRenderer>("Bag In Hand", at, go.transform);
		s.m_RendererGas = Add<MeshRenderer>("Gas In Hand", at, go.transform);
		s.FireLight = new GameObject("Fire Light");
		s.FireLight.AddComponent<Light>();
		s.GasParticles = Add<ParticleSystem>("Gas Particles", at);
		string[] clips = {
			"Reg-Idle", "Reg-WalkStart", "Reg-WalkLoop", "Reg-WalkStop", "Reg-RunStart", "Reg-RunLoop", "Reg-RunStop", "Reg-Inspect", "Reg-Throw",
			"Bag-Start BagVisible=01", "Bag-Idle BagVisible=1", "Bag-WalkStart BagVisible=1", "Bag-WalkLoop BagVisible=1", "Bag-WalkStop BagVisible=1",
			"Bag-Fire BagVisible=1 Fire", "Bag-Door BagVisible=1", "Bag-Down BagVisible=10",
			"Gas-StartReg GasVisible=01", "Gas-StartBag GasVisible=01", "Gas-Idle GasVisible=1", "Gas-WalkStart GasVisible=1", "Gas-WalkLoop GasVisible=1",
			"Gas-WalkStop GasVisible=1", "Gas-Done BagVisible=01 GasVisible=10" };
		// Appends 0 curves for any marker a clip leaves out, so every clip drives both markers.
		// For example, "Reg-Idle" gains both, "Bag-Idle BagVisible=1" gains GasVisible=0, and
		// "Gas-Done" is left as it is.
		for (int i = 0; i < clips.Length; i++)
			if (!clips[i].Contains("Visible")) clips[i] += " BagVisible=0 GasVisible=0";
			else if (!clips[i].Contains("GasVisible")) clips[i] += " GasVisible=0";
			else if (!clips[i].Contains("BagVisible")) clips[i] += " BagVisible=0";
		s.m_Animation = Anim(go, clips);
		World.SantaScr = s;
		World.SantaTra = go.transform;
		return s;
	}

	public static GameKid Kid(Vector3 at, params Vector3[] areas)
	{
		// Each call replaces World.ExploreArea with a new parent holding only the given areas.
		World.ExploreArea = new GameObject("Explore Areas").transform;
		foreach (Vector3 a in areas) Add<GameExploreArea>("Explore Area", a, World.ExploreArea).World = World;
		GameObject go = new GameObject("Kid");
		go.transform.position = at;
		GameKid k = go.AddComponent<GameKid>();
		k.World = World;
		k.Seek = go.AddComponent<Seeker>();
		k.m_Light = Add<Light>("Kid Light", at + Vector3.up, go.transform);
		k.TransformMove = Add<Transform>("Move", at + new Vector3(0, 0, 0.1f), go.transform);
		k.m_Animation = Anim(go, "Idle", "WalkStart", "WalkLoop", "WalkStop", "RunStart", "RunLoop", "RunStop", "Inspect", "Find", "Tattle");
		return k;
	}

	/// <summary>The house's transition with its interactables spread along x = 30 .. 54.</summary>
	public static HouseTransition House()
	{
		HouseTransition h = Add<HouseTransition>("House Transition", Vector3.zero);
		h.World = World;
		h.TransitionRenderer = h.gameObject.AddComponent<MeshRenderer>();
		// Interactables are 3 apart along x = 30 to 54, well away from the spots tests use for the
		// player.
		h.InteractTree = Interact("Tree", new Vector3(30, 0, 0), new GameObject("Tree View").transform);
		h.InteractBasement = Interact("Basement", new Vector3(33, 0, 0));
		h.InteractRopes = Interact("Ropes", new Vector3(36, 0, 0));
		h.InteractHatchL = Interact("HatchL", new Vector3(39, 0, 0));
		h.InteractHatchR = Interact("HatchR", new Vector3(42, 0, 0));
		h.InteractParents = Interact("Parents", new Vector3(45, 0, 0));
		h.InteractDigClose = Interact("DigClose", new Vector3(48, 0, 0));
		h.InteractDigOpen = Interact("DigOpen", new Vector3(51, 0, 0), new GameObject("Dig View").transform);
		h.RenderRopes = h.InteractRopes.gameObject.AddComponent<MeshRenderer>();
		h.RenderDigClose = h.InteractDigClose.gameObject.AddComponent<MeshRenderer>();
		h.RenderDigOpen = h.InteractDigOpen.gameObject.AddComponent<MeshRenderer>();
		h.HatchL = h.InteractHatchL.transform;
		h.HatchR = h.InteractHatchR.transform;
		return h;
	}

	/// <summary>An item the player can take from an interactable.</summary>
	public static Transform Item(string name, GameInteract from)
	{
		// The item starts at the interactable's position, which is where a swap later puts it
		// back. The interactable's CameraView is replaced.
		Transform item = Add<MeshRenderer>(name, from.transform.position).transform;
		from.Item = item;
		from.CameraView = new GameObject(name + " View").transform;
		return item;
	}
}

/*
 * Drives one scene's shared rendering and timing state. It pushes fog, color, gradient,
 * player-light and fire-light values into global shader properties, and gives other scripts
 * clamped frame deltas, an AI speed and a GameStatus string. Start runs ShaderInit, finds or
 * creates the GameDataTransfer object, applies the saved quality level and caches the gas-area
 * children. Update derives the per-frame deltas, pauses AI time during interaction, a transition
 * or the player's "Wake" animation, and runs a delayed scene change. LateUpdate then re-uploads
 * the moving player light and the flickering fire lights.
 */
using UnityEngine;

[System.Serializable]
public class World : MonoBehaviour
{
	public InputManager INPUT;

	public bool VR;

	public GameDataTransfer DataTransfer;

	public string ChangeScene;

	public int ChangeSceneNow;

	public float VolumeBGM;

	public float VolumeSFX;

	public Color WorldColor;

	public Color WorldColorBase;

	private float WorldColorAlpha;

	public Color WorldColorGlowFog;

	public Color WorldFog;

	public float WorldFogNear;

	public float WorldFogFar;

	public float WorldHeight;

	public float WorldBelow;

	public float WorldPixelV;

	public float WorldPixelP;

	public bool WorldFar;

	public bool WorldLight;

	public Transform LightPlayerTransform;

	public Vector4 LightPlayerPosition;

	public Color LightPlayerColor;

	public Transform GasArea;

	private GameGasArea[] GasAreaScript;

	public Color LightFireColor;

	public float LightFireFlicker;

	public float LightFireSpeed;

	private Vector4[] LightFirePosition;

	private float[] LightFireTime;

	public Texture GradientDistance;

	public Texture GradientHeight;

	public GameClues Clues;

	public GamePlayer PlayerScr;

	public Transform PlayerTra;

	public GameSanta SantaScr;

	public Transform SantaTra;

	public Renderer BagRnd;

	public Transform BagTra;

	public Animation BagAni;

	public string BagAniPlay;

	public Collider BagCol;

	public Pathfinding.NavmeshCut BagCut;

	public Renderer GasRnd;

	public Transform GasTra;

	public GameObject DropGas;

	public Transform DropGasParent;

	public float DropGasOffset;

	public Vector2 DropGasScale;

	public float DropGasSpeed;

	public Transform ExploreArea;

	public Transform InsideArea;

	public Renderer Roof;

	public Renderer Ceiling;

	public ParticleSystem SnowPfx;

	public Transform SnowTra;

	public float SnowRadius;

	public float BalloonOffset;

	public Transform[] DoorDetect;

	public Transform FinishPoint;

	/// <summary>
	/// Shown code sets or tests "GAME", "INTERACT" and "TRANSITION"; Update never sets TRANSITION
	/// itself, it only reacts to it.
	/// </summary>
	public string GameStatus;

	public GameInteract Interact;

	public float DeltaTime;

	public float DeltaTimeUnscaled;

	/// <summary>
	/// Per-frame step for AI: DeltaTime normally, zero while AI is paused, or five times DeltaTime
	/// while M is held.
	/// </summary>
	public float DeltaTimeAI;

	public float SpeedAI;

	private bool AllowFindInLight;

	/// <summary>
	/// These are only defaults; Unity overwrites serialized fields with the scene's saved values
	/// after construction.
	/// </summary>
	public World()
	{
		VolumeBGM = 1f;
		VolumeSFX = 1f;
		WorldColor = Color.black;
		WorldColorBase = Color.black;
		WorldColorGlowFog = new Color(0f, 0f, 0f, 0f);
		WorldFog = new Color(0f, 0f, 0f, 0f);
		WorldFogNear = 1f;
		WorldFogFar = 5f;
		WorldHeight = 1f;
		WorldBelow = -1f;
		WorldPixelV = 1f;
		WorldPixelP = 1f;
		WorldLight = true;
		LightPlayerPosition = new Vector4(0f, 0f, 0f, 2f);
		LightPlayerColor = Color.white;
		LightFireColor = Color.red;
		LightFireFlicker = 0.9f;
		LightFireSpeed = 5f;
		LightFireTime = new float[0];
		DropGasOffset = 0.01f;
		DropGasScale = new Vector2(0.25f, 0.5f);
		DropGasSpeed = 8f;
		SnowRadius = 1f;
		BalloonOffset = 0.25f;
		DoorDetect = new Transform[1];
		AllowFindInLight = true;
	}

	public virtual void ShaderInit()
	{
		Shader.SetGlobalColor("_WorldColor", WorldColor);
		Shader.SetGlobalColor("_WorldColorBase", WorldColorBase);
		Shader.SetGlobalColor("_WorldColorGlowFog", WorldColorGlowFog);
		Shader.SetGlobalColor("_WorldFog", WorldFog);
		Shader.SetGlobalFloat("_WorldFogNear", WorldFogNear);
		Shader.SetGlobalFloat("_WorldFogFar", WorldFogFar);
		Shader.SetGlobalFloat("_WorldHeight", WorldHeight);
		Shader.SetGlobalFloat("_WorldBelow", WorldBelow);
		Shader.SetGlobalFloat("_WorldPixelV", WorldPixelV);
		Shader.SetGlobalFloat("_WorldPixelP", WorldPixelP);
		if (WorldFar)
		{
			Shader.SetGlobalInt("_WorldFar", 1);
		}
		if (!WorldFar)
		{
			Shader.SetGlobalInt("_WorldFar", 0);
		}
		if (WorldLight)
		{
			Shader.SetGlobalInt("_WorldLight", 1);
		}
		if (!WorldLight)
		{
			Shader.SetGlobalInt("_WorldLight", 0);
		}
		Shader.SetGlobalTexture("_GradientW", GradientDistance);
		Shader.SetGlobalTexture("_GradientH", GradientHeight);
		Shader.SetGlobalVector("_LightPlayerPos", LightPlayerPosition);
		Shader.SetGlobalColor("_LightPlayerCol", LightPlayerColor);
		// Rebuilt on each call as nine slots: slot i holds child i's world x in x, its world z in
		// y, its LightScale (or 1 without a GameGasArea) in z, and 1 in w. Children past the ninth
		// are ignored, and unused slots stay zero.
		LightFirePosition = null;
		if (GasArea)
		{
			LightFirePosition = new Vector4[9];
			for (int i = 0; i < 9; i++)
			{
				if (i < GasArea.childCount)
				{
					LightFirePosition[i].x = GasArea.GetChild(i).position.x;
					LightFirePosition[i].y = GasArea.GetChild(i).position.z;
					LightFirePosition[i].z = 1f;
					LightFirePosition[i].w = 1f;
					GameGasArea gasArea = GasArea.GetChild(i).GetComponent<GameGasArea>();
					if (gasArea)
					{
						LightFirePosition[i].z = gasArea.LightScale;
					}
				}
				else
				{
					LightFirePosition[i] = new Vector4(0f, 0f, 0f, 0f);
				}
			}
		}
		// Without GasArea the array is still nine zero vectors, so the shader always receives a
		// nine-entry _LightFirePos here.
		if (LightFirePosition == null || LightFirePosition.Length == 0)
		{
			LightFirePosition = new Vector4[9];
			for (int i = 0; i < LightFirePosition.Length; i++)
			{
				LightFirePosition[i] = new Vector4(0f, 0f, 0f, 0f);
			}
		}
		Shader.SetGlobalVectorArray("_LightFirePos", LightFirePosition);
		Shader.SetGlobalColor("_LightFireCol", LightFireColor);
	}

	public virtual void Start()
	{
		// Makes the main camera render a depth texture for shaders that sample scene depth;
		// Camera.main must exist at this point.
		Camera.main.depthTextureMode = DepthTextureMode.Depth;
		ShaderInit();
		// An existing GameDataTransfer is reused, and its Strings, Floats and Ints are wiped only
		// when the active scene is named "=MainMenu". Without one, a fresh component is created on
		// a new object.
		DataTransfer = (GameDataTransfer)Object.FindObjectOfType(typeof(GameDataTransfer));
		if (!DataTransfer)
		{
			GameObject transferObject = new GameObject();
			transferObject.name = "Data Transfer";
			DataTransfer = transferObject.AddComponent<GameDataTransfer>();
		}
		else if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "=MainMenu")
		{
			DataTransfer.Strings.Clear();
			DataTransfer.Floats.Clear();
			DataTransfer.Ints.Clear();
		}
		// Quality defaults to 1 (the basic effects) when nothing has been saved.
		int qualityUse = 1;
		if (PlayerPrefs.HasKey("Quality"))
		{
			qualityUse = PlayerPrefs.GetInt("Quality");
		}
		UpdateQuality(qualityUse);
		WorldColorAlpha = WorldColor.a;
		// Replaces ShaderInit's nine-slot array with one entry per gas-area child, which
		// LateUpdate uploads from then on. Each fire gets a random starting phase in [0,2), so the
		// flickers run out of step.
		if (GasArea)
		{
			LightFirePosition = new Vector4[GasArea.childCount];
			GasAreaScript = new GameGasArea[GasArea.childCount];
			LightFireTime = new float[GasArea.childCount];
			for (int i = 0; i < GasArea.childCount; i++)
			{
				GasAreaScript[i] = GasArea.GetChild(i).GetComponent<GameGasArea>();
				LightFirePosition[i].x = GasArea.GetChild(i).position.x;
				LightFirePosition[i].y = GasArea.GetChild(i).position.z;
				LightFirePosition[i].z = 1f;
				LightFirePosition[i].w = 1f;
				if (GasAreaScript[i])
				{
					LightFirePosition[i].z = GasAreaScript[i].LightScale;
				}
				LightFireTime[i] = Random.value * 2f;
			}
		}
		else
		{
			LightFirePosition = null;
			GasAreaScript = null;
			LightFireTime = null;
		}
		// The frame rate stays capped at 30 while this object lives; OnDestroy lifts the cap.
		GameStatus = "GAME";
		Application.targetFrameRate = 30;
	}

	public virtual void Update()
	{
		// Both deltas are clamped to 1/30 s to match the frame cap, so a 0.1 s hitch advances the
		// game by only 0.0333 s.
		DeltaTime = Mathf.Clamp(Time.deltaTime, 0f, 0.033333335f);
		DeltaTimeUnscaled = Mathf.Clamp(Time.unscaledDeltaTime, 0f, 0.033333335f);
		DeltaTimeAI = DeltaTime;
		if (WorldLight)
		{
			Shader.SetGlobalInt("_WorldLight", 1);
		}
		if (!WorldLight)
		{
			Shader.SetGlobalInt("_WorldLight", 0);
		}
		// Time scale is forced back to 1 every frame, so SpeedAI starts each frame at 1.
		Time.timeScale = 1f;
		SpeedAI = Time.timeScale;
		// Any non-null Interact pauses AI, and once it clears, an INTERACT status drops back to
		// GAME. TRANSITION and the player's Wake animation pause AI the same way without changing
		// the status.
		if (Interact)
		{
			GameStatus = "INTERACT";
			SpeedAI = 0f;
			DeltaTimeAI = 0f;
		}
		else if (GameStatus == "INTERACT")
		{
			GameStatus = "GAME";
		}
		if (GameStatus == "TRANSITION")
		{
			SpeedAI = 0f;
			DeltaTimeAI = 0f;
		}
		if (PlayerScr && PlayerScr.Anim == "Wake")
		{
			SpeedAI = 0f;
			DeltaTimeAI = 0f;
		}
		// Escape from any scene other than the main menu requests the main menu.
		if ((UnityEngine.SceneManagement.SceneManager.GetActiveScene().name != "=MainMenu") && Input.GetKeyDown(KeyCode.Escape))
		{
			ChangeScene = "=MainMenu";
		}
		// A non-empty ChangeScene arms a two-frame countdown before loading. If it is seen on
		// frame N, the counter is 2 on N and 1 on N+1, and the scene loads on N+2; clearing
		// ChangeScene before then cancels the load.
		if (string.IsNullOrEmpty(ChangeScene))
		{
			ChangeSceneNow = 0;
		}
		if (ChangeSceneNow > 0)
		{
			ChangeSceneNow--;
			if (ChangeSceneNow <= 0)
			{
				UnityEngine.SceneManagement.SceneManager.LoadScene(ChangeScene);
			}
		}
		else if (!string.IsNullOrEmpty(ChangeScene))
		{
			ChangeSceneNow = 2;
		}
		// M is checked last, so while held it overrides every pause above and runs AI five times
		// faster.
		if (Input.GetKey(KeyCode.M))
		{
			SpeedAI = 5f;
			DeltaTimeAI = DeltaTime * SpeedAI;
		}
		// N toggles whether PositionInLightRange can return true at all.
		if (Input.GetKeyDown(KeyCode.N))
		{
			AllowFindInLight = !AllowFindInLight;
		}
	}

	public virtual void LateUpdate()
	{
		// Only x and z follow the transform; y and w keep their inspector or constructor values.
		if (LightPlayerTransform)
		{
			LightPlayerPosition.x = LightPlayerTransform.position.x;
			LightPlayerPosition.z = LightPlayerTransform.position.z;
			Shader.SetGlobalVector("_LightPlayerPos", LightPlayerPosition);
		}
		if (LightFirePosition != null)
		{
			for (int i = 0; i < LightFirePosition.Length; i++)
			{
				// Only gas areas with a non-zero phase animate. The phase wraps in [0,2), so |t−1|
				// swings 1→0→1 with a period of 2/LightFireSpeed (0.4 s at speed 5).
				if (i < LightFireTime.Length && LightFireTime[i] != 0f && GasAreaScript[i])
				{
					LightFireTime[i] = Mathf.Repeat(LightFireTime[i] + DeltaTime * LightFireSpeed, 2f);
					LightFirePosition[i].z = GasAreaScript[i].LightScale;
					// With LightFireFlicker 0.9 and a phase of 0.5, |0.5−1| = 0.5 gives w = 0.95 ×
					// OnFireAlpha.
					LightFirePosition[i].w = Mathf.Lerp(1f, LightFireFlicker, Mathf.Abs(LightFireTime[i] - 1f)) * GasAreaScript[i].OnFireAlpha;
				}
			}
			Shader.SetGlobalVectorArray("_LightFirePos", LightFirePosition);
		}
		// WorldFar is re-sent every frame, as WorldLight is in Update, so runtime changes to those
		// flags reach shaders. The other ShaderInit values change only when ShaderInit runs again.
		if (WorldFar)
		{
			Shader.SetGlobalInt("_WorldFar", 1);
		}
		if (!WorldFar)
		{
			Shader.SetGlobalInt("_WorldFar", 0);
		}
	}

	/// <summary>
	/// Restores the shader's _WorldColor to the field, with its own alpha, after the overload below
	/// has changed it.
	/// </summary>
	public virtual void WorldColorAlphaSet()
	{
		Shader.SetGlobalColor("_WorldColor", WorldColor);
	}

	/// <summary>
	/// Overrides only the alpha that shaders see; the WorldColor field itself is left unchanged.
	/// </summary>
	public virtual void WorldColorAlphaSet(float Value)
	{
		Color worldColor = WorldColor;
		worldColor.a = Value;
		Shader.SetGlobalColor("_WorldColor", worldColor);
	}

	public virtual void OnDestroy()
	{
		// -1 returns the frame rate to the platform default.
		Application.targetFrameRate = -1;
	}

	/// <summary>
	/// Layers 8 and 10, mask 256 | 1024 = 1280.
	/// </summary>
	public virtual int GetLayerMaskLevelEntities()
	{
		return (1 << 8) | (1 << 10);
	}

	public virtual int GetLayerMaskLevel()
	{
		return 1 << 8;
	}

	/// <summary>
	/// Layers 8 and 9 (mask 768); PositionInLightRange uses it for its line-of-sight rays.
	/// </summary>
	public virtual int GetLayerMaskLook()
	{
		return (1 << 8) | (1 << 9);
	}

	/// <summary>
	/// True only when finding is allowed, Pos is within 75% of the light's range and within 0.4 ×
	/// spotAngle of its forward axis, and nothing on the look layers lies in between. With range 10
	/// and spotAngle 60, that is at most 7.5 units and 24°. Rays are cast both ways because a
	/// raycast misses colliders it starts inside. Lit must be non-null.
	/// </summary>
	public virtual bool PositionInLightRange(Vector3 Pos, Light Lit)
	{
		bool result = false;
		if (AllowFindInLight)
		{
			Vector3 lightPosition = Lit.transform.position;
			if (!(Vector3.Distance(lightPosition, Pos) > Lit.range * 0.75f) && !(Vector3.Angle(Lit.transform.forward, (Pos - lightPosition).normalized) > Lit.spotAngle * 0.4f) && !Physics.Raycast(lightPosition, Pos - lightPosition, Vector3.Distance(Pos, lightPosition), GetLayerMaskLook()) && !Physics.Raycast(Pos, lightPosition - Pos, Vector3.Distance(Pos, lightPosition), GetLayerMaskLook()))
			{
				result = true;
			}
		}
		return result;
	}

	/// <summary>
	/// Level 0 turns all eight camera effects off. Level 1 enables edge detection, antialiasing,
	/// noise, analog TV and bloom, and level 2 or higher also enables contrast, double vision and
	/// RGB split. Every component must be present on Camera.main, and the level is saved to
	/// PlayerPrefs for the next Start.
	/// </summary>
	public virtual void UpdateQuality(int QualityUse)
	{
		UnityStandardAssets.ImageEffects.EdgeDetection edgeDetection = Camera.main.GetComponent<UnityStandardAssets.ImageEffects.EdgeDetection>();
		UnityStandardAssets.ImageEffects.ContrastEnhance contrastEnhance = Camera.main.GetComponent<UnityStandardAssets.ImageEffects.ContrastEnhance>();
		UnityStandardAssets.ImageEffects.Antialiasing antialiasing = Camera.main.GetComponent<UnityStandardAssets.ImageEffects.Antialiasing>();
		UnityStandardAssets.ImageEffects.NoiseAndScratches noiseAndScratches = Camera.main.GetComponent<UnityStandardAssets.ImageEffects.NoiseAndScratches>();
		CC_DoubleVision doubleVision = Camera.main.GetComponent<CC_DoubleVision>();
		CC_RGBSplit rgbSplit = Camera.main.GetComponent<CC_RGBSplit>();
		CC_AnalogTV analogTV = Camera.main.GetComponent<CC_AnalogTV>();
		UnityStandardAssets.ImageEffects.BloomOptimized bloom = Camera.main.GetComponent<UnityStandardAssets.ImageEffects.BloomOptimized>();
		bool enableBasic = false;
		bool enableHigh = false;
		if (QualityUse >= 1)
		{
			enableBasic = true;
		}
		if (QualityUse >= 2)
		{
			enableHigh = true;
		}
		edgeDetection.enabled = enableBasic;
		contrastEnhance.enabled = enableHigh;
		antialiasing.enabled = enableBasic;
		noiseAndScratches.enabled = enableBasic;
		doubleVision.enabled = enableHigh;
		rgbSplit.enabled = enableHigh;
		analogTV.enabled = enableBasic;
		bloom.enabled = enableBasic;
		PlayerPrefs.SetInt("Quality", QualityUse);
		PlayerPrefs.Save();
	}

	/// <summary>
	/// On focus the cursor is locked and hidden; on losing focus it is shown, while its lock state
	/// is left as it was.
	/// </summary>
	public virtual void OnApplicationFocus(bool Focus)
	{
		if (Focus)
		{
			Cursor.lockState = CursorLockMode.Locked;
		}
		Cursor.visible = !Focus;
	}

	public virtual void Main()
	{
	}
}

/*
 * Runs a character that works through a list of gas areas, fetching a bag, pouring gas and setting
 * fire, while reacting to a player it sees or touches. Each frame, Update turns the current area
 * and the carried item into a string-named AI state. It then derives a string-named animation
 * state, moves the character along a path, checks its light and the player's distance, and
 * advances the animation state machine. LateUpdate reads the scale of animated transforms as
 * show/hide flags for the carried bag, the gas can and the fire, and drops gas puddles while
 * walking. Start loads saved position, bag position and area index through StatusGet, and Update
 * writes them back through StatusSet whenever World.ChangeSceneNow is positive.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class GameSanta : MonoBehaviour
{
	public World World;
	public HouseTransition HouseTransition;
	public NavMeshAgent Nav;
	/// <summary>
	/// Path from the NavMesh agent, recalculated every frame towards the current state's target;
	/// MLib.NavPathNext reads the next waypoint from it.
	/// </summary>
	NavMeshPath m_Path;
	public Seeker Seek;
	public float SeekSpeed = 5;
	float SeekTime;
	/// <summary>
	/// Latest path from the Seeker callback. Index 1 is taken as the next waypoint, so movement
	/// needs at least two points.
	/// </summary>
	public List<Vector3> SeekPath;
	/// <summary>
	/// XZ of the last point of SeekPath. Movement stops within 0.0125 units of it.
	/// </summary>
	Vector2 SeekPathLast;
	/// <summary>
	/// False while a Seeker request is pending, so only one request is in flight at a time.
	/// </summary>
	bool SeekPathDone;
	/// <summary>
	/// World position handed to the Seeker as the goal; the AI state chooses it.
	/// </summary>
	Vector3 TravelTarget;
	public Light m_Light;
	/// <summary>
	/// Light range at start; doubled while alerted and restored otherwise.
	/// </summary>
	float m_LightRange;
	/// <summary>
	/// Alert timer: set to 1 when the player is lit, then decays by 2 per AI second. It stays
	/// positive for about 0.5 s after the player leaves the light.
	/// </summary>
	float LightInRange;
	public Animation m_Animation;
	public Renderer m_RendererBag;
	public Renderer m_RendererGas;
	public Transform TransformMove;
	public Transform TransformBagVisible;
	public Transform TransformGasVisible;
	public Transform TransformGasEmit;
	public Transform TransformFire;
	public Transform TransformFireMatch;
	Transform FireLightUse;
	public GameObject FireLight;
	public ParticleSystem GasParticles;
	public float SpeedWalk = 1;
	public float SpeedWalkAnimation = 1;
	public float SpeedRun = 1;
	public float SpeedRunAnimation = 1;
	public float SpeedGas = 1;
	public float SpeedGasAnimation = 1;
	public float SpeedAngle = 10;
	public Transform GasAreaParent;
	/// <summary>
	/// Child areas of GasAreaParent in hierarchy order. GasAreaID walks through them in that order,
	/// and an index past the end means no area is left to work.
	/// </summary>
	GameGasArea[] GasArea;
	public int GasAreaID;
	/// <summary>
	/// Listen and Inspect use Vector3.zero to mean "not set". Any other value overrides the AI
	/// state, with Inspect winning over Listen.
	/// </summary>
	public Vector3 Listen;
	public Vector3 Inspect;
	/// <summary>
	/// Target yaw in degrees. The body turns towards it gradually, and bag placement uses it as a
	/// direction where 0 points along +Z and 90 along +X.
	/// </summary>
	float Ang;
	/// <summary>
	/// AI state, one of GETBAG, TRANSFER, DOWNBAG, GETGAS, USEGAS, PICKGAS, TOSSFIRE, LISTEN,
	/// INSPECT or THROW.
	/// </summary>
	string StatusAI = "";
	/// <summary>
	/// Carried item: "" for nothing, "BAG" or "GAS".
	/// </summary>
	string StatusCarry = "";
	public string StatusAnimation = "";
	/// <summary>
	/// Animation state of the previous frame. A difference from StatusAnimation triggers Play or
	/// CrossFade, and end-of-clip checks run only when the two match.
	/// </summary>
	string StatusAnimationOld = "";
	/// <summary>
	/// True while a one-shot animation is playing. While set, movement stops, and the next frame's
	/// AI selection is skipped.
	/// </summary>
	bool StatusStatic;
	/// <summary>
	/// True from the moment gas is taken out until it is returned to the bag; drives the PICKGAS
	/// state and the visibility of the world gas object.
	/// </summary>
	bool StatusGasOut;
	bool StatusGasEmit;
	/// <summary>
	/// Accumulates puddles owed: each whole unit spawns one puddle and is subtracted.
	/// </summary>
	float StatusDropGas;
	float BagGoalDistance;

	public virtual void Start()
	{
		if (Nav)
		{
			// The agent is only used to compute paths, so it must not move or rotate the transform
			// itself; Update warps it to the transform instead.
			Nav.updatePosition = false;
			Nav.updateRotation = false;
		}
		SeekPath = new List<Vector3>();
		SeekPathLast = MLib.Vector3To2(this.transform.position);
		SeekPathDone = true;
		TravelTarget = this.transform.position;
		m_LightRange = m_Light.range;
		Listen = Vector3.zero;
		Inspect = Vector3.zero;
		StatusAI = "GETBAG";
		StatusAnimation = "Reg-Idle";
		StatusAnimationOld = "Reg-Idle";
		m_Animation.Play(StatusAnimation, PlayMode.StopAll);
		GasAreaID = 0;
		// Area order follows the child order under GasAreaParent, so reordering children changes
		// the route.
		GasArea = new GameGasArea[GasAreaParent.childCount];
		{
			for (int i = 0; i < GasAreaParent.childCount; i++)
			{
				GasArea[i] = GasAreaParent.GetChild(i).GetComponent<GameGasArea>();
			}
		}
		// Particles are reparented onto the emitter and reset to its origin so they follow the gas
		// can's spout.
		GasParticles.transform.parent = TransformGasEmit;
		GasParticles.transform.localPosition = Vector3.zero;
		GasParticles.transform.localEulerAngles = Vector3.zero;
		GasParticles.transform.localScale = Vector3.one;
		GasParticles.Stop();
		// Called last so saved position, bag position and area index override the defaults set
		// above.
		StatusGet();
	}

	public virtual void Update()
	{
		// Saves state on every frame of a pending scene change, so the saved values are the latest
		// ones.
		if (this.World.ChangeSceneNow > 0) StatusSet();
		bool SeekPosReached = false;
		Vector3 Pos = this.transform.position;
		float AngleLast = this.transform.eulerAngles.y;
		Vector3 Nex = Pos;
		if (Nav) Nex = MLib.NavPathNext(m_Path);
		// A Seeker path, when it has a next point, overrides the NavMesh waypoint.
		if (SeekPath.Count > 1) Nex = SeekPath[1];
		// Direction on the XZ plane only. If Nex equals the current position, the normalized
		// result is zero and the character does not move.
		Vector2 Dir = new Vector2(Nex.x - this.transform.position.x, Nex.z - this.transform.position.z).normalized;
		// THROW is final: the state selection below is skipped once it is set, and nothing else in
		// this class changes StatusAI away from it.
		if (StatusAI != "THROW")
		{
			if (!StatusStatic)
			{
				// AI.
				if (GasAreaID >= 0 && GasAreaID < GasArea.Length && !GasArea[GasAreaID].HasChildren()) GasAreaID++;
				if (GasAreaID >= 0 && GasAreaID < GasArea.Length)
				{
					Vector2 BagPos = default(Vector2);
					bool BagHere = false;
					// Without the bag in hand, the bag counts as delivered when the world bag lies
					// within 0.25 units of the area's bag spot.
					if (StatusCarry != "BAG")
					{
						BagHere = false;
						BagPos = MLib.Vector3To2(World.BagTra.position);
						BagGoalDistance = Vector2.Distance(BagPos, MLib.Vector3To2(GasArea[GasAreaID].BagPosition()));
						BagHere = false;
						if (BagGoalDistance < 0.25f) BagHere = true;
					}
					// With the bag in hand, either a point 0.5 units ahead of the character or the
					// character itself within 0.25 units of the spot counts as arrival.
					if (StatusCarry == "BAG")
					{
						BagHere = false;
						BagPos = MLib.Vector3To2(this.transform.position + this.transform.forward * 0.5f);
						BagGoalDistance = Vector2.Distance(BagPos, MLib.Vector3To2(GasArea[GasAreaID].BagPosition()));
						float GasGoalDistance = Vector2.Distance(MLib.Vector3To2(this.transform.position), MLib.Vector3To2(GasArea[GasAreaID].BagPosition()));
						if (BagGoalDistance < 0.25f) BagHere = true;
						if (GasGoalDistance < 0.25f) BagHere = true;
					}
					// An area already burning is skipped.
					if (GasArea[GasAreaID].OnFire) GasAreaID++;
					// Choice table for an unfinished area: if the bag is at the spot, the state
					// becomes GETGAS with empty hands, DOWNBAG with the bag, or USEGAS with the
					// gas. Otherwise it is TRANSFER while holding the bag, else GETBAG.
					if (!GasArea[GasAreaID].Done())
					{
						if (BagHere)
						{
							if (StatusCarry == "") StatusAI = "GETGAS";
							if (StatusCarry == "BAG") StatusAI = "DOWNBAG";
							if (StatusCarry == "GAS") StatusAI = "USEGAS";
						}
						if (!BagHere)
						{
							if (StatusCarry != "BAG") StatusAI = "GETBAG";
							if (StatusCarry == "BAG") StatusAI = "TRANSFER";
						}
					}
					// A finished area needs the bag again for the fire toss: the state becomes
					// TOSSFIRE while holding it, otherwise GETBAG.
					if (GasArea[GasAreaID].Done())
					{
						if (StatusCarry != "BAG") StatusAI = "GETBAG";
						if (StatusCarry == "BAG") StatusAI = "TOSSFIRE";
					}
				}
				// Gas left outside the bag must be picked up before anything else.
				if (StatusGasOut && StatusCarry != "GAS") StatusAI = "PICKGAS";
			}
			if (Listen != Vector3.zero) StatusAI = "LISTEN";
			if (Inspect != Vector3.zero) StatusAI = "INSPECT";
		}
		bool StatusRun = false;
		if (StatusAI == "GETBAG")
		{
			// Within 0.5 units of the bag, empty hands start the pickup, while a gas can in hand
			// is put back with Gas-Done. Both face the bag.
			if (Vector2.Distance(MLib.Vector3To2(this.transform.position), MLib.Vector3To2(World.BagTra.position)) <= 0.5f)
			{
				if (StatusCarry == "" && StatusAnimation != "Bag-Start")
				{
					StatusAnimation = "Bag-Start";
					World.BagAni.Play(StatusAnimation, PlayMode.StopAll);
					Ang = MLib.DirectionToAngle(World.BagTra.position - this.transform.position);
				}
				if (StatusCarry == "GAS" && StatusAnimation != "Gas-Done")
				{
					StatusAnimation = "Gas-Done";
					World.BagAni.Play(StatusAnimation, PlayMode.StopAll);
					Ang = MLib.DirectionToAngle(World.BagTra.position - this.transform.position);
				}
			}
		}
		if (StatusAI == "TRANSFER")
		{
			if (GasAreaID >= 0 && GasAreaID < GasArea.Length)
			{
				if (GasArea[GasAreaID].Door)
				{
					// A door with both locks set, within 0.65 units, stops the transfer to play
					// the door animation, which unlocks it.
					if (GasArea[GasAreaID].Door.Lock1 && GasArea[GasAreaID].Door.Lock2 && Vector2.Distance(MLib.Vector3To2(this.transform.position), MLib.Vector3To2(GasArea[GasAreaID].Door.transform.position)) <= 0.65f)
					{
						StatusAnimation = "Bag-Door";
					}
				}
			}
		}
		// DOWNBAG starts the put-down once and faces the area's bag spot.
		if (StatusAI == "DOWNBAG" && StatusAnimation != "Bag-Down")
		{
			StatusAnimation = "Bag-Down";
			World.BagAni.Play(StatusAnimation, PlayMode.StopAll);
			Ang = MLib.DirectionToAngle(GasArea[GasAreaID].BagPosition() - this.transform.position);
		}
		if (StatusAI == "GETGAS")
		{
			if (Vector2.Distance(MLib.Vector3To2(this.transform.position), MLib.Vector3To2(World.BagTra.position)) <= 0.5f)
			{
				if (StatusAnimation != "Gas-StartBag")
				{
					StatusAnimation = "Gas-StartBag";
					World.BagAni.Play(StatusAnimation, PlayMode.StopAll);
					Ang = MLib.DirectionToAngle(World.BagTra.position - this.transform.position);
				}
			}
		}
		if (StatusAI == "PICKGAS")
		{
			if (Vector2.Distance(MLib.Vector3To2(this.transform.position), MLib.Vector3To2(World.GasTra.position)) <= 0.25f)
			{
				if (StatusAnimation != "Gas-StartReg")
				{
					StatusAnimation = "Gas-StartReg";
					StatusGasEmit = true;
				}
			}
		}
		if (StatusAI == "USEGAS")
		{
			// Each gas point reached within 0.25 units advances the area to its next point and
			// turns gas emission on.
			if (Vector2.Distance(MLib.Vector3To2(this.transform.position), MLib.Vector3To2(GasArea[GasAreaID].NextPointPosition())) < 0.25f)
			{
				GasArea[GasAreaID].ProgressPoint();
				StatusGasEmit = true;
			}
		}
		else
		if (StatusAnimation != "Gas-StartReg") StatusGasEmit = false;
		if (StatusAI == "TOSSFIRE" && StatusAnimation != "Bag-Fire" && GasAreaID < GasArea.Length)
		{
			if (Vector2.Distance(MLib.Vector3To2(this.transform.position), MLib.Vector3To2(GasArea[GasAreaID].TossFirePosition())) < 0.25f)
			{
				StatusAnimation = "Bag-Fire";
			}
		}
		if (StatusAI == "LISTEN")
		{
			// Listening freezes the character: zero waypoint, travel target at its own feet, and
			// the idle clip that matches what it carries.
			Nex = Vector3.zero;
			TravelTarget = this.transform.position;
			if (StatusCarry == "" && StatusAnimation != "Reg-Idle") StatusAnimation = "Reg-Idle";
			if (StatusCarry == "BAG" && StatusAnimation != "Bag-Idle") StatusAnimation = "Bag-Idle";
			if (StatusCarry == "GAS" && StatusAnimation != "Gas-Idle") StatusAnimation = "Gas-Idle";
		}
		// Inspecting drops the carried item, clears Listen and runs to the Inspect point.
		if (StatusAI == "INSPECT")
		{
			Listen = Vector3.zero;
			StatusRun = true;
			StatusCarry = "";
			TravelTarget = Inspect;
		}
		if (StatusAI == "THROW")
		{
			if (StatusAnimation != "Reg-Throw") StatusAnimation = "Reg-Throw";
		}
		// StatusStatic is rebuilt from the animation state each frame.
		StatusStatic = false;
		if (StatusAnimation == "Reg-Inspect")
		{
			StatusStatic = true;
			// Reg-Inspect only pins the character once it is within 0.025 units of its target.
			if (Vector2.Distance(MLib.Vector3To2(this.transform.position), MLib.Vector3To2(TravelTarget)) > 0.025f) StatusStatic = false;
		}
		if (StatusAnimation == "Reg-Throw")
		{
			StatusStatic = true;
			Ang = MLib.DirectionToAngle(World.PlayerTra.position - this.transform.position);
			transform.eulerAngles = new Vector3(transform.eulerAngles.x, Ang, transform.eulerAngles.z);
			// Game over fires when the throw clip has played through once.
			if (m_Animation[StatusAnimation].normalizedTime >= 1) World.ChangeScene = "=GameOver";
		}
		// During the pickup clip, the world bag's animation time is kept in step with the
		// character's clip, and the bag sits 0.5 units along Ang. With Ang = 90 that is an offset
		// of (0.5, 0, 0).
		if (StatusAnimation == "Bag-Start")
		{
			StatusStatic = true;
			StatusCarry = "BAG";
			World.BagAniPlay = StatusAnimation;
			World.BagAni["Bag-Start"].time = m_Animation["Bag-Start"].time;
			World.BagTra.position = this.transform.position + new Vector3(Mathf.Sin(Mathf.PI / 180 * Ang), 0, Mathf.Cos(Mathf.PI / 180 * Ang)) * 0.5f;
			World.BagTra.eulerAngles = this.transform.eulerAngles;
		}
		if (StatusAnimation == "Bag-Door")
		{
			StatusStatic = true;
			if (GasArea[GasAreaID].Door)
			{
				Ang = MLib.DirectionToAngle(GasArea[GasAreaID].Door.transform.position - this.transform.position);
				// Both locks open once the door clip passes 65% of its length.
				if (m_Animation[StatusAnimation].normalizedTime >= 0.65f)
				{
					GasArea[GasAreaID].Door.Lock1 = false;
					GasArea[GasAreaID].Door.Lock2 = false;
				}
			}
			else
			StatusAnimation = "Bag-Idle";
		}
		if (StatusAnimation == "Bag-Down")
		{
			StatusStatic = true;
			StatusCarry = "";
			World.BagAniPlay = StatusAnimation;
			World.BagAni["Bag-Down"].time = m_Animation["Bag-Down"].time;
			World.BagTra.position = this.transform.position + new Vector3(Mathf.Sin(Mathf.PI / 180 * Ang), 0, Mathf.Cos(Mathf.PI / 180 * Ang)) * 0.5f;
			World.BagTra.eulerAngles = this.transform.eulerAngles;
		}
		if (StatusAnimation == "Bag-Fire")
		{
			StatusStatic = true;
			// During the first quarter of the toss clip, the character turns to the area's toss
			// angle.
			if (m_Animation[StatusAnimation].normalizedTime < 0.25f)
			{
				Ang = GasArea[GasAreaID].TossFireAngle();
			}
		}
		// Taking gas out marks it as out and in hand, whether it came from the ground (StartReg)
		// or from the bag (StartBag).
		if (StatusAnimation == "Gas-StartReg")
		{
			StatusStatic = true;
			StatusGasOut = true;
			StatusCarry = "GAS";
		}
		if (StatusAnimation == "Gas-StartBag")
		{
			StatusStatic = true;
			StatusGasOut = true;
			StatusCarry = "GAS";
			World.BagAniPlay = StatusAnimation;
			World.BagAni["Gas-StartBag"].time = m_Animation["Gas-StartBag"].time;
			World.BagTra.position = this.transform.position + new Vector3(Mathf.Sin(Mathf.PI / 180 * Ang), 0, Mathf.Cos(Mathf.PI / 180 * Ang)) * 0.5f;
			World.BagTra.eulerAngles = this.transform.eulerAngles;
		}
		// Returning the gas clears the out flag and puts the bag back in hand.
		if (StatusAnimation == "Gas-Done")
		{
			StatusStatic = true;
			StatusGasOut = false;
			StatusCarry = "BAG";
			World.BagAniPlay = StatusAnimation;
			World.BagAni["Gas-Done"].time = m_Animation["Gas-Done"].time;
			World.BagTra.position = this.transform.position + new Vector3(Mathf.Sin(Mathf.PI / 180 * Ang), 0, Mathf.Cos(Mathf.PI / 180 * Ang)) * 0.5f;
			World.BagTra.eulerAngles = this.transform.eulerAngles;
		}
		if (!StatusStatic)
		{
			// Movement needs a next waypoint and must be more than 0.0125 units from the path end.
			if (SeekPath.Count > 1 && Vector2.Distance(MLib.Vector3To2(this.transform.position), SeekPathLast) > 0.0125f)
			{
				// Speed is walk by default and run while inspecting; carrying gas overrides both.
				float MoveSpeedCurrent = SpeedWalk;
				if (StatusRun) MoveSpeedCurrent = SpeedRun;
				if (StatusCarry == "GAS") MoveSpeedCurrent = SpeedGas;
				// If the waypoint is within one step, the character snaps onto it and flags it
				// reached, which triggers a fresh path request below.
				if (Vector2.Distance(new Vector2(this.transform.position.x, this.transform.position.z), new Vector2(Nex.x, Nex.z)) <= MoveSpeedCurrent * this.World.DeltaTimeAI)
				{
					this.transform.position = Nex;
					SeekPosReached = true;
				}
				else
				this.transform.position = this.transform.position + new Vector3(Dir.x * MoveSpeedCurrent, 0, Dir.y * MoveSpeedCurrent) * Mathf.Abs(TransformMove.localPosition.z * 10) * this.World.DeltaTimeAI;
				if (StatusCarry == "")
				{
					// A Start clip is requested unless the Loop clip is already on; the animation
					// block below switches Start to Loop when the clip finishes.
					if (!StatusRun && StatusAnimation != "Reg-WalkLoop") StatusAnimation = "Reg-WalkStart";
					if (StatusRun && StatusAnimation != "Reg-RunLoop") StatusAnimation = "Reg-RunStart";
				}
				if (StatusCarry == "BAG" && StatusAnimation != "Bag-WalkLoop") StatusAnimation = "Bag-WalkStart";
				if (StatusCarry == "GAS" && StatusAnimation != "Gas-WalkLoop") StatusAnimation = "Gas-WalkStart";
				Ang = MLib.DirectionToAngle(Dir);
			}
			else
			{
				if (StatusCarry == "")
				{
					// When stopped, a Stop clip plays unless already idle.
					if (!StatusRun && StatusAnimation != "Reg-Idle") StatusAnimation = "Reg-WalkStop";
					if (StatusRun && StatusAnimation != "Reg-Idle") StatusAnimation = "Reg-RunStop";
				}
				if (StatusCarry == "BAG" && StatusAnimation != "Bag-Idle") StatusAnimation = "Bag-WalkStop";
				if (StatusCarry == "GAS" && StatusAnimation != "Gas-Idle") StatusAnimation = "Gas-WalkStop";
				// An inspecting character that has come to rest begins the inspect clip.
				if (StatusAI == "INSPECT" && StatusAnimation == "Reg-Idle") StatusAnimation = "Reg-Inspect";
			}
			// The agent is warped to the transform first, so the path starts from where the
			// character actually is; a failed warp skips the recalculation.
			if (Nav) if (Nav.Warp(this.transform.position))
			{
				if (StatusAI == "GETBAG" || StatusAI == "GETGAS")
				{
					m_Path = new NavMeshPath();
					Nav.CalculatePath(World.BagTra.position, m_Path);
				}
				else
				if (StatusAI == "PICKGAS")
				{
					m_Path = new NavMeshPath();
					Nav.CalculatePath(World.GasTra.position, m_Path);
				}
				else
				if (StatusAI == "TRANSFER")
				{
					m_Path = new NavMeshPath();
					Nav.CalculatePath(GasArea[GasAreaID].BagPosition(), m_Path);
				}
				else
				if (StatusAI == "USEGAS")
				{
					m_Path = new NavMeshPath();
					Nav.CalculatePath(GasArea[GasAreaID].NextPointPosition(), m_Path);
				}
				else
				if (StatusAI == "TOSSFIRE" && GasAreaID < GasArea.Length)
				{
					m_Path = new NavMeshPath();
					Nav.CalculatePath(GasArea[GasAreaID].TossFirePosition(), m_Path);
				}
				else
				if (StatusAI == "INSPECT")
				{
					m_Path = new NavMeshPath();
					Nav.CalculatePath(Inspect, m_Path);
				}
			}
			// Dangling else: the whole chain below binds to the inner test, so it runs only when a
			// Seeker is set. A state not listed keeps the previous TravelTarget.
			if (Seek) if (StatusAI == "GETBAG" || StatusAI == "GETGAS") TravelTarget = World.BagTra.position;
			else
			if (StatusAI == "PICKGAS") TravelTarget = World.GasTra.position;
			else
			if (StatusAI == "TRANSFER")
			{
				TravelTarget = GasArea[GasAreaID].BagPosition();
				if (GasArea[GasAreaID].Door)
				{
					// While the door is locked, the transfer heads for the door instead of the bag
					// spot.
					if (GasArea[GasAreaID].Door.Lock1 && GasArea[GasAreaID].Door.Lock2) TravelTarget = GasArea[GasAreaID].Door.transform.position;
				}
			}
			else
			if (StatusAI == "USEGAS") TravelTarget = GasArea[GasAreaID].NextPointPosition();
			else
			if (StatusAI == "TOSSFIRE" && GasAreaID < GasArea.Length) TravelTarget = GasArea[GasAreaID].TossFirePosition();
			else
			if (StatusAI == "INSPECT") TravelTarget = Inspect;
		}
		if (Seek)
		{
			// The countdown drains at SeekSpeed per second, so with SeekSpeed 5 a new path is
			// requested about every 0.2 s, or sooner when a waypoint is reached.
			if (SeekTime > 0) SeekTime -= Time.deltaTime * SeekSpeed;
			if (SeekTime <= 0 || SeekPosReached)
			{
				if (SeekPathDone)
				{
					SeekTime += 1;
					Seek.StartPath(this.transform.position, TravelTarget, OnPathComplete);
					SeekPathDone = false;
				}
			}
		}
		// Contact range with the player is 0.4 units on the XZ plane.
		if (Vector2.Distance(MLib.Vector3To2(World.PlayerTra.position), MLib.Vector3To2(this.transform.position)) < 0.4f)
		{
			// A moving character that is not inspecting or throwing grabs a player without a
			// costume. The player is turned to face the character, and the throw begins.
			if (!StatusStatic)
			if (StatusAI != "INSPECT")
			if (StatusAI != "THROW")
			if (!World.PlayerScr.Costume)
			{
				World.PlayerScr.Anim = "Thrown";
				World.PlayerScr.Angle.y = MLib.DirectionToAngle(this.transform.position - World.PlayerTra.position);
				World.PlayerTra.eulerAngles = new Vector3(World.PlayerTra.eulerAngles.x, World.PlayerScr.Angle.y, World.PlayerTra.eulerAngles.z);
				StatusAnimation = "Reg-Throw";
				StatusAI = "THROW";
			}
			// A carried item named knife, in any letter case, starts the knife ending on contact,
			// whatever the other checks say.
			if (World.PlayerScr.Item) if (World.PlayerScr.Item.name.ToUpper() == "KNIFE")
			{
				HouseTransition.Transition = "ENDINGKNIFE";
				HouseTransition.TransitionColor = Color.black;
			}
			// Touching the player while inspecting ends the game, unless the knife ending has
			// already been set.
			if (StatusAI == "INSPECT") if (HouseTransition.Transition != "ENDINGKNIFE") World.ChangeScene = "=GameOver";
		}
		// Alerted states double the light range and tint it. When the player is actually lit, a
		// second lerp pushes the colour towards red in the same frame. Each lerp closes a share of
		// the gap equal to ten times the unscaled frame time.
		if (LightInRange > 0 || StatusAI == "INSPECT" || StatusAI == "THROW")
		{
			m_Light.range = m_LightRange * 2;
			m_Light.color = Color.Lerp(m_Light.color, new Color(1, 1, 0.5f), World.DeltaTimeUnscaled * 10);
			if (LightInRange > 0) m_Light.color = Color.Lerp(m_Light.color, new Color(1, 0.25f, 0.25f), World.DeltaTimeUnscaled * 10);
		}
		else
		{
			m_Light.range = m_LightRange;
			m_Light.color = Color.Lerp(m_Light.color, Color.white, World.DeltaTimeUnscaled * 10);
		}
		if (StatusAI != "THROW")
		{
		// The player is tested at 75% of collider height. Being in costume or in the "Fire"
		// animation hides them from the light.
		if (World.PositionInLightRange(World.PlayerTra.position + new Vector3(0, World.PlayerScr.ColliderHeight * 0.75f, 0), m_Light))
		{
			if (!World.PlayerScr.Costume && World.PlayerScr.Anim != "Fire")
			LightInRange = 1;
		}
		if (LightInRange > 0)
		{
			// While alerted, Inspect follows the player's current position, and any one-shot
			// animation is cut short by a run start.
			Inspect = World.PlayerTra.position;
			if (StatusStatic)
			{
				StatusAnimation = "Reg-RunStart";
				if (Nav)
				{
					m_Path = new NavMeshPath();
					Nav.CalculatePath(Inspect, m_Path);
				}
			}
			LightInRange -= this.World.DeltaTimeAI * 2;
		}
		}
		RaycastHit Hit = new RaycastHit();
		// Snaps height to the level surface found by a downward ray starting 0.25 units above the
		// feet; on a miss the height is left as is.
		if (Physics.Raycast(this.transform.position + new Vector3(0, 0.25f, 0), new Vector3(0, -1, 0), out Hit, Mathf.Infinity, this.World.GetLayerMaskLevel()))
		{
			transform.position = new Vector3(transform.position.x, Hit.point.y, transform.position.z);
		}
		if (StatusRun)
		{
			// Turning runs at twice the rate while running.
			float AngleNew = Mathf.LerpAngle(AngleLast, Ang, SpeedAngle * 2 * this.World.DeltaTimeAI);
			transform.eulerAngles = new Vector3(transform.eulerAngles.x, AngleNew, transform.eulerAngles.z);
		}
		else
		{
			float AngleNew = Mathf.LerpAngle(AngleLast, Ang, SpeedAngle * this.World.DeltaTimeAI);
			transform.eulerAngles = new Vector3(transform.eulerAngles.x, AngleNew, transform.eulerAngles.z);
		}
		// Pitch and roll are forced to zero so only yaw remains.
		transform.eulerAngles = new Vector3(0, transform.eulerAngles.y, transform.eulerAngles.z);
		transform.eulerAngles = new Vector3(transform.eulerAngles.x, transform.eulerAngles.y, 0);
		// Only checked when the state was already playing last frame, so normalizedTime belongs to
		// the current clip rather than the one being replaced.
		if (StatusAnimation == StatusAnimationOld)
		{
			if (StatusAnimation == "Reg-WalkStart") if (m_Animation[StatusAnimation].normalizedTime >= 1) StatusAnimation = "Reg-WalkLoop";
			if (StatusAnimation == "Reg-WalkStop") if (m_Animation[StatusAnimation].normalizedTime >= 1) StatusAnimation = "Reg-Idle";
			if (StatusAnimation == "Reg-RunStart") if (m_Animation[StatusAnimation].normalizedTime >= 1) StatusAnimation = "Reg-RunLoop";
			if (StatusAnimation == "Reg-RunStop") if (m_Animation[StatusAnimation].normalizedTime >= 1) StatusAnimation = "Reg-Idle";
			if (StatusAnimation == "Reg-Inspect")
			{
				// Finishing the inspect clip clears both Listen and Inspect, which hands control
				// back to the normal AI states.
				if (m_Animation[StatusAnimation].normalizedTime >= 1)
				{
					StatusAnimation = "Reg-Idle";
					Listen = Vector3.zero;
					Inspect = Vector3.zero;
					StatusStatic = false;
				}
			}
			if (StatusAnimation == "Bag-Start") if (m_Animation[StatusAnimation].normalizedTime >= 1) StatusAnimation = "Bag-Idle";
			if (StatusAnimation == "Bag-WalkStart") if (m_Animation[StatusAnimation].normalizedTime >= 1) StatusAnimation = "Bag-WalkLoop";
			if (StatusAnimation == "Bag-WalkStop") if (m_Animation[StatusAnimation].normalizedTime >= 1) StatusAnimation = "Bag-Idle";
			if (StatusAnimation == "Bag-Fire")
			{
				if (m_Animation[StatusAnimation].normalizedTime >= 1)
				{
					StatusAnimation = "Bag-Idle";
					StatusStatic = false;
				}
			}
			if (StatusAnimation == "Bag-Door")
			{
				if (m_Animation[StatusAnimation].normalizedTime >= 1)
				{
					StatusAnimation = "Bag-Idle";
					StatusStatic = false;
				}
			}
			if (StatusAnimation == "Bag-Down")
			{
				if (m_Animation[StatusAnimation].normalizedTime >= 1)
				{
					StatusAnimation = "Reg-Idle";
					StatusStatic = false;
				}
			}
			if (StatusAnimation == "Gas-StartReg")
			{
				if (m_Animation[StatusAnimation].normalizedTime >= 1)
				{
					StatusAnimation = "Gas-Idle";
					StatusStatic = false;
				}
			}
			if (StatusAnimation == "Gas-StartBag")
			{
				if (m_Animation[StatusAnimation].normalizedTime >= 1)
				{
					StatusAnimation = "Gas-Idle";
					StatusStatic = false;
				}
			}
			if (StatusAnimation == "Gas-WalkStart") if (m_Animation[StatusAnimation].normalizedTime >= 1) StatusAnimation = "Gas-WalkLoop";
			if (StatusAnimation == "Gas-WalkStop") if (m_Animation[StatusAnimation].normalizedTime >= 1) StatusAnimation = "Gas-Idle";
			if (StatusAnimation == "Gas-Done")
			{
				if (m_Animation[StatusAnimation].normalizedTime >= 1)
				{
					StatusAnimation = "Bag-Idle";
					StatusStatic = false;
				}
			}
		}
		if (StatusAnimation != StatusAnimationOld)
		{
			// Loop clips start hard with PlayMode.StopAll; every other clip cross-fades, over 1 s
			// for idles and 0.25 s or 0.5 s for the rest.
			if (StatusAnimation == "Reg-Idle") m_Animation.CrossFade(StatusAnimation, 1);
			if (StatusAnimation == "Reg-WalkStart") m_Animation.CrossFade(StatusAnimation, 0.5f);
			if (StatusAnimation == "Reg-WalkLoop") m_Animation.Play(StatusAnimation, PlayMode.StopAll);
			if (StatusAnimation == "Reg-WalkStop") m_Animation.CrossFade(StatusAnimation, 0.5f);
			if (StatusAnimation == "Reg-RunStart") m_Animation.CrossFade(StatusAnimation, 0.25f);
			if (StatusAnimation == "Reg-RunLoop") m_Animation.Play(StatusAnimation, PlayMode.StopAll);
			if (StatusAnimation == "Reg-RunStop") m_Animation.CrossFade(StatusAnimation, 0.25f);
			if (StatusAnimation == "Reg-Inspect") m_Animation.CrossFade(StatusAnimation, 0.5f);
			if (StatusAnimation == "Reg-Throw") m_Animation.Play(StatusAnimation, PlayMode.StopAll);
			if (StatusAnimation == "Bag-Start") m_Animation.CrossFade(StatusAnimation, 0.5f);
			if (StatusAnimation == "Bag-Idle") m_Animation.CrossFade(StatusAnimation, 1);
			if (StatusAnimation == "Bag-WalkStart") m_Animation.CrossFade(StatusAnimation, 0.5f);
			if (StatusAnimation == "Bag-WalkLoop") m_Animation.Play(StatusAnimation, PlayMode.StopAll);
			if (StatusAnimation == "Bag-WalkStop") m_Animation.CrossFade(StatusAnimation, 0.5f);
			if (StatusAnimation == "Bag-Fire") m_Animation.CrossFade(StatusAnimation, 0.5f);
			if (StatusAnimation == "Bag-Door") m_Animation.CrossFade(StatusAnimation, 0.5f);
			if (StatusAnimation == "Bag-Down") m_Animation.CrossFade(StatusAnimation, 0.5f);
			if (StatusAnimation == "Gas-StartReg") m_Animation.CrossFade(StatusAnimation, 0.5f);
			if (StatusAnimation == "Gas-StartBag") m_Animation.CrossFade(StatusAnimation, 0.5f);
			if (StatusAnimation == "Gas-Idle") m_Animation.CrossFade(StatusAnimation, 1);
			if (StatusAnimation == "Gas-WalkStart") m_Animation.CrossFade(StatusAnimation, 0.5f);
			if (StatusAnimation == "Gas-WalkLoop") m_Animation.Play(StatusAnimation, PlayMode.StopAll);
			if (StatusAnimation == "Gas-WalkStop") m_Animation.CrossFade(StatusAnimation, 0.5f);
			if (StatusAnimation == "Gas-Done") m_Animation.CrossFade(StatusAnimation, 0.5f);
			StatusAnimationOld = StatusAnimation;
		}
		// Each clip runs at World.SpeedAI. The bag walk loop shares SpeedWalkAnimation with the
		// plain walk.
		m_Animation[StatusAnimation].speed = this.World.SpeedAI;
		if (StatusAnimation == "Reg-WalkLoop") m_Animation[StatusAnimation].speed *= SpeedWalkAnimation;
		if (StatusAnimation == "Reg-RunLoop") m_Animation[StatusAnimation].speed *= SpeedRunAnimation;
		if (StatusAnimation == "Bag-WalkLoop") m_Animation[StatusAnimation].speed *= SpeedWalkAnimation;
		if (StatusAnimation == "Gas-WalkLoop") m_Animation[StatusAnimation].speed *= SpeedGasAnimation;
		// Number keys 0 to 6 set the area index directly.
		if (Input.GetKeyDown(KeyCode.Alpha0)) GasAreaID = 0;
		if (Input.GetKeyDown(KeyCode.Alpha1)) GasAreaID = 1;
		if (Input.GetKeyDown(KeyCode.Alpha2)) GasAreaID = 2;
		if (Input.GetKeyDown(KeyCode.Alpha3)) GasAreaID = 3;
		if (Input.GetKeyDown(KeyCode.Alpha4)) GasAreaID = 4;
		if (Input.GetKeyDown(KeyCode.Alpha5)) GasAreaID = 5;
		if (Input.GetKeyDown(KeyCode.Alpha6)) GasAreaID = 6;
	}

	public virtual void LateUpdate()
	{
		// Animated scale above 0.5 means the character's own bag mesh is shown. The world bag is
		// then hidden and kept 0.25 units behind the character.
		if (TransformBagVisible.localScale.x > 0.5f)
		{
			m_RendererBag.enabled = true;
			World.BagRnd.enabled = false;
			World.BagTra.position = this.transform.position - this.transform.forward * 0.25f;
		}
		else
		{
			m_RendererBag.enabled = false;
			World.BagRnd.enabled = true;
		}
		// The world bag's collider and its BagCut component follow its renderer, so they are only
		// active while the bag lies in the world.
		World.BagCol.enabled = World.BagRnd.enabled;
		World.BagCut.enabled = World.BagRnd.enabled;
		if (TransformGasVisible.localScale.x > 0.5f)
		{
			m_RendererGas.enabled = true;
			World.GasRnd.enabled = false;
			World.GasTra.position = this.transform.position;
		}
		else
		{
			m_RendererGas.enabled = false;
			// Gas that is out but not in hand is shown on the ground. A random yaw is chosen only
			// on the frame it becomes visible.
			if (StatusGasOut)
			{
				if (!World.GasRnd.enabled) World.GasTra.eulerAngles = new Vector3(0, Random.value * 360, 0);
				World.GasRnd.enabled = true;
			}
			else
			{
				World.GasRnd.enabled = false;
				// Gas inside the bag is hidden and parked at the bag's position.
				World.GasTra.position = World.BagTra.position;
			}
		}
		if (TransformFire.localScale.x > 0.5f)
		{
			// One light instance is made while the fire transform is shown. It follows the match
			// when the match is scaled above 0.75, and the fire transform otherwise.
			if (!FireLightUse) FireLightUse = Object.Instantiate(FireLight).transform;
			if (TransformFireMatch.localScale.x > 0.75f) FireLightUse.position = TransformFireMatch.position;
			else
			FireLightUse.position = TransformFire.position;
		}
		else
		if (FireLightUse)
		{
			// When the fire hides again, the light is destroyed, the current area is marked
			// burning, the index moves on and every gas puddle is removed.
			Destroy(FireLightUse.gameObject);
			GasArea[GasAreaID].OnFire = true;
			GasAreaID++;
			{
				int i = World.DropGasParent.childCount - 1;
				while (i >= 0)
				{
					Destroy(World.DropGasParent.GetChild(i).gameObject);
					i--;
				}
			}
		}
		if (StatusGasEmit)
		{
			if (StatusAnimation == "Gas-WalkStart" || StatusAnimation == "Gas-WalkLoop")
			{
				if (!GasParticles.isPlaying) GasParticles.Play(true);
				// Puddles are owed at DropGasSpeed per AI second; at 4 that is one every 0.25 s.
				StatusDropGas += World.DeltaTimeAI * World.DropGasSpeed;
				if (StatusDropGas >= 1f)
				{
					StatusDropGas--;
					// Each puddle is placed at the emitter's XZ and at the character's height plus
					// DropGasOffset. It lies flat with a random yaw and a scale between
					// DropGasScale.x and DropGasScale.y.
					GameObject Puddle = Object.Instantiate(World.DropGas, new Vector3(TransformGasEmit.position.x, transform.position.y + World.DropGasOffset, TransformGasEmit.position.z), Quaternion.identity);
					Puddle.transform.parent = World.DropGasParent;
					Puddle.transform.eulerAngles = new Vector3(90, Random.value * 360, 0);
					Puddle.transform.localScale = Vector3.one * Random.Range(World.DropGasScale.x, World.DropGasScale.y);
				}
				// Returning here keeps particles playing and keeps the accumulated fraction for
				// the next frame.
				return;
			}
		}
		// Whenever no gas is being poured, particles stop and the puddle count restarts from zero.
		if (GasParticles.isPlaying) GasParticles.Stop();
		StatusDropGas = 0;
	}

	public virtual void OnPathComplete(Pathfinding.Path p)
	{
		SeekPath = p.vectorPath;
		// An empty path leaves the previous end point in place.
		if (SeekPath.Count > 0) SeekPathLast = MLib.Vector3To2(SeekPath[SeekPath.Count - 1]);
		SeekPathDone = true;
	}

	public virtual void StatusGet()
	{
		// Each saved value is applied once and then removed, so a later load in the same transfer
		// object does not reapply it.
		GameDataTransfer Data = this.World.DataTransfer;
		if (Data)
		{
			if (Data.Floats.ContainsKey("SantaPosX"))
			{
				transform.position = new Vector3(Data.Floats["SantaPosX"], transform.position.y, transform.position.z);
				Data.Floats.Remove("SantaPosX");
			}
			if (Data.Floats.ContainsKey("SantaPosY"))
			{
				transform.position = new Vector3(transform.position.x, Data.Floats["SantaPosY"], transform.position.z);
				Data.Floats.Remove("SantaPosY");
			}
			if (Data.Floats.ContainsKey("SantaPosZ"))
			{
				transform.position = new Vector3(transform.position.x, transform.position.y, Data.Floats["SantaPosZ"]);
				Data.Floats.Remove("SantaPosZ");
			}
			if (Data.Floats.ContainsKey("SantaAng"))
			{
				transform.eulerAngles = new Vector3(transform.eulerAngles.x, Data.Floats["SantaAng"], transform.eulerAngles.z);
				Data.Floats.Remove("SantaAng");
			}
			if (Data.Floats.ContainsKey("SantaBagX"))
			{
				World.BagTra.position = new Vector3(Data.Floats["SantaBagX"], World.BagTra.position.y, World.BagTra.position.z);
				Data.Floats.Remove("SantaBagX");
			}
			if (Data.Floats.ContainsKey("SantaBagY"))
			{
				World.BagTra.position = new Vector3(World.BagTra.position.x, Data.Floats["SantaBagY"], World.BagTra.position.z);
				Data.Floats.Remove("SantaBagY");
			}
			if (Data.Floats.ContainsKey("SantaBagZ"))
			{
				World.BagTra.position = new Vector3(World.BagTra.position.x, World.BagTra.position.y, Data.Floats["SantaBagZ"]);
				Data.Floats.Remove("SantaBagZ");
			}
			if (Data.Ints.ContainsKey("GasAreaID"))
			{
				GasAreaID = Data.Ints["GasAreaID"];
				Data.Ints.Remove("GasAreaID");
			}
		}
	}

	public virtual void StatusSet()
	{
		// Each key is cleared first, so Add never meets a key that is already present.
		GameDataTransfer Data = this.World.DataTransfer;
		if (Data)
		{
			if (Data.Floats.ContainsKey("SantaPosX")) Data.Floats.Remove("SantaPosX");
			if (Data.Floats.ContainsKey("SantaPosY")) Data.Floats.Remove("SantaPosY");
			if (Data.Floats.ContainsKey("SantaPosZ")) Data.Floats.Remove("SantaPosZ");
			if (Data.Floats.ContainsKey("SantaAng")) Data.Floats.Remove("SantaAng");
			if (Data.Floats.ContainsKey("SantaBagX")) Data.Floats.Remove("SantaBagX");
			if (Data.Floats.ContainsKey("SantaBagY")) Data.Floats.Remove("SantaBagY");
			if (Data.Floats.ContainsKey("SantaBagZ")) Data.Floats.Remove("SantaBagZ");
			if (Data.Ints.ContainsKey("GasAreaID")) Data.Ints.Remove("GasAreaID");
			Data.Floats.Add("SantaPosX", this.transform.position.x);
			Data.Floats.Add("SantaPosY", this.transform.position.y);
			Data.Floats.Add("SantaPosZ", this.transform.position.z);
			Data.Floats.Add("SantaAng", this.transform.eulerAngles.y);
			Data.Floats.Add("SantaBagX", this.World.BagTra.position.x);
			Data.Floats.Add("SantaBagY", this.World.BagTra.position.y);
			Data.Floats.Add("SantaBagZ", this.World.BagTra.position.z);
			Data.Ints.Add("GasAreaID", GasAreaID);
		}
	}
}

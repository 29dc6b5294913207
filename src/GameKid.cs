/*
 * Drives a wandering character that walks between random explorable areas, watches for the player
 * inside its light and, after seeing the player long enough, runs to World.SantaTra to "tattle".
 * Each Update takes the next waypoint from the Seeker path (or the NavMesh path), moves and turns
 * according to the StatusAction state ("NORMAL", "INSPECT", "TATTLE") and updates detection and
 * the light. It then snaps to the ground and advances the StatusAnimation state machine, playing
 * any clip that changed. Seeker requests are throttled, and OnPathComplete delivers their results
 * later, with SeekPathDone blocking overlapping requests. Position and yaw survive scene changes
 * through name-keyed floats in World.DataTransfer: StatusSet writes them and StatusGet restores
 * and removes them.
 */
using UnityEngine;

using System.Collections.Generic;
using Pathfinding;
using System;

public class GameKid : MonoBehaviour
{

	public World World;
	public NavMeshAgent Nav;
	/// <summary>
	/// Rebuilt every NORMAL or TATTLE frame when Nav is set, and read through MLib.NavPathNext for
	/// the next position.
	/// </summary>
	NavMeshPath m_Path;
	public Seeker Seek;
	public float SeekSpeed = 5;
	/// <summary>
	/// Counts down by Time.deltaTime * SeekSpeed and gates new Seeker requests; each request adds
	/// 1, so with SeekSpeed 5 a repath comes at most every 0.2 s unless a waypoint is reached.
	/// </summary>
	float SeekTime;
	public List<Vector3> SeekPath;
	/// <summary>
	/// XZ position of the last point of the current path; moving stops once within 0.0125 of it.
	/// </summary>
	Vector2 SeekPathLast;
	/// <summary>
	/// True while no Seeker request is pending.
	/// </summary>
	bool SeekPathDone;
	Vector3 TravelTarget;
	public Light m_Light;
	/// <summary>
	/// Base light range cached in Start; it is doubled while the player counts as seen.
	/// </summary>
	float m_LightRange;
	public Animation m_Animation;
	public Transform TransformMove;
	string StatusAction;
	string StatusAnimation;
	/// <summary>
	/// Clip name from the previous frame; a difference from StatusAnimation triggers playback.
	/// </summary>
	string StatusAnimationOld;
	public float SpeedWalk = 1;
	public float SpeedWalkAnimation = 1;
	public float SpeedRun = 1;
	public float SpeedRunAnimation = 1;
	public float SpeedAngle = 10;
	/// <summary>
	/// Minimum (x) and maximum (y) idle seconds between wander targets.
	/// </summary>
	public Vector2 IdleLength = new Vector2(3, 5);
	float IdleTime = 2;
	/// <summary>
	/// LastSeen holds the player position while lit; LastSeenTime gains 4 * DeltaTimeAI per lit
	/// frame, so 0.25 s of AI time reaches 1 and raises the alarm.
	/// </summary>
	Vector3 LastSeen;
	float LastSeenTime;

	/// <summary>
	/// When set, picks a new wander target at once and also stops walking in NORMAL until that
	/// happens.
	/// </summary>
	public bool GetNewLocation;

	public virtual void Start()
	{

		if (Nav)
		{
			// The agent only computes paths; the transform is moved by hand and the agent is
			// re-synced with Warp.
			Nav.updatePosition = false;
			Nav.updateRotation = false;
		}
		SeekPath = new List<Vector3>();
		SeekPathLast = transform.position;
		SeekPathDone = true;

		TravelTarget = transform.position;

		m_LightRange = m_Light.range;

		StatusAction = "NORMAL";
		StatusAnimation = "Idle";
		StatusAnimationOld = "Idle";
		m_Animation.Play(StatusAnimation, PlayMode.StopAll);

		// Runs last so a position carried over from the previous scene overrides the scene
		// placement.
		StatusGet();
	}

	public virtual void Update()
	{

		// Saves position every frame while a scene change is pending.
		if (World.ChangeSceneNow > 0) StatusSet();

		bool SeekPosReached = false;

		Vector3 PosLast = transform.position;
		float AngleLast = transform.eulerAngles.y;

		Vector3 PosNext = PosLast;
		if (Nav) PosNext = MLib.NavPathNext(m_Path);

		// A Seeker path overrides the NavMesh waypoint; index 1 is used because index 0 is where
		// the path request started.
		if (SeekPath.Count > 1)
			PosNext = SeekPath[1];

		// Horizontal direction only; it is zero when PosNext equals the current position.
		Vector2 DirNext = new Vector2(PosNext.x - transform.position.x, PosNext.z - transform.position.z).normalized;

		if (StatusAction == "NORMAL")
		{

			if (SeekPath.Count > 1 && !(Vector2.Distance(MLib.Vector3To2(transform.position), SeekPathLast) <= 0.0125f) && !GetNewLocation)
			{

				// Within one step of the waypoint it snaps there instead of overshooting, and
				// SeekPosReached forces an immediate repath. Otherwise the step scales with the
				// absolute z offset of TransformMove times 10, so a zero offset means no progress.
				if (Vector2.Distance(MLib.Vector3To2(transform.position), MLib.Vector3To2(PosNext)) <= SpeedWalk * World.DeltaTimeAI)
				{
					transform.position = PosNext;
					SeekPosReached = true;
				}
				else
					transform.position = transform.position + new Vector3(DirNext.x * SpeedWalk, 0, DirNext.y * SpeedWalk) * Mathf.Abs(TransformMove.localPosition.z * 10) * World.DeltaTimeAI;

				// Vector2.Angle is unsigned (0..180), so a negative x is mirrored below; for
				// DirNext (-1, 0), 90 becomes 270.
				float Angle = Vector2.Angle(new Vector2(0, 1), DirNext);
				transform.eulerAngles = new Vector3(transform.eulerAngles.x, Angle, transform.eulerAngles.z);

				if (DirNext.x < 0)
				{
					float Dir = -transform.eulerAngles.y + 360;
					transform.eulerAngles = new Vector3(transform.eulerAngles.x, Dir, transform.eulerAngles.z);
				}

				if (StatusAnimation != "WalkLoop") StatusAnimation = "WalkStart";
			}
			else
			{
				
				// Also reached when the path end is reached or GetNewLocation holds the character
				// still.
				if (StatusAnimation != "Idle") StatusAnimation = "WalkStop";
				if (IdleTime > 0 || GetNewLocation)
				{
					IdleTime -= World.DeltaTimeAI;
					if (IdleTime <= 0 || GetNewLocation)
					{
						Transform Area = default(Transform);
						bool Found;
						// Draws random children of World.ExploreArea until one is explorable; a
						// child without GameExploreArea counts as explorable.
						while(true)
						{
							Found = true;
							Area = World.ExploreArea.GetChild(UnityEngine.Random.Range(0, World.ExploreArea.childCount));
							GameExploreArea ea = Area.GetComponent<GameExploreArea>();
							if (ea) Found = ea.Explorable;
							if (Found)
							{
								break;
							}
							
						}
						
						// Y is zeroed and the target is spread uniformly within half the area's
						// local scale; a scale x of 4 gives an x offset in -2..2.
						TravelTarget = new Vector3(Area.position.x, 0, Area.position.z);
						TravelTarget.x += (UnityEngine.Random.value - 0.5f) * Area.localScale.x;
						TravelTarget.z += (UnityEngine.Random.value - 0.5f) * Area.localScale.z;

						IdleTime = UnityEngine.Random.Range(IdleLength.x, IdleLength.y);
						GetNewLocation = false;
					}
				}
			}

			if (Nav)
				if (Nav.Warp(transform.position))
				{
					// Warp succeeded, so the agent sits at the transform and the path starts from
					// there.
					m_Path = new NavMeshPath();
					Nav.CalculatePath(TravelTarget, m_Path);
				}
		}

		// INSPECT stays in place; it returns to NORMAL when the Inspect clip finishes.
		if (StatusAction == "INSPECT" && StatusAnimation != "Inspect") StatusAnimation = "Inspect";

		if (StatusAction == "TATTLE")
			if (StatusAnimation == "Find" && !(m_Animation[StatusAnimation].normalizedTime >= 0.5f))
			{
				// During the first half of Find, faces where the player was last seen.
				float Angle = MLib.DirectionToAngle(new Vector2(LastSeen.x - transform.position.x, LastSeen.z - transform.position.z).normalized);
				transform.eulerAngles = new Vector3(transform.eulerAngles.x, Angle, transform.eulerAngles.z);
			}
			else if (!(Vector3.Distance(World.SantaTra.position, transform.position) <= 0.5f))
			{

				// Runs along the path toward World.SantaTra until within 0.5 units of it.
				if (SeekPath.Count > 1 && !(Vector2.Distance(MLib.Vector3To2(transform.position), SeekPathLast) <= 0.0125f))
				{

					if (Vector2.Distance(new Vector2(transform.position.x, transform.position.z), new Vector2(PosNext.x, PosNext.z)) <= SpeedRun * World.DeltaTimeAI)
					{
						transform.position = PosNext;
						SeekPosReached = true;
					}
					else
						transform.position = transform.position + new Vector3(DirNext.x * SpeedRun, 0, DirNext.y * SpeedRun) * Mathf.Abs(TransformMove.localPosition.z * 10) * World.DeltaTimeAI;

					float Angle = MLib.DirectionToAngle(DirNext);
					transform.eulerAngles = new Vector3(transform.eulerAngles.x, Angle, transform.eulerAngles.z);

					// Touching the player within 0.125 in XZ sets "Thrown" and sets the player's
					// yaw from the direction from the player to this object.
					if (Vector2.Distance(MLib.Vector3To2(World.PlayerTra.position), MLib.Vector3To2(transform.position)) < 0.125f && World.PlayerScr.Anim != "Thrown")
					{
						World.PlayerScr.Anim = "Thrown";
						World.PlayerScr.Angle.y = MLib.DirectionToAngle(transform.position - World.PlayerTra.position);
						World.PlayerTra.eulerAngles = new Vector3(World.PlayerTra.eulerAngles.x, World.PlayerScr.Angle.y, World.PlayerTra.eulerAngles.z);
					}

					if (StatusAnimation != "RunLoop") StatusAnimation = "RunStart";
				}
				else
				{
					if (StatusAnimation != "Idle") StatusAnimation = "RunStop";
				}

				// Keeps the Seeker chasing World.SantaTra's current position.
				TravelTarget = World.SantaTra.position;
				if (Nav)
					if (Nav.Warp(transform.position))
					{
						m_Path = new NavMeshPath();
						Nav.CalculatePath(World.SantaTra.position, m_Path);
					}
			}
			else
			{
				
				if (StatusAnimation == "RunStart" || StatusAnimation == "RunLoop") StatusAnimation = "RunStop";
				// Starts Tattle once idle, or once RunStop is past 75%.
				if (StatusAnimation == "Idle" || (StatusAnimation == "RunStop" && !(m_Animation[StatusAnimation].normalizedTime <= 0.75f))) StatusAnimation = "Tattle";

				if (StatusAnimation == "Tattle")
				{
					float Angle = MLib.DirectionToAngle(new Vector2(World.SantaTra.position.x, World.SantaTra.position.z) - new Vector2(transform.position.x, transform.position.z));
					transform.eulerAngles = new Vector3(transform.eulerAngles.x, Angle, transform.eulerAngles.z);
				}
				// Unless World.SantaScr is running, points its Listen at this character and clears
				// Inspect.
				if (World.SantaScr.StatusAnimation != "Reg-RunLoop" && World.SantaScr.StatusAnimation != "Reg-RunStart")
				{
					World.SantaScr.Listen = transform.position;
					World.SantaScr.Inspect = Vector3.zero;
				}
			}

		if (Seek)
		{
			if (SeekTime > 0)
				SeekTime -= Time.deltaTime * SeekSpeed;
			// Requests only when the timer runs out or a waypoint was reached, and never while a
			// request is still pending.
			if (SeekTime <= 0 || SeekPosReached)
				if (SeekPathDone)
				{
					SeekTime++;
					Seek.StartPath(transform.position, TravelTarget, OnPathComplete);
					SeekPathDone = false;
				}
		}

		// Light eases toward white normally, and toward red with double range once alarmed, then
		// further toward yellow during INSPECT.
		if (LastSeenTime < 1)
		{
			m_Light.range = m_LightRange;
			m_Light.color = Color.Lerp(m_Light.color, Color.white, World.DeltaTimeUnscaled * 10);
		}
		else {
			m_Light.range = m_LightRange * 2;
			m_Light.color = Color.Lerp(m_Light.color, new Color(1, 0.25f, 0.25f), World.DeltaTimeUnscaled * 10);
			if (StatusAction == "INSPECT")
				m_Light.color = Color.Lerp(m_Light.color, new Color(1, 1, 0.5f), World.DeltaTimeUnscaled * 10);
		}

		// The test point is 75% up the player's collider height; a costume or the "Fire" animation
		// hides the player.
		if (World.PositionInLightRange(World.PlayerTra.position + new Vector3(0, World.PlayerScr.ColliderHeight * 0.75f, 0), m_Light) &&
			!World.PlayerScr.Costume &&
			World.PlayerScr.Anim != "Fire")
		{
			LastSeen = World.PlayerTra.position;
			// Once LastSeenTime reaches 1 it stays there until Tattle finishes and resets it.
			if (!(LastSeenTime >= 1))
			{
				LastSeenTime += World.DeltaTimeAI * 4;
				if (LastSeenTime >= 1)
				{
					StatusAction = "TATTLE";
					StatusAnimation = "Find";
				}
			}
		}
		else if (LastSeen != Vector3.zero)
			if (!(LastSeenTime >= 1))
			{
				// Losing sight before the alarm switches to INSPECT and clears LastSeen, so this
				// branch fires only once per sighting.
				StatusAction = "INSPECT";
				StatusAnimation = "Inspect";
				LastSeenTime = 0;
				LastSeen = Vector3.zero;
			}

		RaycastHit Hit = new RaycastHit();
		// The ray starts 0.25 above the feet and points down against the level mask; only y is
		// changed.
		if (Physics.Raycast(transform.position + new Vector3(0, 0.25f, 0), new Vector3(0, -1, 0), out Hit, Mathf.Infinity, World.GetLayerMaskLevel()))
		{
			Vector3 From = transform.position;
			From.y = Hit.point.y;
			transform.position = From;
		}

		// The yaw set earlier is only a target; this eases from last frame's yaw toward it, and
		// the next two lines zero pitch and roll.
		float AngleNew = Mathf.LerpAngle(AngleLast, transform.eulerAngles.y, SpeedAngle * World.DeltaTime);
		transform.eulerAngles = new Vector3(transform.eulerAngles.x, AngleNew, transform.eulerAngles.z);

		transform.eulerAngles = new Vector3(0, transform.eulerAngles.y, transform.eulerAngles.z);

		transform.eulerAngles = new Vector3(transform.eulerAngles.x, transform.eulerAngles.y, 0);

		// Clip transitions are checked only when the clip did not change this frame; a
		// normalizedTime of 1 means one full pass.
		if (StatusAnimation == StatusAnimationOld)
		{
			if (StatusAnimation == "WalkStart" && !(m_Animation[StatusAnimation].normalizedTime < 1)) StatusAnimation = "WalkLoop";
			if (StatusAnimation == "WalkStop" && !(m_Animation[StatusAnimation].normalizedTime < 1)) StatusAnimation = "Idle";
			if (StatusAnimation == "RunStart" && !(m_Animation[StatusAnimation].normalizedTime < 1)) StatusAnimation = "RunLoop";
			if (StatusAnimation == "RunStop" && !(m_Animation[StatusAnimation].normalizedTime < 1)) StatusAnimation = "Idle";

			if (StatusAnimation == "Inspect" && !(m_Animation[StatusAnimation].normalizedTime < 1))
			{
				StatusAnimation = "Idle";
				StatusAction = "NORMAL";
			}
			// Find hands over at 75%, and the TATTLE branch then starts running.
			if (StatusAnimation == "Find" && !(m_Animation[StatusAnimation].normalizedTime < 0.75f)) StatusAnimation = "Idle";
			if (StatusAnimation == "Tattle" && !(m_Animation[StatusAnimation].normalizedTime < 1))
			{
				StatusAnimation = "Idle";
				StatusAction = "NORMAL";
				// Passes the sighting to World.SantaScr as an inspect point and clears detection.
				World.SantaScr.Inspect = LastSeen;
				World.SantaScr.Listen = Vector3.zero;
				LastSeen = Vector3.zero;
				LastSeenTime = 0;
			}
		}

		if (StatusAnimation != StatusAnimationOld)
		{
			// Loop clips start hard with StopAll; other clips cross-fade over the listed seconds.
			if (StatusAnimation == "Idle") m_Animation.CrossFade(StatusAnimation, 1);
			if (StatusAnimation == "WalkStart") m_Animation.CrossFade(StatusAnimation, 0.5f);
			if (StatusAnimation == "WalkLoop") m_Animation.Play(StatusAnimation, PlayMode.StopAll);
			if (StatusAnimation == "WalkStop") m_Animation.CrossFade(StatusAnimation, 0.5f);
			if (StatusAnimation == "RunStart") m_Animation.CrossFade(StatusAnimation, 0.5f);
			if (StatusAnimation == "RunLoop") m_Animation.Play(StatusAnimation, PlayMode.StopAll);
			if (StatusAnimation == "RunStop") m_Animation.CrossFade(StatusAnimation, 0.25f);
			if (StatusAnimation == "Inspect") m_Animation.CrossFade(StatusAnimation, 0.5f);
			if (StatusAnimation == "Find") m_Animation.CrossFade(StatusAnimation, 0.25f);
			if (StatusAnimation == "Tattle") m_Animation.CrossFade(StatusAnimation, 0.5f);
			StatusAnimationOld = StatusAnimation;
		}

		// Clip speed follows World.SpeedAI, and the loop clips are also scaled by their animation
		// multipliers.
		m_Animation[StatusAnimation].speed = World.SpeedAI;
		if (StatusAnimation == "WalkLoop")
			m_Animation[StatusAnimation].speed = m_Animation[StatusAnimation].speed * SpeedWalkAnimation;
		if (StatusAnimation == "RunLoop")
			m_Animation[StatusAnimation].speed = m_Animation[StatusAnimation].speed * SpeedRunAnimation;

	}

	/// <summary>
	/// Seeker callback: replaces the path and records its end, keeping the old end on an empty
	/// path, and allows the next request.
	/// </summary>
	public virtual void OnPathComplete(Path p)
	{

		SeekPath = p.vectorPath;
		if (SeekPath.Count > 0) SeekPathLast = MLib.Vector3To2(SeekPath[SeekPath.Count - 1]);
		SeekPathDone = true;
	}

	public virtual void StatusGet()
	{

		GameDataTransfer DataTransfer = World.DataTransfer;

		if (DataTransfer)
		{

			// Each key is applied on its own and then removed, so a saved value is restored only
			// once.
			if (DataTransfer.Floats.ContainsKey(transform.name + "PosX"))
			{
				float p = DataTransfer.Floats[transform.name + "PosX"];
				Vector3 np = transform.position;
				np.x = p;
				transform.position = np;
				DataTransfer.Floats.Remove(transform.name + "PosX");
			}
			if (DataTransfer.Floats.ContainsKey(transform.name + "PosY"))
			{
				float p = DataTransfer.Floats[transform.name + "PosY"];
				Vector3 np = transform.position;
				np.y = p;
				transform.position = np;
				DataTransfer.Floats.Remove(transform.name + "PosY");
			}
			if (DataTransfer.Floats.ContainsKey(transform.name + "PosZ"))
			{
				float p = DataTransfer.Floats[transform.name + "PosZ"];
				Vector3 np = transform.position;
				np.z = p;
				transform.position = np;
				DataTransfer.Floats.Remove(transform.name + "PosZ");
			}
			if (DataTransfer.Floats.ContainsKey(transform.name + "Ang"))
			{
				float p = DataTransfer.Floats[transform.name + "Ang"];
				Vector3 ne = transform.eulerAngles;
				ne.y = p;
				transform.eulerAngles = ne;
				DataTransfer.Floats.Remove(transform.name + "Ang");
			}
		}
	}

	public virtual void StatusSet()
	{

		GameDataTransfer DataTransfer = World.DataTransfer;

		if (DataTransfer)
		{

			// Old keys are removed first so the Add calls below do not collide with earlier
			// entries.
			if (DataTransfer.Floats.ContainsKey(transform.name + "PosX")) DataTransfer.Floats.Remove(transform.name + "PosX");
			if (DataTransfer.Floats.ContainsKey(transform.name + "PosY")) DataTransfer.Floats.Remove(transform.name + "PosY");
			if (DataTransfer.Floats.ContainsKey(transform.name + "PosZ")) DataTransfer.Floats.Remove(transform.name + "PosZ");

			if (DataTransfer.Floats.ContainsKey(transform.name + "Ang")) DataTransfer.Floats.Remove(transform.name + "Ang");

			DataTransfer.Floats.Add(transform.name + "PosX", transform.position.x);
			DataTransfer.Floats.Add(transform.name + "PosY", transform.position.y);
			DataTransfer.Floats.Add(transform.name + "PosZ", transform.position.z);

			DataTransfer.Floats.Add(transform.name + "Ang", transform.eulerAngles.y);
		}
	}
}

/*
 * Drives the player character each frame: it reads movement input relative to the camera's yaw,
 * turns and moves the transform, pushes it out of level entities, snaps it to the ground and then
 * picks an animation. World.GameStatus selects the mode: the Wake, Thrown and Fire states and free
 * movement run only under "GAME", because the else-if chain hangs off the inner Anim test, while
 * "INTERACT" hides the body and lets the accept button take World.Interact's item into
 * ItemReparent and return to "GAME". Holding the FPS button hides the mesh, and input then steers
 * the camera and Angle instead of walking. In the "=House" scene the position and yaw are saved to
 * World.DataTransfer.Floats on a scene change and restored in Start.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

[System.Serializable]

public class GamePlayer : MonoBehaviour {
public World World;
public GameCamera m_Camera;
public Animation m_Animation;
public string Anim;
string AnimOld;
public bool InsideHouse = true;
public ParticleSystem FireParticles;
public Transform CameraParent;
public Transform CameraMain;
public Renderer m_Renderer;
/// <summary>
/// Copy of the renderer's materials taken in Start; the _Hide value on each of them is set every
/// frame from DrawMesh.
/// </summary>
Material[] Mat;
public float SpeedWalk = 2.5f;
public float SpeedRun = 5f;
public float SpeedThrown = 2f;
public float ColliderRadius = 1f;
public float ColliderHeight = 1f;
/// <summary>
/// ColliderQuality and ColliderIteration are passed to MLib.DiscCollide as integers, so any
/// fraction is dropped.
/// </summary>
public float ColliderQuality = 4f;
public float ColliderIteration = 2f;
public GameInteract Interactable;
public Vector2 Angle;
public bool Costume;
public Transform Item;
public Transform ItemReparent;
public Vector3 ItemReparentOffset;
GameInteract ItemInteract;
Renderer ItemRnd;

public virtual void Start () {
	//Save Material
	Mat = m_Renderer.materials;

	//Run Animation Speed
	m_Animation["Run"].speed = 1.5f;

	//Default State
	Anim = "Idle";

	// Wake is the default only in the House scene, and StatusGet runs after this so that a
	// restored position can replace it with Idle.
	if (SceneManager.GetActiveScene().name == "=House") Anim = "Wake";
	
	//Search For Variables
	StatusGet ();
	
	//Get Rotation
	Angle = new Vector2 (0, transform.eulerAngles.y);
}

public virtual void Update () {
	//Scene Change
	if (World.ChangeSceneNow > 0) StatusSet ();
	
	//Raycast
	RaycastHit Hit;

	//Default
	var DrawMesh = true;

	//Default States
	var DefaultAngle = transform.eulerAngles.y;
	
	// Move stays zero unless free movement reads the stick, so in every other state the walk step
	// below adds nothing.
	var Move = Vector2.zero;
	var MoveWorld = Vector2.zero;
	
	// The pose from before the move is kept for the entity raycast and for smoothing the turn.
	var DefaultPosition = transform.position;
	var DefaultSpeed = 0f;
	
	//Available Animations = "Wake", "Idle", "Walk", "Run", "Thrown", "Fire".
	if (World.GameStatus == "GAME") if (Anim == "Wake") {
		//Deactivate FPS
		m_Camera.FPS = false;
		
		//Stop And Exit State
		if (!(m_Animation[Anim].normalizedTime < 1)) Anim = "Idle";

		//Skip With Cancel Button
		if (World.INPUT.KeyCancel || World.INPUT.PadCancel) m_Animation[Anim].normalizedTime = 1;
	} else if (Anim == "Thrown") {
		//Deactivate FPS
		m_Camera.FPS = false;
		
		//Knockback With Delay
		if (!(m_Animation[Anim].normalizedTime >= 0.1f)) transform.position = transform.position - MLib.AngleToDirection (Angle.y) * World.DeltaTime * SpeedThrown;
		
		//Stop And Exit State
		if (!(m_Animation[Anim].normalizedTime < 1)) Anim = "Idle";
	} else if (Anim == "Fire") {
		//Deactivate FPS
		m_Camera.FPS = false;
		
		//Game Over
		if (!(m_Animation[Anim].normalizedTime < 1)) World.ChangeScene = "=GameOver";

		//Skip With Cancel Button
		if (World.INPUT.KeyCancel || World.INPUT.PadCancel) m_Animation[Anim].normalizedTime = 1;
	} else {
		//Default Animation
		Anim = "Idle";
		
		//Normal Camera Movement
		if (!m_Camera.FPS) {
			//String To Vector2
			Move.x = World.INPUT.KeyX + World.INPUT.PadLX + World.INPUT.PadDX;
			// Keyboard, left stick and d-pad are summed, so pressing several at once can go past 1
			// until the next step normalises it.
			Move.y = World.INPUT.KeyY + World.INPUT.PadLY + World.INPUT.PadDY;
			
			//Two Axis Normalize
			if (!(Move.magnitude <= 1)) Move = Move.normalized;
			
			//Clamp
			if (!(Move.magnitude >= 0.1f)) Move = Vector2.zero;
			
			//Walk
			if (!(Move.magnitude < 0.1f)) {
				// Thresholds on the clamped magnitude: 0.3 walks at SpeedWalk, while 0.7 passes
				// both tests and runs at SpeedRun, because the run check comes second.
				DefaultSpeed = SpeedWalk;
				Anim = "Walk";
			}
			
			//Run
			if (!(Move.magnitude < 0.5f)) {
				DefaultSpeed = SpeedRun;
				Anim = "Run";
			}
		} else {
			//Non Player Controlled Angle
			DrawMesh = false;
			
			//String To Vector2
			var Look = new Vector2 (World.INPUT.KeyX + World.INPUT.PadLX + World.INPUT.PadDX, Mathf.Clamp01 (World.INPUT.KeyY + World.INPUT.PadLY + World.INPUT.PadDY));
			
			//Movement Normalize
			if (!(Look.magnitude <= 1)) Look = Look.normalized;
			
			//Camera Peek
			m_Camera.Peek (Look);
		}
		
		//Interact
		if (Interactable) if (World.INPUT.KeyAccept || World.INPUT.PadAccept) {
			//Interact
			if (Interactable.CameraView) World.Interact = Interactable;
			// The bag's yaw is set from the direction running from the player to the interactable,
			// as MLib.DirectionToAngle converts it.
			if (Interactable.BagAnimation) {
				World.BagAniPlay = "Interact";
				Interactable.BagAnimation.Play (World.BagAniPlay, PlayMode.StopAll);
				
				//Angle
				var NewAngle = MLib.DirectionToAngle (Interactable.transform.position - transform.position);
				var InteractAngle = Interactable.transform.eulerAngles;
				InteractAngle.y = NewAngle;
				Interactable.transform.eulerAngles = InteractAngle;
			}
		}

		//FPS Controll
		if (World.INPUT.KeyFpsHold || World.INPUT.PadFpsHold) m_Camera.FPS = true; else m_Camera.FPS = false;
	}

	//Item
	if (World.GameStatus == "INTERACT") {
		//Default Animation
		Anim = "Idle";
		
		//Dont Draw Charakter While Interacting
		DrawMesh = false;
		
		//Interact
		if (World.INPUT.KeyAccept || World.INPUT.PadAccept) {
			//Select Item
			if (World.Interact.Item) {
				//Drop First
				if (Item) ItemRemove ();
				
				//Attach
				Item = World.Interact.Item;
				// The item is parented to ItemReparent, zeroed in position and rotated by
				// ItemReparentOffset; ItemInteract records the player's Interactable so that
				// ItemRemove can later give it back.
				Item.parent = ItemReparent;
				Item.localPosition = Vector3.zero;
				Item.localEulerAngles = ItemReparentOffset;
				
				ItemInteract = Interactable;
				ItemRnd = Item.GetComponent<Renderer>();
			}
			
			//Finish Animation
			if (World.Interact.BagAnimation) {
				World.BagAniPlay = "InteractDone";
				World.Interact.BagAnimation.Play (World.BagAniPlay, PlayMode.StopAll);
			}

			//Game
			World.Interact = null;
			World.GameStatus = "GAME";
		}
	}

	//Transition
	if (World.GameStatus == "TRANSITION" && Anim != "Wake") Anim = "Idle";

	//Make Matrix From Camera
	var MatrixAngle = CameraParent.eulerAngles.y;
	
	// The camera's yaw turns stick forward and right into world X/Z, so at a yaw of 90 forward
	// pushes along +X.
	MoveWorld = new Vector2 (Mathf.Sin (Mathf.Deg2Rad * (MatrixAngle)), Mathf.Cos (Mathf.Deg2Rad * (MatrixAngle))) * Move.y;
	// Stick X uses the yaw plus 90 degrees, so at a yaw of 0 pushing right moves along +X.
	MoveWorld += new Vector2 (Mathf.Sin (Mathf.Deg2Rad * (MatrixAngle + 90)), Mathf.Cos (Mathf.Deg2Rad * (MatrixAngle + 90))) * Move.x;
	
	// Normalising drops the analog size, so speed comes only from DefaultSpeed; a zero vector
	// stays zero, and the player neither moves nor turns.
	MoveWorld = MoveWorld.normalized;
	
	//Player Angle
	if (!m_Camera.FPS) {
		Angle.x = 0;
		
		if (!(MoveWorld.magnitude <= 0)) {
			// Vector2.Angle is unsigned, from 0 to 180, so moves with negative X are mirrored:
			// MoveWorld (-1, 0) gives 90, which becomes 270.
			Angle.y = Vector2.Angle (new Vector2 (0, 1), MoveWorld);
			if (!(MoveWorld.x >= 0)) Angle.y = -Angle.y + 360;
		}
	}
	
	//Angle From Non Player Controlled Camera
	if (m_Camera.FPS && !World.VR) {
		var FPS = Vector2.zero;
		// The mouse is scaled by 2 and the right stick by 6 with its Y inverted; pitch is clamped
		// to plus or minus 80 degrees and yaw is wrapped by MLib.AngleWrap.
		FPS += new Vector2 (World.INPUT.MouseX * 2, World.INPUT.MouseY * 2);
		FPS += new Vector2 (World.INPUT.PadRX * 6, World.INPUT.PadRY * -6);
		
		Angle.x = Mathf.Clamp (Angle.x - FPS.y, -80, 80);
		Angle.y = MLib.AngleWrap (Angle.y + FPS.x);
	}
	
	//Walk To
	transform.position = new Vector3 (transform.position.x + MoveWorld.x * DefaultSpeed * World.DeltaTime, transform.position.y, transform.position.z);
	transform.position = new Vector3 (transform.position.x, transform.position.y, transform.position.z + MoveWorld.y * DefaultSpeed * World.DeltaTime);

	//Angle
	transform.eulerAngles = new Vector3 (0, transform.eulerAngles.y, transform.eulerAngles.z);
	// The yaw eases from its value before this frame toward Angle.y, with 15 times DeltaTime as
	// the blend, so at 60 fps a quarter of the remaining turn is made each frame.
	transform.eulerAngles = new Vector3 (transform.eulerAngles.x, Mathf.LerpAngle (DefaultAngle, Angle.y, 15 * World.DeltaTime), transform.eulerAngles.z);
	transform.eulerAngles = new Vector3 (transform.eulerAngles.x, transform.eulerAngles.y, 0);

	//Collision Vs. Entities
	if (Physics.Raycast (DefaultPosition + new Vector3 (0, ColliderHeight, 0), transform.position - DefaultPosition, out Hit, Vector3.Distance (transform.position, DefaultPosition) + ColliderRadius, World.GetLayerMaskLevelEntities())) transform.position = DefaultPosition + (transform.position - DefaultPosition).normalized * (Hit.distance - ColliderRadius);
	// After the ray above pulls the move back to ColliderRadius short of any entity it hits,
	// MLib.DiscCollide resolves the remaining overlap at ColliderHeight, and the height offset is
	// then removed again.
	transform.position = MLib.DiscCollide (transform.position + new Vector3 (0, ColliderHeight, 0), ColliderRadius, World.GetLayerMaskLevelEntities(), (int)ColliderQuality, (int)ColliderIteration) - new Vector3 (0, ColliderHeight, 0);

	//Stick Player To Ground
	if (Physics.Raycast (transform.position + new Vector3 (0, ColliderHeight, 0), Vector3.down, out Hit, Mathf.Infinity, World.GetLayerMaskLevel())) transform.position = new Vector3 (transform.position.x, Hit.point.y, transform.position.z);

	//Hide
	foreach (var CurrentMat in Mat) {
		if (DrawMesh) CurrentMat.SetInt ("_Hide", 0);
		if (!DrawMesh) CurrentMat.SetInt ("_Hide", 1);
	}
	
	m_Renderer.enabled = DrawMesh;
	// A held item follows the body's visibility, so it hides while interacting or in FPS view.
	if (ItemRnd) ItemRnd.enabled = DrawMesh;

	//Set Animation
	if (Anim != AnimOld) {
		// Only a change of Anim starts playback: Wake restarts at once, Idle crossfades over 0.25
		// seconds and the other states over 0.125.
		if (Anim == "Wake") m_Animation.Play (Anim, PlayMode.StopAll);
		if (Anim == "Idle") m_Animation.CrossFade (Anim, 0.25f);
		if (Anim == "Walk") m_Animation.CrossFade (Anim, 0.125f);
		if (Anim == "Run") m_Animation.CrossFade (Anim, 0.125f);
		if (Anim == "Thrown") m_Animation.CrossFade (Anim, 0.125f);
		if (Anim == "Fire") m_Animation.CrossFade (Anim, 0.125f);
		
		AnimOld = Anim;
	}
	
	//Particles
	if (FireParticles) if (Anim == "Fire") {
		if (!FireParticles.isPlaying) FireParticles.Play (true);
	} else if (FireParticles.isPlaying) FireParticles.Stop (true);

	//In Or Outside House
	InsideHouse = true;
	
	if (World.InsideArea) {
		InsideHouse = false;
		
		// Each child of InsideArea is a box on X and Z given by its position and lossyScale;
		// standing within any of them, borders included, sets InsideHouse, and with no InsideArea
		// the value stays true.
		for (var i = 0; i < World.InsideArea.childCount; i++) {
			var Area = World.InsideArea.GetChild (i);
			
			if (!(World.PlayerTra.position.x < Area.position.x - Area.lossyScale.x / 2)) if (!(World.PlayerTra.position.x > Area.position.x + Area.lossyScale.x / 2)) if (!(World.PlayerTra.position.z < Area.position.z - Area.lossyScale.z / 2)) if (!(World.PlayerTra.position.z > Area.position.z + Area.lossyScale.z / 2)) InsideHouse = true;
		}
	}
}

public virtual void ItemRemove () {
	// The held item's interactable is made active again and reset before all item references are
	// cleared.
	ItemInteract.Active = true;
	ItemInteract.ItemReset ();

	Item = null;
	
	ItemInteract = null;
	ItemRnd = null;
}

public virtual void StatusGet () {
	//Level House
	if (SceneManager.GetActiveScene().name == "=House") {
		var DataTransfer = World.DataTransfer;
		
		if (DataTransfer) {
			if (DataTransfer.Floats.ContainsKey ("PlayerPosX")) {
				transform.position = new Vector3 (DataTransfer.Floats["PlayerPosX"], transform.position.y, transform.position.z);
				DataTransfer.Floats.Remove ("PlayerPosX");
				
				// A stored position means a return to the house, so the Wake state set in Start
				// becomes Idle.
				Anim = "Idle";
			}
			
			if (DataTransfer.Floats.ContainsKey ("PlayerPosY")) {
				transform.position = new Vector3 (transform.position.x, DataTransfer.Floats["PlayerPosY"], transform.position.z);
				DataTransfer.Floats.Remove ("PlayerPosY");
			}
			
			if (DataTransfer.Floats.ContainsKey ("PlayerPosZ")) {
				transform.position = new Vector3 (transform.position.x, transform.position.y, DataTransfer.Floats["PlayerPosZ"]);
				DataTransfer.Floats.Remove ("PlayerPosZ");
			}
			
			if (DataTransfer.Floats.ContainsKey ("PlayerAng")) {
				transform.eulerAngles = new Vector3 (transform.eulerAngles.x, DataTransfer.Floats["PlayerAng"], transform.eulerAngles.z);
				DataTransfer.Floats.Remove ("PlayerAng");
			}
		}
	}
}

public virtual void StatusSet () {
	//Level House
	if (SceneManager.GetActiveScene().name == "=House") {
		var DataTransfer = World.DataTransfer;

		if (DataTransfer) {
			// Old keys are removed first so Add never meets a key already present; yaw is saved
			// from Angle.y rather than from the smoothed transform.
			if (DataTransfer.Floats.ContainsKey ("PlayerPosX")) DataTransfer.Floats.Remove ("PlayerPosX");
			if (DataTransfer.Floats.ContainsKey ("PlayerPosY")) DataTransfer.Floats.Remove ("PlayerPosY");
			if (DataTransfer.Floats.ContainsKey ("PlayerPosZ")) DataTransfer.Floats.Remove ("PlayerPosZ");
			if (DataTransfer.Floats.ContainsKey ("PlayerAng")) DataTransfer.Floats.Remove ("PlayerAng");
			
			DataTransfer.Floats.Add ("PlayerPosX", transform.position.x);
			DataTransfer.Floats.Add ("PlayerPosY", transform.position.y);
			DataTransfer.Floats.Add ("PlayerPosZ", transform.position.z);
			DataTransfer.Floats.Add ("PlayerAng", Angle.y);
		}
	}
}
}

/*
 * Runs a three-dial combination padlock: while the player is interacting with this lock's
 * GameInteract, directional input picks a dial and turns its digit, and each frame the digits are
 * compared with whichever of World.Clues' ClueA, ClueB or ClueC the PadLock flags enable. A match
 * starts a one-second countdown that ends by destroying the lock and DialToDelete and writing a
 * "Delete" entry to World.DataTransfer.Ints. LateUpdate turns the dial transforms toward their
 * digits and brightens the selected dial, or every dial while opening. Dial values survive scene
 * changes through StatusSet, called while World.ChangeSceneNow is positive, and StatusGet, called
 * from Start.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

[System.Serializable]

public class GamePadlock : MonoBehaviour {
public World World;
public InputManager INPUT;
public GameInteract Interact;
public bool PadLockA;
public bool PadLockB;
public bool PadLockC;
public int[] Dial = new int[3];
public Transform[] DialTra = new Transform[3];
public Renderer[] DialRnd = new Renderer[3];
public float DialSpeed = 15f;
public int DialHighlight;
public float DialHighlightAdd = 0.25f;
public GameObject DialToDelete;
/// <summary>
/// Seconds left before the lock is destroyed; any positive value means opening is under way, which
/// blocks dial input and lights every dial.
/// </summary>
float ToDelete;
float ColorAdd;
float LitAmount;

public virtual void Start () {
	// Base shader values are read from the first dial only and reused for all dials in LateUpdate.
	ColorAdd = DialRnd[0].material.GetFloat("_WorldAdd");
	LitAmount = DialRnd[0].material.GetFloat("_LightAmount");

	StatusGet ();
}

public virtual void Update () {
	//Scene Change
	if (World.ChangeSceneNow > 0) StatusSet ();

	//Highlight
	if (World.GameStatus == "INTERACT" && World.PlayerScr.Interactable == Interact && !(ToDelete > 0)) {
		// DialHighlight is 1-based, with 0 meaning no selection, so on entering the interaction
		// the first dial is selected.
		if (DialHighlight < 1 || DialHighlight > DialTra.Length) DialHighlight = 1;
		
		if (INPUT.KeyR || INPUT.PadLR || INPUT.PadDR) DialHighlight = Mathf.Clamp (DialHighlight + 1, 1, 3);
		if (INPUT.KeyL || INPUT.PadLL || INPUT.PadDL) DialHighlight = Mathf.Clamp (DialHighlight - 1, 1, 3);

		// Mathf.Repeat wraps the digit: 9 + 1 gives 0 and 0 - 1 gives 9.
		if (INPUT.KeyU || INPUT.PadLU || INPUT.PadDU) Dial[DialHighlight - 1] = (int)Mathf.Repeat (Dial[DialHighlight - 1] + 1, 10);
		if (INPUT.KeyD || INPUT.PadLD || INPUT.PadDD) Dial[DialHighlight - 1] = (int)Mathf.Repeat (Dial[DialHighlight - 1] - 1, 10);
	}
	else DialHighlight = 0;

	//Check Opener
	var Padlock = true;
	
	for (var i = 0; i < Dial.Length; i++) {
		// Each enabled clue must match at every position, so with several flags set the digits
		// must equal all of those clues.
		if (PadLockA && Dial[i] != World.Clues.ClueA[i]) Padlock = false;
		if (PadLockB && Dial[i] != World.Clues.ClueB[i]) Padlock = false;
		if (PadLockC && Dial[i] != World.Clues.ClueC[i]) Padlock = false;
	}

	//Open Padlock
	if (Padlock && !(ToDelete > 0)) ToDelete = 1f;

	if (ToDelete > 0) {
		ToDelete -= World.DeltaTime;
		
		// Leaving the interaction ends the countdown early but still destroys the lock.
		if (ToDelete <= 0 || World.PlayerScr.Interactable != Interact) {
			if (World.DataTransfer.Ints.ContainsKey (transform.name + "Delete")) World.DataTransfer.Ints.Remove (transform.name + "Delete");
			// The Delete key lets StatusGet find this lock already opened when the scene is loaded
			// again.
			World.DataTransfer.Ints.Add (transform.name + "Delete", 0);
			Object.Destroy (DialToDelete);
			Object.Destroy (gameObject);
		}
	}
}

public virtual void LateUpdate () {
	for (var i = 0; i < DialTra.Length; i++) {
		var DialAngle = DialTra[i].eulerAngles;
		// Each digit is 36 degrees, so digit 3 aims at 108; LerpAngle takes the short way, so
		// going from 9 to 0 turns 36 degrees instead of 324.
		DialAngle.z = Mathf.LerpAngle (DialTra[i].eulerAngles.z, Dial[i] * 36, DialSpeed * World.DeltaTime);
		DialTra[i].eulerAngles = DialAngle;
		
		if (!(ToDelete > 0)) {
			DialRnd[i].material.SetFloat ("_WorldAdd", ColorAdd);
			DialRnd[i].material.SetFloat ("_LightAmount", LitAmount);
		} else {
			DialRnd[i].material.SetFloat ("_WorldAdd", ColorAdd - DialHighlightAdd);
			DialRnd[i].material.SetFloat ("_LightAmount", LitAmount + DialHighlightAdd);
		}
	}

	if (DialHighlight >= 1 && DialHighlight <= DialTra.Length) {
		DialRnd[DialHighlight - 1].material.SetFloat ("_WorldAdd", ColorAdd - DialHighlightAdd);
		DialRnd[DialHighlight - 1].material.SetFloat ("_LightAmount", LitAmount + DialHighlightAdd);
	}
}

public virtual void StatusGet () {
	var DataTransfer = World.DataTransfer;
	
	if (DataTransfer) {
		if (DataTransfer.Ints.ContainsKey (transform.name + "Dial0")) {
			Dial[0] = DataTransfer.Ints[transform.name + "Dial0"];
			DataTransfer.Ints.Remove (transform.name + "Dial0");
		}
		
		if (DataTransfer.Ints.ContainsKey (transform.name + "Dial1")) {
			Dial[1] = DataTransfer.Ints[transform.name + "Dial1"];
			DataTransfer.Ints.Remove (transform.name + "Dial1");
		}
		
		if (DataTransfer.Ints.ContainsKey (transform.name + "Dial2")) {
			Dial[2] = DataTransfer.Ints[transform.name + "Dial2"];
			DataTransfer.Ints.Remove (transform.name + "Dial2");
		}

		//Destroy Self and Delete GameObject
		if (DataTransfer.Ints.ContainsKey (transform.name + "Delete")) {
			// A tiny countdown lets the first Update destroy an already opened lock at once, and
			// it stops the match check from restarting a full second.
			ToDelete = 0.001f;
			
			if (DataTransfer.Ints.ContainsKey (transform.name + "Dial0")) DataTransfer.Ints.Remove (transform.name + "Dial0");
			if (DataTransfer.Ints.ContainsKey (transform.name + "Dial1")) DataTransfer.Ints.Remove (transform.name + "Dial1");
			if (DataTransfer.Ints.ContainsKey (transform.name + "Dial2")) DataTransfer.Ints.Remove (transform.name + "Dial2");
		}
	}
}

public virtual void StatusSet () {
	var DataTransfer = World.DataTransfer;

	if (DataTransfer) {
		// Old entries are removed first so Add never meets a key already present.
		if (DataTransfer.Ints.ContainsKey (transform.name + "Dial0")) DataTransfer.Ints.Remove (transform.name + "Dial0");
		if (DataTransfer.Ints.ContainsKey (transform.name + "Dial1")) DataTransfer.Ints.Remove (transform.name + "Dial1");
		if (DataTransfer.Ints.ContainsKey (transform.name + "Dial2")) DataTransfer.Ints.Remove (transform.name + "Dial2");
		
		DataTransfer.Ints.Add (transform.name + "Dial" + 0, Dial[0]);
		DataTransfer.Ints.Add (transform.name + "Dial" + 1, Dial[1]);
		DataTransfer.Ints.Add (transform.name + "Dial" + 2, Dial[2]);
	}
}
}

/*
 * Runs a scene built from ordered flashback steps held in FlashbackInteract. Only the step at
 * index Flashback is active, visible and collidable. Accepting on that step fades to white,
 * advances Flashback and may move the player to the step's FlashBackTransfer point while the
 * screen is covered, then fades back. Once Flashback passes the last index, the scene requests
 * SceneNext and sets the TransitionWhite marker. Start caches each step's child renderers and
 * colliders into fixed-width grids that Update toggles every frame, and checks on the scene name
 * add window, door and light changes for "=Orphan-Inside".
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
 
[System.Serializable]
public class FlashbackSequence : MonoBehaviour
{
	public World World;
	
	public Transform _Camera;
	
    public bool Transition;
    public Renderer TransitionRenderer;
    private float TransitionTime;
    private float TransitionWait;
    private bool TransitionLast;

    public string SaveOnDataTransfer;

    /// <summary>
    /// Index of the current step; it changes only by one per completed fade-in.
    /// </summary>
    public int Flashback;
    public GameInteract[] FlashbackInteract;
    private Renderer[,] FlashbackRnd;
    public int FlashbackRndCount = 20;
    private Collider[,] FlashbackCol;
    public int FlashbackColCount = 20;
    private string Scene;
    public string SceneNext;

    //Inside
    public Renderer BGOIWindows;
    public Material BGOIWindowsMorning;
    public Material BGOIWindowsEvening;
    public Renderer BGOIDoorGlow;
    public Transform BGOIDoor1;
    public Transform BGOIDoor2;
    public Light BGOILight;
    
	// Use this for initialization
	public virtual void  Start ()
	{
	    Scene = SceneManager.GetActiveScene().name;
        Transition = false;
        TransitionTime = 1;
        // Start opens fully covered with TransitionWait at 0, so the fade-out begins on the first
        // frame.
        World.GameStatus = "TRANSITION";
        
        if (!string.IsNullOrEmpty(SaveOnDataTransfer) && World.DataTransfer) {
            if (World.DataTransfer.Ints.ContainsKey(SaveOnDataTransfer)) World.DataTransfer.Ints.Remove(SaveOnDataTransfer);
            World.DataTransfer.Ints.Add(SaveOnDataTransfer, 0);
        }
        
        // The grids are sized from the inspector counts, so a step with more children than the
        // count leaves the extra renderers or colliders untouched by Update.
        FlashbackRnd = new Renderer[FlashbackInteract.Length, FlashbackRndCount];
        FlashbackCol = new Collider[FlashbackInteract.Length, FlashbackColCount];
        
        for (int I = 0; I < FlashbackInteract.Length; I++) {
            Renderer[] R = FlashbackInteract[I].transform.GetComponentsInChildren<Renderer>();
            for (int J = 0; J < R.Length; J++) {
                if (J < FlashbackRndCount) {
                    FlashbackRnd[I, J] = R[J];
                }
            }
            
            Collider[] C = FlashbackInteract[I].transform.GetComponentsInChildren<Collider>();
            for (int J = 0; J < C.Length; J++) {
                if (J < FlashbackColCount) {
                    FlashbackCol[I, J] = C[J];
                }
            }
        }
	}

    /// <summary>
    /// Set when a step is accepted and used at the peak of the fade, so the player moves while the
    /// view is hidden.
    /// </summary>
    private Transform InteractTransfer;
    
	// Update is called once per frame
	public virtual void  Update ()
	{
        if (World.SnowTra) {
            Vector2 FollowP = Random.insideUnitCircle * 5;
            // Moves snow around the camera at a random offset up to 5 units each frame.
            World.SnowTra.position = new Vector3(_Camera.position.x + FollowP.x, World.SnowTra.position.y, _Camera.position.z + FollowP.y);
        }
        
        for (int I = 0; I < FlashbackInteract.Length; I++) {
            if (Flashback == I) {
                FlashbackInteract[I].Active = true;

                // Only the current step reacts to accept; reaching an inactive one does nothing
                // here.
                if (World.PlayerScr.Interactable == FlashbackInteract[I]) {
                    if (World.INPUT.KeyAccept || World.INPUT.PadAccept) {
                        Transition = true;
                        InteractTransfer = World.PlayerScr.Interactable.FlashBackTransfer;
                        // Only the last step in these three scenes uses the slow fade; in any
                        // other scene the last step uses the fast rate.
                        if (I >= FlashbackInteract.Length - 1) {
                            if (Scene == "=Orphan-Inside") TransitionLast = true;
                            if (Scene == "=Orphan-Outside") TransitionLast = true;
                            if (Scene == "=Burned-Outside") TransitionLast = true;
                        }
                    }
                }
            }

            if (Flashback != I) FlashbackInteract[I].Active = false;
            
            for (int J = 0; J < FlashbackRndCount; J++) {
                // Null slots come from steps with fewer children than the grid width.
                if (FlashbackRnd[I, J]) {
                    if (Flashback == I) FlashbackRnd[I, J].enabled = true;
                    if (Flashback != I) FlashbackRnd[I, J].enabled = false;
                }
            }
            
            for (int J = 0; J < FlashbackColCount; J++) {
                if (FlashbackCol[I, J]) {
                    if (Flashback == I) FlashbackCol[I, J].enabled = true;
                    if (Flashback != I) FlashbackCol[I, J].enabled = false;
                }
            }
        }
        
        if (Scene == "=Orphan-Inside") {
            if (BGOIWindows) {
                // Steps 0 and 1 use the morning material with World.WorldLight off; from step 2
                // on, the evening material is used.
                if (Flashback < 2) {
                    World.WorldLight = false;
                    BGOIWindows.material = BGOIWindowsMorning;
                } else {
                    World.WorldLight = true;
                    BGOIWindows.material = BGOIWindowsEvening;
                }
            }

            // With five steps, step 4 sets both doors to 45 degrees and lights BGOILight, and step
            // 3 shows the door glow.
            if (Flashback == FlashbackInteract.Length - 1) {
                BGOIDoor1.localEulerAngles = new Vector3(BGOIDoor1.localEulerAngles.x, 45, BGOIDoor1.localEulerAngles.z);
                BGOIDoor2.localEulerAngles = new Vector3(BGOIDoor2.localEulerAngles.x, 45, BGOIDoor2.localEulerAngles.z);
                BGOILight.enabled = true;
            } else {
                BGOIDoor1.localEulerAngles = new Vector3(BGOIDoor1.localEulerAngles.x, 0, BGOIDoor1.localEulerAngles.z);
                BGOIDoor2.localEulerAngles = new Vector3(BGOIDoor2.localEulerAngles.x, 0, BGOIDoor2.localEulerAngles.z);
                BGOILight.enabled = false;
            }

            if (Flashback == FlashbackInteract.Length - 2) {
                BGOIDoorGlow.enabled = true;
            } else {
                BGOIDoorGlow.enabled = false;
            }
        }
        
		if (Transition == true) {
	        World.GameStatus = "TRANSITION";
            
	        // Rate 8 covers the screen in an eighth of a second; the slow rate of 1 takes a full
	        // second.
	        if (TransitionLast == false) TransitionTime = Mathf.Clamp01(TransitionTime + World.DeltaTimeUnscaled * 8f);
	        if (TransitionLast == true) TransitionTime = Mathf.Clamp01(TransitionTime + World.DeltaTimeUnscaled * 1f);

            // Clearing Transition here hands the hold and fade-out to the else branch, with a
            // one-second hold first.
            if (TransitionTime >= 1) {
                Transition = false;
                TransitionWait = 1;
                Flashback += 1;

                if (InteractTransfer) {
                    World.PlayerTra.position = InteractTransfer.position;
                    InteractTransfer = null;
                }
            }
		} else {
			if (TransitionWait > 0) TransitionWait -= World.DeltaTimeUnscaled;
			
			if (TransitionWait <= 0) {
                // After the final step this request is made on every frame once the hold has
                // ended, while the fade-out below runs at the same time.
                if (Flashback >= FlashbackInteract.Length) {
                    World.ChangeScene = SceneNext;

                    // Removing the key first leaves a single entry with value 0.
                    if (World.DataTransfer.Ints.ContainsKey("TransitionWhite")) World.DataTransfer.Ints.Remove("TransitionWhite");
                    World.DataTransfer.Ints.Add("TransitionWhite", 0);
                }

			    // At rate 1 the fade-out lasts one second, then GameStatus returns to "GAME".
			    if (TransitionTime > 0) {
                    TransitionTime -= World.DeltaTimeUnscaled * 1f;
                    
                    if (TransitionTime <= 0) {
                        TransitionTime = 0;
                        World.GameStatus = "GAME";
                    }
    		    }
            }
		}
        
        TransitionRenderer.material.SetColor("_Color", new Color(1, 1, 1, TransitionTime));
	}
}

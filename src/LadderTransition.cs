/*
 * Handles a scene with a ladder exit and a frame interaction, using the same fullscreen fade
 * pattern as the other scenes. Accepting on the ladder fades to black and requests "=House".
 * Closing an interaction with the frame loads "=Burned-Inside" through a white fade when all three
 * FlashBack keys are in DataTransfer, and "=EndingFail" through a black fade otherwise. The scene
 * opens covered, in white if the TransitionWhite marker is present, and fades out after a
 * quarter-second hold.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
 
[System.Serializable]
public class LadderTransition : MonoBehaviour
{
	public World World;
	
    public string Transition = "";
    public Renderer TransitionRenderer;
    private Color TransitionColor = Color.black;
    private float TransitionTime;
    private float TransitionWait;

    private GameInteract InteractOld;
    
	public GameInteract InteractLadder;
	public GameInteract InteractFrame;

	// Use this for initialization
	public virtual void  Start ()
	{
		Transition = "";
        TransitionTime = 1;
	    TransitionWait = 0.25f;
        TransitionColor = Color.black;
        World.GameStatus = "TRANSITION";

        // Removing the marker means the white opening applies only once per time it is set.
        if (World.DataTransfer.Ints.ContainsKey("TransitionWhite")) {
            World.DataTransfer.Ints.Remove("TransitionWhite");
            TransitionColor = Color.white;
        }
	}
	
	// Update is called once per frame
	public virtual void  Update ()
	{
        if (World.PlayerScr.Interactable) {
            if (World.INPUT.KeyAccept || World.INPUT.PadAccept) {
                if (World.PlayerScr.Interactable == InteractLadder) {
                    TransitionColor = Color.black;
                    Transition = "LADDER";
                }
            }
        }

        // True on the first frame after World.Interact held InteractFrame and no longer does, that
        // is when the frame interaction closes.
        if (InteractFrame && !World.Interact && InteractOld == InteractFrame) {
            if (World.DataTransfer.Ints.ContainsKey("FlashBack1") && World.DataTransfer.Ints.ContainsKey("FlashBack2") && World.DataTransfer.Ints.ContainsKey("FlashBack3")) {
                TransitionColor = Color.white;
                Transition = "SUCCESS"; 
            } else {
                TransitionColor = Color.black;
                Transition = "FAIL"; 
            }
        }

        // Updated after the check so the next frame compares against this frame's value.
        InteractOld = World.Interact;
        
        if (!string.IsNullOrEmpty(Transition)) {
	        World.GameStatus = "TRANSITION";
            
            // Black covers in half a second; white takes two seconds.
            if (TransitionColor == Color.black) {
                TransitionTime = Mathf.Clamp01(TransitionTime + World.DeltaTimeUnscaled * 2f);
            } else {
                TransitionTime = Mathf.Clamp01(TransitionTime + World.DeltaTimeUnscaled * 0.5f);
            }

            // Transition stays set, so this block repeats every frame at full cover; the two frame
            // outcomes load directly through SceneManager rather than setting World.ChangeScene.
            if (TransitionTime >= 1) {
                TransitionWait = 0;

                if (Transition == "LADDER") World.ChangeScene = "=House";
                if (Transition == "FAIL") SceneManager.LoadScene("=EndingFail");
                if (Transition == "SUCCESS") SceneManager.LoadScene("=Burned-Inside");
            }
		} else {
			if (TransitionWait > 0) TransitionWait -= World.DeltaTimeUnscaled;
			
			if (TransitionWait <= 0) {
			    // The fade-out runs at rate 1 for one second, then GameStatus returns to "GAME".
			    if (TransitionTime > 0) {
                    TransitionTime -= World.DeltaTimeUnscaled * 1;
                    
                    if (TransitionTime <= 0) {
                        TransitionTime = 0;
                        World.GameStatus = "GAME";
                    }
    		    }
            }
		}
        
        TransitionRenderer.material.SetColor("_Color", new Color(TransitionColor.r, TransitionColor.g, TransitionColor.b, TransitionTime));
	}
}

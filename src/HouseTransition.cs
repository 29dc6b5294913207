/*
 * Coordinates the house scene's interactions and its fullscreen fade. Start restores progress by
 * destroying interactables whose DataTransfer keys show they were already used, and switches to a
 * white cover if the previous scene left the TransitionWhite marker. Each Update sets a Transition
 * label from three sources: accept presses on particular interactables (some need a held item
 * named KNIFE or SHOVEL), an interaction that just ended, or the SantaScr gas count. It then fades
 * to TransitionColor. At full cover the label either requests a scene or applies an effect in
 * place, such as cutting ropes, digging or swapping hatch positions, before the view fades back.
 * It also keeps the dig and rope visuals matched to whether their interactables still exist, and
 * swings the hatches.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
 
[System.Serializable]
public class HouseTransition : MonoBehaviour
{
	public World World;
	
    /// <summary>
    /// Empty means no transition is running; any other value is a label matched at full cover. When
    /// several checks fire in one Update, the last assignment wins.
    /// </summary>
    public string Transition = "";
    public Renderer TransitionRenderer;
    /// <summary>
    /// Only black or white is ever assigned; the fade rate depends on whether it equals black.
    /// </summary>
    public Color TransitionColor = Color.black;
    private float TransitionTime;
    private float TransitionWait;
    /// <summary>
    /// Holds World.Interact from the previous frame so Update can spot the frame an interaction
    /// ends.
    /// </summary>
    private GameInteract InteractOld;
    
	public GameInteract InteractTree;
    public GameInteract InteractBasement;
    public GameInteract InteractRopes;
    public GameInteract InteractHatchL;
    public GameInteract InteractHatchR;
    public GameInteract InteractParents;
    public GameInteract InteractDigClose;
    public GameInteract InteractDigOpen;
    public GameInteract InteractBag;

    public Renderer RenderRopes;
    public Renderer RenderDigClose;
    public Renderer RenderDigOpen;
    
    public Transform HatchL;
    public Transform HatchR;
    public float HatchLAngle = 65;
    public float HatchRAngle = -65;
    
	// Use this for initialization
	public virtual void  Start ()
	{
		Transition = "";
        TransitionTime = 1;
        // The scene opens covered and holds for half a second before fading out.
        TransitionWait = 0.5f;
        TransitionColor = Color.black;
        World.GameStatus = "TRANSITION";

        // Removing the marker means the white cover applies once per time it is set.
        if (World.DataTransfer.Ints.ContainsKey("TransitionWhite")) {
            World.DataTransfer.Ints.Remove("TransitionWhite");
            TransitionColor = Color.white;
        }
        
        // A destroyed Unity object compares as false, so the checks in Update treat these steps as
        // done.
        if (World.DataTransfer.Ints.ContainsKey("FlashBack1")) Destroy(InteractTree.gameObject);
        if (World.DataTransfer.Ints.ContainsKey("FlashBack2")) Destroy(InteractBag);
        if (World.DataTransfer.Ints.ContainsKey("FlashBack3")) Destroy(InteractDigOpen.gameObject);

        if (World.DataTransfer.Ints.ContainsKey("RopesDone")) Destroy(InteractRopes.gameObject);
        if (World.DataTransfer.Ints.ContainsKey("DigDone")) Destroy(InteractDigClose.gameObject);
	}
	
	// Update is called once per frame
	public virtual void  Update ()
	{
        // When GasAreaID reaches the child count of GasAreaParent, an ending is picked each frame
        // by whether the player is inside; assignments later in this method can override it.
        if (World.SantaScr.GasAreaID >= World.SantaScr.GasAreaParent.childCount) {
            if (World.PlayerScr.InsideHouse) {
                TransitionColor = Color.black;
                Transition = "ENDINGFIRE";
            }

            if (!World.PlayerScr.InsideHouse) {
                TransitionColor = Color.black;
                Transition = "ENDINGOUT";
            }
        }

        if (World.PlayerScr.Interactable) {
            if (World.INPUT.KeyAccept || World.INPUT.PadAccept) {
                if (World.PlayerScr.Interactable == InteractBasement) {
                    TransitionColor = Color.black;
                    Transition = "BASEMENT";
                }
                
                if (World.PlayerScr.Interactable == InteractHatchL) {
                    TransitionColor = Color.black;
                    Transition = "HATCHL";
                }
                
                if (World.PlayerScr.Interactable == InteractHatchR) {
                    TransitionColor = Color.black;
                    Transition = "HATCHR";
                }
                
                // The item name is compared in upper case, so "Knife" or "knife" also matches.
                if (World.PlayerScr.Interactable == InteractRopes && World.PlayerScr.Item && World.PlayerScr.Item.name.ToUpper() == "KNIFE") {
                    TransitionColor = Color.black;
                    Transition = "ROPES";
                }

                if (World.PlayerScr.Interactable == InteractParents && World.PlayerScr.Item && World.PlayerScr.Item.name.ToUpper() == "KNIFE") {       
                    TransitionColor = Color.black;
                    Transition = "ENDINGESCAPE";
                }

                if (World.PlayerScr.Interactable == InteractDigClose && World.PlayerScr.Item && World.PlayerScr.Item.name.ToUpper() == "SHOVEL") {
                    TransitionColor = Color.black;
                    Transition = "DIG";
                } 
            }
        
        }

        // True on the first frame after World.Interact held InteractTree and no longer does, that
        // is when the interaction closes; the same pattern follows for the bag and the open dig.
        if (InteractTree && !World.Interact && InteractOld == InteractTree) {
            TransitionColor = Color.white;
            Transition = "INFERNO"; 
        }
        
        if (InteractBag && !World.Interact && InteractOld == InteractBag) {
            TransitionColor = Color.white;
            Transition = "ORPHANINSIDE"; 
        }
        
        if (InteractDigOpen && !World.Interact && InteractOld == InteractDigOpen) {
            TransitionColor = Color.white;
            Transition = "ORPHANOUTSIDE"; 
        }

        // This must run after the three checks above so they compare against the previous frame's
        // value.
        InteractOld = World.Interact;

        // Once the closed dig is destroyed, the open dig becomes interactive and its renderer
        // replaces the closed one.
        if (InteractDigClose) {
            InteractDigOpen.Active = false;
            RenderDigClose.enabled = true;
            RenderDigOpen.enabled = false;
        } else {
            InteractDigOpen.Active = true;
            RenderDigClose.enabled = false;
            RenderDigOpen.enabled = true;
        }
    
        // While the ropes exist, both hatches are blocked and the rope renderer stays visible.
        if (InteractRopes) {
            InteractHatchL.Active = false;
            InteractHatchR.Active = false;
            RenderRopes.enabled = true;
        } else {
            InteractHatchL.Active = true;
            InteractHatchR.Active = true;
            RenderRopes.enabled = false;
        }
        
	    if (!string.IsNullOrEmpty(Transition)) {
	        World.GameStatus = "TRANSITION";
            
            if (TransitionColor == Color.black) {
                // A black cover forms in half a second at rate 2; a white one takes two seconds at
                // rate 0.5.
                TransitionTime = Mathf.Clamp01(TransitionTime + World.DeltaTimeUnscaled * 2f);
            } else {
                TransitionTime = Mathf.Clamp01(TransitionTime + World.DeltaTimeUnscaled * 0.5f);
            }

            // Labels for scene changes stay set, so this block repeats each frame at full cover.
            // Labels handled in place clear Transition so the else branch fades out at once, since
            // TransitionWait is 0.
            if (TransitionTime >= 1) {
                TransitionWait = 0;

                if (Transition == "INFERNO") World.ChangeScene = "=Inferno";
                if (Transition == "BASEMENT") World.ChangeScene = "=House-Basement";
                if (Transition == "ROPES") {
                    Transition = "";
                    Destroy(InteractRopes.gameObject);
                    if (World.DataTransfer.Ints.ContainsKey("RopesDone") == false) World.DataTransfer.Ints.Add("RopesDone", 0);
                    World.PlayerScr.ItemRemove();
                }
                
                // HATCHL moves the player to the right hatch's x and z, and HATCHR to the left
                // hatch's, keeping the player's height.
                if (Transition == "HATCHL") {
                    Transition = "";
                    World.PlayerTra.position = new Vector3(InteractHatchR.transform.position.x, World.PlayerTra.position.y, InteractHatchR.transform.position.z);
                }

                if (Transition == "HATCHR") {
                    Transition = "";
                    World.PlayerTra.position = new Vector3(InteractHatchL.transform.position.x, World.PlayerTra.position.y, InteractHatchL.transform.position.z);
                }

                if (Transition == "DIG") {
                    Transition = "";
                    Destroy(InteractDigClose.gameObject);
                    if (World.DataTransfer.Ints.ContainsKey("DigDone") == false) World.DataTransfer.Ints.Add("DigDone", 0);
                    World.PlayerScr.ItemRemove();
                }

                if (Transition == "ORPHANINSIDE") World.ChangeScene = "=Orphan-Inside";
                if (Transition == "ORPHANOUTSIDE") World.ChangeScene = "=Orphan-Hallway";
                if (Transition == "ENDINGKNIFE") World.ChangeScene = "=EndingKnife";
                if (Transition == "ENDINGESCAPE") World.ChangeScene = "=EndingEscapeA";
                if (Transition == "ENDINGFIRE") World.ChangeScene = "=EndingFire";
                if (Transition == "ENDINGOUT") World.ChangeScene = "=EndingOut";
            }
		} else {
			if (TransitionWait > 0) TransitionWait -= World.DeltaTimeUnscaled;
			
			if (TransitionWait <= 0) {
			    if (TransitionTime > 0) {
                    TransitionTime -= World.DeltaTimeUnscaled * 1;

                    // While the player plays the "Wake" animation, the fade-out finishes
                    // immediately.
                    if (World.PlayerScr.Anim == "Wake") TransitionTime = 0;
                    
                    if (TransitionTime <= 0) {
                        TransitionTime = 0;
                        World.GameStatus = "GAME";
                    }
    		    }
            }
		}
        
        // The cover keeps the chosen color and uses TransitionTime as its alpha.
        TransitionRenderer.material.SetColor("_Color", new Color(TransitionColor.r, TransitionColor.g, TransitionColor.b, TransitionTime));

        // The hatches swing open while either one is in reach and close otherwise; if
        // World.DeltaTime is 1/60 s, each frame covers a sixth of the remaining angle.
        if (World.PlayerScr.Interactable == InteractHatchL || World.PlayerScr.Interactable == InteractHatchR) {
            HatchL.localEulerAngles = new Vector3(HatchL.localEulerAngles.x, Mathf.LerpAngle(HatchL.localEulerAngles.y, HatchLAngle, World.DeltaTime * 10), HatchL.localEulerAngles.z);        
            HatchR.localEulerAngles = new Vector3(HatchR.localEulerAngles.x, Mathf.LerpAngle(HatchR.localEulerAngles.y, HatchRAngle, World.DeltaTime * 10), HatchR.localEulerAngles.z);        
        } else {
            HatchL.localEulerAngles = new Vector3(HatchL.localEulerAngles.x, Mathf.LerpAngle(HatchL.localEulerAngles.y, 0, World.DeltaTime * 10),  HatchL.localEulerAngles.z);        
            HatchR.localEulerAngles = new Vector3(HatchR.localEulerAngles.x, Mathf.LerpAngle(HatchR.localEulerAngles.y, 0, World.DeltaTime * 10), HatchR.localEulerAngles.z);        
        }
	}
}

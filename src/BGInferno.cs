/*
 * Drives a scene whose background, fog and global shader colors follow how far the player has
 * moved along z, and runs a fullscreen fade over it. The scene opens fully covered and fades out
 * after a one-second hold. Pressing accept near any interactable fades back in and then requests
 * the "=House" scene. Start resets the fade state and writes a marker key into World.DataTransfer.
 * Update samples both gradients, pushes the colors to World and the shader globals, and then steps
 * the fade.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
 
[System.Serializable]
public class BGInferno : MonoBehaviour
{
	public World World;
	
	/// <summary>
	/// Minimum and Maximum bound the z range mapped onto the gradients; with 0 and 10, z = 2.5
	/// samples both at 0.25, and positions outside the range clamp to the gradient ends.
	/// </summary>
	public float Minimum;
	public float Maximum = 10;
	
	public Gradient ColorBG = new Gradient();
	public Gradient ColoBase = new Gradient();
	private Camera Cam;
	
    public bool Transition;
    public Renderer TransitionRenderer;
    private float TransitionTime;
    private float TransitionWait;
    private float TransitionWaitStart;
    private bool TransitionLast;

    public string SaveOnDataTransfer;

	// Use this for initialization
	public virtual void  Start ()
	{
	    Cam = Camera.main;
		
        Transition = false;
        TransitionTime = 1;
	    // One second of unscaled time passes before the opening fade-out begins.
	    TransitionWaitStart = 1;
        World.GameStatus = "TRANSITION";
        
        // Removing the key first lets Add insert a fresh 0 whether or not the key was already
        // there.
        if (!string.IsNullOrEmpty(SaveOnDataTransfer) && World.DataTransfer) {
            if (World.DataTransfer.Ints.ContainsKey(SaveOnDataTransfer)) World.DataTransfer.Ints.Remove(SaveOnDataTransfer);
            World.DataTransfer.Ints.Add(SaveOnDataTransfer, 0);
        }
	}
	
	// Update is called once per frame
	public virtual void  Update ()
	{
	    float Gradient = Mathf.InverseLerp(Minimum, Maximum, World.PlayerTra.position.z);
	    Cam.backgroundColor = ColorBG.Evaluate(Gradient);
        World.WorldColor = ColorBG.Evaluate(Gradient);
        World.WorldFog = ColorBG.Evaluate(Gradient);
        World.WorldColorBase = ColoBase.Evaluate(Gradient);
        World.WorldColorGlowFog = ColoBase.Evaluate(Gradient);
    	// Only the glow-fog copy is half transparent; the base color keeps the gradient's own
    	// alpha.
    	World.WorldColorGlowFog.a = 0.5f;
	    Shader.SetGlobalColor("_WorldColor", World.WorldColor);
        Shader.SetGlobalColor("_WorldColorBase", World.WorldColorBase);
        Shader.SetGlobalColor("_WorldColorGlowFog", World.WorldColorGlowFog);
        Shader.SetGlobalColor("_WorldFog", World.WorldFog);
        
		// Any interactable in reach starts the exit, not one particular object.
		if (World.PlayerScr.Interactable) {
            if (World.INPUT.KeyAccept || World.INPUT.PadAccept) {
                Transition = true;
            }
        }
		
		if (Transition == true) {
	        World.GameStatus = "TRANSITION";
            
            if (TransitionTime < 1) {
                // At rate 0.5 a fade-in from 0 takes two seconds; if accept cuts the fade-out
                // short, it resumes from the current value. Reaching 1 starts a one-second hold.
                TransitionTime = Mathf.Clamp01(TransitionTime + World.DeltaTimeUnscaled * 0.5f);
                if (TransitionTime >= 1) TransitionWait = 1;
            }

            if (TransitionWait > 0) {
                TransitionWait -= World.DeltaTimeUnscaled;

                if (TransitionWait <= 0) {
                    // This runs only on the frame the hold crosses zero; the TransitionWhite
                    // marker tells the next scene to open on a white cover.
                    World.ChangeScene = "=House";
                    
                    if (World.DataTransfer.Ints.ContainsKey("TransitionWhite")) World.DataTransfer.Ints.Remove("TransitionWhite");
                    World.DataTransfer.Ints.Add("TransitionWhite", 0);
                }
            }
		} else {
		    
		    if (TransitionWaitStart > 0) TransitionWaitStart -= World.DeltaTimeUnscaled;
		    
            // From the starting value of 1, the fade-out takes two seconds and then hands control
            // back with GameStatus "GAME".
            if (TransitionTime > 0 && TransitionWaitStart <= 0) {
                TransitionTime -= World.DeltaTimeUnscaled * 0.5f;
                
                if (TransitionTime <= 0) {
                    TransitionTime = 0;
                    World.GameStatus = "GAME";
                }
            }
        }
        
        TransitionRenderer.material.SetColor("_Color", new Color(1, 1, 1, TransitionTime));
	}
}

/*
 * Shows an on-screen controls hint only while DataTransfer lacks a "Controls" key. The first
 * instance adds that key; later instances destroy themselves in Start. The hint fades in during
 * gameplay, counts down Life seconds while fully shown, then fades out and is destroyed.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
 
[System.Serializable]
public class Controls : MonoBehaviour
{
	public World World;
	
	public float Life = 5;
	private Renderer Rnd;
	private float Alpha;
	
	// Use this for initialization
	public virtual void  Start ()
	{
	    Rnd = GetComponent<Renderer>();
	    if (World.DataTransfer.Ints.ContainsKey("Controls")) {
	        Destroy(gameObject);
        } else {
            World.DataTransfer.Ints.Add("Controls", 0);
            Alpha = 0;
        }
	}
	
	// Update is called once per frame
	public virtual void  Update ()
	{
        // At rate 5 a full fade takes 0.2 s; the "Wake" animation also hides the hint.
        if (World.GameStatus == "GAME" && Life > 0 && World.PlayerScr.Anim != "Wake") {
            Alpha = Mathf.Clamp01(Alpha + World.DeltaTimeUnscaled * 5);
		    if (Alpha >= 1) Life -= World.DeltaTimeUnscaled;
        } else {
            Alpha = Mathf.Clamp01(Alpha - World.DeltaTimeUnscaled * 5);
            // The hint is destroyed only once Life is spent; a transition merely fades it and
            // keeps it.
            if (Alpha <= 0 && Life <= 0) Destroy(gameObject);
        }

        Rnd.material.SetColor("_Color", new Color(1, 1, 1, Alpha));
	}
}

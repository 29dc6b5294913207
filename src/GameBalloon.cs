/*
 * Shows a billboard that rises above a fixed Position and faces the main camera. It waits out Life
 * seconds of world time, then sinks and destroys its own GameObject; Remove starts the sink early.
 */
using UnityEngine;

[System.Serializable]
public class GameBalloon : MonoBehaviour
{
	private World World;
	private Renderer Rnd;
	
	public float Life = 1;
	public Vector3 Position;

	private float Transition;
	private bool TransitionUp = true;

	public void Start ()
	{
		World = GameObject.Find("World").GetComponent<World>();
		Rnd = GetComponent<Renderer>();
		Transition = 0;
		TransitionUp = true;
	}
	
	public void Update ()
	{
		if (TransitionUp)
		{
			if (Life > 0)
			{
				// Transition climbs at 8 per second, so the rise takes 1/8 s, and Life only counts
				// down once the balloon is fully risen.
				if (Transition >= 1) { Life -= World.DeltaTime; if (Life <= 0) TransitionUp = false; }
				else Transition = Mathf.Clamp01(Transition + World.DeltaTime * 8);
			}
		} else
		{
			Transition -= World.DeltaTime * 8;
			if (Transition <= 0) Destroy(gameObject);
		}
		
		transform.position = Position + Camera.main.transform.up * Transition * World.BalloonOffset;
		transform.LookAt(Camera.main.transform.position);
		Rnd.material.SetColor("_TintColor",new Color(0.5f,0.5f,0.5f,0.25f * Mathf.Clamp01(Transition)));
	}

	public void Remove ()
	{
		TransitionUp = false;
	}
}

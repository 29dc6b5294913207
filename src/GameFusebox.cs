/*
 * Flickers a fusebox: at random 0.5 to 2 second intervals the light jumps to full intensity and
 * the particles play, then the intensity fades to zero within a quarter second.
 */
using UnityEngine;

[System.Serializable]
public class GameFusebox : MonoBehaviour {
	public World World;
	public ParticleSystem PFX;
	public Light Lit;
	private float TimeUse;
	private float LitAmount;

	public GameFusebox() {
		LitAmount=1;
	}

	public virtual void Start() {}

	public virtual void Update() {
		LitAmount=Mathf.Clamp01(LitAmount-World.DeltaTime*4);

		TimeUse-=World.DeltaTime;
		if(TimeUse<=0) {
			TimeUse=Random.Range(0.5f,2f);
			LitAmount=1f;
			PFX.Play(true);
		}

		Lit.intensity=LitAmount;
	}
}

/*
 * Plays one clip picked at random from Clip once, with a randomly shifted pitch and a volume
 * scaled at start by World's BGM and/or SFX volume. The object is destroyed when playback stops or
 * when the elapsed time reaches twice the clip length. Elapsed time adds unscaled frame time times
 * the pitch magnitude, so it follows the clip's position whatever the time scale.
 */
using UnityEngine;

[System.Serializable]
public class AudioPlay : MonoBehaviour {

		public AudioClip[] Clip = new AudioClip[1];
		public float PitchShift = 0f;

		public bool TypeBgm = false;
		public bool TypeSfx = true;
		public bool Unpausable = false;
		public bool ParentToWorld = false;

		private AudioSource Audio;
		private World World;

		private float AudioTime = 0f;
		private float AudioSpeed = 1f;

		public void Awake () {

				World = GameObject.Find("World").GetComponent<World>();
				Audio = GetComponent<AudioSource>();

				// Play Clip:
				AudioClip AudioPlay = Clip[Random.Range(0,Clip.Length)];
				if ( AudioPlay ) {
						Audio.clip = AudioPlay;
				} else {
						Debug.Log("AudioPlay \""+gameObject.name+"\" have a missing audio clip.");
						Destroy(gameObject);
				}
				AudioSpeed = Audio.pitch + Random.Range(-PitchShift,PitchShift);
				if ( TypeBgm ) Audio.volume *= World.VolumeBGM;
				if ( TypeSfx ) Audio.volume *= World.VolumeSFX;
				Audio.Play();

				// Cleanup the timer:
				AudioTime = 0f;

				// Parent the Object:
				if ( ParentToWorld ) transform.parent = null;
		}

		public void Update () {
				if ( Audio.clip ) {
						Audio.pitch = AudioSpeed;
						// With pitch 2, a 3 s clip ends after 1.5 real seconds with AudioTime at
						// 3, half of the 6 s cutoff checked in LateUpdate.
						AudioTime += Time.unscaledDeltaTime * Mathf.Abs(AudioSpeed);
				} else {
						Destroy(gameObject);
				}
		}

		public void LateUpdate () {
				// The twice-length cutoff backs up the isPlaying check below.
				if ( AudioTime >= Audio.clip.length*2 )
						Destroy(gameObject);
				if ( !Audio.isPlaying )
						Destroy(gameObject);
		}
}

/*
 * Plays one clip picked at random from Clip, starting at a random offset and at a randomly shifted
 * pitch. Each frame it rebuilds pitch and volume from those base values, World's volume for the
 * sound's category, and the Pitch and Volume multipliers. A missing clip destroys the object.
 */
using UnityEngine;

[System.Serializable]
public class AudioLoop : MonoBehaviour {

		public AudioClip[] Clip = new AudioClip[1];
		public float PitchShift = 0f;

		public bool TypeBgm = false;
		public bool TypeSfx = true;
		public bool Unpausable = false;

		public float Volume = 1f;
		public float Pitch = 1f;

		private AudioSource Audio;
		private World World;

		private float AudioVolume = 1f;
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
						return;
				}
				Audio.time = Random.value * Audio.clip.length;
				AudioSpeed = Audio.pitch + Random.Range(-PitchShift,PitchShift);
				AudioVolume = Audio.volume;
				Audio.Play();
		}

		public void Update () {
				if ( Audio.clip ) {
						Audio.pitch = AudioSpeed * Pitch;
						if ( TypeBgm ) Audio.volume = AudioVolume * World.VolumeBGM;
						// This assignment comes after the BGM line, so with both flags set the SFX
						// volume wins.
						if ( TypeSfx ) Audio.volume = AudioVolume * World.VolumeSFX;
						Audio.volume *= Volume;
				} else {
						Destroy(gameObject);
				}
		}

		public void LateUpdate () {
		}
}

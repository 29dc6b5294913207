/*
 * Ties effects to the playback time of an Animation clip, converting frame numbers at 30 per
 * second. The bucket unparents once the animation passes BucketFrame. The gas area burns and smoke
 * stays off until FireFrame, after which the fire goes out and smoke plays. The splash plays while
 * its transform's x scale exceeds 0.75.
 */
using UnityEngine;

[System.Serializable]
public class FireBucket : MonoBehaviour {
		//----

		public Animation _Animation;
		string AnimName;

		public Transform Bucket;
		public int BucketFrame;

		// --------

		public ParticleSystem Splash;
		public Transform SplashTransform;

		public ParticleSystem Smoke;
		public GameGasArea Fire;
		public int FireFrame;

		//----

		public void Start () {
				AnimName = _Animation.clip.name;
		}

		public void Update () {

				if ( Bucket.parent )
						if ( _Animation[AnimName].time >= BucketFrame / 30.0f )
								Bucket.parent = null;

				if ( _Animation[AnimName].time >= FireFrame / 30.0f ) {
						Fire.OnFire = false;
						if ( !Smoke.isPlaying ) Smoke.Play();
				} else {
						Fire.OnFire = true;
						if ( Smoke.isPlaying ) Smoke.Stop();
				}

				if ( SplashTransform.localScale.x > 0.75f ) {
						if ( !Splash.isPlaying ) Splash.Play();
				} else {
						if ( Splash.isPlaying ) Splash.Stop();
				}
		}
}

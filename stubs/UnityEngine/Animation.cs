// Stand-in for the Unity engine's legacy Animation and its AudioSource: not Unity itself. Animation
// time runs and clip curves move the marker transforms that src/ reads; sound time runs, nothing is
// heard.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum PlayMode { StopSameLayer = 0, StopAll = 4 }

	public struct Keyframe
	{
		public float time, value;
		public Keyframe(float time, float value) { this.time = time; this.value = value; }
	}

	public class AnimationCurve
	{
		readonly Keyframe[] keys;
		public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }
		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd) => new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));

		/// <summary>Linear between keys, held past the ends.</summary>
		public float Evaluate(float time)
		{
			if (keys.Length == 0) return 0;
			if (time <= keys[0].time) return keys[0].value;
			for (int i = 1; i < keys.Length; i++)
				if (time <= keys[i].time) return Mathf.Lerp(keys[i - 1].value, keys[i].value, (time - keys[i - 1].time) / (keys[i].time - keys[i - 1].time));
			return keys[keys.Length - 1].value;
		}
	}

	public class AnimationClip : Object
	{
		public float length = 1;
		internal readonly List<(string path, string property, AnimationCurve curve)> curves = new List<(string, string, AnimationCurve)>();

		/// <summary>Only "localPosition.x/y/z" and "localScale.x/y/z" of a Transform are driven.</summary>
		public void SetCurve(string relativePath, System.Type type, string propertyName, AnimationCurve curve) { curves.Add((relativePath, propertyName, curve)); }
	}

	public class AnimationState
	{
		internal AnimationClip clip;
		internal bool playing;
		public string name;
		public float time;
		public float speed = 1;
		public float length => clip.length;
		public float normalizedTime { get => length > 0 ? time / length : 0; set => time = value * length; }
	}

	public class Animation : Behaviour, IFrameTimed, ICloneBound
	{
		Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
		bool autoPlayed;
		public AnimationClip clip;
		public bool playAutomatically = true;

		public void AddClip(AnimationClip clip, string newName) { states[newName] = new AnimationState { clip = clip, name = newName }; }

		public AnimationState this[string name]
		{
			get
			{
				if (!states.ContainsKey(name) && clip && clip.name == name) AddClip(clip, name);
				return states.TryGetValue(name, out AnimationState s) ? s : null;
			}
		}

		/// <summary>A state not playing starts from its time and stops (and rewinds) the others; one already playing goes on.</summary>
		public bool Play(string animation, PlayMode mode = PlayMode.StopSameLayer)
		{
			AnimationState s = this[animation];
			if (s == null) return false;
			autoPlayed = true;
			if (s.playing) return true;
			foreach (AnimationState o in states.Values) if (o.playing) { o.playing = false; o.time = 0; }
			s.playing = true;
			return true;
		}

		/// <summary>
		/// fadeLength is ignored and the clip switches at once, where Unity blends the two clips
		/// over fadeLength seconds.
		/// </summary>
		public void CrossFade(string animation, float fadeLength) { Play(animation); }

		void IFrameTimed.Advance()
		{
			if (!enabled) return;
			if (!autoPlayed && playAutomatically && clip) Play(clip.name);
			foreach (AnimationState s in states.Values)
			{
				if (!s.playing) continue;
				// A state here keeps playing past its end, with time still rising and the curves
				// held at their last keys; in Unity a clip whose wrap mode is Once stops at its
				// end and rewinds.
				s.time += Time.deltaTime * s.speed;
				float at = Mathf.Clamp(s.time, 0, s.length);
				foreach ((string path, string property, AnimationCurve curve) in s.clip.curves)
				{
					Transform t = transform.Find(path);
					if (t == null) continue;
					float v = curve.Evaluate(at);
					bool scale = property.StartsWith("localScale");
					Vector3 p = scale ? t.localScale : t.localPosition;
					if (property.EndsWith(".x")) p.x = v;
					if (property.EndsWith(".y")) p.y = v;
					if (property.EndsWith(".z")) p.z = v;
					if (scale) t.localScale = p; else t.localPosition = p;
				}
			}
		}

		void ICloneBound.Rebind()
		{
			Dictionary<string, AnimationState> copy = new Dictionary<string, AnimationState>();
			foreach (KeyValuePair<string, AnimationState> kv in states)
				copy[kv.Key] = new AnimationState { clip = kv.Value.clip, name = kv.Value.name, speed = kv.Value.speed };
			states = copy;
			autoPlayed = false;
		}
	}

	public class AudioClip : Object
	{
		public float length { get; private set; }

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) => new AudioClip { name = name, length = (float)lengthSamples / frequency };
	}

	public class AudioSource : Behaviour, IFrameTimed
	{
		public AudioClip clip;
		public float time;
		public float pitch = 1;
		public float volume = 1;
		public bool loop;
		public bool isPlaying { get; private set; }

		public void Play() { isPlaying = clip; }

		/// <summary>Plays on in unscaled time at the pitch's speed; stops at the clip's end unless looping.</summary>
		void IFrameTimed.Advance()
		{
			if (!isPlaying || !enabled) return;
			time += Time.unscaledDeltaTime * Mathf.Abs(pitch);
			if (time < clip.length) return;
			if (loop) time = Mathf.Repeat(time, clip.length);
			else { time = clip.length; isPlaying = false; }
		}
	}
}

// A plain stand-in for Unity's engine, not Unity: sound sources that keep time but make no sound,
// and particle systems that count particles but draw none.
using System;
using System.Collections.Generic;

namespace UnityEngine {

	public class AudioClip : Object {
		public int samples;
		public int frequency;
		public int channels;
		public float length { get { return frequency > 0 ? (float)samples / frequency : 0f; } }

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) {
			return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency };
		}
	}

	public class AudioSource : Behaviour {
		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public bool loop;
		public bool playOnAwake = true;
		[NonSerialized] bool playing;
		[NonSerialized] float startTime;

		/// <summary>True from Play until the clip has played through (always, while looping).</summary>
		public bool isPlaying {
			get { return playing && clip != null && (loop || Time.time < startTime + clip.length); }
		}

		public void Play() { PlayDelayed(0f); }
		public void PlayDelayed(float delay) { playing = true; startTime = Time.time + delay; }

		internal override void EngineAwake() { if (playOnAwake && clip != null) Play(); }
	}

	public class AudioListener : Behaviour {
		public static float volume = 1f;
	}

	public class ParticleSystem : Component {
		public float startLifetime = 5f;
		public float startSize = 1f;
		public bool playOnAwake = true;
		[NonSerialized] bool playing;
		[NonSerialized] readonly List<float> deaths = new List<float>();

		public bool isPlaying { get { return playing; } }
		/// <summary>Emitted particles still within the lifetime they were given.</summary>
		public int particleCount {
			get { deaths.RemoveAll(d => d <= Time.time); return deaths.Count; }
		}

		public void Play() { playing = true; }
		public void Stop() { playing = false; }
		public void Clear() { deaths.Clear(); }
		public void Emit(int count) { for (int i = 0; i < count; i++) deaths.Add(Time.time + startLifetime); }

		internal override void EngineAwake() { if (playOnAwake) Play(); }
	}
}

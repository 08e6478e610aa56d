// Stand-in of Unity's AudioClip and AudioSource: no sound; a clip counts as playing for its length (engine stand-in; see README)
using System;

namespace UnityEngine {
	public sealed class AudioClip : Object {
		public float length { get; private set; }
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
			new AudioClip { name = name, length = frequency > 0 ? (float)lengthSamples / frequency : 0 };
	}

	// playing time is unscaled and runs pitch times faster; one-shots count as playing too; a looping source plays until Stop
	public class AudioSource : Behaviour {
		public AudioClip clip;
		public bool loop;
		float vol = 1;
		public float pitch = 1;
		[NonSerialized] double playEnd = double.NegativeInfinity, shotEnd = double.NegativeInfinity;

		public float volume { get => vol; set => vol = Mathf.Clamp01(value); }
		public bool isPlaying => isActiveAndEnabled && Time.ut < Math.Max(playEnd, shotEnd);

		double End(AudioClip c) => Time.ut + (pitch == 0 ? double.PositiveInfinity : c.length / Math.Abs(pitch));
		public void Play() {
			if (clip == null) return;
			playEnd = loop ? double.PositiveInfinity : End(clip);
		}
		public void Stop() { playEnd = shotEnd = double.NegativeInfinity; }
		public void PlayOneShot(AudioClip clip) => PlayOneShot(clip, 1);
		public void PlayOneShot(AudioClip clip, float volumeScale) {
			if (clip == null) { Debug.LogError("PlayOneShot was called with a null AudioClip."); return; }
			shotEnd = Math.Max(shotEnd, End(clip));
		}
	}
}

// Stand-in for UnityEngine's audio types (not Unity's code): no sound is played. A source keeps its settings and
// its play state: it plays from Play for its clip's length (at its pitch), or until Stop when it loops.
using System;

namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		public int samples { get; private set; }
		public int channels { get; private set; }
		public int frequency { get; private set; }
		public float length => frequency > 0 ? (float)samples / frequency : 0f;
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
			new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency };
	}

	public class AudioBehaviour : Behaviour { }

	public sealed class AudioSource : AudioBehaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public bool loop;
		public float maxDistance = 500f;
		[NonSerialized] bool playing;
		[NonSerialized] float startedAt;

		/// <summary>Playing since Play with a clip, on an active object, and the clip not yet over (or looping).</summary>
		public bool isPlaying => playing && clip != null && isActiveAndEnabled && (loop || (Time.time - startedAt) * Mathf.Abs(pitch) < clip.length);
		public void Play() { playing = clip != null; startedAt = Time.time; }
		public void Stop() => playing = false;
	}
}

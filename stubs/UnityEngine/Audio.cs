// Stand-in for Unity's audio (UnityEngine): AudioSource, AudioClip, AudioListener and Microphone keep their state and play nothing.
namespace UnityEngine {

	public class AudioClip : Object {
		public float length;
		internal AudioClip () {}
	}

	public class AudioSource : Behaviour {
		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public bool loop;
		public bool mute;
		public bool playOnAwake = true;
		bool playing;
		double startedAt;

		// a clip that does not loop is over after its length
		public bool isPlaying { get { return playing && clip != null && (loop || Time.timeD < startedAt + clip.length); } }
		public void Play () { playing = true; startedAt = Time.timeD; }
		public void Stop () { playing = false; }
		public void Pause () { playing = false; }
		public void PlayOneShot (AudioClip clip) {}
		public void PlayOneShot (AudioClip clip, float volumeScale) {}
		public static void PlayClipAtPoint (AudioClip clip, Vector3 position) {}
		public static void PlayClipAtPoint (AudioClip clip, Vector3 position, float volume) {}
		internal override void OnAwake () { if (playOnAwake && enabled && clip != null) Play(); }
	}

	public static class Microphone {
		public static string[] devices { get { return new string[0]; } }
	}
}

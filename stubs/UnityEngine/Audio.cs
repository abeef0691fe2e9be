// Stand-in for Unity's audio (UnityEngine): AudioSource, AudioClip, AudioListener and Microphone keep their state and play nothing;
// the Microphone has one silent default device, whose looping clip fills with silence as the frames pass.
namespace UnityEngine {

	public class AudioClip : Object {
		public float length;
		public int samples, channels = 1, frequency;
		float[] data = new float[0];
		internal AudioClip () {}

		public static AudioClip Create (string name, int lengthSamples, int channels, int frequency, bool _3D, bool stream) {
			AudioClip clip = new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, length = (float)lengthSamples / frequency };
			clip.data = new float[lengthSamples * channels];
			return clip;
		}
		// reads from offsetSamples on, wrapping round to the clip's start
		public bool GetData (float[] into, int offsetSamples) {
			for (int i = 0; i < into.Length && data.Length > 0; i++) into[i] = data[(offsetSamples * channels + i) % data.Length];
			return data.Length > 0;
		}
		public bool SetData (float[] from, int offsetSamples) {
			for (int i = 0; i < from.Length && data.Length > 0; i++) data[(offsetSamples * channels + i) % data.Length] = from[i];
			return data.Length > 0;
		}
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
		const string device = "Built-in Microphone";
		static AudioClip recording;
		static double startedAt;

		public static string[] devices { get { return new string[] { device }; } }
		// null or the device's name: a looping clip of lengthSec seconds; any other name: no such device
		public static AudioClip Start (string deviceName, bool loop, int lengthSec, int frequency) {
			if (deviceName != null && deviceName != device) return null;
			recording = AudioClip.Create("Microphone", lengthSec * frequency, 1, frequency, false, false);
			startedAt = Time.timeD;
			return recording;
		}
		public static void End (string deviceName) { recording = null; }
		public static int GetPosition (string deviceName) {
			if (recording == null) return 0;
			return (int)(System.Math.Max(0, Time.timeD - startedAt) * recording.frequency) % recording.samples;
		}
	}
}

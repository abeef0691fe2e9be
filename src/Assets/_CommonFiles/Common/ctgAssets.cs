/*
 * A static reference to the live instance lets any code call CrossFadeMusic. Two AudioSources take
 * turns. FadeTo starts the new clip silent on the idle source and makes it current. Update raises
 * the current source toward the player's music volume and lowers the other one until it stops.
 */
using UnityEngine;

// Lives in the "Assets" level; the music cross-fades between two sources.
public class ctgAssets : MonoBehaviour {
	public enum MusicType { Theme, GamePlay, Win, Lose, WinShort, LoseShort }

	public AudioClip musicTheme;
	public AudioClip musicGamePlay;
	public AudioClip musicWin;
	public AudioClip musicLose;
	public AudioClip musicWinShort;
	public AudioClip musicLoseShort;
	public float fadeTime = 2.0f;

	private static ctgAssets sceneAssets = null;
	/// <summary>
	/// Both sources are added in Awake and are owned by this object.
	/// </summary>
	private AudioSource[] musicSources = null;
	private int currentSource = 0;
	private ctgAudioController ctgAudio = null;

	void Awake () {
		// The most recent Awake wins, and OnDestroy clears the reference only if it still points
		// here.
		sceneAssets = this;
		musicSources = new AudioSource[] { gameObject.AddComponent<AudioSource>(), gameObject.AddComponent<AudioSource>() };
	}

	void OnDestroy () {
		if (sceneAssets == this) {
			sceneAssets = null;
		}
	}

	// false until the "Assets" level is loaded; callers try again later
	public static bool CrossFadeMusic (MusicType musicType) {
		if (sceneAssets == null) {
			return false;
		}
		// Only the theme and gameplay clips loop; the win and lose clips play once.
		sceneAssets.FadeTo(sceneAssets.GetMusic(musicType), musicType == MusicType.Theme || musicType == MusicType.GamePlay);
		return true;
	}

	private AudioClip GetMusic (MusicType musicType) {
		if (musicType == MusicType.GamePlay) return musicGamePlay;
		if (musicType == MusicType.Win) return musicWin;
		if (musicType == MusicType.Lose) return musicLose;
		if (musicType == MusicType.WinShort) return musicWinShort;
		if (musicType == MusicType.LoseShort) return musicLoseShort;
		return musicTheme;
	}

	private void FadeTo (AudioClip clip, bool loop) {
		// Flips between 0 and 1, so the first call uses source 1.
		currentSource = 1 - currentSource;
		AudioSource next = musicSources[currentSource];
		next.clip = clip;
		next.loop = loop;
		next.volume = 0.0f;
		next.Play();
	}

	void Update () {
		if (ctgAudio == null) {
			ctgAudio = ctgAudioController.GetSceneAudioController();
		}
		float musicVolume = 1.0f;
		if (ctgAudio != null) {
			musicVolume = ctgAudio.GetMusicVolume();
		}
		// Each frame's share of a full fade: with fadeTime 2 and a 0.02 s frame the step is 0.01.
		// Fading in is scaled by the music volume, so it takes fadeTime at any setting. Fading out
		// is not scaled, so at volume 0.5 it ends in about 1 second.
		float step = Time.deltaTime / fadeTime;
		for (int i = 0; i < musicSources.Length; i++) {
			AudioSource source = musicSources[i];
			if (i == currentSource) {
				// The cap also pulls the current source down at once when the player lowers the
				// music volume.
				source.volume = Mathf.Min(musicVolume, source.volume + step * musicVolume);
			} else if (source.isPlaying) {
				source.volume = Mathf.Max(0.0f, source.volume - step);
				if (source.volume == 0.0f) {
					// Stopping makes isPlaying false, so the silent source is skipped until FadeTo
					// picks it again.
					source.Stop();
				}
			}
		}
	}
}

/*
 * Found on the scene controller's object. Stores music, effects and voice chat volumes in
 * PlayerPrefs, clamped to 0..1 with a default of 1. Plays effects at the saved effects volume,
 * either on its own 2D source or at a world position.
 */
using UnityEngine;

public class ctgAudioController : MonoBehaviour {
	private AudioSource soundEffectSource = null;

	public static ctgAudioController GetSceneAudioController () {
		GameObject go = ctgSceneController.GetSceneControllerGameObject();
		if (go == null) {
			return null;
		}
		return go.GetComponent<ctgAudioController>();
	}

	/// <summary>
	/// Read from PlayerPrefs on every call, so a change takes effect right away; ctgAssets polls
	/// this every frame.
	/// </summary>
	public float GetMusicVolume () {
		return PlayerPrefs.GetFloat("musicVolume", 1.0f);
	}

	public void SetMusicVolume (float volume) {
		PlayerPrefs.SetFloat("musicVolume", Mathf.Clamp01(volume));
	}

	public float GetSoundEffectsVolume () {
		return PlayerPrefs.GetFloat("soundEffectsVolume", 1.0f);
	}

	public void SetSoundEffectsVolume (float volume) {
		PlayerPrefs.SetFloat("soundEffectsVolume", Mathf.Clamp01(volume));
	}

	public float GetVoiceChatVolume () {
		return PlayerPrefs.GetFloat("voiceChatVolume", 1.0f);
	}

	public void SetVoiceChatVolume (float volume) {
		PlayerPrefs.SetFloat("voiceChatVolume", Mathf.Clamp01(volume));
	}

	public void PlaySoundEffect (AudioClip clip) {
		if (clip == null) {
			return;
		}
		if (soundEffectSource == null) {
			// Created on first use and then reused; PlayOneShot lets clips overlap on this one
			// source.
			soundEffectSource = gameObject.AddComponent<AudioSource>();
		}
		soundEffectSource.PlayOneShot(clip, GetSoundEffectsVolume());
	}

	public void PlaySoundEffect (AudioClip clip, Vector3 position) {
		if (clip == null) {
			return;
		}
		// Unity's PlayClipAtPoint makes a temporary object at the position, so the sound is 3D and
		// needs no source here.
		AudioSource.PlayClipAtPoint(clip, position, GetSoundEffectsVolume());
	}

	public void PlaySoundEffect (AudioClip clip, Transform where) {
		PlaySoundEffect(clip, where.position);
	}
}

/*
 * Keeps this object's audio source looping at the sound-effects volume and reports whether this
 * client is in control: offline, or the network master.
 */
using UnityEngine;

public class ctgReactor : MonoBehaviour
{
	private ctgAudioController ctgAudio = null;


	// Use this for initialization
	void Start()
	{
		ctgAudio = ctgAudioController.GetSceneAudioController();
	}
	
	// Update is called once per frame
	void Update()
	{
		// Restarts the clip if it stopped and re-reads the volume each frame, so volume changes
		// apply at once.
		if(audio != null)
		{
			if (! audio.isPlaying)
			{
				audio.loop = true;
				audio.Play ();
			}
			audio.volume = ctgAudio.GetSoundEffectsVolume();
		}

		if (! IControlThis())
			return;

	}

	public bool IControlThis()
	{
		if (! ctgNetworkController.IsConnected())
			return true;

		if (ctgNetworkController.IsMaster())
			return true;

		return false;
	}
}

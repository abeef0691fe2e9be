using UnityEngine;
using System.Collections.Generic;

// The voice chat client: its settings, its channel and the name/value pairs that scenarios share through the voice server.
// The voice server is not on these machines, so the client never connects and its channel and user lists stay empty.
public class ctgClientController : MonoBehaviour {
	public int timeLeftForConnectAttempt = 0;

	private Dictionary<string, string> nvpList = new Dictionary<string, string>();
	private string currentChannelName = string.Empty;

	public static ctgClientController GetSceneClientController () {
		GameObject go = ctgSceneController.GetSceneControllerGameObject();
		if (go == null) {
			return null;
		}
		return go.GetComponent<ctgClientController>();
	}

	public bool IsConnected () {
		return false;
	}

	// no session without the server
	public int GetSessionID () {
		return 0;
	}

	public void SetPushToTalk () {
		// the voice server is not on these machines: there is nobody to send the microphone to
	}

	// null is the default device
	public string GetCurrentInputDevice () {
		string device = PlayerPrefs.GetString("voiceChatInputDevice", string.Empty);
		if (device == string.Empty) {
			return null;
		}
		return device;
	}

	public void SetInputDevice (string device) {
		PlayerPrefs.SetString("voiceChatInputDevice", device);
	}

	public int VoiceChatAutoGain () {
		return PlayerPrefs.GetInt("voiceChatAutoGain", 1);
	}

	public void SetVoiceChatAutoGain (int autoGain) {
		PlayerPrefs.SetInt("voiceChatAutoGain", autoGain);
	}

	public int VoiceChatAutoJoinShip () {
		return PlayerPrefs.GetInt("voiceChatAutoJoinShip", 1);
	}

	// the server sends the channels and their users; without it both lists are empty
	public Dictionary<int, ctgServer.ChannelItem> DupeChannelList () {
		return new Dictionary<int, ctgServer.ChannelItem>();
	}

	public Dictionary<int, ctgServer.UserItem> DupeUserList () {
		return new Dictionary<int, ctgServer.UserItem>();
	}

	public string CurrentShipChannelName (string shipId) {
		return "quintet_ship|" + shipId;
	}

	public void SwitchChannel (string channelName) {
		currentChannelName = channelName;
	}

	public void LeaveChannel (string channelName) {
		if (currentChannelName == channelName) {
			currentChannelName = string.Empty;
		}
	}

	public void LeaveScenarioChannel () {
		if (currentChannelName.StartsWith("quintet_scenario")) {
			currentChannelName = string.Empty;
		}
	}

	public void LeaveShipChannel () {
		if (currentChannelName.StartsWith("quintet_ship")) {
			currentChannelName = string.Empty;
		}
	}

	public void CheckAutoJoinShipVoiceChat (string teamName) {
		if (!IsConnected() || VoiceChatAutoJoinShip() == 0) {
			return;
		}
		SwitchChannel(CurrentShipChannelName(teamName));
	}

	// persist > 0 keeps the value beyond this session
	public void NVPSet (string name, string value, int persist) {
		nvpList[name] = value;
		if (persist > 0) {
			PlayerPrefs.SetString("NVP|" + name, value);
		}
	}

	public string GetNVPValue (string name) {
		if (nvpList.ContainsKey(name)) {
			return nvpList[name];
		}
		return PlayerPrefs.GetString("NVP|" + name, string.Empty);
	}
}

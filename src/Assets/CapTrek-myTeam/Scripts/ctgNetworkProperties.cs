/*
 * Each read and write goes to the Photon room's custom properties when online and in a room, and
 * to offlineProperties otherwise. CurrentProperties chooses on every call, so values written
 * offline are not carried into a room. Getters return an empty string or 0 for missing keys, and
 * the RoomInfo overloads read a listed room instead of the current one.
 */
using UnityEngine;
using System.Collections.Generic;
using ExitGames.Client.Photon;

// The room's custom properties (gameType, teamList, playerList, roomState, customJSON, timers...) kept through Photon;
// in offline mode, or out of a room, they are kept here.
public class ctgNetworkProperties : MonoBehaviour {
	/// <summary>
	/// InitOfflineProperties replaces this table as a whole.
	/// </summary>
	private Hashtable offlineProperties = new Hashtable();
	private bool busy = false;

	public static ctgNetworkProperties GetSceneNetworkProperties () {
		// The component sits on the scene controller's object; the result is null when that object
		// does not exist.
		GameObject go = ctgSceneController.GetSceneControllerGameObject();
		if (go == null) {
			return null;
		}
		return go.GetComponent<ctgNetworkProperties>();
	}

	public void InitOfflineProperties () {
		offlineProperties = new Hashtable();
	}

	private Hashtable CurrentProperties () {
		if (!PhotonNetwork.offlineMode && PhotonNetwork.room != null) {
			return PhotonNetwork.room.customProperties;
		}
		return offlineProperties;
	}

	private static object GetValue (Hashtable properties, string key) {
		if (properties == null || !properties.ContainsKey(key)) {
			return null;
		}
		return properties[key];
	}

	private static string AsString (object value) {
		if (value == null) {
			return string.Empty;
		}
		return value.ToString();
	}

	private static float AsFloat (object value) {
		if (value == null) {
			return 0.0f;
		}
		try {
			// Strings are parsed in the invariant culture: "2.5" gives 2.5, and a value that
			// cannot be converted, such as "abc", gives 0.
			return System.Convert.ToSingle(value, System.Globalization.CultureInfo.InvariantCulture);
		} catch {
			return 0.0f;
		}
	}

	public string GetRoomProperty (string key) {
		return AsString(GetValue(CurrentProperties(), key));
	}

	public string GetRoomProperty (RoomInfo room, string key) {
		return AsString(GetValue(room.customProperties, key));
	}

	public float GetRoomPropertyAsFloat (string key) {
		return AsFloat(GetValue(CurrentProperties(), key));
	}

	public int GetRoomPropertyAsInt (RoomInfo room, string key) {
		// The value goes through a float and is truncated: 3.9 gives 3.
		return (int)AsFloat(GetValue(room.customProperties, key));
	}

	public byte[] GetRoomPropertyAsByteArray (RoomInfo room, string key) {
		// Null when the key is missing or the value is not a byte array.
		return GetValue(room.customProperties, key) as byte[];
	}

	public Dictionary<string, string> GetAllRoomProperties () {
		Dictionary<string, string> all = new Dictionary<string, string>();
		Hashtable properties = CurrentProperties();
		if (properties == null) {
			return all;
		}
		foreach (object key in properties.Keys) {
			// Keys are turned into strings, so two keys with the same text keep only the last
			// value.
			all[key.ToString()] = AsString(properties[key]);
		}
		return all;
	}

	public void SetRoomProperty (string key, float value) {
		SetRoomProperty(key, (object)value);
	}

	public void SetRoomProperty (string key, object value) {
		if (!PhotonNetwork.offlineMode && PhotonNetwork.room != null) {
			Hashtable properties = new Hashtable();
			// Online, only the changed key is sent to Photon.
			properties[key] = value;
			PhotonNetwork.room.SetCustomProperties(properties);
			return;
		}
		offlineProperties[key] = value;
	}

	public void SetPlayerProperty (string key, object value) {
		// Without a Photon player the value is dropped; player properties have no offline store.
		if (PhotonNetwork.player == null) {
			return;
		}
		Hashtable properties = new Hashtable();
		properties[key] = value;
		PhotonNetwork.player.SetCustomProperties(properties);
	}

	// Reading the team list, changing it and writing it back is one step: the busy flag marks it.
	// everything runs on the one game thread, so there is never another holder to wait for
	public void WaitForBusy () {
		// This only sets the flag; in this class it is read only by GetDebug.
		busy = true;
	}

	public void ClearBusy () {
		busy = false;
	}

	public string GetDebug () {
		string s = "------------DebugNetworkProperties------------\n";
		s += "offlineMode: " + PhotonNetwork.offlineMode.ToString() + " inRoom: " + (PhotonNetwork.room != null).ToString() + " busy: " + busy.ToString() + "\n";
		foreach (KeyValuePair<string, string> pair in GetAllRoomProperties()) {
			s += pair.Key + ": " + pair.Value + "\n";
		}
		s += "-------------------------------------------\n";
		return s;
	}
}

// Stand-in for Photon PUN 1.x's RoomInfo, Room, RoomOptions, TypedLobby (and the LobbyType the game's scenarios name): the rooms of the in-process server.
using ExitGames.Client.Photon;

public enum LobbyType { None = 0, Basic = 1 }

public class TypedLobby {
	public string Name;
}

public class RoomOptions {
	public bool isOpen = true;
	public bool isVisible = true;
	public int maxPlayers;
	public Hashtable customRoomProperties;
	public string[] customRoomPropertiesForLobby = new string[0];

	public bool IsOpen {
		get { return isOpen; }
		set { isOpen = value; }
	}

	public bool IsVisible {
		get { return isVisible; }
		set { isVisible = value; }
	}

	public byte MaxPlayers {
		get { return (byte)maxPlayers; }
		set { maxPlayers = value; }
	}
}

// What the lobby lists of a room: its state and the custom properties listed in the lobby.
public class RoomInfo {
	public string name;
	public int playerCount;
	public int maxPlayers;
	public bool open = true;
	public bool visible = true;
	public Hashtable customProperties = new Hashtable();
}

public class Room : RoomInfo {
	public string[] propertiesListedInLobby;

	internal Room (string roomName, RoomOptions options) {
		if (options == null) options = new RoomOptions();
		name = roomName;
		maxPlayers = options.maxPlayers;
		open = options.isOpen;
		visible = options.isVisible;
		propertiesListedInLobby = options.customRoomPropertiesForLobby;
		if (options.customRoomProperties != null) customProperties.Merge(options.customRoomProperties);
	}

	/// <summary>
	/// The merge and the callback happen at once, within this call, unlike PUN, where the change
	/// goes to the server and the callback comes with the server's event.
	/// </summary>
	public void SetCustomProperties (Hashtable propertiesToSet) {
		if (propertiesToSet == null) return;
		customProperties.Merge(propertiesToSet);
		PhotonNetwork.SendMonoMessage("OnPhotonCustomRoomPropertiesChanged", propertiesToSet);
	}

	internal RoomInfo Listing () {
		RoomInfo info = new RoomInfo();
		info.name = name;
		info.playerCount = playerCount;
		info.maxPlayers = maxPlayers;
		info.open = open;
		info.visible = visible;
		if (propertiesListedInLobby != null) {
			foreach (string key in propertiesListedInLobby) {
				if (customProperties.ContainsKey(key)) info.customProperties[key] = customProperties[key];
			}
		}
		return info;
	}
}

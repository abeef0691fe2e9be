// Stand-in for Photon PUN 1.x's PhotonNetwork (with ServerSettings, CloudRegionCode, DisconnectCause): the server, its lobby and rooms live in this process; connecting keeps the address and opens no socket.
using System;
using System.Collections.Generic;
using System.Reflection;
using ExitGames.Client.Photon;
using UnityEngine;

public enum CloudRegionCode { eu = 0, us = 1, asia = 2, jp = 3, none = 4, au = 5 }

public enum DisconnectCause { DisconnectByServerUserLimit = 1042, ExceptionOnConnect = 1023, DisconnectByServerTimeout = 1041, DisconnectByServerLogic = 1043, Exception = 1026, InvalidAuthentication = 32767, MaxCcuReached = 32757, InvalidRegion = 32756, SecurityExceptionOnConnect = 1022, DisconnectByClientTimeout = 1040, InternalReceiveException = 1039 }

// PUN's PhotonServerSettings asset.
public class ServerSettings {
	public string AppID = string.Empty;
	public string ServerAddress = string.Empty;
	public int ServerPort = 5055;
	public CloudRegionCode PreferredRegion;
}

public static class PhotonNetwork {
	public static ServerSettings PhotonServerSettings = new ServerSettings();
	public static bool autoJoinLobby = true;
	public static bool autoCleanUpPlayerObjects = true;
	public static bool automaticallySyncScene;
	public static bool CrcCheckEnabled;
	public static int sendRate = 20;
	public static int sendRateOnSerialize = 10;

	static readonly PhotonPlayer localPlayer = new PhotonPlayer(true, -1, string.Empty);
	static string serverAddress = string.Empty;
	static bool isOffline;
	static bool onServer;
	static Room currentRoom;
	static int masterId;
	static int lastViewId;
	static readonly List<Room> serverRooms = new List<Room>();
	static readonly List<GameObject> instantiated = new List<GameObject>();

	public static PhotonPlayer player {
		get { return localPlayer; }
	}

	public static string playerName {
		get { return localPlayer.NickName; }
		set { localPlayer.NickName = value; }
	}

	public static string ServerAddress {
		get { return serverAddress; }
	}

	public static bool connected {
		get { return isOffline || onServer; }
	}

	public static Room room {
		get { return currentRoom; }
	}

	public static bool isMasterClient {
		get { return isOffline || (currentRoom != null && masterId == localPlayer.ID); }
	}

	/// <summary>
	/// Null unless the local player is master, unlike PUN, which gives whichever player of the room
	/// is master client.
	/// </summary>
	public static PhotonPlayer masterClient {
		get { return isMasterClient ? localPlayer : null; }
	}

	/// <summary>
	/// Holds only the local player, unlike PUN, whose list has every player in the room.
	/// </summary>
	public static PhotonPlayer[] playerList {
		get { return new PhotonPlayer[] { localPlayer }; }
	}

	/// <summary>
	/// A fixed one while connected, unlike PUN, where the server reports how many players the
	/// application has.
	/// </summary>
	public static int countOfPlayers {
		get { return onServer ? 1 : 0; }
	}

	public static int countOfPlayersInRooms {
		get { return onServer && currentRoom != null ? 1 : 0; }
	}

	// Offline mode counts as connected at once; rooms created in it are this process's alone.
	public static bool offlineMode {
		get { return isOffline; }
		set {
			if (value == isOffline) return;
			if (value && onServer) {
				Debug.LogError("Can't start OFFLINE mode while connected!");
				return;
			}
			isOffline = value;
			if (value) {
				SendMonoMessage("OnConnectedToMaster");
			} else {
				currentRoom = null;
				localPlayer.ID = -1;
			}
		}
	}

	public static bool ConnectUsingSettings (string gameVersion) {
		// The game version and AppID are ignored and no name server or region is asked, unlike
		// PUN, where they choose the cloud application and keep players of other game versions
		// apart; here the address is simply ServerAddress:ServerPort.
		return Connect(PhotonServerSettings.ServerAddress + ":" + PhotonServerSettings.ServerPort, "ConnectUsingSettings()");
	}

	public static bool ConnectToMaster (string masterServerAddress, int port, string appID, string gameVersion) {
		return Connect(port == 0 ? masterServerAddress : masterServerAddress + ":" + port, "ConnectToMaster()");
	}

	/// <summary>
	/// Connecting is synchronous here: OnConnectedToPhoton and then OnJoinedLobby with
	/// OnReceivedRoomListUpdate, or OnConnectedToMaster, reach every script before this returns,
	/// unlike PUN, where they come on later frames as the server answers, so code after the call
	/// runs after the callbacks.
	/// </summary>
	static bool Connect (string address, string call) {
		if (onServer) {
			Debug.LogWarning(call + " failed. Can only connect while in state 'Disconnected'.");
			return false;
		}
		// the offline mode that the game set before connecting stays on: it is connected already, to no server
		if (isOffline) return true;
		serverAddress = address;
		onServer = true;
		SendMonoMessage("OnConnectedToPhoton");
		ArriveOnMaster();
		return true;
	}

	static void ArriveOnMaster () {
		if (autoJoinLobby) {
			SendMonoMessage("OnJoinedLobby");
			SendMonoMessage("OnReceivedRoomListUpdate");
		} else {
			SendMonoMessage("OnConnectedToMaster");
		}
	}

	public static void Disconnect () {
		if (!isOffline && !onServer) return;
		isOffline = false;
		onServer = false;
		LeftRoomCleanup();
		SendMonoMessage("OnDisconnectedFromPhoton");
	}

	public static RoomInfo[] GetRoomList () {
		List<RoomInfo> list = new List<RoomInfo>();
		if (isOffline) return list.ToArray();
		foreach (Room r in serverRooms) {
			if (r.visible) list.Add(r.Listing());
		}
		return list.ToArray();
	}

	/// <summary>
	/// The typed lobby is ignored here, unlike PUN, where it chooses the lobby that lists the room;
	/// all rooms share one list.
	/// </summary>
	public static bool CreateRoom (string roomName, RoomOptions roomOptions, TypedLobby typedLobby) {
		if (!ReadyForRoom("CreateRoom")) return false;
		if (string.IsNullOrEmpty(roomName)) roomName = isOffline ? "offline room" : Guid.NewGuid().ToString();
		if (!isOffline && FindRoom(roomName) != null) {
			SendMonoMessage("OnPhotonCreateRoomFailed", (short)32766, "A game with the specified id already exist.");
		} else {
			Enter(new Room(roomName, roomOptions), true);
		}
		return true;
	}

	public static bool JoinRoom (string roomName) {
		if (!ReadyForRoom("JoinRoom")) return false;
		if (isOffline) Enter(new Room(roomName, null), true);
		else Join(FindRoom(roomName), "OnPhotonJoinRoomFailed");
		return true;
	}

	public static bool JoinOrCreateRoom (string roomName, RoomOptions roomOptions, TypedLobby typedLobby) {
		if (!ReadyForRoom("JoinOrCreateRoom")) return false;
		Room r = isOffline ? null : FindRoom(roomName);
		if (r == null) Enter(new Room(roomName, roomOptions), true);
		else Join(r, "OnPhotonJoinRoomFailed");
		return true;
	}

	public static bool JoinRandomRoom () {
		if (!ReadyForRoom("JoinRandomRoom")) return false;
		if (isOffline) {
			Enter(new Room("offline room", null), true);
			return true;
		}
		foreach (Room r in serverRooms) {
			if (r.open && r.visible && (r.maxPlayers == 0 || r.playerCount < r.maxPlayers)) {
				Enter(r, false);
				return true;
			}
		}
		SendMonoMessage("OnPhotonRandomJoinFailed", (short)32760, "No match found");
		return true;
	}

	public static bool LeaveRoom () {
		if (currentRoom == null) {
			Debug.LogWarning("PhotonNetwork.room is null. You don't have to call LeaveRoom() when you're not in one.");
			return false;
		}
		LeftRoomCleanup();
		if (onServer) ArriveOnMaster();
		return true;
	}

	static bool ReadyForRoom (string call) {
		if (connected && currentRoom == null) return true;
		Debug.LogError(call + " failed. Client is on game server (not master) or not ready to call operations. Wait for callback: OnJoinedLobby or OnConnectedToMaster.");
		return false;
	}

	static Room FindRoom (string roomName) {
		foreach (Room r in serverRooms) {
			if (r.name == roomName) return r;
		}
		return null;
	}

	static void Join (Room r, string failure) {
		if (r == null) SendMonoMessage(failure, (short)32758, "Game does not exist");
		else if (!r.open) SendMonoMessage(failure, (short)32764, "Game closed");
		else if (r.maxPlayers > 0 && r.playerCount >= r.maxPlayers) SendMonoMessage(failure, (short)32765, "Game full");
		else Enter(r, false);
	}

	static void Enter (Room r, bool created) {
		if (created && !isOffline) serverRooms.Add(r);
		r.playerCount++;
		currentRoom = r;
		localPlayer.ID = r.playerCount;
		if (created) masterId = localPlayer.ID;
		if (created) SendMonoMessage("OnCreatedRoom");
		SendMonoMessage("OnJoinedRoom");
	}

	// The player leaves its room: an empty room closes, the room's network objects go (autoCleanUpPlayerObjects).
	static void LeftRoomCleanup () {
		Room left = currentRoom;
		if (left == null) return;
		currentRoom = null;
		left.playerCount--;
		if (left.playerCount <= 0) serverRooms.Remove(left);
		localPlayer.ID = -1;
		masterId = 0;
		if (autoCleanUpPlayerObjects) DestroyInstantiated(0, true);
		SendMonoMessage("OnLeftRoom");
	}

	public static bool SetMasterClient (PhotonPlayer masterClientPlayer) {
		if (currentRoom == null || isOffline || masterClientPlayer == null || !masterClientPlayer.isLocal) return false;
		if (masterId != masterClientPlayer.ID) {
			masterId = masterClientPlayer.ID;
			SendMonoMessage("OnMasterClientSwitched", masterClientPlayer);
		}
		return true;
	}

	/// <summary>
	/// The group is ignored here, unlike PUN, which puts the object's views into that interest
	/// group.
	/// </summary>
	public static GameObject Instantiate (string prefabName, Vector3 position, Quaternion rotation, int group, object[] data) {
		if (currentRoom == null) {
			Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". Client should be in a room.");
			return null;
		}
		return Spawn(prefabName, position, rotation, data, localPlayer.ID);
	}

	public static GameObject InstantiateSceneObject (string prefabName, Vector3 position, Quaternion rotation, int group, object[] data) {
		if (currentRoom == null || !isMasterClient) {
			Debug.LogError("Failed to InstantiateSceneObject prefab: " + prefabName + ". Client is not the MasterClient in this room.");
			return null;
		}
		return Spawn(prefabName, position, rotation, data, 0);
	}

	// Resources.Load and Instantiate, then every PhotonView of the copy (one is added if the prefab has none)
	// gets a view id of its owner's range, the instantiation id (the first view id) and the data.
	static GameObject Spawn (string prefabName, Vector3 position, Quaternion rotation, object[] data, int ownerId) {
		GameObject prefab = Resources.Load(prefabName, typeof(GameObject)) as GameObject;
		if (prefab == null) {
			Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". Verify the Prefab is in a Resources folder (and not in a subfolder)");
			return null;
		}
		GameObject go = UnityEngine.Object.Instantiate(prefab, position, rotation) as GameObject;
		PhotonView[] views = go.GetComponentsInChildren<PhotonView>(true);
		// A prefab with no PhotonView gets one added here, unlike PUN, which logs an error and
		// instantiates nothing.
		if (views.Length == 0) views = new PhotonView[] { go.AddComponent<PhotonView>() };
		int instantiationId = 0;
		foreach (PhotonView view in views) {
			lastViewId = lastViewId % 999 + 1;
			view.viewID = ownerId * 1000 + lastViewId;
			view.ownerId = ownerId;
			if (instantiationId == 0) instantiationId = view.viewID;
			view.instantiationId = instantiationId;
			view.instantiationData = data;
		}
		instantiated.Add(go);
		PhotonMessageInfo info = new PhotonMessageInfo(localPlayer, views[0]);
		foreach (MonoBehaviour script in go.GetComponents<MonoBehaviour>()) SendMessageTo(script, "OnPhotonInstantiate", info);
		return go;
	}

	public static void Destroy (GameObject targetGo) {
		PhotonView view = targetGo.GetComponent<PhotonView>();
		if (view == null || view.instantiationId < 1) {
			Debug.LogError("Failed to 'network-remove' GameObject because it's missing a valid InstantiationId on view: " + view + ". Not Destroying GameObject or PhotonViews!");
			return;
		}
		if (!view.isMine) {
			Debug.LogError("Failed to 'network-remove' GameObject. Client is neither owner nor masterClient taking over for owner who left: " + view);
			return;
		}
		instantiated.Remove(targetGo);
		UnityEngine.Object.Destroy(targetGo);
	}

	public static void DestroyPlayerObjects (PhotonPlayer targetPlayer) {
		if (targetPlayer == null) {
			Debug.LogError("DestroyPlayerObjects() failed, cause parameter 'targetPlayer' was null.");
			return;
		}
		if (!targetPlayer.isLocal && !isMasterClient) {
			Debug.LogError("DestroyPlayerObjects() failed, cause players can only destroy their own GameObjects. A Master Client can destroy anyone's. This is master: " + isMasterClient);
			return;
		}
		DestroyInstantiated(targetPlayer.ID, false);
	}

	public static void DestroyAll () {
		if (!isMasterClient) {
			Debug.LogError("Couldn't call DestroyAll() as only the master client is allowed to call this.");
			return;
		}
		DestroyInstantiated(0, true);
	}

	static void DestroyInstantiated (int ownerId, bool all) {
		instantiated.RemoveAll(go => go == null);
		foreach (GameObject go in instantiated.ToArray()) {
			PhotonView view = go.GetComponent<PhotonView>();
			if (!all && (view == null || view.ownerId != ownerId)) continue;
			instantiated.Remove(go);
			UnityEngine.Object.Destroy(go);
		}
	}

	// The stand-in's host handle, not PUN's API: a room that another player made on the server and stays in.
	public static void AddRoomOfAnotherPlayer (string roomName, Hashtable properties, string[] propertiesListedInLobby) {
		RoomOptions options = new RoomOptions();
		options.customRoomProperties = properties;
		options.customRoomPropertiesForLobby = propertiesListedInLobby;
		Room r = new Room(roomName, options);
		r.playerCount = 1;
		serverRooms.Add(r);
	}

	// PUN's callbacks go to every MonoBehaviour as messages: one argument goes as it is, several as an object[].
	internal static void SendMonoMessage (string methodName, params object[] parameters) {
		object arg = parameters.Length == 1 ? parameters[0] : parameters;
		foreach (UnityEngine.Object script in UnityEngine.Object.FindObjectsOfType(typeof(MonoBehaviour))) {
			SendMessageTo((MonoBehaviour)script, methodName, arg);
		}
	}

	// As Unity's SendMessage: the script's method of that name, private too, with no parameter or one that takes arg.
	static void SendMessageTo (MonoBehaviour script, string methodName, object arg) {
		for (Type type = script.GetType(); type != null && type != typeof(MonoBehaviour); type = type.BaseType) {
			foreach (MethodInfo method in type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
				if (method.Name != methodName) continue;
				ParameterInfo[] ps = method.GetParameters();
				if (ps.Length > 1 || (ps.Length == 1 && arg != null && !ps[0].ParameterType.IsInstanceOfType(arg))) continue;
				try {
					method.Invoke(script, ps.Length == 0 ? null : new object[] { arg });
				} catch (TargetInvocationException e) {
					Debug.LogException(e.InnerException);
				}
				return;
			}
		}
	}
}

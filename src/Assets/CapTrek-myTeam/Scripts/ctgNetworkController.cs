/*
 * Manages the Photon connection, room membership and crew seating for a multiplayer ship game, and
 * carries its remote procedure calls. Clients call public request methods, which go through
 * SendRPC to the master client. The master's RPC handlers edit the shared room properties (team
 * list, player list, room state, compressed custom JSON) through ctgNetworkProperties, bracketing
 * read-modify-write edits with WaitForBusy and ClearBusy. Broadcast RPCs then update each client's
 * globals, chat and UI. Update polls the connection, and each non-master in a room pings the
 * master on a timer and claims the role if no pong arrives. Initialize must run before use; Awake,
 * Start and GetSceneNetworkController each make sure it has.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class ctgNetworkController : MonoBehaviour
{
    /// <summary>
    /// Room property keys published to the lobby by CreateRoom, so RoomInfo entries in the room
    /// list carry them; LookForRoomAndTeam depends on "teamList" being among them to read the teams
    /// of rooms this client is not in.
    /// </summary>
    string[] propertyList = new string[]{"gameType","playerList","teamList","roomState","customJSON","customJSONSize"};

    public static int defaultNetworkSystem = 1;
    /// <summary>
    /// SetNetworkSystem stores this enum as an int in PlayerPrefs under "networkSystem", so the
    /// explicit values 0 to 2 and the implicit 3 to 7 of the later members are what stored settings
    /// mean; reordering members changes how saved values read back.
    /// </summary>
    public enum NetworkSystem { Offline = 0, Internet = 1, LAN = 2, NotInitialized, Practice, Manual, Room, None };
    public NetworkSystem networkSystem = NetworkSystem.Internet;

    /// <summary>
    /// Connection state as the UI sees it: ConnectToServer sets NotConnected, Initialize or Update
    /// move it to Connected once Photon reports a connection, OnJoinedRoom or an offline CreateRoom
    /// set ReadyToGo, LeaveRoom drops back to Connected and a failed first connection sets Error.
    /// </summary>
    public enum StatusCode { Error = -1, NotConnected = 0, Connected = 1, ReadyToGo = 2 }
    public enum NetworkLevels { General = 0, Chat = 1, Player = 2, AI = 3 }

    public StatusCode statusCode;
    public string statusString = string.Empty;
    private string randomizedName;
    /// <summary>
    /// Parallel to serverArrayNames by index; currentServer indexes both arrays, and
    /// SetCurrentServer keeps it inside their length.
    /// </summary>
    public static string[] serverArray = new string[] { "app-us.exitgamescloud.com", "app-eu.exitgamescloud.com", "app-asia.exitgamescloud.com", "app-jp.exitgamescloud.com", "app-au.exitgamescloud.com" };
    /// <summary>
    /// Display names; ConnectToServer lowercases them to pick the Photon cloud region, so "EU"
    /// selects eu and any name that matches nothing stays on the us default.
    /// </summary>
    public static string[] serverArrayNames = new string[] { "US", "EU", "Asia", "Japan", "AU" };
    /// <summary>
    /// Host for LAN mode, restored from PlayerPrefs in Initialize; ConnectToServer hands it to
    /// ConnectToMaster with port 5055.
    /// </summary>
    public string lanServer = string.Empty;

    private PhotonView photonView;
    /// <summary>
    /// Set at the end of Initialize; the checks in Awake, Start and CheckInitialized keep
    /// Initialize from running a second time.
    /// </summary>
    private bool initialized = false;

    private ctgSceneController sceneController;
    private ctgChat chat;
    private ctgGlobalVariables ctgGlobal;
    private ctgNetworkProperties ctgNetProp;
    private ctgGameService gs;
    private ctgClientController clientController;

    private float ctgOffLineRetryTimeleft;
    private float ctgOffLineRetryTime = 15.0f;

    public bool showDebug = false;
    public int currentServer = 0;
    /// <summary>
    /// Cleared whenever a create or join starts and set by the Photon create or join failure
    /// callbacks, so callers can poll it after CreateRoom or JoinRoom.
    /// </summary>
    public bool joinRoomFailed = false;
    private bool busyTeamChange;
    /// <summary>
    /// Set on every client whose player name matches the target of RPCEjectPlayer, before the
    /// master checks whether the ejection is allowed; nothing in this class clears it.
    /// </summary>
    public bool ejected;

    /// <summary>
    /// Values for the "roomState" room property: InitializeRoom writes lobby when the game type's
    /// lobbyType is 1 and ready otherwise, and SetRoomStateReady moves a lobby room to ready.
    /// </summary>
    public static string ROOMSTATE_READY = "ready";
    public static string ROOMSTATE_LOBBY = "lobby";

    /// <summary>
    /// Countdown and period of the master liveness check in CheckMaster: a non-master pings after
    /// 10 seconds and, if nothing has cleared waitingForPong by the next 10-second expiry, tries to
    /// take the master role.
    /// </summary>
    private float masterPingTimeLeft = 10.0f;
    private float masterPingTime = 10.0f;
    private bool waitingForPong;

    /// <summary>
    /// Set when a win or loss jingle starts; DelayedCrossFade returns to gameplay music only if the
    /// flag is still set when its wait ends.
    /// </summary>
    public bool pendingCrossFade = false;
    /// <summary>
    /// Cleared when a seat request is sent by AddPlayerToTeamList and set by RPCAddPlayerFailed
    /// when the master finds the requested seat already filled.
    /// </summary>
    public bool addPlayerFailed;
    /// <summary>
    /// Set by CheckLostCaptain when the local team has no captain after a player leaves; reset by
    /// Initialize and InitializeRoom.
    /// </summary>
    public bool captainWasLost;


    /// <summary>
    /// Mapped onto Photon targets by SendRPC; All includes the sending client itself.
    /// </summary>
    public enum NetworkTarget {Others, All, MasterClient};
    public enum Netfunc
    {
        ReceiveVideo = 100,
        ReceiveAudio,
    }

    /// <summary>
    /// The exact value matters: ColorString and FromColorString compare colours by equality, so
    /// only this value round-trips as "blue" over the network.
    /// </summary>
    private Color colorBlue = new Color(0.0f,0.78f,1.0f,1.0f);
    private string adminPrefix = "*";

    /// <summary>
    /// Registry filled by SetupInterface and read by RPCSendObjectMessage to hand a message to the
    /// interface with a given UniqueID.
    /// </summary>
    Dictionary<string, ctgInterface> interfaceList = new Dictionary<string, ctgInterface>();


    void Awake()
    {
        // PUN settings applied before initialization: a leaving player's networked objects are
        // cleaned up by Photon, the client enters the lobby on connecting so room lists arrive,
        // and scene loads are not synchronised to the master.
        PhotonNetwork.autoCleanUpPlayerObjects = true;
        PhotonNetwork.autoJoinLobby = true;
        PhotonNetwork.automaticallySyncScene = false;

        if (!initialized)
        {
            Initialize();
        }
    }

    void Start()
    {
        if (!initialized)
        {
            Initialize();
        }
    }

    /// <summary>
    /// Caches scene singletons, restores the server choice from PlayerPrefs, makes this component
    /// the one the PhotonView observes and sets the send rates; it runs from whichever of Awake,
    /// Start or the first GetSceneNetworkController call comes first.
    /// </summary>
    public void Initialize()
    {
        captainWasLost = false;

        // Trimmed so a stray space in the stored address does not reach the LAN connection.
        lanServer = PlayerPrefs.GetString("lanServer",string.Empty).Trim();

        // The restored index is used directly into serverArrayNames below; SetCurrentServer is
        // what keeps the stored value in range.
        currentServer = PlayerPrefs.GetInt("ctgNetworkController_currentServer",0);

        sceneController   = ctgSceneController.GetSceneController();
        ctgNetProp        = GetComponent<ctgNetworkProperties>();
        chat              = ctgChat.GetSceneChat();
        ctgGlobal         = ctgGlobalVariables.GetSceneGlobalVariables();
        gs                = ctgGameService.GetSceneGameService();
        clientController  = ctgClientController.GetSceneClientController();

        photonView = GetComponent<PhotonView>();
        // Replaces any observed list set on the PhotonView with one holding only this component.
        photonView.ObservedComponents = new List<Component>();
        photonView.ObservedComponents.Add(this);

        SetUpdatesPerSecond();

        // Publishes the game service's system abbreviation as a player property so other clients
        // can read it.
        ctgNetProp.SetPlayerProperty("systemAbbrev",gs.GetSystemAbbrev());

        // Covers a controller created while a connection already exists, for example after a scene
        // change, so the status is right without waiting for Update's polling.
        if (IsConnected())
        {
            string s = serverArrayNames[currentServer];
            if (this.networkSystem == NetworkSystem.LAN) s = "LAN";
            SetStatus("Connected to Server (" + s + ")");
            statusCode = StatusCode.Connected;
        }


        initialized = true;
    }

    /// <summary>
    /// Both Photon rates are set together: 10 per second normally and 20 on LAN; SetNetworkSystem
    /// calls this again so a mode change applies at once.
    /// </summary>
    private void SetUpdatesPerSecond()
    {
        int i = 10;
        if (this.networkSystem == NetworkSystem.LAN) i = 20;

        PhotonNetwork.sendRate = i;
        PhotonNetwork.sendRateOnSerialize = i;
    }

    public void CheckInitialized()
    {
        if (initialized) return;
        Initialize();
    }

    /// <summary>
    /// Per frame: a one-shot debug dump when showDebug is ticked in the inspector, polling while
    /// NotConnected so the status moves to Connected once Photon reports a connection, and the
    /// master liveness check.
    /// </summary>
    void Update()
    {
        if (showDebug)
        {
            // Cleared before dumping so each tick of the flag writes one report.
            showDebug = false;
            ShowDebug();
        }

        if (statusCode == StatusCode.NotConnected)
        {
            if (IsConnected())
            {
                OnConnectedToPhoton();
            }
        }

        CheckMaster();
    }

    public string GetCurrentRoomName()
    {
        // Returns an empty string rather than null when no room is joined.
        if (PhotonNetwork.room == null) return string.Empty;
        return PhotonNetwork.room.name;
    }

    private void ShowDebug()
    {
        string s = GetDebug();
        ctgServer.Logger.Log(this.GetType().ToString(),s);
    }

    /// <summary>
    /// Builds a multi-line text report of the server address, room name, networking version, master
    /// flag and every entry in PhotonNetwork.playerList; ShowDebug sends it to the logger.
    /// </summary>
    public string GetDebug()
    {
        string s = string.Empty;
        s += "------------DebugNetwork------------\n";
        s += "ServerAddress: " + PhotonNetwork.ServerAddress + "\n";
        if (PhotonNetwork.room != null) 
        {
            s += "RoomName: " + PhotonNetwork.room.name + "\n";
        }
        s += "VersionPUN: 1.85\n";
        s += "Game Version: " + ctgVersion.GetSceneVersion().VersionForNetworking() + "\n";
        s += "AppID: " + PhotonNetwork.PhotonServerSettings.AppID + "\n";
        s += "isMasterClient: " + IsMaster().ToString() + "\n";
        s += "\n";
        PhotonPlayer[] list = GetPlayerList();
        s += "PlayerList from PhotonNetwork.playerList\n";
        foreach (PhotonPlayer player in list)
        {
            s += "ID:" + player.ID + " name:" + player.name + " isMaster:" + player.isMasterClient + " isLocal:" + player.isLocal + "\n";
        }
        s += "-------------------------------------------\n";
        return s;
    }

    /// <summary>
    /// Saves the choice, then for the three real modes drops the connection and sets PUN's
    /// offlineMode; the remaining enum values are stored and assigned without touching the
    /// connection. A later ConnectToServer uses the new mode.
    /// </summary>
    public void SetNetworkSystem(NetworkSystem networkSystem)
    {

        PlayerPrefs.SetInt("networkSystem",(int)networkSystem);

        if (networkSystem == NetworkSystem.Offline)
        {
            Disconnect();
            PhotonNetwork.offlineMode = true;
        }
        else if (networkSystem == NetworkSystem.Internet)
        {
            Disconnect();
            PhotonNetwork.offlineMode = false;
        }
        else if (networkSystem == NetworkSystem.LAN)
        {
            Disconnect();
            PhotonNetwork.offlineMode = false;
        }

        this.networkSystem = networkSystem;

        SetUpdatesPerSecond();
    }

    /// <summary>
    /// Static lookup through the scene controller's GameObject; returns null when that object is
    /// missing and initializes the controller on first access, so callers get one that is ready.
    /// </summary>
    public static ctgNetworkController GetSceneNetworkController()
    {
        GameObject go = ctgSceneController.GetSceneControllerGameObject();
        if (go == null) return null;

        ctgNetworkController n = go.GetComponent<ctgNetworkController>();
        if (n != null) { n.CheckInitialized(); }
        return n;
    }

    /// <summary>
    /// Indexes outside the server arrays fall back to 0, e.g. 7 with five servers gives 0 and -1
    /// gives 0; the choice is saved and the connection dropped so the next ConnectToServer uses the
    /// new server.
    /// </summary>
    public void SetCurrentServer(int i)
    {
        if (i >= ctgNetworkController.serverArray.Length) i = 0;
        if (i < 0) i = 0;

        currentServer = i;

        PlayerPrefs.SetInt("ctgNetworkController_currentServer",currentServer);
        Disconnect();
    }

    /// <summary>
    /// Starts a connection for the current mode when none exists, otherwise only refreshes the
    /// status; a started connection completes later, reported through Update's polling or
    /// OnFailedToConnectToPhoton.
    /// </summary>
    public void ConnectToServer()
    {
        if (!IsConnected())
        {
            statusCode = StatusCode.NotConnected;
            SetStatus("Connecting to Server...");
            ctgVersion version = ctgVersion.GetSceneVersion();

            string serverName = ctgNetworkController.serverArray[currentServer];

            string gameVersion = version.VersionForNetworking();

            // Enables Photon's CRC check on incoming packets for this connection.
            PhotonNetwork.CrcCheckEnabled = true;

            // In offline mode PUN simulates the connection locally, so ConnectUsingSettings
            // contacts no server.
            if (this.networkSystem == NetworkSystem.Offline)
            {
                PhotonNetwork.offlineMode = true;
                PhotonNetwork.ConnectUsingSettings(gameVersion);
            }
            else if (this.networkSystem == NetworkSystem.LAN)
            {
                serverName = lanServer;
                lanServer = lanServer.Replace(":5055",string.Empty);
                lanServer = lanServer.Replace(":5555",string.Empty);
                lanServer = lanServer.Replace(":5505",string.Empty);

                ctgServer.Logger.Log(this.GetType().ToString(),"LAN Server: " + serverName);


                PhotonNetwork.PhotonServerSettings.ServerAddress = serverName;
                // Connects straight to a master server at the LAN address on port 5055 with the
                // configured app id and the networking version.
                PhotonNetwork.ConnectToMaster(serverName, 5055, PhotonNetwork.PhotonServerSettings.AppID, gameVersion);
            }
            else
            {
                // Cloud path: the region comes from the display name with us as the default, e.g.
                // currentServer 3 gives "Japan", lowercased "japan", so jp.
                PhotonNetwork.PhotonServerSettings.ServerAddress = serverName;
                PhotonNetwork.PhotonServerSettings.PreferredRegion = CloudRegionCode.us;
                string regionName = serverArrayNames[currentServer].ToLower();
                if (regionName == "eu") PhotonNetwork.PhotonServerSettings.PreferredRegion = CloudRegionCode.eu;
                if (regionName == "asia") PhotonNetwork.PhotonServerSettings.PreferredRegion = CloudRegionCode.asia;
                if (regionName == "japan") PhotonNetwork.PhotonServerSettings.PreferredRegion = CloudRegionCode.jp;
                if (regionName == "au") PhotonNetwork.PhotonServerSettings.PreferredRegion = CloudRegionCode.au;




                // The game version passed here keeps clients of different networking versions
                // apart on Photon.
                PhotonNetwork.ConnectUsingSettings(gameVersion);
            }
        }
        else
        {
            statusCode = StatusCode.Connected;
            SetStatus("Connected");
        }
        // Runs whether or not a connection was started, so the player has a name before any room
        // is joined.
        if (string.IsNullOrEmpty(PhotonNetwork.playerName))
        {
            PhotonNetwork.playerName = RandomizeName();
        }
    }

    /// <summary>
    /// UnityEngine.Random.Range with int bounds excludes the upper bound, so the suffix is 1 to
    /// 9998, e.g. "Guest427"; uniqueness is not checked.
    /// </summary>
    public string RandomizeName()
    {
        randomizedName = "Guest" + UnityEngine.Random.Range(1,9999);
        return randomizedName;
    }

    /// <summary>
    /// Called from Update's polling; sets the status text with the region name, or "LAN" in LAN
    /// mode, and marks the state Connected.
    /// </summary>
    private void OnConnectedToPhoton()
    {
        string s = serverArrayNames[currentServer];
        if (this.networkSystem == NetworkSystem.LAN) s = "LAN";
        SetStatus("Connected to Server! (" + s + ")");
        statusCode = StatusCode.Connected;
    }

    /// <summary>
    /// Destroying the controller tears down the connection, which also removes the local player's
    /// networked objects first.
    /// </summary>
    void OnDestroy()
    {
        Disconnect();
    }

    public static PhotonPlayer CurrentPlayer()
    {
        return PhotonNetwork.player;
    }

    public static bool IsConnected()
    {
        if (!PhotonNetwork.connected) return false;
        return true;
    }

    /// <summary>
    /// Rooms come from the lobby listing, which PUN fills because autoJoinLobby is set in Awake.
    /// </summary>
    public static RoomInfo[] GetRoomList()
    {
        return PhotonNetwork.GetRoomList();
    }

    /// <summary>
    /// A room counts only while the connection is up.
    /// </summary>
    public bool InRoom()
    {
        if (!IsConnected()) return false;
        if (PhotonNetwork.room != null) return true;
        return false;
    }

    public static string GetPlayerName()
    {
        return PhotonNetwork.playerName;
    }

    public void SetPlayerName(string s)
    {
        PhotonNetwork.playerName = s;
    }

    /// <summary>
    /// Every status change is logged as well as stored for display.
    /// </summary>
    public void SetStatus(string s)
    {
        ctgServer.Logger.Log(this.GetType().ToString(),s);
        this.statusString = s;
    }

    /// <summary>
    /// Static so it can be called without a reference; it finds the scene controller to destroy the
    /// local player's objects before disconnecting. Any exception, including one from a missing
    /// controller, is swallowed.
    /// </summary>
    public static void Disconnect()
    {
        try
        {
            if (IsConnected())
            {
                ctgNetworkController netController = GetSceneNetworkController();
                netController.DestroyThisPlayersObjects();
                PhotonNetwork.Disconnect();
            }
        }
        catch 
        {
        }
    }

    /// <summary>
    /// Removes objects owned by the local player while in a room; in offline mode it also destroys
    /// every networked object, with a failure there only logged. Other errors are swallowed.
    /// </summary>
    public void DestroyThisPlayersObjects()
    {
        try
        {
            if (!InRoom())  return;
            PhotonNetwork.DestroyPlayerObjects(PhotonNetwork.player);
            if (this.networkSystem == NetworkSystem.Offline)
            {
                try 
                {
                    PhotonNetwork.DestroyAll();
                } 
                catch 
                {
                    ctgServer.Logger.Log(this.GetType().ToString(),"Could not destroy all objects.");
                }
            }
        } 
        catch 
        {
        }
    }


    /// <summary>
    /// Master-only: destroys each player's networked objects one player at a time, so a failure for
    /// one player does not stop the rest.
    /// </summary>
    public static void DestroyAllPlayerObjects()
    {
        if (!IsMaster()) return;

        PhotonPlayer[] list = GetPlayerList();
        foreach (PhotonPlayer player in list)
        {
            try
            {
                PhotonNetwork.DestroyPlayerObjects(player);
            }
            catch
            {
            }
        }
    }

    /// <summary>
    /// The status drops from ReadyToGo to Connected on both paths so it does not stay ReadyToGo
    /// after leaving; objects are destroyed while the room is still joined.
    /// </summary>
    public void LeaveRoom()
    {
        ctgServer.Logger.Log(this.GetType().ToString(),"LeaveRoom");

        if (!InRoom()) 	
        {
            if (statusCode == StatusCode.ReadyToGo) statusCode = StatusCode.Connected;
            return;
        }

        DestroyThisPlayersObjects();
        PhotonNetwork.LeaveRoom();

        if (statusCode == StatusCode.ReadyToGo) statusCode = StatusCode.Connected;
    }

    /// <summary>
    /// Name of the player Photon flags as master, or "(unknown)" outside a room or when no player
    /// carries the flag.
    /// </summary>
    public string GetMasterName()
    {
        if (!InRoom()) return "(unknown)";
        PhotonPlayer[] list = GetPlayerList();
        foreach (PhotonPlayer player in list)
        {
            if (player.isMasterClient) return player.name;
        }
        return "(unknown)";
    }

    /// <summary>
    /// Joins the named room or creates it if absent, so two clients asking for the same name end up
    /// in the same room.
    /// </summary>
    public void CreateRoom(string roomName, bool unlisted)
    {
        SetStatus("Create/Join room.");

        ctgServer.Logger.Log(this.GetType().ToString(),"Create Room Name: " + roomName);

        joinRoomFailed = false;
        // MaxPlayers 0 means Photon places no player limit on the room.
        RoomOptions roomOptions = new RoomOptions() 
        {
            isOpen = true, 
            MaxPlayers = 0, 
            IsVisible = true
        };

        // Unlisted rooms are left out of the lobby list but can still be joined by exact name.
        if (unlisted) 
        {
            roomOptions.isVisible = false;
        }

        roomOptions.maxPlayers = 0;



        // Makes the keys in propertyList readable from lobby room listings.
        roomOptions.customRoomPropertiesForLobby = propertyList;
        PhotonNetwork.JoinOrCreateRoom(roomName,roomOptions,null);

        // Offline there is no server round trip, so room properties are initialized here and the
        // status is set to ReadyToGo directly.
        if (PhotonNetwork.offlineMode)
        {
            ctgNetProp.InitOfflineProperties();
            statusCode = StatusCode.ReadyToGo;
        }
    }

    /// <summary>
    /// Goes through CreateRoom, so a room that does not exist is created; a game type with
    /// instanceType 2 makes that room unlisted.
    /// </summary>
    public void JoinRoom(string name)
    {
        SetStatus ("Joining room.");

        ctgServer.Logger.Log (this.GetType().ToString(), "Join Room Name: " + name);

        joinRoomFailed = false;

        bool unlisted = false;
        ctgGameType gameType = ctgGlobal.GetGameType ();
        if (gameType.instanceType == 2)
        {
            unlisted=true;
        }

        CreateRoom (name, unlisted);
    }

    public void SetRoomStateReady()
    {
        ctgNetProp.SetRoomProperty("roomState",ctgNetworkController.ROOMSTATE_READY);
    }

    /// <summary>
    /// Runs after a room is joined: sets up the local player's seat or ship, then, on the master,
    /// publishes room-level properties. Captains add a team with AddTeam and may request a launch;
    /// crew ask for a seat with AddPlayerToTeamList. Both go as RPCs to the master, so the team
    /// list may not show them yet when this returns.
    /// </summary>
    public void InitializeRoom(ctgGameType currentGameType, bool isCaptain, string shipName, string shipPassword, int selectedFaction, string hashedPassword, string shipStatus)
    {
        ctgServer.Logger.Log(this.GetType().ToString(),"InitializeRoom: " + shipName);

        if (currentGameType == null) Debug.LogError("currentGameType is null!");

        // Restarts the liveness timer so the first ping comes a full period after room setup.
        ResetMasterCheck();
        addPlayerFailed = false;
        captainWasLost = false;

        string playerName = GetPlayerName();
        string teamName = ctgGlobal.Get("teamName");
        string currentGameTypeString = ctgGlobal.Get("gameType");
        string consoleName = ctgGlobal.Get("consoleName");
        string shipType    = ctgGlobal.Get("shipType");

        string currentMissionInfo = ctgGlobal.currentMissionInfo;

        string deviceid = ctgGlobal.Get("deviceid");

        // Console names are stored lowercase; a captain's console is then set to "captain" and the
        // ship name becomes the team name.
        ctgGlobal.Set("consoleName",consoleName.ToLower());
        if (isCaptain)
        {
            teamName = shipName;
            ctgGlobal.Set("consoleName","captain");
            ctgGlobal.Set("teamName",shipName);
            ctgGlobal.Set("shipName",shipName);
        }
    


        // A failure in voice chat setup is logged and does not stop room setup.
        try
        {
            clientController.CheckAutoJoinShipVoiceChat(teamName);
        }
        catch (System.Exception e)
        {
            ctgServer.Logger.Log(this.GetType().ToString(),e.Message);
        }

        bool pvp = false;

        if (isCaptain)
        {
            ctgServer.Logger.Log(this.GetType().ToString(),"InitializeRoom isCaptain");

            // Starts from the local pvp flag, which is false here, so PvP is on only when the game
            // type forces it or has two or more teams.
            bool forcePVP = pvp;
            if (currentGameType.forcePVP) forcePVP = true;

            // Factions apply only with two or more teams; below that faction is -1 and no faction
            // name is looked up. E.g. numberOfTeams 3 and selectedFaction 1 give teamNameList[1]
            // and forced PvP.
            int faction = selectedFaction;
            if (currentGameType.numberOfTeams < 2)
            {
                faction = -1;
            }
            else
            {
                forcePVP = true;
            }

            string factionName = string.Empty;
            if (faction >= 0) factionName = currentGameType.teamNameList[faction];

            AddTeam(deviceid, shipName,playerName,shipType,shipPassword,forcePVP,faction,hashedPassword,shipStatus,currentMissionInfo);

            // An empty shipStatus marks a new launch: the web API hears of it when the map uses
            // it, and the game service is asked to record the launch.
            if (shipStatus == string.Empty)
            {
                if ((currentGameType != null) && (currentGameType.map != null) && (currentGameType.map.useWebAPI))
                {
                    gs.WebAPI("launch",shipName,null,string.Empty);
                }
                gs.RequestLaunch(shipName,shipType,currentGameType.gameName,factionName);
            }
        }
        else
        {
            ctgServer.Logger.Log(this.GetType().ToString(),"InitializeRoom not captain");

            AddPlayerToTeamList(teamName,playerName,consoleName);
        }
        
        // Only the master writes room-wide properties; on other clients the method ends after the
        // seat or team request.
        if (IsMaster())
        {
            ctgServer.Logger.Log(this.GetType().ToString(),"InitializeRoom IsMaster");

            // Refreshes the "|name|name|" player list before the other properties are written.
            BuildPlayerList();
            shipName = shipName.Trim();
            ctgNetProp.SetRoomProperty("gameType",currentGameTypeString);
            if (currentGameType.lobbyType == 1)
            {
                ctgNetProp.SetRoomProperty("roomState",ctgNetworkController.ROOMSTATE_LOBBY);
            } 
            else 
            {
                ctgNetProp.SetRoomProperty("roomState",ctgNetworkController.ROOMSTATE_READY);
            }

            // regardless, if we had a pending customJSON, set it in the game type because it will be sent now.
            if (currentGameType.pendingCustomJSON != string.Empty)
            {
                ctgServer.Logger.Log(this.GetType().ToString(),"Updating customJSON");
                currentGameType.customJSON = currentGameType.pendingCustomJSON;
                currentGameType.pendingCustomJSON = string.Empty;
            }

            // Internet rooms publish the custom JSON with its actions section removed by
            // TrimCustom, while LAN and offline rooms publish it whole; the text is compressed and
            // its uncompressed byte length stored as a separate property.
            if (currentGameType.customJSON != string.Empty)
            {
                string trimmedCustomJSON = currentGameType.customJSON;
                if (networkSystem == NetworkSystem.Internet)
                {
                    trimmedCustomJSON = TrimCustom(currentGameType.customJSON);
                }
                byte[] data = ctgGlobalVariables.GetBytes(trimmedCustomJSON);
                int originalSize = data.Length;
                byte[] compressedData = ctgGlobalVariables.CompressBytes(data);
                int compressedSize = compressedData.Length;

                ctgServer.Logger.Log(this.GetType().ToString(),"Compressed Room Data: " + compressedSize.ToString());

                // The size is stored as a float; decompression in this class takes the original
                // size alongside the data, as RPCSendScenarioDetailsToPlayer shows.
                ctgNetProp.SetRoomProperty("customJSONSize",(float)originalSize);
                ctgNetProp.SetRoomProperty("customJSON",compressedData);
            } 
            else 
            {
                ctgServer.Logger.Log(this.GetType().ToString(),"No customJSON");
                // A size of 0 marks a room without custom JSON; the customJSON property itself is
                // not written on this path.
                int originalSize = 0;
                ctgNetProp.SetRoomProperty("customJSONSize",(float)originalSize);
            }

        }
    }

    /// <summary>
    /// Cuts the JSON just before the "actions" key and closes the object; if the key is missing or
    /// at index 0 the input is returned unchanged. Everything from the key on is dropped, keys
    /// after it included. E.g. {"a":1,"actions":[...]} finds the key at 7, keeps the first 6
    /// characters {"a":1 and returns {"a":1 followed by a newline and }.
    /// </summary>
    private string TrimCustom(string customJSON)
    {
        int actionLoc = customJSON.IndexOf("\"actions\":");
        if (actionLoc <= 0) return customJSON;

        // create the trimmed JSON not zipped.
        string trimmedCustomJSON = customJSON.Substring(0,actionLoc - 1).Trim();
        // Removes a comma left over when whitespace separated it from the key, e.g. {"a":1,
        // "actions" keeps {"a":1, and the comma is dropped here.
        if (trimmedCustomJSON.EndsWith(","))
        {
            trimmedCustomJSON = trimmedCustomJSON.Substring(0,trimmedCustomJSON.Length - 1);
        }
        trimmedCustomJSON += "\n}";

        return trimmedCustomJSON;
    }

    /// <summary>
    /// PUN callback after a successful join: restarts the liveness timer, marks the client ready
    /// and clears any earlier join failure.
    /// </summary>
    void OnJoinedRoom()
    {
        ResetMasterCheck();

        SetStatus("Successfully joined room.");
        statusCode = StatusCode.ReadyToGo;
        joinRoomFailed = false;
    }

    public static bool IsMaster()
    {
        return PhotonNetwork.isMasterClient;
    }

    /// <summary>
    /// PUN callback when the first connection fails; the status becomes Error so the UI can stop
    /// waiting.
    /// </summary>
    void OnFailedToConnectToPhoton(DisconnectCause cause)
    {
        ctgServer.Logger.Log(this.GetType().ToString(),"OnFailedToConnectToPhoton: " + cause.ToString());
        SetStatus("Unable to connect to server!");
        statusCode = StatusCode.Error;
    }

    void OnConnectionFail(DisconnectCause cause)
    {
        ctgServer.Logger.Log(this.GetType().ToString(),"OnConnectionFail: " + cause.ToString());
    }

    void OnConnectedToMaster()
    {
        ctgServer.Logger.Log(this.GetType().ToString(),"OnConnectedToMaster");
    }

    /// <summary>
    /// Either create or join failure sets the flag that callers poll after CreateRoom or JoinRoom.
    /// </summary>
    void OnPhotonCreateRoomFailed()
    {
        ctgServer.Logger.Log(this.GetType().ToString(),"OnPhotonCreateRoomFailed");
        joinRoomFailed=true;
    }

    void OnPhotonJoinRoomFailed()
    {
        ctgServer.Logger.Log(this.GetType().ToString(),"OnPhotonJoinRoomFailed");
        joinRoomFailed=true;
    }

    /// <summary>
    /// Clears any outstanding ping and restarts the full 10-second period; called on join, room
    /// setup, master switch and just before a takeover attempt.
    /// </summary>
    private void ResetMasterCheck()
    {
        waitingForPong = false;
        masterPingTimeLeft = masterPingTime;
    }

    /// <summary>
    /// Runs when the master stopped answering. Each client compares its own ID with the lowest ID
    /// among non-master players and calls MakeMeMaster only if its own is not higher, so clients
    /// with the same list pick the same one. E.g. players 1 (silent master), 4 and 9: client 4 sees
    /// lowest 4 and claims; client 9 sees 4 and does nothing.
    /// </summary>
    private void TakeMaster()
    {
        PhotonPlayer[] list = GetPlayerList();
        if (list == null) return;

        // 1) Get the lowers PhotonPlayerId
        int myID = PhotonNetwork.player.ID;

        int lowestID = System.Int32.MaxValue;
        foreach (PhotonPlayer player in list)
        {
            if (!player.isMasterClient) 
            {
                if (player.ID <= lowestID) 
                {
                    lowestID = player.ID;
                }
            }
        }

        // 2) Take master if we have the low id
        if (myID <= lowestID) 
        {
            MakeMeMaster();
        } 
    }

    /// <summary>
    /// Runs from Update on non-masters in a room. The timer counts down; at zero the first expiry
    /// sends a ping and the next one, if the ping is still unanswered, resets and attempts the
    /// takeover. Either way the timer restarts at 10 seconds.
    /// </summary>
    private void CheckMaster()
    {
        if (!InRoom()) return;
        if (IsMaster()) return;

        // Clamping keeps a long frame from driving the timer below zero or above the period.
        masterPingTimeLeft = Mathf.Clamp(masterPingTimeLeft - Time.deltaTime,0.0f,masterPingTime);
        if (masterPingTimeLeft <= 0.0f)
        {
            if (!waitingForPong)
            {
                PingMaster();
            }
            else
            {
                ResetMasterCheck();
                TakeMaster();
            }
            masterPingTimeLeft = masterPingTime;
        }
    }

    /// <summary>
    /// Marks a ping as outstanding; RPCPong or a master switch clears it before the next expiry if
    /// the master is alive.
    /// </summary>
    public void PingMaster()
    {
        waitingForPong = true;
        SendRPC("RPCPingMaster",NetworkTarget.MasterClient);
    }

    /// <summary>
    /// Handled on the master only: it clears its own flag and answers just the sender with RPCPong.
    /// A non-master receiving it, e.g. after a master change in flight, ignores it.
    /// </summary>
    [PunRPC]		
    public void RPCPingMaster(PhotonMessageInfo info)
    {
        if (!IsMaster()) return;

        waitingForPong = false;
        photonView.RPC("RPCPong", info.sender);
    }

    /// <summary>
    /// Received by the pinging client; clearing the flag stops the next timer expiry from calling
    /// TakeMaster.
    /// </summary>
    [PunRPC]		
    public void RPCPong(PhotonMessageInfo info)
    {
        waitingForPong = false;
    }

    /// <summary>
    /// Every client still in a room sets ctgOptions.leaveRoom; leaving the room is left to whatever
    /// reads that flag.
    /// </summary>
    public void SendForceExitToMenu()
    {
        SendRPC("RPCForceExitToMenu",NetworkTarget.All);
    }

    [PunRPC]		
    public void RPCForceExitToMenu()
    {
        if (!InRoom()) return;

        ctgOptions ctgO = ctgOptions.GetSceneOptions();
        if (ctgO != null)
        {
            ctgO.leaveRoom = true;
        }
    }

    /// <summary>
    /// Only "dialog" payloads are handled: the JSON is parsed into a ctgDialog and shown through
    /// the scene options; any other kind is ignored.
    /// </summary>
    [PunRPC]
    public void RPCSendJSON(string what, string json)
    {
        if (what == "dialog")
        {
            ctgDialog dialog = new ctgDialog();
            dialog.Parse(json);

            ctgOptions ctgO = ctgOptions.GetSceneOptions();
            ctgO.ShowDialog(dialog);
        }
    }

    /// <summary>
    /// Runs the action on each client that receives it, at that client's current location.
    /// </summary>
    [PunRPC]		
    public void RPCCallAction(string actionid)
    {
        ctgAction action = ctgAction.GetSceneActionController();
        action.ParseActionAtCurrentLocation(actionid);
    }


    // client/server method -- requesting RPC call.
    public void ChangeShipType(string currentTeam, string shipType)
    {
        SendRPC("RPCChangeShipType",NetworkTarget.MasterClient,currentTeam,shipType);
    }

    // server method -- performing RPC.
    [PunRPC]		
    public void RPCChangeShipType(string currentTeam, string shipType)
    {
        // Unknown team names are ignored; otherwise the new ship type is written back into the
        // shared team list.
        ctgTeam team = ctgTeam.FindTeam(this.ctgNetProp,currentTeam);
        if (team != null)
        {
            team.shipType = shipType;
            team.Save(this.ctgNetProp);
        }
    }

    // client/server method -- requesting RPC call.
    public void SendShipStatus(string currentTeam, string shipStatus)
    {
        SendRPC("RPCSendShipStatus",NetworkTarget.MasterClient,currentTeam,shipStatus);
    }

    // server method -- performing RPC.
    [PunRPC]		
    public void RPCSendShipStatus(string currentTeam, string shipStatus)
    {
        // Same pattern as the ship type change: unknown teams are ignored, known ones are saved
        // with the new status.
        ctgTeam team = ctgTeam.FindTeam(this.ctgNetProp,currentTeam);
        if (team != null)
        {
            team.shipStatus = shipStatus;
            team.Save(this.ctgNetProp);
        }
    }

    // client/server method -- requesting RPC call.
    public void LockConsole(string teamName, string consoleName)
    {
        SendRPC("RPCLockConsole",NetworkTarget.MasterClient,teamName,consoleName);
    }

    // client/server method -- requesting RPC call.
    public void UnlockConsole(string teamName, string consoleName)
    {
        SendRPC("RPCUnlockConsole",NetworkTarget.MasterClient,teamName,consoleName);
    }

    // server method -- performing RPC.
    [PunRPC]		
    public void RPCLockConsole(string teamName, string consoleName)
    {
        // Non-masters ignore the request even if it reaches them; only the master applies the lock
        // to the team list.
        if (!IsMaster()) return;
        ctgTeam.LockConsole(this.ctgNetProp,teamName,consoleName);
    }

    // server method -- performing RPC.
    [PunRPC]
    public void RPCUnlockConsole(string teamName, string consoleName)
    {
        if (!IsMaster()) return;
        ctgTeam.UnlockConsole(this.ctgNetProp,teamName,consoleName);
    }

    /// <summary>
    /// Broadcast so the target player flags itself as ejected and the master can check permission
    /// and update the team list.
    /// </summary>
    public void EjectPlayer(string whichPlayer)
    {
        SendRPC("RPCEjectPlayer",NetworkTarget.All,whichPlayer);
    }

    [PunRPC]		
    public void RPCEjectPlayer(string whichPlayer, PhotonMessageInfo info)
    {
        // The requester's name comes from Photon's sender info, not from a parameter.
        string whoWantsTo = info.sender.name;
        string myPlayerName = GetPlayerName();

        // The target flags itself before any permission check takes place.
        if (myPlayerName == whichPlayer)
        {
            ejected = true;
        }

        // server only after this point.
        if (!IsMaster()) return;

        // the sender may eject himself, a captain his own crew, the master's own sysop anyone
        bool mayEject = (whoWantsTo == whichPlayer) || (info.sender.isLocal && gs.isSYSOP);
        // Captains may also eject anyone seated on their own ship.
        ctgTeam[] teamList = ctgTeam.FromTeamList(ctgNetProp);
        if (teamList != null)
        {
            foreach (ctgTeam t in teamList)
            {
                if (t.captain == whoWantsTo && t.HasPlayer(whichPlayer)) mayEject = true;
            }
        }
        if (!mayEject) return;

        if (whoWantsTo == whichPlayer)
        {
            // Chat goes through AddChatMessage, so it shows on the master and reaches every other
            // client in the room.
            AddChatMessage(new ctgChatMessage("%1 ejected!",Color.red,whoWantsTo,string.Empty));
        }
        else
        {
            AddChatMessage(new ctgChatMessage("%1 ejected %2!",Color.red,whoWantsTo,whichPlayer));
        }

        // Removal is bracketed by WaitForBusy and ClearBusy like the other read-modify-write edits
        // of team data.
        ctgNetProp.WaitForBusy();
        ctgTeam.RemovePlayer(ctgNetProp,whichPlayer);
        ctgNetProp.ClearBusy();
    }

    //------------------------------------------------
    // Level Properties
    //------------------------------------------------



    public void SetStoredTeamList()
    {
        if (ctgGlobal.Get("storedTeamList") != string.Empty) return;

        ctgServer.Logger.Log(this.GetType().ToString(),"SetStoredTeamList");

        string teamList = ctgNetProp.GetRoomProperty("teamList");

        ctgGlobal.Set("storedTeamList",teamList);

        SendRPC("RPCStoreTeamList",NetworkTarget.Others,teamList);
    }

    /// <summary>
    /// Overwrites the receiver's stored copy without checking for an existing one.
    /// </summary>
    [PunRPC]		
    public void RPCStoreTeamList(string teamList)
    {
        ctgServer.Logger.Log(this.GetType().ToString(),"RPCStoreTeamList");

        ctgGlobal.Set("storedTeamList",teamList);
    }

    /// <summary>
    /// Every client runs the game-over handler; afterwards, if this client is master, all players'
    /// networked objects are destroyed.
    /// </summary>
    public void SetGameOver(string finalGameStatus)
    {
        SendRPC("RPCSetGameOver",NetworkTarget.All,finalGameStatus);

        DestroyAllPlayerObjects();
    }

    [PunRPC]		
    public void RPCSetGameOver(string finalGameStatus)
    {
        ctgServer.Logger.Log(this.GetType().ToString(),"RPCSetGameOver: " + finalGameStatus);

        // Looks up the scene controller on this GameObject rather than using the cached field; if
        // none is attached the game-over is ignored on this client.
        ctgSceneController sceneController = GetComponent<ctgSceneController>();
        if (sceneController == null) return;
        sceneController.SetGameOver(finalGameStatus);
    }



    /// <summary>
    /// Records scenario details with the game service, then, in a room, sends a compressed copy to
    /// every other crew member of the team by name. Empty details do nothing at all. While the
    /// current scene is "mainMenu" only the local copy is kept.
    /// </summary>
    public void SetScenarioDetails(string id, string details, string teamName)
    {
        if (details == string.Empty) return;
        gs.SetDetails(id,details);

        // Compressed once and reused for up to ten recipients.
        byte[] data = ctgGlobalVariables.GetBytes(details);
        byte[] compressedData = ctgGlobalVariables.CompressBytes(data);
        int originalSize = data.Length;

        string captain = GetPlayerName();

        if (IsConnected() && (InRoom()))
        {
            bool justSceneLoaded = false;
            string scene = sceneController.GetCurrentScene();
            if (scene == "mainMenu") justSceneLoaded = true;

            ctgTeam team = ctgTeam.FindTeam(this.ctgNetProp,teamName);
            if (team != null)
            {
                if (! justSceneLoaded)
                {
                    SendScenarioDetailsToPlayer(team.captain,    id, compressedData, originalSize);
                    SendScenarioDetailsToPlayer(team.helm,       id, compressedData, originalSize);
                    SendScenarioDetailsToPlayer(team.tactical,   id, compressedData, originalSize);
                    SendScenarioDetailsToPlayer(team.engineering,id, compressedData, originalSize);
                    SendScenarioDetailsToPlayer(team.science,    id, compressedData, originalSize);
                    SendScenarioDetailsToPlayer(team.viewscreen, id, compressedData, originalSize);
                    SendScenarioDetailsToPlayer(team.backviewscreen, id, compressedData, originalSize);
                    SendScenarioDetailsToPlayer(team.extraSeat1, id, compressedData, originalSize);
                    SendScenarioDetailsToPlayer(team.extraSeat2, id, compressedData, originalSize);
                    SendScenarioDetailsToPlayer(team.extraSeat3, id, compressedData, originalSize);
                }
            }
        }
    }

    // client/server function -- requests RPC:
    private void SendScenarioDetailsToPlayer(string playerName, string id, byte[] data, int originalSize)
    {
        // Empty seats and the sending player are skipped; names not in the room are dropped inside
        // SendRPC.
        if (playerName == string.Empty) return;
        if (playerName == GetPlayerName()) return;
        SendRPC("RPCSendScenarioDetailsToPlayer",playerName,id,data,originalSize);
    }

    [PunRPC]		
    public void RPCSendScenarioDetailsToPlayer(string id, byte[] data, int originalSize)
    {
        // Restores the text using the original size sent alongside it and stores it the same way
        // the sender did.
        byte[] auncomppressedData = ctgGlobalVariables.DecompressBytes(data,originalSize);
        string details = ctgGlobalVariables.GetString(auncomppressedData);

        gs.SetDetails(id,details);
    }




    // client/server function, conditionally requests RPC:
    public void SetDesiredLocation(string nextDesiredLocation, string nextDesiredScenario, string nextDesiredScenarioName, string teamName, int desiredFaction)
    {
        ctgServer.Logger.Log(this.GetType().ToString(),"SetDesiredLocation: " + nextDesiredLocation + " - " + nextDesiredScenario + " - " + nextDesiredScenarioName);

        // The sender stores the destination first, so its own state matches what the crew receive.
        ctgGlobal.nextDesiredLocation = nextDesiredLocation;
        ctgGlobal.nextDesiredScenario = nextDesiredScenario;
        ctgGlobal.nextDesiredScenarioName = nextDesiredScenarioName;
        ctgGlobal.nextDesiredFaction = desiredFaction;

        string captain = GetPlayerName();

        // Runs before the room check, so the sector request is made even offline or outside a
        // room.
        RequestLocationInfo(nextDesiredLocation,teamName);

        if (IsConnected() && (InRoom()))
        {
            ctgTeam team = ctgTeam.FindTeam(this.ctgNetProp,teamName);
            if (team != null)
            {
                SendDesiredLocationToPlayer(team.captain,    nextDesiredLocation, nextDesiredScenario, nextDesiredScenarioName, desiredFaction);
                SendDesiredLocationToPlayer(team.helm,       nextDesiredLocation, nextDesiredScenario, nextDesiredScenarioName, desiredFaction);
                SendDesiredLocationToPlayer(team.tactical,   nextDesiredLocation, nextDesiredScenario, nextDesiredScenarioName, desiredFaction);
                SendDesiredLocationToPlayer(team.engineering,nextDesiredLocation, nextDesiredScenario, nextDesiredScenarioName, desiredFaction);
                SendDesiredLocationToPlayer(team.science,    nextDesiredLocation, nextDesiredScenario, nextDesiredScenarioName, desiredFaction);
                SendDesiredLocationToPlayer(team.viewscreen, nextDesiredLocation, nextDesiredScenario, nextDesiredScenarioName, desiredFaction);
                SendDesiredLocationToPlayer(team.backviewscreen, nextDesiredLocation, nextDesiredScenario, nextDesiredScenarioName, desiredFaction);
                SendDesiredLocationToPlayer(team.extraSeat1, nextDesiredLocation, nextDesiredScenario, nextDesiredScenarioName, desiredFaction);
                SendDesiredLocationToPlayer(team.extraSeat2, nextDesiredLocation, nextDesiredScenario, nextDesiredScenarioName, desiredFaction);
                SendDesiredLocationToPlayer(team.extraSeat3, nextDesiredLocation, nextDesiredScenario, nextDesiredScenarioName, desiredFaction);

                // For a custom scenario whose file the game service holds, the file text is
                // forwarded to the crew; for built-in scenarios the details stay empty and
                // SetScenarioDetails returns without sending.
                if (nextDesiredScenario != string.Empty)
                {
                    string scenarioDetails = string.Empty;
                    if ((!ctgGlobal.IsBuiltInGameType(nextDesiredScenario)) && (gs.customScenarioFileData.ContainsKey(nextDesiredScenario)))
                    {
                        scenarioDetails = gs.customScenarioFileData[nextDesiredScenario];
                    }
                    SetScenarioDetails(nextDesiredScenario,scenarioDetails,teamName);
                }
            }
        }
    }

    // client/server function -- requests RPC:
    private void SendDesiredLocationToPlayer(string playerName, string nextDesiredLocation, string nextDesiredScenario, string nextDesiredScenarioName, int desiredFaction)
    {
        if (playerName == string.Empty) return;
        if (playerName == GetPlayerName()) return;
        SendRPC("RPCSetDesiredLocation",playerName,nextDesiredLocation,nextDesiredScenario,nextDesiredScenarioName,desiredFaction);
    }

    [PunRPC]		
    public void RPCSetDesiredLocation(string nextDesiredLocation, string nextDesiredScenario, string nextDesiredScenarioName, int desiredFaction)
    {
        // Crew-side copy of the sender's destination; the sector request that follows uses the
        // receiver's own team name.
        ctgServer.Logger.Log(this.GetType().ToString(),"RPCSetDesiredLocation: " + nextDesiredLocation + " - " + nextDesiredScenario + " - " + nextDesiredScenarioName + " : " + desiredFaction.ToString());

        ctgGlobal.nextDesiredLocation = nextDesiredLocation;
        ctgGlobal.nextDesiredScenario = nextDesiredScenario;
        ctgGlobal.nextDesiredScenarioName = nextDesiredScenarioName;
        ctgGlobal.nextDesiredFaction = desiredFaction;

        string teamName = ctgGlobal.Get("teamName");

        RequestLocationInfo(nextDesiredLocation,teamName);
    }

    /// <summary>
    /// Only for game types whose map uses the web API. The location is "x,y"; e.g. "3,7" sends
    /// SectorInformation with "&amp;x=3&amp;y=7". Fewer than two parts sends nothing, and parts
    /// after the second are ignored.
    /// </summary>
    private void RequestLocationInfo(string nextDesiredLocation, string teamName)
    {
        ctgGameType gameType = ctgGlobal.GetGameType();
        if (gameType == null) return;
        if (gameType.map == null) return;

        if (!gameType.map.useWebAPI) return;

        string[] values = nextDesiredLocation.Split(',');
        if (values.Length < 2) return;

        gs.WebAPI("SectorInformation",teamName,null,"&x=" + values[0] + "&y=" + values[1]);
    }

    //------------------------------------------------
    // Team Properties
    //------------------------------------------------





    // client-only function, if in online, will perform RPC
    public void AddTeam(string deviceid, string teamName, string teamLeader, string shipType, string password, bool pvp, int faction, string hashedPassword, string shipStatus, string currentMissionInfo)
    {
        // Offline there is no master to ask, so the handler runs directly on this client.
        if (this.networkSystem == NetworkSystem.Offline)
        {
            RPCAddTeam(deviceid,teamName,teamLeader,shipType,password,pvp,faction,hashedPassword,shipStatus,currentMissionInfo);
            return;
        }
        else
        {
            SendRPC("RPCAddTeam",NetworkTarget.MasterClient,deviceid,teamName,teamLeader,shipType,password,pvp,faction,hashedPassword,shipStatus,currentMissionInfo);
        }
    }

    /// <summary>
    /// Shorter forms fill defaults: this one passes pvp true and faction -1, and the six-argument
    /// form adds empty device id, hashed password, status and mission info.
    /// </summary>
    [PunRPC]
    public void RPCAddTeam(string teamName, string teamLeader, string shipType, string password)
    {
        RPCAddTeam(teamName,teamLeader,shipType,password,true,-1);
    }

    [PunRPC]
    public void RPCAddTeam(string teamName, string teamLeader, string shipType, string password, bool pvp, int faction)
    {
        RPCAddTeam(string.Empty,teamName,teamLeader,shipType,password,pvp,faction,string.Empty,string.Empty,string.Empty);
    }

    /// <summary>
    /// Team names are unique: if a team with the name already exists the new one is discarded, so a
    /// repeated launch request leaves the first team as it was.
    /// </summary>
    [PunRPC]
    public void RPCAddTeam(string deviceid, string teamName, string teamLeader, string shipType, string password, bool pvp, int faction, string hashedPassword, string shipStatus, string currentMissionInfo)
    {
        ctgServer.Logger.Log(this.GetType().ToString(),"RPCAddTeam");
        ctgTeam tempTeam = new ctgTeam(deviceid, teamName, teamLeader, shipType, password, pvp, faction,hashedPassword,shipStatus,currentMissionInfo);
        if (ctgTeam.FindTeam(this.ctgNetProp,teamName) == null)
        {
            tempTeam.Save(this.ctgNetProp);
        }
    }

    public void MissionStartup(string teamName, string currentMissionInfo)
    {
        SendRPC("RPCMissionStartup",NetworkTarget.MasterClient,teamName,currentMissionInfo);
    }

    /// <summary>
    /// On the master: finds the mission by key in the current game type and, if it can start,
    /// creates its startup objects unless objects for that mission GUID already exist, then marks
    /// the info "started" and broadcasts it as the team's mission info. Unknown missions are logged
    /// and ignored.
    /// </summary>
    [PunRPC]
    public void RPCMissionStartup(string teamName, string currentMissionInfo)
    {
        ctgMissionData missionData = new ctgMissionData(currentMissionInfo);

        ctgGameType gameType = ctgGlobal.GetGameType();
        ctgMission mission = gameType.missionList.FindMission(missionData.missionKey);		

        if (mission == null)
        {
            ctgServer.Logger.Log(this.GetType().ToString(),"Could not find mission: " + currentMissionInfo);
            return;
        }

        if (mission.CanStart())
        {
            // Keeps one mission instance from getting its startup objects twice, e.g. after a
            // repeated request.
            if (!gameType.MissionObjectsExist(missionData.missionGUID))
            {
                mission.CreateStartupObjects(currentMissionInfo);
            }
            missionData.missionStatus = "started";
            string missionInfo = missionData.ToString();
            SetTeamMissionInfo(teamName,missionInfo);
        }
    }



    public void SetMissionComplete(string teamName, string currentMissionInfo)
    {
        SendRPC("RPCSetTeamMissionComplete",NetworkTarget.All,teamName,currentMissionInfo);
    }

    /// <summary>
    /// Every client receives this; only a client whose current mission info equals the given string
    /// exactly, and non-empty, reports success, shows the message and plays the win jingle. The
    /// closing RPCSetTeamMissionInfo is a local call, so each client clears its own info if on that
    /// team and the master clears the team record.
    /// </summary>
    [PunRPC]		
    public void RPCSetTeamMissionComplete(string teamName, string currentMissionInfo)
    {
        if (ctgGlobalVariables.IsUnityEditor()) ctgServer.Logger.Log(this.GetType().ToString(),"SetComplete: " + teamName + " - " + currentMissionInfo);

        if ((ctgGlobal.currentMissionInfo == currentMissionInfo) && (currentMissionInfo != string.Empty))
        {
            ctgMissionData missionData = new ctgMissionData(ctgGlobal.currentMissionInfo);
            gs.RequestSuccess(missionData.missionName);

            UIHelper UI = UIHelper.GetSceneUIHelper();
            UI.SetTempMessage("Mission <color=#00ff00>Successful</color>",10.0f);

            ctgAssets.CrossFadeMusic(ctgAssets.MusicType.WinShort);
            this.pendingCrossFade = true;
            StartCoroutine(DelayedCrossFade());
        }

        // always send the team that this happened to empty, to signify no longer current, so that
        // after reload, the player doesn't get messages set back.
        RPCSetTeamMissionInfo(teamName,string.Empty);
    }

    public void SetMissionFailure(string teamName, string currentMissionInfo)
    {
        SendRPC("RPCSetTeamMissionFailure",NetworkTarget.All,teamName,currentMissionInfo);
    }

    /// <summary>
    /// Same flow as mission success with the loss message and music, and nothing reported to the
    /// game service.
    /// </summary>
    [PunRPC]		
    public void RPCSetTeamMissionFailure(string teamName, string currentMissionInfo)
    {
        if (ctgGlobalVariables.IsUnityEditor()) ctgServer.Logger.Log(this.GetType().ToString(),"SetFail: " + teamName + " - " + currentMissionInfo);

        if ((ctgGlobal.currentMissionInfo == currentMissionInfo) && (currentMissionInfo != string.Empty))
        {
            ctgMissionData missionData = new ctgMissionData(ctgGlobal.currentMissionInfo);

            UIHelper UI = UIHelper.GetSceneUIHelper();
            UI.SetTempMessage("Mission <color=#ff0000>Failed</color>",10.0f);

            ctgAssets.CrossFadeMusic(ctgAssets.MusicType.LoseShort);
            this.pendingCrossFade = true;
            StartCoroutine(DelayedCrossFade());
        }

        // always send the team that this happened to empty, to signify no longer current, so that
        // after reload, the player doesn't get messages set back.
        RPCSetTeamMissionInfo(teamName,string.Empty);
    }



    // base operation for photon framework.
    void OnMasterClientSwitched()
    {
        // PUN callback on every client when the master changes. The new master reloads custom
        // scenario details and sends RPCPong to all others, clearing any ping they were waiting on
        // so they do not also try to take over.
        ctgServer.Logger.Log(this.GetType().ToString(),"OnMasterClientSwitched");

        ResetMasterCheck();

        if (IsMaster())
        {
            ctgGameType gameType = ctgGlobal.GetGameType();
            ctgServer.Logger.Log(this.GetType().ToString(),gameType.category);
            if (gameType.category == "custom")
            {
                gs.RequestCustomScenarioDetails(gameType.id);
            }

            ctgServer.Logger.Log(this.GetType().ToString(),"Sending Pong...");
            photonView.RPC("RPCPong",PhotonTargets.Others);

        }
        else
        {
            ctgServer.Logger.Log(this.GetType().ToString(),PhotonNetwork.masterClient.name + " is the room master.");
        }
    }

    /// <summary>
    /// Asks Photon to make the local player master; the change is reported back through
    /// OnMasterClientSwitched.
    /// </summary>
    public void MakeMeMaster()
    {
        PhotonNetwork.SetMasterClient(PhotonNetwork.player);
    }

    /// <summary>
    /// "all" in any letter case shows the text everywhere; any other value shows it only on the
    /// master.
    /// </summary>
    public void ShowText(string text, string who, float seconds)
    {
        if (who.ToLower() == "all")
        {
            SendRPC("RPCShowText",NetworkTarget.All,text,seconds);
        } 
        else 
        {
            SendRPC("RPCShowText",NetworkTarget.MasterClient,text,seconds);
        }
    }

    [PunRPC]		
    public void RPCShowText(string text, float seconds)
    {
        UIHelper UI = UIHelper.GetSceneUIHelper();
        UI.SetTempMessage(text,seconds);
    }

    public void MissionText(string text, string who, string var0, string var1, string var2)
    {
        if (who.ToLower() == "all")
        {
            SendRPC("RPCMissionText",NetworkTarget.All,text,var0,var1,var2);
        } 
        else 
        {
            SendRPC("RPCMissionText",NetworkTarget.MasterClient,text,var0,var1,var2);
        }
    }

    [PunRPC]		
    public void RPCMissionText(string text, string var0, string var1, string var2)
    {
        // Only stores the text and its three variables in the globals for display elsewhere.
        ctgGlobal.actionMissionText = text;
        ctgGlobal.actionMissionText_var0 = var0;
        ctgGlobal.actionMissionText_var1 = var1;
        ctgGlobal.actionMissionText_var2 = var2;
    }

    public void ShowFailure(string teamName)
    {
        SendRPC("RPCShowFailure",NetworkTarget.All,teamName);
    }	

    [PunRPC]		
    public void RPCShowFailure(string teamName)
    {
        // An empty team name targets everyone; otherwise only members of that team show the
        // failure.
        if ((teamName != string.Empty) && (teamName != ctgGlobal.Get("teamName"))) return;

        UIHelper UI = UIHelper.GetSceneUIHelper();
        UI.SetTempMessage("Mission <color=#ff0000>Failed</color>",10.0f);

        ctgAssets.CrossFadeMusic(ctgAssets.MusicType.LoseShort);
        this.pendingCrossFade = true;
        StartCoroutine(DelayedCrossFade());
    }	

    public void ShowSuccess(string teamName)
    {
        SendRPC("RPCShowSuccess",NetworkTarget.All,teamName);
    }	

    [PunRPC]		
    public void RPCShowSuccess(string teamName)
    {
        // Same targeting rule as RPCShowFailure, with the success message and win music.
        if ((teamName != string.Empty) && (teamName != ctgGlobal.Get("teamName"))) return;

        UIHelper UI = UIHelper.GetSceneUIHelper();
        UI.SetTempMessage("Mission <color=#00ff00>Successful</color>",10.0f);

        ctgAssets.CrossFadeMusic(ctgAssets.MusicType.WinShort);
        this.pendingCrossFade = true;
        StartCoroutine(DelayedCrossFade());
    }	

    /// <summary>
    /// Waits 17 seconds after a jingle and returns to gameplay music if the flag is still set;
    /// overlapping calls each run their own wait.
    /// </summary>
    IEnumerator DelayedCrossFade()
    {
        yield return new WaitForSeconds(17.0f);
        if (pendingCrossFade)
        {
            ctgAssets.CrossFadeMusic(ctgAssets.MusicType.GamePlay);
        }
    }


    // sever-only function
    public void SetTeamMissionInfo(string teamName, string currentMissionInfo)
    {
        SendRPC("RPCSetTeamMissionInfo",NetworkTarget.All,teamName,currentMissionInfo);
    }

    // client function.
    [PunRPC]		
    public void RPCSetTeamMissionInfo(string teamName, string currentMissionInfo)
    {
        // A player's own copy changes only for their team; the master then also writes the info
        // into the shared team record, ignoring unknown teams.
        string myTeam = ctgGlobal.Get("teamName");

        if (teamName == myTeam)
        {
            ctgGlobal.currentMissionInfo = currentMissionInfo;
        }

        // server only after this point:
        if (!IsMaster()) return;

        ctgTeam team = ctgTeam.FindTeam(ctgNetProp,teamName);
        if (team == null) return;


        team.currentMissionInfo = currentMissionInfo;
        team.Save(ctgNetProp);
    }


    public void AddPlayerToTeamList(string teamName, string playerName, string consoleName)
    {
        // Cleared so the flag reflects only the outcome of this request.
        addPlayerFailed = false;

        SendRPC("RPCAddPlayerToTeamList", NetworkTarget.MasterClient, teamName, playerName, consoleName);
    }

    /// <summary>
    /// Master-side seat assignment: the player's name is removed from the team list data first,
    /// then the requested seat on the named team is filled only if empty. On success the whole list
    /// is rebuilt and saved; on failure nothing is saved, so the stored list is unchanged, and the
    /// requester gets RPCAddPlayerFailed.
    /// </summary>
    [PunRPC]		
    public void RPCAddPlayerToTeamList(string teamName, string playerName, string consoleName)
    {
        ctgServer.Logger.Log(this.GetType().ToString(),teamName + " - " + playerName + " - " + consoleName);

        ctgNetProp.WaitForBusy();

        string data = ctgNetProp.GetRoomProperty("teamList");

        bool skipJoinMessage = false;

        ctgTeam currentTeam = ctgTeam.FindTeam(data,teamName);
        if (currentTeam != null)
        {
            // A name already present in the team's serialized form, matched with colons around it,
            // marks a re-join and suppresses the join chat.
            if (currentTeam.ToString().Contains(":" + playerName + ":"))
            {
                skipJoinMessage = true;
            }
        }

        data = ctgTeam.RemovePlayer(data,playerName);

        ctgTeam[] teamList = ctgTeam.FromTeamList(data);

        bool failed = false;
        string capName = string.Empty;
        // Console names compare lowercase, so "Helm" fills the helm seat; an unknown console name
        // fills nothing but the player's removal is still saved.
        string tCon = consoleName.ToLower();
        foreach (ctgTeam t in teamList)
        {
            if (teamName == t.teamName)
            {
                capName = t.captain;
                if (tCon == "captain")   
                {
                    if (t.captain == string.Empty) 
                    {
                        t.captain = playerName;
                    }
                    else 
                    {
                        failed = true;
                    }
                }
                else if (tCon == "helm")
                {
                    if (t.helm == string.Empty) 
                    {
                        t.helm = playerName;
                    } 
                    else 
                    {
                        failed = true;
                    }
                } 
                else if (tCon == "tactical") 
                {
                    if (t.tactical == string.Empty) 
                    {
                        t.tactical = playerName;
                    } 
                    else 
                    {
                        failed = true;
                    }
                } 
                else if (tCon == "engineering") 
                {
                    if (t.engineering == string.Empty) 
                    {
                        t.engineering = playerName;
                    } 
                    else 
                    {
                        failed = true;
                    }
                } 
                else if (tCon == "science") 
                {
                    if (t.science == string.Empty) 
                    {
                        t.science = playerName;
                    } 
                    else 
                    {
                        failed = true;
                    }
                } 
                else if (tCon == "viewscreen") 
                {
                    if (t.viewscreen == string.Empty) 
                    {
                        t.viewscreen = playerName;
                    } 
                    else 
                    {
                        failed = true;
                    }
                }
                else if (tCon == "backviewscreen") 
                {
                    if (t.backviewscreen == string.Empty) 
                    {
                        t.backviewscreen = playerName;
                    } 
                    else 
                    {
                        failed = true;
                    }
                }
                else if (tCon == "extraseat1") 
                {
                    if (t.extraSeat1 == string.Empty) 
                    {
                        t.extraSeat1 = playerName;
                    } 
                    else 
                    {
                        failed = true;
                    }
                } 
                else if (tCon == "extraseat2") 
                {
                    if (t.extraSeat2 == string.Empty) 
                    {
                        t.extraSeat2 = playerName;
                    } 
                    else 
                    {
                        failed = true;
                    }
                } 
                else if (tCon == "extraseat3") 
                {
                    if (t.extraSeat3 == string.Empty) 
                    {
                        t.extraSeat3 = playerName;
                    } 
                    else 
                    {
                        failed = true;
                    }
                }
                // Stops at the first team with the requested name.
                break;
            }
        }

        if (failed)
        {
            // Sent only to the requesting player, by name.
            SendRPC("RPCAddPlayerFailed",playerName,consoleName);
            ctgNetProp.ClearBusy();
            return;
        }

        string newTeamList = string.Empty;
        foreach (ctgTeam t in teamList)
        {
            newTeamList += t.ToString();
        }

        ctgNetProp.SetRoomProperty("teamList",newTeamList);
        ctgNetProp.ClearBusy();

        // Announced only if the team already had a captain, the request was not for "captain"
        // exactly and the player was not already aboard.
        if ((capName != string.Empty) && (consoleName != "captain") && (skipJoinMessage == false))
        {
            SendRPC("RPCPlayerJoinedShip",NetworkTarget.All,teamName,playerName,consoleName);
        }
    }

    [PunRPC]		
    public void RPCPlayerJoinedShip(string teamName, string playerName, string consoleName)
    {
        // Shown only to other members of the same team; a captain also hears a chirp.
        if (playerName == GetPlayerName()) return;
        if (teamName != ctgGlobal.Get("teamName")) return;

        Color cColor = UIHelper.HexToColor(UIHelper.GetConsoleColor(consoleName));
        string displayName = ctgGlobalVariables.UpperCaseFirstLetter(consoleName);

        if (ctgGlobal.Get("consoleName") == "captain") ctgGlobal.PlayChirp();

        ctgChatMessage ctgMsg = new ctgChatMessage("%1 just joined on %2.",Color.grey,playerName,Color.white,displayName,cColor);
        chat.AddMessage(ctgChat.ChannelType.Ship,ctgMsg);
    }

    [PunRPC]		
    public void RPCAddPlayerFailed(string consoleName)
    {
        ctgServer.Logger.Log(this.GetType().ToString(),"RPCAddPlayerFailed");
        addPlayerFailed = true;
    }

    public static PhotonPlayer[] GetPlayerList()
    {
        return PhotonNetwork.playerList;
    }

    void OnPhotonPlayerDisconnected(PhotonPlayer player)
    {
        // Master-only cleanup when a player leaves: the player is removed from the team list,
        // seats naming anyone no longer in the room are cleared and empty teams deleted. Nothing
        // happens while a sector warp is active or has started.
        if (!IsMaster()) return;

        if (ctgGlobal.warpSequenceActivated == true) return; // skip everything below if we are warping sectors.
        if (ctgGlobal.warpSequenceStarted == true) return; 

        string whoCreatedIt = player.name;



        ctgServer.Logger.Log(this.GetType().ToString(),"PlayerDisconnected: " + whoCreatedIt);
        // Removal and stale cleanup share one busy bracket; CheckLostCaptain takes the flag
        // itself, so it runs after ClearBusy.
        ctgNetProp.WaitForBusy();

        ctgTeam.RemovePlayer(ctgNetProp,whoCreatedIt);
        ClearStalePlayersAndShips();

        ctgNetProp.ClearBusy();

        SendChatPlayerLeft(whoCreatedIt);

        CheckLostCaptain();
    }

    private void CheckLostCaptain()
    {
        // Runs on the master, so it flags captainWasLost only when the master's own team has no
        // captain.
        ctgNetProp.WaitForBusy();

        string myTeam = ctgGlobal.Get("teamName");

        ctgTeam[] teamList = ctgTeam.FromTeamList(ctgNetProp);
        if (teamList != null)
        {
            foreach (ctgTeam t in teamList)
            {
                if (t.captain != string.Empty) continue;
                if (t.teamName == myTeam)
                {
                    captainWasLost = true;
                }
            }
        }
        ctgNetProp.ClearBusy();
    }

    /// <summary>
    /// First player in Photon's list with exactly this name, or null; duplicate names resolve to
    /// the first one.
    /// </summary>
    public static PhotonPlayer FindPlayerByName(string s)
    {
        PhotonPlayer[] list = GetPlayerList();
        foreach (PhotonPlayer player in list)
        {
            if (player.name == s) return player;
        }

        return null;
    }

    /// <summary>
    /// Builds "|a|b|" from the current players, e.g. "|Ann|Bo|"; writes the room property only when
    /// it differs from the stored one and returns the string either way.
    /// </summary>
    public string BuildPlayerList()
    {
        PhotonPlayer[] list = GetPlayerList();
        string data = "|";
        foreach (PhotonPlayer player in list)
        {
            data += player.name + "|";
        }

        string cur = ctgNetProp.GetRoomProperty("playerList");
        if (data != cur)
        {
            ctgNetProp.SetRoomProperty("playerList",data);
        }
        return data;
    }

    void OnPhotonPlayerConnected(PhotonPlayer player)
    {
        if (!IsMaster()) return;

        // I could do this more effeciently in this method since they already know,
        // but there is a chance that a previous BuildPlayerList got missed and then this one
        // did also and now we have stale data.  BuildPlayerList checks if the data
        // has been updated before posting a new value.
        BuildPlayerList();
        string whoCreatedIt = player.name;

        ctgServer.Logger.Log(this.GetType().ToString(),"PlayerConnected: " + whoCreatedIt);
    }

    /// <summary>
    /// Seats naming a player missing from the fresh player list are cleared, then each team is
    /// asked to delete itself if empty. The absentees are collected as one "|name|name" string and
    /// split apart again.
    /// </summary>
    public void ClearStalePlayersAndShips()
    {
        string checkList = BuildPlayerList(); // will handle checking and assuring that it get's posted if something changed

        ctgTeam[] teamList = ctgTeam.FromTeamList(ctgNetProp);
        string missingList = string.Empty;

        if (teamList == null) return;

        foreach (ctgTeam t in teamList)
        {
            missingList += CheckMissing(t.captain,checkList);
            missingList += CheckMissing(t.helm,checkList);
            missingList += CheckMissing(t.tactical,checkList);
            missingList += CheckMissing(t.engineering,checkList);
            missingList += CheckMissing(t.science,checkList);
            missingList += CheckMissing(t.viewscreen,checkList);
            missingList += CheckMissing(t.backviewscreen,checkList);
            missingList += CheckMissing(t.extraSeat1,checkList);
            missingList += CheckMissing(t.extraSeat2,checkList);
            missingList += CheckMissing(t.extraSeat3,checkList);
        }

        if (missingList != string.Empty)
        {
            string[] pieces = missingList.Split('|');
            if (pieces != null)
            {
                foreach (string s in pieces) 
                {
                    ctgTeam.RemovePlayer(ctgNetProp,s);
                }
            }
        }
        foreach (ctgTeam t in teamList)
        {
            t.DeleteIfEmpty(ctgNetProp);
        }
    }

    /// <summary>
    /// Returns an empty string for an empty seat or a present player, otherwise "|" plus the name.
    /// With list "|Ann|Bo|", "Bo" returns "" and "Cy" returns "|Cy"; the pipes around the name keep
    /// "An" from matching inside "Ann".
    /// </summary>
    private static string CheckMissing(string s, string list)
    {
        if (s == string.Empty) return string.Empty;
        if (list.Contains("|" + s + "|")) return string.Empty;
        return "|" + s;
    }

    /// <summary>
    /// The master creates the object directly; other clients forward the request to the master.
    /// Both paths create a scene object owned by the room.
    /// </summary>
    public void RequestNetworkInstantiate(string resourceName, string instantiationData, Vector3 pos, Quaternion rot)
    {
        if (IsMaster())
        {
            RPCRequestNetworkInstantiate(resourceName,instantiationData,pos,rot);
        } 
        else 
        {
            SendRPC("RPCRequestNetworkInstantiate", NetworkTarget.MasterClient, resourceName,instantiationData,pos,rot);
        }
    }

    [PunRPC]		
    public void RPCRequestNetworkInstantiate(string resourceName, string instantiationData, Vector3 pos, Quaternion rot)
    {
        NetworkInstantiate(resourceName,instantiationData,pos,rot,NetworkLevels.AI,true);
    }

    /// <summary>
    /// Returns an existing matching object instead of creating a second one. The instantiation data
    /// travels as the single element of the data array. Any exception during instantiation is
    /// swallowed and null is returned.
    /// </summary>
    public static GameObject NetworkInstantiate(string resourceName, string instantiationData, Vector3 pos, Quaternion rot, NetworkLevels netLevel, bool sceneObject)
    {

        object[] values = new object[1];
        values[0] = instantiationData;

        GameObject go = null;

        GameObject existingGameObject = FindByInstantiationData(resourceName,instantiationData);
        if (existingGameObject != null)
        {
            ctgServer.Logger.Log("ctgNetworkController", "Already have " + instantiationData + " in scene!");
            return existingGameObject;
        }

        int nLevel = (int)netLevel;
        nLevel = 0;

        if (ctgGlobalVariables.IsUnityEditor()) ctgServer.Logger.Log("ctgNetworkController","NetworkInstantiate: " + resourceName + " " + pos.ToString() + " : " + instantiationData);
        try 
        {
            if (sceneObject)
            {
                go = PhotonNetwork.InstantiateSceneObject(resourceName,pos,rot, nLevel, values);
            }
            else 
            {
                go = PhotonNetwork.Instantiate(resourceName,pos,rot, nLevel, values);
            }
        } 
        catch
        {
        }
        return go;
    }

    /// <summary>
    /// The duplicate check applies only to the five tags below, read from the first line of the
    /// data; any other tag returns null. The object is found by the last segment of the resource
    /// path, e.g. "Props/Outpost" searches "Outpost", then "Outpost(Clone)".
    /// </summary>
    public static GameObject FindByInstantiationData(string resourceName, string instantiationData)
    {
        if (instantiationData == string.Empty) return null;
        if (resourceName == string.Empty) return null;

        string[] pieces = instantiationData.Split('\n');
        if (pieces == null) return null;
        if (pieces.Length <= 0) return null;

        GameObject go = null;

        string checkTag = pieces[0].Trim();
        if ((checkTag == "Artifact")
            || (checkTag == "Space Station")
            || (checkTag == "Outpost")
            || (checkTag == "Science Station")
            || (checkTag == "Transport-1"))
        {
            string searchTarget = resourceName;
            int slashLoc = resourceName.LastIndexOf("/");
            // A slash at index 0 is left in place, since only positions above 0 are stripped.
            if (slashLoc > 0) 
            {
                searchTarget = resourceName.Substring(slashLoc + 1);
            }

            if (ctgGlobalVariables.IsUnityEditor()) ctgServer.Logger.Log("ctgNetworkController","Checking if " + checkTag + " already exists (" + searchTarget + ")");

            go = GameObject.Find(searchTarget);
            if (go != null) 
            {
                return go;
            }

            go = GameObject.Find(searchTarget + "(Clone)");
        }
        return go;
    }

    /// <summary>
    /// Only ASCII letters and digits count as good; spaces, punctuation and accented letters are
    /// all bad.
    /// </summary>
    public static bool IsBadChar(char c)
    {
        if ((c >= 'a') && (c <= 'z')) return false;
        if ((c >= 'A') && (c <= 'Z')) return false;
        if ((c >= '0') && (c <= '9')) return false;

        return true;
    }

    public static string CleanName(string s)
    {
        return CleanName(s,false,20);
    }

    public static string CleanName(string s, bool allowSpaces)
    {
        return CleanName(s,allowSpaces,20);
    }

    /// <summary>
    /// Uppercases the first character, keeps ASCII letters, digits and, if allowed, spaces, then
    /// cuts to maxLength. E.g. "jo hn!99" gives "John99" without spaces and "Jo hn99" with them;
    /// both default overloads cap at 20 characters.
    /// </summary>
    public static string CleanName(string s, bool allowSpaces, int maxLength)
    {
        string ns = string.Empty;

        for (int i=0;i<s.Length;i++)
        {
            char c = s[i];
            if (i == 0)
            {
                c = char.ToUpper(c);
            }
            if (c == ' ')
            {
                if (allowSpaces)
                {
                    ns+=c;
                }
            }
            else if (IsBadChar(c) == false)
            {
                ns+=c;
            }
        }

        // A single pass: each pair becomes one space, so three spaces in a row end up as two.
        ns = ns.Replace("  ", " ");

        if (ns.Length > maxLength) ns = ns.Substring(0, maxLength);
        return ns;
    }

    /// <summary>
    /// Copies the local team's scores into the globals and sets the flag RestoreScoreFromWarp
    /// checks; nothing happens if the team is not found.
    /// </summary>
    public void SaveScoreBeforeWarp()
    {
        string teamName = ctgGlobal.Get("teamName");
        ctgTeam team = ctgTeam.FindTeam(ctgNetProp,teamName);
        if (team == null) return;
        ctgGlobal.aiKillsBeforeJump = team.aiKills;
        ctgGlobal.playerKillsBeforeJump = team.playerKills;
        ctgGlobal.deathsBeforeJump = team.deaths;
        ctgGlobal.pointsBeforeJump = team.points;	

        ctgGlobal.storedScoreBeforeJump = true;
    }

    /// <summary>
    /// One-shot: only for map-based game types and only if a score was saved; the flag is cleared
    /// before the team lookup, so a missing team loses the saved score.
    /// </summary>
    public void RestoreScoreFromWarp()
    {
        ctgGameType gameType = ctgGlobal.GetGameType();
        if (gameType.useMap == false) return;

        if (ctgGlobal.storedScoreBeforeJump == false) return;
        ctgGlobal.storedScoreBeforeJump = false;

        string teamName = ctgGlobal.Get("teamName");
        ctgTeam team = ctgTeam.FindTeam(ctgNetProp,teamName);
        if (team == null) return;
        team.aiKills = ctgGlobal.aiKillsBeforeJump;
        team.playerKills = ctgGlobal.playerKillsBeforeJump;
        team.deaths = ctgGlobal.deathsBeforeJump;
        team.points = ctgGlobal.pointsBeforeJump;

        team.Save(ctgNetProp);
    }

    /// <summary>
    /// Reporting side of a death: tells the web API when the map uses it, posts the death in chat
    /// and asks the master to update scores.
    /// </summary>
    public void ProcessDeath(string whatDied, string whatDiedResourceName, string whoKilledIt, string tagOfWhatDied, string tagOfWhatKilledIt)
    {
        string teamName = ctgGlobal.Get("teamName");

        ctgGameType gameType = ctgGlobal.GetGameType();
        if ((gameType != null) && (gameType.map != null) && (gameType.map.useWebAPI))
        {
            string callingTeam = teamName;
            callingTeam = WebAPIEncode(whoKilledIt);

            gs.WebAPI("ShipKill",callingTeam,null,"&whatDied=" + WebAPIEncode(whatDied) + "&whatDiedResourceName=" + WebAPIEncode(whatDiedResourceName) + "&whoKilledIt=" + WebAPIEncode(whoKilledIt) + "&tagOfWhatKilledIt=" + WebAPIEncode(tagOfWhatKilledIt));

        }

        SendChatDeath(whatDied,tagOfWhatDied,whoKilledIt,tagOfWhatKilledIt);

        SendRPC("RPCProcessDeath",NetworkTarget.MasterClient,whatDied,whatDiedResourceName,whoKilledIt,tagOfWhatDied,tagOfWhatKilledIt);
    }

    /// <summary>
    /// Only spaces become '+'; no other character is escaped.
    /// </summary>
    private string WebAPIEncode(string s)
    {
        return s.Replace(" ","+");
    }

    /// <summary>
    /// Master-side scoring. A death counts as a kill when the killer's tag contains Player, Enemy
    /// or Ally, it was not self-inflicted and the victim's name does not start with "(DAT". A
    /// killer name with that prefix is cut after ") ", e.g. "(DAT 2) Alpha" gives "Alpha". The
    /// victim's team, if found, gains a death; the killer's team gains an AI kill for an "AIEnemy"
    /// victim, else a player kill and a battle report.
    /// </summary>
    [PunRPC]		
    public void RPCProcessDeath(string whatDied, string whatDiedResourceName, string whoKilledIt, string tagOfWhatDied, string tagOfWhatKilledIt)
    {
        bool playerDeath = false;
        if ((tagOfWhatKilledIt.Contains("Player")) || (tagOfWhatKilledIt.Contains("Enemy")) || (tagOfWhatKilledIt.Contains("Ally"))) 
        {
            playerDeath = true;
        }

        if (whatDied == whoKilledIt) playerDeath = false;

        if (whatDied.StartsWith("(DAT")) playerDeath = false;
        if (whoKilledIt.StartsWith("(DAT"))
        {
            int loc = whoKilledIt.IndexOf(") ");
            if (loc > 0)
            {
                whoKilledIt = whoKilledIt.Substring(loc + 2).Trim();
            }
        }

        // All score edits sit inside one busy bracket.
        ctgNetProp.WaitForBusy();

        ctgTeam[] teamList = ctgTeam.FromTeamList(ctgNetProp);

        ctgTeam whatDiedTeam = ctgTeam.FindTeam(ctgNetProp,whatDied);

        if (whatDiedTeam != null)
        {
            whatDiedTeam.deaths++;
            whatDiedTeam.Save(ctgNetProp);
        }


        if (playerDeath)
        {
            ctgTeam killerTeam = ctgTeam.FindTeam(ctgNetProp,whoKilledIt);
            if (killerTeam != null)
            {
                if (tagOfWhatDied == "AIEnemy")
                {
                    killerTeam.aiKills++;
                    killerTeam.Save(ctgNetProp);
                }
                else
                {
                    killerTeam.playerKills++;
                    killerTeam.Save(ctgNetProp);
                    gs.RequestBattle(whoKilledIt,whatDied);
                }
            }
        }
        ctgNetProp.ClearBusy();
    }

    public void SendChatPlayerLeft(string whichPlayer)
    {
    }

    public void SendChatPlayerJoin(string whichPlayer)
    {
    }

    /// <summary>
    /// Decodes the colour names used on the wire; unknown names become white.
    /// </summary>
    private Color FromColorString(string s)
    {
        if (s == "white") return Color.white;
        if (s == "green") return Color.green;
        if (s == "red") return Color.red;
        if (s == "yellow") return Color.yellow;
        if (s == "blue") return colorBlue;
        if (s == "null") return ctgChatMessage.NullColor();

        return Color.white;
    }

    /// <summary>
    /// Encodes only white, green, red, yellow, colorBlue and the chat null colour, by exact
    /// equality; any other colour, e.g. Color.grey, is sent as "white".
    /// </summary>
    private string ColorString(Color c)
    {
        if (c == Color.white) return "white";
        if (c == Color.green) return "green";
        if (c == Color.red) return "red";
        if (c == Color.yellow) return "yellow";
        if (c == colorBlue) return "blue";
        if (c == ctgChatMessage.NullColor()) return "null";

        return "white";
    }

    public void RequestConsoleSwitch(string shipName, string consoleName)
    {
        SendRPC("RPCRequestConsoleSwitch",NetworkTarget.MasterClient,shipName,consoleName);
    }

    /// <summary>
    /// Master-side: the player is taken from the sender info. The request is dropped if the team is
    /// unknown or the wanted seat is filled; otherwise the seat is assigned through
    /// RPCAddPlayerToTeamList and the player is told to switch. "backviewscreen" has no check here
    /// and relies on the one inside the seat assignment.
    /// </summary>
    [PunRPC]		
    public void RPCRequestConsoleSwitch(string shipName, string consoleName, PhotonMessageInfo info)
    {
        string playerName = info.sender.name;

        ctgServer.Logger.Log(this.GetType().ToString(),"RPCRequestConsoleSwitch: " + playerName + ":" + shipName + ":" + consoleName);

        ctgTeam team = ctgTeam.FindTeam(ctgNetProp,shipName);
        if (team == null) 
        {
            ctgServer.Logger.Log(this.GetType().ToString(),"Team not found.");
            return;
        }

        string checkConsole = consoleName.ToLower();

        if (checkConsole == "captain")
        {
            if (team.captain != string.Empty)
            {
                ctgServer.Logger.Log(this.GetType().ToString(),"Someone already at helm");
                return;
            }
        }	
        else if (checkConsole == "helm")
        {
            if (team.helm != string.Empty)
            {
                ctgServer.Logger.Log(this.GetType().ToString(),"Someone already at helm");
                return;
            }
        }
        else if (checkConsole == "tactical")
        {
            if (team.tactical != string.Empty)
            {
                ctgServer.Logger.Log(this.GetType().ToString(),"Someone already at tactical");
                return;
            }
        }
        else if (checkConsole == "engineering")
        {
            if (team.engineering != string.Empty)
            {
                ctgServer.Logger.Log(this.GetType().ToString(),"Someone already at engineering");
                return;
            }	
        }
        else if (checkConsole == "science")
        {
            if (team.science != string.Empty)
            {
                ctgServer.Logger.Log(this.GetType().ToString(),"Someone already at science");
                return;
            }	
        }
        else if (checkConsole == "viewscreen")
        {
            if (team.viewscreen != string.Empty)
            {
                ctgServer.Logger.Log(this.GetType().ToString(),"Someone already at viewscreen.");
                return;
            }
        }
        else if (checkConsole == "extraseat1")
        {
            if (team.extraSeat1 != string.Empty)
            {
                ctgServer.Logger.Log(this.GetType().ToString(),"Someone already at extraSeat1.");
                return;
            }
        }
        else if (checkConsole == "extraseat2")
        {
            if (team.extraSeat2 != string.Empty)
            {
                ctgServer.Logger.Log(this.GetType().ToString(),"Someone already at extraSeat2.");
                return;
            }
        }
        else if (checkConsole == "extraseat3")
        {
            if (team.extraSeat3 != string.Empty)
            {
                ctgServer.Logger.Log(this.GetType().ToString(),"Someone already at extraSeat3.");
                return;
            }
        }

        ctgServer.Logger.Log(this.GetType().ToString(),"Updating team.");
        RPCAddPlayerToTeamList(shipName,playerName,consoleName);
        SwitchPlayerConsole(playerName,consoleName);
    }

    private void SwitchPlayerConsole(string playerName, string consoleName)
    {
        ctgServer.Logger.Log(this.GetType().ToString(),"SwitchPlayerConsole: " + playerName + ":" + consoleName);

        SendRPC("RPCSwitchPlayerConsole",NetworkTarget.All,playerName,consoleName);
    }

    /// <summary>
    /// Only the named player acts; it switches through the ShipConsole on the
    /// "ShipConsoleController" object.
    /// </summary>
    [PunRPC]		
    public void RPCSwitchPlayerConsole(string playerName, string consoleName)
    {
        if (GetPlayerName() != playerName) return;

        GameObject go = GameObject.Find("ShipConsoleController");

        ShipConsole sc = go.GetComponent<ShipConsole>();

        sc.SwitchConsoleFromMaster(consoleName);
    }

    /// <summary>
    /// Shows the message on the local channel here and, when in a room, sends it with encoded
    /// colours to every other client.
    /// </summary>
    private void AddChatMessage(ctgChatMessage msg)
    {
        chat.AddMessage(ctgChat.ChannelType.Local,msg);

        if (IsConnected() && (InRoom()))
        {		
            SendRPC("RPCAddMessage",NetworkTarget.Others,
                (int)ctgChat.ChannelType.Local,
                msg.message,
                ColorString(msg.messageColor),
                msg.objectName1,
                ColorString(msg.objectColor1),
                msg.objectName2,
                ColorString(msg.objectColor2));
        }		
    }

    /// <summary>
    /// Precedence: autodestruct, then the asteroid, station and debris tags, then an empty or self
    /// killer, otherwise a killer-and-victim line.
    /// </summary>
    public void SendChatDeath(string whatDied, string tagOfWhatDied, string whoKilledIt, string tagOfWhatKilledIt)
    {
        Color c = UIHelper.TagColor(tagOfWhatDied);
        Color k = UIHelper.TagColor(tagOfWhatKilledIt);

        if ((whoKilledIt == "--AUTODESTRUCT--") || (tagOfWhatKilledIt == "--AUTODESTRUCT--"))
        {
            AddChatMessage(new ctgChatMessage("%1 self-destructed.",Color.white,whatDied,tagOfWhatDied));
        }
        else if (tagOfWhatKilledIt == "Asteroid")
        {
            AddChatMessage(new ctgChatMessage("%1 played Asteroids and lost.",Color.white,whatDied,tagOfWhatDied));
        }
        else if (tagOfWhatKilledIt == "SpaceStation")
        {
            AddChatMessage(new ctgChatMessage("%1 turned to the wrong station.",Color.white,whatDied,tagOfWhatDied));
        }
        else if (tagOfWhatKilledIt == "SpaceDebris")
        {
            AddChatMessage(new ctgChatMessage("The trash took out %1.",Color.white,whatDied,tagOfWhatDied));
        }
        else if ((whoKilledIt == string.Empty) || (whoKilledIt == whatDied))
        {
            AddChatMessage(new ctgChatMessage("%1 was eliminated.",whatDied,tagOfWhatDied,string.Empty,string.Empty));
        }
        else
        {
            AddChatMessage(new ctgChatMessage("%1 eliminated %2.",whoKilledIt,tagOfWhatKilledIt,whatDied,tagOfWhatDied));
        }
    }

    public void SendChatTeamCreate(string whoCreatedIt, string whatTeam)
    {
        AddChatMessage(new ctgChatMessage("%1 launched the %2.",colorBlue,whoCreatedIt,whatTeam));
    }

    /// <summary>
    /// The display name gets a bracketed prefix of faction and rank initials, e.g. "AB" and "CD"
    /// give "[AB-CD] Name", or "[CD] Name" with no faction. Global and Activity messages go to the
    /// game service; Ship messages show locally and go to crewmates; Local messages show locally
    /// and go to everyone else in the room. Empty messages are dropped.
    /// </summary>
    public void SendChat(ctgChat.ChannelType channelType, string chatMsgID, string msg)
    {
        if (msg == string.Empty) return;

        string playerName = GetPlayerName();
        string displayName = playerName;

        string factionInitials = gs.factionInitials;

        if (gs.rankInitials != string.Empty)
        {
            if (factionInitials != string.Empty)
            {
                factionInitials+="-";
            }
            factionInitials+=gs.rankInitials;
        }

        if (factionInitials != string.Empty)
        {
            displayName = "[" + factionInitials + "] " + displayName;
        }


        if ((channelType == ctgChat.ChannelType.Global) || (channelType == ctgChat.ChannelType.Activity))
        {
            ctgChatMessage ctgMsg = new ctgChatMessage(msg);
            ctgMsg.chatMsgID = chatMsgID;

            gs.RequestChatAdd("all",string.Empty,chatMsgID,msg);
        }	
        else if (channelType == ctgChat.ChannelType.Ship)
        {
            ctgChatMessage ctgMsg = new ctgChatMessage("%1: %2",Color.white,displayName,
                Color.green, msg, Color.white);
            ctgMsg.chatMsgID = chatMsgID;
            chat.AddMessage(channelType,ctgMsg);

            string teamName = ctgGlobal.Get("teamName");

            SendMsgToTeam(teamName, playerName, ctgMsg);
        }	
        else if (channelType == ctgChat.ChannelType.Local)
        {	
            ctgChatMessage ctgMsg = new ctgChatMessage("%1: %2",Color.white,displayName,
                colorBlue, msg, Color.white);
            ctgMsg.chatMsgID = chatMsgID;

            AddChatMessage(ctgMsg);
        }
        else 
        {
            Debug.LogError("Non working chat channel: " + channelType.ToString());
        }
    }

    /// <summary>
    /// Sends to every filled seat except ignorePlayer, each by name on the Ship channel; does
    /// nothing outside a room or for an unknown team.
    /// </summary>
    public void SendMsgToTeam(string teamName, string ignorePlayer, ctgChatMessage m)
    {
        if (IsConnected() && (InRoom()))
        {
            ctgTeam team = ctgTeam.FindTeam(ctgNetProp,teamName);

            if (team == null) return;

            if ((team.captain != string.Empty) && (team.captain != ignorePlayer))
            {
                SendMsgToPlayer(team.captain,m);
            }

            if ((team.helm != string.Empty) && (team.helm != ignorePlayer))
            {
                SendMsgToPlayer(team.helm,m);
            }
            if ((team.tactical != string.Empty) && (team.tactical != ignorePlayer))
            {
                SendMsgToPlayer(team.tactical,m);
            }
            if ((team.engineering != string.Empty) && (team.engineering != ignorePlayer))
            {
                SendMsgToPlayer(team.engineering,m);
            }
            if ((team.science != string.Empty) && (team.science != ignorePlayer))
            {
                SendMsgToPlayer(team.science,m);
            }
            if ((team.viewscreen != string.Empty) && (team.viewscreen != ignorePlayer))
            {
                SendMsgToPlayer(team.viewscreen,m);
            }
            if ((team.backviewscreen != string.Empty) && (team.backviewscreen != ignorePlayer))
            {
                SendMsgToPlayer(team.backviewscreen,m);
            }
            if ((team.extraSeat1 != string.Empty) && (team.extraSeat1 != ignorePlayer))
            {
                SendMsgToPlayer(team.extraSeat1,m);
            }
            if ((team.extraSeat2 != string.Empty) && (team.extraSeat2 != ignorePlayer))
            {
                SendMsgToPlayer(team.extraSeat2,m);
            }
            if ((team.extraSeat3 != string.Empty) && (team.extraSeat3 != ignorePlayer))
            {
                SendMsgToPlayer(team.extraSeat3,m);
            }
        }
    }

    /// <summary>
    /// Script-driven ship message. After a "targetchat|" or "/targetchat " prefix is stripped, the
    /// line must be "who|target|text"; a target of "all" reaches the whole crew, otherwise
    /// AtConsole's result, when non-empty, replaces it. Missing ships are reported only to SYSOP
    /// users, lines with fewer than three parts are ignored and text after a third '|' is cut.
    /// </summary>
    public void SendMsgFromScript(string shipName, string scriptLine)
    {
        ctgTeam team = FindTeam(shipName);
        if (team == null)
        {
            if (gs.isSYSOP)
            {
                if (shipName == string.Empty)
                {
                    this.chat.AddErrorMessage("No ship targeted or shipName blank.");
                }
                else
                {
                    this.chat.AddErrorMessage("Could not find ship named '" + shipName + "'");
                }
            }
            return;
        }

        string line = scriptLine.Replace("targetchat|","");
        line = line.Replace("/targetchat ","");

        string[] pieces = line.Split('|');
        if (pieces.Length < 3) return;

        string who  = pieces[0];
        string team2 = pieces[1];
        string what = pieces[2];

        ctgChatMessage ctgMsg = new ctgChatMessage("%1: %2",Color.white,who,Color.yellow,what, Color.white);

        if (team2.ToLower() == "all")
        {
            SendMsgToTeam(shipName,string.Empty,ctgMsg);
        }
        else
        {
            string consoleName2 = team.AtConsole(team2);
            if (consoleName2 != string.Empty) 
            {
                team2 = consoleName2;
            }
            if (ctgGlobalVariables.IsUnityEditor()) ctgServer.Logger.Log(this.GetType().ToString(),team2 + ":" + ctgMsg.ToString());
            SendMsgToPlayer(team2,ctgMsg);
        }
    }


    private void SendMsgToPlayer(string playerName, ctgChatMessage msg)
    {
        if (playerName == string.Empty) return;

        SendRPC("RPCAddMessage",playerName,
            (int)ctgChat.ChannelType.Ship,
            msg.message,
            ColorString(msg.messageColor),
            msg.objectName1,
            ColorString(msg.objectColor1),
            msg.objectName2,
            ColorString(msg.objectColor2));
    }

    [PunRPC]		
    public void RPCAddMessage(int channelType, string message, string messageColor, string objectName1, string col1, string objectName2, string col2)
    {
        // When the message colour is white, each named object's colour is recomputed from the tag
        // of the matching scene object, if one is found.
        Color  c = FromColorString(messageColor);
        Color c1 = FromColorString(col1);
        Color c2 = FromColorString(col2);

        if (c == Color.white)
        {
            if (objectName1 != string.Empty)
            {
                GameObject go = ctgInterface.FindByObjectID(objectName1);
                if (go != null)
                {
                    c1 = UIHelper.TagColor(go.tag);
                }
            }
            if (objectName2 != string.Empty)
            {
                GameObject go = ctgInterface.FindByObjectID(objectName2);
                if (go != null)
                {
                    c2 = UIHelper.TagColor(go.tag);
                }
            }
        }

        chat.AddMessage((ctgChat.ChannelType)channelType,new ctgChatMessage(message,c,objectName1,c1,objectName2,c2));
    }

    /// <summary>
    /// Checked locally before broadcasting; every client receives the command and only members of
    /// the named ship run it.
    /// </summary>
    public void SendCommandToShip(string shipName, string command)
    {
        if (!IsConnected()) return;
        if (!InRoom()) return;

        ctgTeam team = ctgTeam.FindTeam(ctgNetProp,shipName);
        if (team == null) return;

        SendRPC("RPCSendCommandToShip",NetworkTarget.All,shipName,command);
    }

    // this method is only called by scripting commands.
    [PunRPC]		
    public void RPCSendCommandToShip(string shipName, string command)
    {
        string teamName = ctgGlobal.Get("teamName");
        if (teamName != shipName) return;


        ProcessCommand(command);

    }

    /// <summary>
    /// Two-word forms are joined into single tokens before splitting on spaces, and the first token
    /// is lowercased. Console commands need the ShipConsoleController object; the time commands do
    /// not. "/timeleft 5" sets 300 seconds, and a non-numeric value gives 0.
    /// </summary>
    private void ProcessCommand(string command)
    {
        if (!command.StartsWith("/")) return;

        if (command == "/switches off") command = "/switchesoff";
        if (command == "/switches on") command = "/switcheson";
        if (command == "/usecoordsmode off") command = "/usecoordsmodeoff";
        if (command == "/usecoordsmode on") command = "/usecoordsmodeon";

        Debug.Log("ProcessCommand: " + command);

        string[] pieces = command.Split(' ');
        if (pieces.Length <= 0) return;

        pieces[0] = pieces[0].ToLower();

        GameObject go = GameObject.Find("ShipConsoleController");
        ShipConsole sc = null;
        if (go != null) 
        {
            sc = go.GetComponent<ShipConsole>();
        }

        if ((pieces[0] == "/switchesoff") && (sc != null))
        {
            sc.hideConsoleButtons = true;
        }
        else if ((pieces[0] == "/switcheson") && (sc != null))
        {
            sc.hideConsoleButtons = false;
        }
        else if ((pieces[0] == "/usecoordsmodeoff") && (sc != null))
        {
            ctgOptions.GetSceneOptions().useCordsMode = false;
        }       
        else if ((pieces[0] == "/usecoordsmodeon") && (sc != null))
        {
            ctgOptions.GetSceneOptions().useCordsMode = true;
        }       
        else if ((pieces[0] == "/timeleft") || (pieces[0] == "/timelimit"))
        {
            if (pieces.Length <= 1) return;

            ctgGameType gameType = ctgGlobal.GetGameType();
            // A countdown game type has its own timer set; otherwise the custom timer is set with
            // its warning reset, and the captain also reports the start.
            if (gameType.useCountDownTimer)
            {
                gameType.timeLeft = CheckInt(pieces[1]) * 60;
            }
            else 
            {
                ctgGlobal.customTimeLeft = CheckInt(pieces[1]) * 60;
                ctgGlobal.customTimeWarning = false;
                if (ctgGlobal.Get("consoleName").ToLower() == "captain")
                {
                    string teamName = ctgGlobal.Get("teamName");
                    if ((gameType != null) && (gameType.map != null) && (gameType.map.useWebAPI))
                    {
                        gs.WebAPI("timestart",teamName,null,string.Empty);
                    }

                    string jsonMsg = gs.BuildFromGlobals("timestart");
                    gs.SendToEventSystem(null,jsonMsg);
                }
            }
        }
        else if ((pieces[0] == "/aion") && (sc != null))
        {
            if (ctgGlobal.Get("consoleName").ToLower() == "captain")
            {
                // "/aion" turns on closest-target AI for the captain's targeted interface and adds
                // AIEnemy to its tag filter, e.g. "Player" becomes "Player|AIEnemy"; race games
                // also set the ignore prefix.
                ctgInterface defaultWeapon = sc.GetTargetInterface();
                if (defaultWeapon != null)
                {
                    ctgAI ai = defaultWeapon.GetComponent<ctgAI>();
                    if (ai != null)
                    {
                        ai.enabled = true;
                        ai.targetPreference = ctgAI.TargetPreference.Closest;
                        ai.useAIControllerTargeting = false;
                        string findByTag = ai.GetFindByTag();
                        if (!findByTag.Contains("AIEnemy"))
                        {
                            findByTag += "|AIEnemy";
                        }
                        ai.SetFindByTag(findByTag);
                        ctgGameType gameType = ctgGlobal.GetGameType();
                        if ((gameType != null) && (gameType.teamType == "race"))
                        {
                            defaultWeapon.SetIgnorePrefix(ai);
                        }
                    }
                }
            }
        }
        else if ((pieces[0] == "/aioff") && (sc != null))
        {
            if (ctgGlobal.Get("consoleName").ToLower() == "captain")
            {
                ctgInterface defaultWeapon = sc.GetTargetInterface();
                if (defaultWeapon != null)
                {
                    ctgAI ai = defaultWeapon.GetComponent<ctgAI>();
                    if (ai != null)
                    {
                        ai.enabled = false;
                    }
                }
            }
        }
        else if (pieces[0] == "/updatetimeleft")
        {
            if (pieces.Length <= 1) return;

            // Takes raw seconds, not minutes as "/timeleft" does.
            ctgGlobal.customTimeLeft = CheckFloat(pieces[1]);
        }
        else
        {
            Debug.Log("Unknown command: " + pieces[0]);
        }
    }

    public ctgTeam FindTeam(string currentTeam)
    {
        return ctgTeam.FindTeam(ctgNetProp,currentTeam);
    }

    /// <summary>
    /// TryParse leaves 0 on failure, so bad input reads as 0.
    /// </summary>
    private int CheckInt(string s)
    {
        int x = 0;
        int.TryParse(s,out x);
        return x;
    }

    private float CheckFloat(string s)
    {
        float x = 0.0f;
        float.TryParse(s,out x);
        return x;
    }

    /// <summary>
    /// Players connected to the server but not in a room; 0 when disconnected.
    /// </summary>
    public int LobbyPlayerCount()
    {
        int lobbyPlayers = 0;
        if (IsConnected())
        {
            lobbyPlayers = PhotonNetwork.countOfPlayers - PhotonNetwork.countOfPlayersInRooms;
        }
        return lobbyPlayers;
    }

    public int PlayersOnCurrentServerCount()
    {
        int r = 0;
        if (IsConnected())
        {
            r = PhotonNetwork.countOfPlayers;
        }
        return r; 
    }


    /// <summary>
    /// Interfaces without a UniqueID are not registered; a later interface with the same ID
    /// replaces the earlier one.
    /// </summary>
    public void SetupInterface(ctgInterface ctgI)
    {
        string UniqueID = ctgI.UniqueID;
        if (UniqueID == string.Empty) return;
        if (this.interfaceList == null) this.interfaceList = new Dictionary<string, ctgInterface>();
        this.interfaceList[UniqueID] = ctgI;
    }

    [PunRPC]
    public void RPCSendObjectMessage(string UniquID, string msg, PhotonMessageInfo info)
    {
        // Unknown or destroyed targets are logged and the message dropped.
        if (!this.interfaceList.ContainsKey(UniquID))
        {
            Debug.LogError("UniqueID " + UniquID + " not found!");
            return;
        }

        ctgInterface i = this.interfaceList[UniquID];
        if (i == null) 
        {
            Debug.LogError("UniqueID " + UniquID + " interface is null!");
            return;
        }
        i.RPCSendData(msg,info);
    }

    /// <summary>
    /// Targeted send by player name; nothing is sent for an empty name, a missing view or a name
    /// not in the room.
    /// </summary>
    public void SendRPC(string methodName, string playerName, params object[] parameters)
    {
        if (playerName == string.Empty) return;
        if (this.photonView == null) return;

        PhotonPlayer player = FindPlayerByName(playerName);
        if (player == null) return;

        photonView.RPC(methodName, player, parameters);
    }

    /// <summary>
    /// Any target other than Others or MasterClient goes to All, the sender included.
    /// </summary>
    public void SendRPC(string methodName, NetworkTarget networkTarget, params object[] parameters)
    {
        if (this.photonView == null) return;

        if (networkTarget == NetworkTarget.Others)
        {
            photonView.RPC(methodName, PhotonTargets.Others, parameters);
        } 
        else if (networkTarget == NetworkTarget.MasterClient)
        {
            photonView.RPC(methodName, PhotonTargets.MasterClient, parameters);
        }
        else 
        {
            photonView.RPC(methodName, PhotonTargets.All, parameters);
        }
    }

    /// <summary>
    /// Objects without a view, or with instantiation id -1, were not network-instantiated and are
    /// destroyed locally; the rest go through Photon so every client loses them.
    /// </summary>
    public void NetworkDestroyObject(GameObject go, string reason)
    {
        ctgServer.Logger.Log(this.GetType().ToString(),"NetworkDestroyObject: " + reason);

        PhotonView view = go.GetComponent<PhotonView>();
        if (view == null) 
        {
            UnityEngine.GameObject.Destroy(go);
        } 
        else 
        {
            int instantiationID = view.instantiationId;
            if (instantiationID == -1) 
            {
                UnityEngine.GameObject.Destroy(go);
            } 
            else 
            {
                PhotonNetwork.Destroy(go);
            }
        }
    }

    /// <summary>
    /// Scans the lobby room list. createRoom ends false if a room with the desired name exists. If
    /// the team is found in a room other than the current one, that room's name is returned with
    /// foundTeam set, the last such room winning. E.g. current "A", desired "B": team only in "A"
    /// returns "B" with foundTeam false; team in "C" returns "C".
    /// </summary>
    public string LookForRoomAndTeam(string currentRoomName, string desiredRoomName, string currentTeam, out bool createRoom, out bool foundTeam)
    {
        Debug.Log("PreviousRoom: " + currentRoomName + " DesiredRoom: " + desiredRoomName);
        createRoom = true;
        foundTeam = false;

        string result = desiredRoomName;

        RoomInfo[] list = ctgNetworkController.GetRoomList();

        foreach (RoomInfo room in list)
        {
            if (room.name == desiredRoomName)
            {
                createRoom = false;
            }
            // Reads the team list from the lobby-visible properties that CreateRoom publishes.
            string teamList = ctgNetProp.GetRoomProperty(room,"teamList");
            ctgTeam team = ctgTeam.FindTeam(teamList,currentTeam);
            if (team != null)
            {

                if (room.name == currentRoomName)
                {
                    Debug.Log("Found my team but in the old room, so let's skip that...");
                }
                else
                {
                    result = room.name;
                    foundTeam = true;
                }
            }
        }

        return result;

    }



}

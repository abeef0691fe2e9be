using UnityEngine;

// The "gamePlay" scene: shows the location, runs the scenario (ctgGameType), spawns the captain's ship
// (again after a respawn wait), puts every crew member's ship console on the ship at their station,
// carries the ship through a warp to the next location's room, and leaves for "score" when the game is
// over or for "mainMenu" when the player leaves the room.
public class ctgGamePlay : ctgScene {
	/// <summary>
	/// RemoveObjects clears only these tags. An object under any other tag stays in the scene.
	/// </summary>
	private static string[] gameTags = new string[] {
		"LocalPlayer", "EnemyPlayer", "AllyPlayer", "PVPPlayer", "NOPVPPlayer",
		"Team0Player", "Team1Player", "Team2Player", "Team3Player", "Team4Player",
		"AIEnemy", "AIAlly", "SpaceStation", "Base", "Collectible", "SpaceDebris"
	};

	private ShipConsole shipConsole;
	private ctgChat chat;
	private ctgGameType currentGameType;
	private ctgInterface localInterface;
	private string teamName = string.Empty;
	private bool isCaptain;
	private bool hadShip;
	private bool respawnPending;
	private bool leaving;

	private bool warping;
	private float warpRetryLeft;
	private string warpFromRoom = string.Empty;
	private ctgTeam warpTeam;

	// clears what a game leaves in the scene: ships, AI, stations, collectibles, debris
	public static void RemoveObjects() {
		foreach (string tag in gameTags) {
			GameObject[] found = GameObject.FindGameObjectsWithTag(tag);
			if (found == null) {
				continue;
			}
			foreach (GameObject go in found) {
				if (go != null) {
					// Destroy takes effect at the end of the frame, so these objects can still be
					// found during this frame.
					Object.Destroy(go);
				}
			}
		}
	}

	public override void Initialize() {
		LoadBasics();
		chat = ctgChat.GetSceneChat();
		shipConsole = ShipConsole.GetSceneShipConsole();
		nextScene = "score";
		initialized = true;
	}

	public override void Start() {
		ctgServer.Logger.Log(GetType().ToString(), "Start()");
		// Reset so a fresh entry into gamePlay, such as after a warp, starts clean and runs
		// Initialize again.
		isReady = false;
		isExiting = false;
		gameOver = false;
		initialized = false;
		Initialize();

		options.HideAll();
		ctgUIHelper.displayConsolePopup = false;

		currentGameType = ctgGlobal.GetGameType();
		teamName = ctgGlobal.Get("teamName");
		isCaptain = (ctgGlobal.Get("consoleName").ToLower() == "captain");
		// Without a game type, the scene leaves for mainMenu. isReady is set so the exit fade can
		// run.
		if (currentGameType == null) {
			ctgServer.Logger.LogError(GetType().ToString(), "No game type: " + ctgGlobal.Get("gameType"));
			nextScene = "mainMenu";
			leaving = true;
			isReady = true;
			return;
		}

		SwitchOnLocation();
		// a fresh round each time the scene starts (a replay or a warp reuses the game type)
		currentGameType.Initialize();

		GameObject radar = GameObject.Find("_radar");
		if (radar != null) {
			radar.GetComponent<ctgRadarController>().display = true;
		}
		chat.enabled = true;

		// in the room now: the console (and with it the UI builder's page) set up afresh for this game
		shipConsole.Initialize();
		shipConsole.currentGameType = currentGameType;
		shipConsole.warpMode = false;
		shipConsole.ClearAllConsoleLogs();
		shipConsole.isActive = true;
		ctgUIBuilder.SetVisible(true);

		if (isCaptain) {
			SpawnLocalShip();
			// arriving where the team's accepted mission is: it starts now
			ctgMissionData mission = new ctgMissionData(ctgGlobal.currentMissionInfo);
			// Starts the mission only if one is set, it is not already started, and it is at these
			// coordinates.
			if (ctgGlobal.currentMissionInfo != string.Empty && mission.missionStatus != "started" && mission.missionCoords == ctgGameType.CoordsName(ctgGlobal.currentCoords)) {
				ctgNet.MissionStartup(teamName, ctgGlobal.currentMissionInfo);
			}
		}
		isReady = true;
	}

	public override void Update() {
		if (options.leaveRoom) {
			options.leaveRoom = false;
			nextScene = "mainMenu";
			leaving = true;
		}
		if (leaving) {
			FadeToExit();
			return;
		}
		if (gameOver) {
			nextScene = "score";
			FadeToExit();
			return;
		}
		// While a warp is active, neither the game type nor the ship is updated.
		if (ctgGlobal.warpSequenceActivated) {
			UpdateWarp();
			return;
		}

		currentGameType.Update();
		UpdateLocalShip();
	}

	public override void OnGUI() {
		if (currentGameType != null && !gameOver && !leaving) {
			currentGameType.OnGUI();
		}
		base.OnGUI();
	}

	public override void ParseData(string sender, string senderTag, string msg) {
		if (currentGameType != null) {
			currentGameType.ParseData(sender, senderTag, msg);
		}
	}

	public override void ShutDown() {
		shipConsole.isActive = false;
		shipConsole.warpMode = false;
		GameObject radar = GameObject.Find("_radar");
		if (radar != null) {
			radar.GetComponent<ctgRadarController>().display = false;
		}
	}

	// the sysop's "/shiptype": the team flies another ship from now on, the captain gets it at once
	public void ResetShipType(string shipType) {
		ctgGlobal.Set("shipType", shipType);
		ctgNet.ChangeShipType(teamName, shipType);
		if (!isCaptain) {
			return;
		}
		if (localInterface != null) {
			GameObject old = localInterface.gameObject;
			localInterface = null;
			// Cleared so UpdateLocalShip does not treat the replaced ship as lost, which would
			// cause failure or a respawn.
			hadShip = false;
			if (ctgNetworkController.IsConnected()) {
				ctgNet.NetworkDestroyObject(old, "ResetShipType");
			}
			else {
				Destroy(old);
			}
		}
		// Cancels a waiting respawn so a second ship is not spawned.
		respawnPending = false;
		SpawnLocalShip();
	}

	#region Location
	private ctgLocation CurrentLocation() {
		// Null when the game type has no map. The game type's own settings apply then.
		if (!currentGameType.useMap || currentGameType.map == null) {
			return null;
		}
		return currentGameType.map.FindLocation(ctgGlobal.currentCoords);
	}

	private void SwitchOnLocation() {
		int sceneNumber = currentGameType.sceneNumber;
		int universeSeed = currentGameType.universeSeed;
		int asteroidSeed = currentGameType.asteroidSeed;
		Color ambientLight = currentGameType.ambientLight;
		ctgLocation location = CurrentLocation();
		// A location with sceneNumber below 0 keeps the game type's scene settings.
		if (location != null && location.sceneNumber >= 0) {
			sceneNumber = location.sceneNumber;
			universeSeed = location.universeSeed;
			asteroidSeed = location.asteroidSeed;
			ambientLight = location.ambientLight;
		}
		ctgSceneController.GetSceneController().SwitchOnScene(sceneNumber, universeSeed, asteroidSeed, ambientLight);
	}
	#endregion

	#region Ship
	private string GetShipType() {
		string shipType = ctgGlobal.Get("shipType");
		// The ship type is chosen in order: the global "shipType", then the team's record, then
		// "Ship-Solo".
		if (shipType == string.Empty) {
			ctgTeam team = ctgTeam.FindTeam(ctgNetProp, teamName);
			if (team != null) {
				shipType = team.shipType;
			}
		}
		if (shipType == string.Empty) {
			shipType = "Ship-Solo";
		}
		return shipType;
	}

	private Vector3 SpawnPosition() {
		bool useSpawnPoints = currentGameType.useSpawnPoints;
		float spawnDistance = currentGameType.spawnDistance;
		ctgLocation location = CurrentLocation();
		if (location != null) {
			// A location can turn spawn points on but never off. Its spawnDistance overrides only
			// when above 0.
			if (location.useSpawnPoints) {
				useSpawnPoints = true;
			}
			if (location.spawnDistance > 0f) {
				spawnDistance = location.spawnDistance;
			}
		}
		if (useSpawnPoints) {
			GameObject[] points = GameObject.FindGameObjectsWithTag("Respawn");
			if (points != null && points.Length > 0) {
				// With 4 points and first = 2, the loop tries 2, 3, 0, 1. If none is OK, it falls
				// back to point 2.
				int first = Random.Range(0, points.Length);
				// the first point from a random one that no ship or object takes up (ctgSpawningPoint.isOK)
				for (int i = 0; i < points.Length; i++) {
					ctgSpawningPoint point = points[(first + i) % points.Length].GetComponent<ctgSpawningPoint>();
					if (point != null && point.isOK) {
						return point.transform.position;
					}
				}
				return points[first].transform.position;
			}
		}
		if (spawnDistance > 0f) {
			return ctgGameType.PosByDistance(spawnDistance);
		}
		return Vector3.zero;
	}

	// the captain brings the ship in; its first instantiation line names the team, which makes it the LocalPlayer
	private void SpawnLocalShip() {
		string shipType = GetShipType();
		string resource = shipType;
		// A name containing "/" is taken as the full resource path.
		if (!shipType.Contains("/")) {
			resource = ctgGlobalVariables.ResourceFolder(shipType) + shipType;
		}
		Vector3 pos = SpawnPosition();
		Quaternion rot = Quaternion.identity;
		// Faces the origin. A zero position gives no direction, so identity is kept there.
		if (pos != Vector3.zero) {
			rot = Quaternion.LookRotation(-pos);
		}
		ctgServer.Logger.Log(GetType().ToString(), "Spawning " + teamName + " as " + resource);
		ctgNetworkController.NetworkInstantiate(resource, teamName, pos, rot, ctgNetworkController.NetworkLevels.Player, false);
	}

	// finds the team's ship for the console, starts the respawn wait when it is gone
	private void UpdateLocalShip() {
		// While the ship exists nothing else runs. A destroyed ship makes localInterface compare
		// equal to null.
		if (localInterface != null) {
			return;
		}
		if (hadShip) {
			hadShip = false;
			// "Don't get your ship destroyed": losing it ends the scenario
			if (currentGameType.localPlayerDiesMeansFailure) {
				currentGameType.finalGameStatus = "Failure";
				currentGameType.SetGameOver();
				return;
			}
			// Only the captain spawns; crew clients wait for the ship named after the team.
			if (isCaptain && currentGameType.respawn) {
				currentGameType.StartRespawn();
				respawnPending = true;
			}
		}
		if (respawnPending && currentGameType.GetRespawnTimeLeft() <= 0f) {
			respawnPending = false;
			SpawnLocalShip();
		}
		// Captain and crew alike find the ship by team name and attach their console.
		GameObject go = ctgInterface.FindByObjectID(teamName);
		if (go == null) {
			return;
		}
		ctgInterface iface = go.GetComponent<ctgInterface>();
		if (iface != null) {
			AttachConsole(iface);
		}
	}

	private void AttachConsole(ctgInterface iface) {
		localInterface = iface;
		hadShip = true;

		ctgTeam team = ctgTeam.FindTeam(ctgNetProp, teamName);
		if (team == null) {
			// Without a team record, a temporary team carries the ship type so interfaceType can
			// still be set.
			team = new ctgTeam();
			team.shipType = GetShipType();
		}
		iface.interfaceType = ctgInterface.FromTeam(team);

		shipConsole.SetTargetInterface(iface);
		shipConsole.SwitchConsoleFromMaster(ctgGlobal.Get("consoleName"));
		shipConsole.SetFirstView();

		// A hull above 0 marks arrival from a warp. This runs only on the controlling client, and
		// ResetJumpSaves makes it apply once.
		if (ctgGlobal.hullBeforeJump > 0f && iface.IControlThis()) {
			// arriving from a warp: the ship keeps its hull and distress call, the team its score
			ctgStats stats = iface.GetStats();
			stats.CheckInitialized();
			// For example, a saved hull of 500 with a max of 400 gives 400.
			stats.healthCurrent = Mathf.Min(ctgGlobal.hullBeforeJump, stats.healthMax);
			stats.distressCallTimeLeft = ctgGlobal.distressCallbeforeJump;
			ctgGlobal.ResetJumpSaves();
			ctgNet.RestoreScoreFromWarp();
			if (iface.HasWarp()) {
				iface.SendData("b|i");
			}
		}
	}
	#endregion

	#region Warp
	// the ship has jumped: leave this room for the destination's, then come back into gamePlay there
	private void UpdateWarp() {
		// On the first warp frame the client leaves, clears and starts a join. Later frames poll
		// until a room is reached.
		if (!warping) {
			warping = true;
			shipConsole.warpMode = true;
			warpTeam = ctgTeam.FindTeam(ctgNetProp, teamName);
			warpFromRoom = ctgNet.GetCurrentRoomName();
			// An empty destination keeps the current coordinates.
			if (ctgGlobal.nextDesiredLocation != string.Empty) {
				ctgGlobal.currentCoords = ctgGlobal.nextDesiredLocation;
			}
			ctgNet.LeaveRoom();
			// Cleared right after leaving so the old room's objects do not carry into the new one.
			RemoveObjects();
			JoinWarpRoom();
			return;
		}

		// Once in the new room, the client sets it up and reloads gamePlay there.
		if (ctgNet.statusCode == ctgNetworkController.StatusCode.ReadyToGo && ctgNet.InRoom()) {
			int faction = -1;
			string hashedPassword = string.Empty;
			if (warpTeam != null) {
				faction = warpTeam.faction;
				hashedPassword = warpTeam.hashedPassword;
			}
			ctgNet.InitializeRoom(currentGameType, isCaptain, teamName, string.Empty, faction, hashedPassword, "warpin");
			ctgGlobal.warpSequenceStarted = false;
			ctgGlobal.warpSequenceActivated = false;
			nextScene = "gamePlay";
			leaving = true;
			return;
		}

		// A join is retried every 5 s, or at once after a failed join.
		warpRetryLeft -= Time.deltaTime;
		if (warpRetryLeft <= 0f || ctgNet.joinRoomFailed) {
			ctgNet.joinRoomFailed = false;
			JoinWarpRoom();
		}
	}

	private void JoinWarpRoom() {
		warpRetryLeft = 5f;
		// The room name is roomName + "|" (or the location's roomPrefix), then
		// "|instance|playlist". For example, "R", 2 and "P" give "R||2|P".
		string roomName = currentGameType.roomName + "|";
		ctgLocation location = CurrentLocation();
		if (location != null) {
			roomName = location.roomPrefix;
		}
		roomName += "|" + ctgGlobal.currentInstance + "|" + ctgGlobal.GetCurrentPlaylist();

		bool createRoom;
		bool teamExists;
		string foundRoom = ctgNet.LookForRoomAndTeam(warpFromRoom, roomName, teamName, out createRoom, out teamExists);
		// The captain creates or joins the room. Crew join only where their team already exists,
		// and otherwise retry later.
		if (isCaptain) {
			if (createRoom) {
				ctgNet.CreateRoom(roomName, currentGameType.instanceType == 2);
			}
			else {
				ctgNet.JoinRoom(roomName);
			}
		}
		else if (teamExists) {
			ctgNet.JoinRoom(foundRoom);
		}
	}
	#endregion
}

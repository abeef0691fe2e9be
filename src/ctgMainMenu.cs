/*
 * Runs the main menu scene. Start resets per-game global state, loads saved settings and
 * scenarios, and calls Initialize, while Update and OnGUI do nothing until Start sets isReady.
 * Update counts down timers that refresh cached lists, retry the theme music, reconnect when
 * offline and time out join attempts. When the network reports ReadyToGo, Update calls
 * InitializeRoom, then calls FadeToExit on every later frame toward the gamePlay scene. OnGUI
 * draws blocking prompts in a fixed priority, returning after the first one shown, then draws the
 * header, footer, menus and side panels. Flags such as joining, clickedJoin and the show… popup
 * flags are shared: one pass sets them and the other reads or clears them.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;
using System;

public partial class ctgMainMenu : ctgScene
{
	/// <summary>
	/// Screen scale factors, refreshed at the start of every OnGUI pass from ctgUIHelper.GetScale
	/// and used to size drawn areas such as the URL box.
	/// </summary>
	private float xScale = 1f;
	private float yScale = 1f;

	/// <summary>
	/// Reconnect interval while disconnected: Update counts timeOffLineLeft down only when not
	/// connected, calls ConnectToServer when it reaches zero, then reloads it with this value.
	/// </summary>
	private float timeOffLine = 10f; // 10 seconds
	/// <summary>
	/// Starting at 2 means the first reconnect attempt comes after two seconds offline; the
	/// countdown is not reset on reconnecting, so a later drop resumes from wherever it stopped.
	/// </summary>
	private float timeOffLineLeft = 2f; // has to show up a bit before reconnecting
	
	public bool SHOWSINGLEPLAYER = false;
	private bool GUEST_ONLY = true;

	/// <summary>
	/// Minimum gap between joystick-driven moves; joystickDelayLeft is clamped down toward zero in
	/// Update.
	/// </summary>
	private float joystickDelay = 0.25f; // seconds
	private float joystickDelayLeft;
	
	private MenuState menuState;
	
	/// <summary>
	/// Objects tagged Respawn, found once in Initialize; nextPoint indexes the one MoveCamera is
	/// heading for and wraps to 0 past the end.
	/// </summary>
	private GameObject[] spawningPointList;
	private int nextPoint = 0;
	
	private bool firstUpdate = true;
	
	private ctgSteamManager ctgSteam;
	
	private float instanceUpdate = 15f; // seconds
	private float instanceUpdateLeft;
	
	/// <summary>
	/// Every second Update re-splits gs.userSessionList on "~~~" into userSessionSplit; the
	/// countdown starts at 0, so the first Update fills it at once.
	/// </summary>
	private float userSessionSplitTime = 1f; // 1 seconds
	private float userSessionSplitTimeLeft;
	/// <summary>
	/// Empty until the first split, so readers see no sessions rather than null.
	/// </summary>
	private string[] userSessionSplit = new string[] { };

	private ctgTween urlTween = new ctgTween();
	
	/// <summary>
	/// Read from PlayerPrefs in Initialize; OnGUI shows the low-resolution and controller prompts
	/// only while the matching value is 0.
	/// </summary>
	private int hasBeenCaptain = 0;
	private int hasSeenLowRes = 0;
	private int hasSeenController = 0;
	
	private int currentPickGameColumn;
	
	private ctgChat chat;
	
	private ctgSampler sampler;
	
	/// <summary>
	/// Upper bound on a join attempt: Update adds frame time to timeAttemptingJoin while joining
	/// and clears joining on the first frame the total passes 15 seconds.
	/// </summary>
	private float maxTimeToJoin = 15f; // seconds

	/// <summary>
	/// Set by InitializeRoom; once true, Update stops calling InitializeRoom and calls FadeToExit
	/// every frame instead.
	/// </summary>
	private bool initializedRoom = false;
	
	private float timeAttemptingJoin = 0f;
	
	/// <summary>
	/// Music retry: while CrossFadeMusic has not returned true, Update calls it again about once a
	/// second using this countdown.
	/// </summary>
	private float waitForLoadLeft = 0f;
	private bool loadedAssets = false;
	
	private int leftBracket = 0;
	private int backQuoteCount = 0;
	private int rightBracket = 0;

	private bool firstGUI = true;
	
	/// <summary>
	/// Refreshed from ctgNetworkController.GetRoomList in Initialize and again on every Update.
	/// </summary>
	private RoomInfo[] roomList;
	
	private bool drawingNetworkSettings = false;

	private int btnNetworkSettingsListIndex = 0;
	/// <summary>
	/// Order of focusable controls in the network settings popup, indexed by
	/// btnNetworkSettingsListIndex.
	/// </summary>
	private string[] btnNetworkSettingsListCurrent = new string[] {
		"btnNetworkSetupOffline",
		"btnNetworkSetupInternet",
		"btnNetworkSetupLAN",
		"btnNetworkSetupOK"
	};

	private ctgTween optionTween = new ctgTween();

	private bool drawingCredits = false;

	/// <summary>
	/// Per-room caches that Update replaces with fresh empty dictionaries every
	/// roomGameTypeCustomJSONCacheTime seconds; they are null until the first Update, since that
	/// timer starts at 0.
	/// </summary>
	private Dictionary<string, string> roomGameTypeCustomJSONCache;
	private Dictionary<string, ctgGameType> roomGameTypeCustomGameTypeCache;

	private int roomScrollItemHeight = 88;
	private int roomScrollRowsThatFit = 4;
	
	private float roomGameTypeCustomJSONCacheTime = 5f; // 5 seconds
	private float roomGameTypeCustomJSONCacheTimeLeft = 0;

	/// <summary>
	/// Countdown clamped down in Update and zeroed when an error message is dismissed in OnGUI.
	/// </summary>
	private float webAPIOverTime = 7f; // 7 seconds
	private float webAPIOverTimeLeft = 0;

	private int menuIndex;
	
	private bool shortTop;	
	
	private int userListRows = 0;

	// User List Cache
	private StringBuilder[] userListCache;
	/// <summary>
	/// Counts that go with userListCache row by row; the cache lifetime is userListCacheTime,
	/// counted down in Update.
	/// </summary>
	private int[] userListCountCache;
	
	private string btnCurrent = "btnLogin";

	/// <summary>
	/// Starts with the same entries as btnListNotLoggedIn; the three lists below differ in whether
	/// login, signup and logout are offered.
	/// </summary>
	private string[] currentMenuList = new string[] {
		"btnLogin",
		"btnSignup",
		"btnPlay",
		"btnOptions",
		"btnNetworkSettings",
		"btnCredits"
	};

	private string[] btnListNotLoggedIn = new string[] {
		"btnLogin",
		"btnSignup",
		"btnPlay",
		"btnOptions",
		"btnNetworkSettings",
		"btnCredits"
	};
	private string[] btnListLoggedIn = new string[] {
		"btnPlay",
		"btnLogout",
		"btnOptions",
		"btnNetworkSettings",
		"btnCredits"
	};
	private string[] btnListOfflineMode = new string[] {
		"btnPlay",
		"btnOptions",
		"btnNetworkSettings",
		"btnCredits"
	};
	
	private float userListCacheTime = 3f; // seconds
	private float userListCacheTimeLeft = 0;

	// News 
	private int newsPos = 1;
	
	// launch
	private int launchMenuIndex = 1;
	private string[] launchMenu = new string[] {
		"btnLaunch"
	};
	
	private string[] launchMenuSimple = new string[] {
		"btnLaunch"
	};
	
	private string[] launchMenuAll = new string[] {
		"btnLaunch"
	};
	
	// Login Window
	private bool drawingLogin = false;
	private bool drawingSignup = false;
	private bool drawingExtraLogin = false;
	private bool drawingHelp = false;

	private string txtLogin = string.Empty;
	private string txtPassword = string.Empty;
	private string txtEmail = string.Empty;

	private bool justClickedSignupLogin = false;

	private bool firstPass = true;
	
	private bool rememberMe = true;
	
	/// <summary>
	/// Active login-window control order; it starts as the login layout, and the signup layout adds
	/// an email field right after the login name.
	/// </summary>
	private string[] btnLoginScreenListCurrent = new string[] {
		"btnTxtLogin",
		"btnTxtPassword",
		"btnTxtLoginRemember",
		"btnTxtLoginCancel",
		"btnTxtLoginOK"
	};

	private string[] btnLoginScreenListLogin = new string[] {
		"btnTxtLogin",
		"btnTxtPassword",
		"btnTxtLoginRemember",
		"btnTxtLoginCancel",
		"btnTxtLoginOK"
	};

	private string[] btnLoginScreenListSignup = new string[] {
		"btnTxtLogin",
		"btnTxtEmail",
		"btnTxtPassword",
		"btnTxtLoginRemember",
		"btnTxtLoginCancel",
		"btnTxtLoginOK"
	};

	private int btnLoginScreenListIndex;
	
	private int shipCount = 0;

	// Player name Window
	public bool showNameInUse = false;
	public bool showShipNameInUse = false;
	
	public bool showNameUnavailable = false;
	public bool showShipNameUnavailable = false;
	
	// News		
	private float newsTickerSpeed = 40f;
	private float newsTicker = 0;
	private float linkClickTimeLeft = 0;
	private float linkClickTime = 5f; // seconds
	
	private ctgScrollBar gameListScrollBar;
	
	// Main screen
	private bool foundSelected = false;
	private bool foundShipSelected = false;
	
	// Game Type Pick
	private string gameSelected = string.Empty;
	private string joiningPhrase = "Joining";

	private int currentPickShipColumn;
	private ctgGameType currentSelectedGameType = null;

	private bool showNeedsAccount = false;
	private bool showNeedsUpgrade = false;
	private bool showNoTrio = false;
	private bool showShipNameMinimum = false;
	private bool showNoScenario = false;

	// Ship Type Pick
	private bool clickedJoin = false;
	private bool pvp = false;
	private bool privateRoom = false;
	
	private int shipCurrentID = -1;
	
	private int shipTypeListIndex;
	
	private int selectedShipCount = -1;
	
	private string teamList = string.Empty;
	
	private string shipTypeSelected = string.Empty;
	
	private string currentGameTypeGroup = "beginners";
	
	private int selectedFaction = -1;
	
	private string txtCDKey = string.Empty;
	
	private string shipName = string.Empty;
	private string shipPassword = string.Empty;
	
	private ctgInterface selectedShipInterface;
	
	/// <summary>
	/// Ship resource names per faction colour, each ordered by crew size Solo through Quintet, so
	/// index i here and in shipTypeName, shipTypeDescriptions and shipTypeSub all refer to the same
	/// ship size.
	/// </summary>
	private string[] whiteList = new string[] {
		"Ship-Solo", 
		"Ship-Duet", 
		"Ship-Trio", 
		"Ship-Quartet", 
		"Ship-Quintet"
	};

	private string[] yellowList = new string[] {
		"Yellow-Solo", 
		"Yellow-Duet", 
		"Yellow-Trio", 
		"Yellow-Quartet", 
		"Yellow-Quintet"
	};

	private string[] redList = new string[] {
		"Red-Solo", 
		"Red-Duet", 
		"Red-Trio", 
		"Red-Quartet", 
		"Red-Quintet"
	};

	private string[] greenList = new string[] {
		"Green-Solo", 
		"Green-Duet", 
		"Green-Trio", 
		"Green-Quartet", 
		"Green-Quintet"
	};

	private string[] blueList = new string[] {
		"Blue-Solo", 
		"Blue-Duet", 
		"Blue-Trio", 
		"Blue-Quartet", 
		"Blue-Quintet"
	};

	private string[] shipTypeName = new string[] {
		"Solo", 
		"Duet", 
		"Trio", 
		"Quartet", 
		"Quintet"
	};

	private string[] shipTypeResource = new string[] {
		"Ship-Solo", 
		"Ship-Duet", 
		"Ship-Trio", 
		"Ship-Quartet", 
		"Ship-Quintet"
	};

	/// <summary>
	/// Faction prefixes in column order; Start maps a saved ship type to currentPickShipColumn in
	/// the same order, e.g. "Green-Duet" gives column 3.
	/// </summary>
	private string[] shipTypeRacePrefix = new string[] {
		"Ship",
		"Yellow", 
		"Red", 
		"Green", 
		"Blue"
	};

	private string[] shipTypeDescriptions = new string[] {
		"Small & fast for one player.", 
		"Sturdy ship for two.", 
		"Special support ship.", 
		"Deploys drones and mines.", 
		"Huge ship with everything!"
	};

	private string[] shipTypeSub = new string[] {
		"For just 1 player.", 
		"Two players", 
		"3 players", 
		"Up to 4 players.", 
		"Up to 5 players."
	};
	
	// Popup Menus
	private string[] btnShipTypeListShips = new string[] {
		"btnChooseShip0",
		"btnBack"
	};
	/// <summary>
	/// The ship-pick popup control order; the extra list adds ship name and password entries ahead
	/// of the choose and back buttons.
	/// </summary>
	private string[] btnShipTypeListCurrent = new string[] {
		"btnChooseShip0",
		"btnBack"
	};
	private string[] btnShipTypeListExtra = new string[] {
		"btnShipNameEntry",
		"btnShipPasswordEntry",
		"btnChooseShip0",
		"btnBack"
	};
	
	// Fields
	private int fieldDepth = -100;

	private Dictionary<string, TouchScreenKeyboard> keyboardList = new Dictionary<string, UnityEngine.TouchScreenKeyboard>();

	private bool firstShipNamePass = true;

	// Temp Password
	private int tempPasswordStatus = 0;
	private string tempPassword = string.Empty;
	private int btnTempPasswordListIndex;
	private string[] btnTempPasswordList = new string[] {
		"btnTxtTempPassword",
		"btnTxtTempPasswordCancel",
		"btnTxtTempPasswordOK"
	};

	// Scroll Bars
	private ctgScrollBar roomListScrollBar;
	private ctgScrollBar scenarioListScrollBar;
	private ctgScrollBar userListScrollBar;

	// Room Selection
	private int shipHighlight = -1;

	private int totalRowsDisplayed;
	private int gameTotalRowsDisplayed;

	private int rowsThatFit = 4;
	private int gameRowsThatFit = 12;

	private float scrollViewHeight;
	private float gameScrollViewHeight;
	
	private ctgGameType roomGameType = null;
	
	private bool joining;
	
	private bool triedQueryString = false;

	public ctgMainMenu()
	{

	}

	#region Initialization

	/// <summary>
	/// Loads basics, stops scene actions, seeds defaults, picks a random camera start point and
	/// copies saved device and kiosk settings from PlayerPrefs into ctgGlobal; it sets initialized
	/// so Update and OnGUI do not run it again until Start clears the flag.
	/// </summary>
	public override void Initialize()
	{ 
		LoadBasics();

		ctgSteam = ctgSteamManager.GetSceneSteamManager();
		
		// Stop all running actions
		ctgAction ctgAction = ctgAction.GetSceneActionController();
		if (ctgAction != null)
			ctgAction.StopAllActions();
			
		if (ctgGlobalVariables.SloMo())
		{
			// Hide flare to be safe
			GameObject go = GameObject.Find("DirectionalLight");
			if (go != null)
				go.light.flare = null;
		}
			
		// An empty race means none was stored yet, so race 0 is written as the default.
		string race = ctgGlobal.Get("race"); // Set ship attributes
		if (race == string.Empty)
			ctgGlobal.Set("race", 0);

		// Setup scrollbars
		roomListScrollBar = new ctgScrollBar(true);
		scenarioListScrollBar = new ctgScrollBar(false);
		gameListScrollBar = new ctgScrollBar(false);
		userListScrollBar = new ctgScrollBar(false);

		nextScene = "gamePlay";
		
		spawningPointList = GameObject.FindGameObjectsWithTag("Respawn");

		// Random.Range with int bounds excludes the upper bound, so startPoint is a valid index
		// and nextPoint is the one after it, wrapping to 0. With no spawn points, Range(0, 0)
		// returns 0 and nextPoint also ends at 0.
		int startPoint = UnityEngine.Random.Range(0, spawningPointList.Length);
		nextPoint = startPoint + 1;
		if (nextPoint >= spawningPointList.Length)
			nextPoint = 0;
		
		// Get rid of the local ship if needed
		GameObject localPlayer = GameObject.FindGameObjectWithTag("LocalPlayer");
		if (localPlayer != null)
			Destroy(localPlayer);
			
		// Keeps the key press that moves focus into a text field from also being typed into it.
		Input.eatKeyPressOnTextFieldFocus = true;

		// Draw Overlay
		Color newColor = new Color(0.4f, 0.4f, 0.4f, 1.0f);
		ctgSceneController.GetSceneController().SwitchOnScene(0, 665081594, 0, newColor);

		showNeedsUpgrade = false;

		// Set ships name, if exists	
		if (this.shipName == string.Empty)
		{
			// The saved ship name is cleaned before use; in the editor an empty result falls back
			// to a fixed test name so play can start without typing one.
			this.shipName = ctgNetworkController.CleanName(PlayerPrefs.GetString("shipName"), true);
			if (this.shipName == string.Empty)
			{
				if (ctgGlobalVariables.IsUnityEditor())
				{
					this.shipName = "USS Test";
				}
			}
		}
		
		roomList = ctgNetworkController.GetRoomList();
		pvp = false;

		// Team list, instance and playlist are cleared so no state from a previous game carries
		// into this menu visit.
		ctgGlobal.Set("storedTeamList", string.Empty);
		ctgGlobal.currentInstance = string.Empty;
		ctgGlobal.SetCurrentPlaylist(string.Empty);

		// get saved details
		string deviceID = PlayerPrefs.GetString("deviceid");
		ctgGlobal.Set("deviceid", deviceID);

		string desiredDeviceID = PlayerPrefs.GetString("desireddeviceid");
		ctgGlobal.Set("desireddeviceid", desiredDeviceID);

		// Defaults apply when nothing was saved: desired console is viewscreen and kiosk mode is
		// 0.
		string desiredConsole = PlayerPrefs.GetString("desiredconsole", "viewscreen");
		ctgGlobal.Set("desiredconsole", desiredConsole);

		int kioskMode = PlayerPrefs.GetInt("kioskmode", 0);
		ctgGlobal.Set("kioskmode", kioskMode);
		
		shipTypeSelected = ctgGlobal.Get("shipType");
		currentPickShipColumn = 0;
		currentPickGameColumn = 0;
		
		SetupGameTypeFromPrefs();
		
		initialized = true;

		hasBeenCaptain = PlayerPrefs.GetInt("mainMenu_hasBeenCaptain", 0);
		hasSeenLowRes = PlayerPrefs.GetInt("mainMenu_hasSeenLowRes", 0);
		hasSeenController = PlayerPrefs.GetInt("mainMenu_hasSeenController", 0);
	}
	
	/// <summary>
	/// Chooses the starting scenario: tutorial by default, replaced by the saved
	/// ctgMainMenu_gameSelected id when no game is selected yet. If the id no longer resolves, for
	/// example a removed custom game, the lookup returns null, so gameSelected becomes empty and
	/// currentSelectedGameType is null.
	/// </summary>
	private void SetupGameTypeFromPrefs()
	{
		currentSelectedGameType = ctgGlobal.GetGameType("tutorial"); // if no last played style, start with tutorial
				
		// if no game type has been already set, see what prefs have saved
		if (gameSelected == string.Empty)
		{
			// if the player has played some game modes before see if we can pick a game to start off with
			gameSelected = PlayerPrefs.GetString("ctgMainMenu_gameSelected", currentSelectedGameType.id);
		}
				
		if (gameSelected != string.Empty)
		{
			currentSelectedGameType = ctgGlobal.GetGameType(gameSelected);	
			if (currentSelectedGameType == null)
			{
				gameSelected = string.Empty; // try again + error display	
			}
			else
			{						
				// Keeps the shown group in step with the chosen game type.
				currentGameTypeGroup = currentSelectedGameType.category;
			}
		}
	}
	
	/// <summary>
	/// Builds a new list on each call: built-in game types first, then any custom ones from the web
	/// API. Entries are appended as they are with no de-duplication, and callers can change the
	/// returned list without touching either source.
	/// </summary>
	public List<ctgGameType> MakeGameTypeList()
	{
		List<ctgGameType> tmp = new List<ctgGameType>();
		
		// Add in default list
		foreach (ctgGameType gameType in ctgGlobal.gameTypes)
		{
			tmp.Add(gameType);
		}
		
		// Custom webAPI games
		if (gs.customList != null) // webAPI did return a list of scenarios?
		{		
			foreach (ctgGameType gameType in gs.customList)
			{
				tmp.Add(gameType);
			}
		}

		return tmp;	
	}
	
	#endregion
	
	#region Update
	
	/// <summary>
	/// Scene entry point: clears readiness, runs Initialize, resets per-game globals and leaves any
	/// room and ship or scenario channels. isReady is set only midway, after the globals are
	/// cleared, so Update and OnGUI stay idle until then.
	/// </summary>
	public override void Start()
	{
		ctgServer.Logger.Log(GetType().ToString(), "ctgMainMenu: Startup");
		ctgUIBuilder.SetVisible(false);
		
		this.isReady = false;
		this.isExiting = false;
		this.initialized = false;

		GameObject radarController = GameObject.Find("_radar");
		// Hides the radar display while in the menu.
		radarController.GetComponent<ctgRadarController>().display = false;
		
		TouchScreenKeyboard.hideInput = false;
		
		if (this.initialized == false)
			Initialize();
		
		ctgUIHelper.SetOptions(options);
		
		ctgUIHelper.displayConsolePopup = false;

		// CrossFadeMusic reports whether the theme could start; a false result here is retried by
		// Update once per second.
		loadedAssets = ctgAssets.CrossFadeMusic(ctgAssets.MusicType.Theme);
		
		ctgNet.Initialize();

		ctgNet.LeaveRoom();
		
		ctgClientController.GetSceneClientController().LeaveScenarioChannel();
		ctgClientController.GetSceneClientController().LeaveShipChannel();
		
		// A network system that was never chosen is set to Offline so later calls have a defined
		// mode.
		if (ctgNet.networkSystem == ctgNetworkController.NetworkSystem.NotInitialized)
			ctgNet.SetNetworkSystem(ctgNetworkController.NetworkSystem.Offline);
		
		ctgGamePlay.RemoveObjects();
		
		shipPassword = PlayerPrefs.GetString("shipPasswordSave", string.Empty);
		
		// Load current scenarios
		ctgGlobal.LoadGameTypes();
		
		ctgGlobal.ClearWarp();
		ctgGlobal.currentInstance = string.Empty;
		ctgGlobal.SetCurrentPlaylist(string.Empty);
		ctgGlobal.nextDesiredScenario = string.Empty;
		ctgGlobal.nextDesiredFaction = -1;
		ctgGlobal.ResetJumpSaves();
		
		ctgGlobal.currentMissionInfo = string.Empty;
		ctgGlobal.customTimeLeft = -1;
		ctgGlobal.customTimeWarning = false;
		ctgGlobal.customScoreCSS = string.Empty;
		ctgGlobal.customScoreHTML = string.Empty;
		
		ctgGlobal.localShipResource = string.Empty;
		ctgGlobal.localShipName = string.Empty;
		ctgGlobal.localShipLayout = string.Empty;

		ctgGlobal.Set("storedTeamList", string.Empty);
		
		isReady = true;
		
		chat = ctgChat.GetSceneChat();
		chat.SetMainMenu(this);
		chat.ClearMessages();
		chat.enabled = true;
		chat.currentChannel = ctgChat.ChannelType.Global;

		options.BuildQuickChatLists();

		gs.currentScript = string.Empty;
		gs.ResetScripts();
		
		this.txtLogin = PlayerPrefs.GetString("txtLogin");

		// Update checks this flag in the Begin state and moves to MainScreen as soon as a login or
		// guest session exists.
		this.justClickedSignupLogin = true; // switch to main menu when sign inned
		if (gs.IsLoggedIn() ||
			gs.isGuest)
		{
			this.menuState = MenuState.MainScreen;
		}
		
		if (Camera.main != null)
		{
			Camera.main.transform.position = new Vector3(29970, 30, -250);
			Camera.main.transform.rotation = Quaternion.identity;
		}

		shipTypeSelected = ctgGlobal.Get("shipType");
		// Ship type falls back from the global value to PlayerPrefs and finally to Ship-Solo, and
		// the result is written back to the global.
		if (shipTypeSelected == string.Empty)
		{
			shipTypeSelected = PlayerPrefs.GetString("shipType", "Ship-Solo");
			if (shipTypeSelected == string.Empty)
				shipTypeSelected = "Ship-Solo";
			ctgGlobal.Set("shipType", shipTypeSelected);
		}

		// Each StartsWith check may override the earlier one; ship types with the plain Ship
		// prefix keep column 0.
		currentPickShipColumn = 0;
		if (shipTypeSelected.StartsWith("Yellow"))
			currentPickShipColumn = 1;
		if (shipTypeSelected.StartsWith("Red"))
			currentPickShipColumn = 2;
		if (shipTypeSelected.StartsWith("Green"))
			currentPickShipColumn = 3;
		if (shipTypeSelected.StartsWith("Blue"))
			currentPickShipColumn = 4;

		ShipConsole shipConsole = ShipConsole.GetSceneShipConsole();
		if (shipConsole != null)
		{
			shipConsole.ClearAllConsoleLogs();
		}
		
		gs.webAPILoginSuccessful = false;
		
		// The sampler is switched to the selected ship and then hidden; Update rotates it only in
		// PickShipType.
		SwitchSampler(shipTypeSelected);	
		HideAllSampler();
		
		GameObject light = GameObject.Find("DirectionalLight");
		if (light != null)
			light.light.enabled = true;
		
		SetupGameTypeFromPrefs();

		ctgSpaceCamera.SetSceneSpaceCameraMode(ctgSpaceCamera.Mode.Rotate);
		
		// Requests custom scenarios, which MakeGameTypeList picks up through gs.customList once
		// they arrive.
		gs.RequestCustomScenarioList();
	}
	
	/// <summary>
	/// Called once from Update when the network reaches ReadyToGo; it resolves which game type to
	/// start, saves the ship password and hands everything to ctgNet.InitializeRoom.
	/// </summary>
	private void InitializeRoom()
	{
		shipName = shipName.Trim(); // this sometimes gets retained, make sure we strip it away

		// Joining from the game or ship picker uses pool mode; any other menu state is treated as
		// joining a named room.
		bool poolMode = false;
		if (menuState == MenuState.PickGameType)
			poolMode = true;
		if (menuState == MenuState.PickShipType)
			poolMode = true;
		
		HideAllSampler();
		
		ctgGlobal.SetCurrentPlaylist(string.Empty);
		
		ctgGameType gameTypeForPlay = roomGameType;

		if (poolMode)
		{
			// see if its a playlist and get the first game type			
			if (gameTypeForPlay.category == "playlist")
			{
				ctgGlobal.SetCurrentPlaylist(gameTypeForPlay.id);
				ctgServer.Logger.Log(GetType().ToString(), "CurentPlayList: " + gameTypeForPlay.id);
				gameTypeForPlay = gameTypeForPlay.GetPlaylistGameType(0);
				ctgServer.Logger.Log(GetType().ToString(), "gameType: " + gameTypeForPlay.id);
			}
		}
		else
		{
			// it might be possible we are trying to create a room that we are already a part
			// of a playlist - if so, we need to change game types in a middle of a game
			// which isn't handled very well
			
			// for now, we'll just add the playlist
			string roomName = ctgGlobal.Get("roomName");
			// Room names are '|' separated, and a fourth field is taken as the playlist id.
			// Example: "a|b|c|list1" splits into four parts and sets playlist list1, while "a|b|c"
			// leaves the playlist empty.
			string[] roomNameSplit = roomName.Split('|');
			if (roomNameSplit.Length > 3)
			{
				ctgGlobal.SetCurrentPlaylist(roomNameSplit[3]);
			}
		}
		
		// Saved so Start can restore the ship password the next time the menu opens.
		PlayerPrefs.SetString("shipPasswordSave", shipPassword);
		ctgNet.InitializeRoom(gameTypeForPlay, poolMode, shipName, shipPassword, selectedFaction, string.Empty, string.Empty);
		
		gs.currentScript = string.Empty;
		gs.ResetScripts();

		// Marks the room as set up so Update switches to FadeToExit.
		this.initializedRoom = true;
		this.nextScene = "gamePlay";
	}

	/// <summary>
	/// Per-frame logic that runs only after Start sets isReady. Each countdown is clamped with
	/// Mathf.Clamp so it never goes below zero or above its reload value; state from the network
	/// and options is then acted on.
	/// </summary>
	public override void Update()
	{
		if (!isReady)
			return;

		if (this.initialized == false)
			Initialize();
		
		if (firstUpdate)
		{
			firstUpdate = false;
		}
		
		userSessionSplitTimeLeft = Mathf.Clamp(userSessionSplitTimeLeft - Time.deltaTime, 0, userSessionSplitTime);
		if (userSessionSplitTimeLeft <= 0)
		{
			userSessionSplit = gs.userSessionList.Split(new string[] {"~~~"}, StringSplitOptions.None);
			userSessionSplitTimeLeft = userSessionSplitTime;
		}

		// tick down the user list cache timer
		userListCacheTimeLeft = Mathf.Clamp(userListCacheTimeLeft - Time.deltaTime, 0, userListCacheTime);

		// tick down the instance cache timer
		roomGameTypeCustomJSONCacheTimeLeft = Mathf.Clamp(roomGameTypeCustomJSONCacheTimeLeft - Time.deltaTime, 0, 
			roomGameTypeCustomJSONCacheTime);
		// Both caches are dropped together so a room's JSON and its parsed game type never come
		// from different refresh periods.
		if (roomGameTypeCustomJSONCacheTimeLeft <= 0.0f)
		{
			roomGameTypeCustomJSONCacheTimeLeft = roomGameTypeCustomJSONCacheTime;
			roomGameTypeCustomJSONCache = new Dictionary<string, string>();
			roomGameTypeCustomGameTypeCache = new Dictionary<string, ctgGameType>();
		}

		// A failed join clears the local join flags and resets the network flag, so each failure
		// is handled once.
		if (ctgNet.joinRoomFailed)
		{
			joining = false;
			clickedJoin = false;
			ctgNet.joinRoomFailed = false;
		}

		joystickDelayLeft = Mathf.Clamp(joystickDelayLeft - Time.deltaTime, 0, joystickDelay);
		
		roomList = ctgNetworkController.GetRoomList();
		
		CountTeams();
		
		if (loadedAssets == false)
		{
			waitForLoadLeft = Mathf.Clamp(waitForLoadLeft - Time.deltaTime, 0f, 1f);
			if (waitForLoadLeft <= 0f)
			{
				loadedAssets = ctgAssets.CrossFadeMusic(ctgAssets.MusicType.Theme);
				waitForLoadLeft = 1f;
			}
		}

		// Desktop - key commands

		if (ctgGlobalVariables.IsDesktop())
		{
			// Escape toggles the options menu: any open submenu is hidden, and drawOptions ends as
			// the opposite of its value before the press.
			if (Input.GetKeyDown(KeyCode.Escape))
			{
				UnFocus();
				PlayButtonPress();

				bool wasDisplayed = options.drawOptions;
				options.HideAll();

				options.drawOptions = !wasDisplayed;
			}
		}
		else if (ctgGlobal.isOuya)
		{
			// ignore, OUYA has their own back button
		}
		else if (ctgGlobalVariables.IsAndroid())
		{
			// On Android the back key arrives as Escape and quits through options.
			if (Input.GetKeyDown(KeyCode.Escape))
			{
				PlayButtonPress();
				options.QuitIt();
			}
		}
		
		if (!ctgNetworkController.IsConnected())
		{
			timeOffLineLeft = Mathf.Clamp(timeOffLineLeft - Time.deltaTime, 0, timeOffLine);
			// Testing for exact zero works because the clamp pins the countdown at 0. The join and
			// password state is reset before reconnecting so no half-finished attempt survives.
			if (timeOffLineLeft == 0f)
			{
				joining = false;
				tempPasswordStatus = 0;
				clickedJoin = false;
				ctgNet.ConnectToServer();
				timeOffLineLeft = timeOffLine;
			}
		}

		if (menuState == MenuState.Begin &&
			justClickedSignupLogin)
		{
			if (gs.IsLoggedIn() ||
				gs.isGuest)
			{
				justClickedSignupLogin = false;
				drawingLogin = false;
				drawingExtraLogin = false;
				drawingSignup = false;
				PlayerPrefs.SetString("txtLogin", this.txtLogin);
				this.menuState = menuState = MenuState.MainScreen;
				HideAllSampler();
				this.shipPassword = string.Empty;
			}
		}
		
		if (options.logoutRequested)
		{
			Logout();
			options.logoutRequested = false;
		}
		
		webAPIOverTimeLeft = Mathf.Clamp(webAPIOverTimeLeft - Time.deltaTime, 0, webAPIOverTime);
		
		if (joining)
			timeAttemptingJoin += Time.deltaTime;
		else
			timeAttemptingJoin = 0;
		
		if (timeAttemptingJoin > maxTimeToJoin)
			joining = false;
		
		// The initializedRoom check makes InitializeRoom run once, even though ReadyToGo stays set
		// across frames.
		if (ctgNet.statusCode == ctgNetworkController.StatusCode.ReadyToGo &&
			this.initializedRoom == false)
		{
			InitializeRoom();
		}
		
		// The ticker is clamped to 0..1 and falls at 40 units a second, so from 1 it reaches 0 in
		// 0.025 seconds.
		newsTicker = Mathf.Clamp(newsTicker - Time.deltaTime * newsTickerSpeed, 0f, 1f);
		
		// rotate sampler
		if (Camera.main != null)
		{
			if (menuState == MenuState.PickShipType)
			{
				// The sampler is looked up the first time the ship picker is shown and then kept.
				if (sampler == null)
				{
					sampler = GameObject.Find("_Sampler").GetComponent<ctgSampler>();
				}

				sampler.RotateSelected(shipTypeSelected);
			}
		}
		
		if (this.linkClickTimeLeft > 0f)
		{
			linkClickTimeLeft = Mathf.Clamp(linkClickTimeLeft - Time.deltaTime, 0, linkClickTime);
		}
		
		// switch page if need be
		if (this.initializedRoom)
		{
			// fade out and exit
			FadeToExit();
		}
	}
	
	/// <summary>
	/// Eases the camera toward the current spawn point using ctgGlobalVariables.Lerp for position
	/// and Quaternion.Slerp for rotation, both with factor Time.deltaTime. Distance is measured
	/// from the position before this frame's move; once it is under 50 units, the next point
	/// becomes the target, wrapping at the end.
	/// </summary>
	private void MoveCamera()
	{
		// This animation moves the main menu camera around the scene, focusing on some points
		
		Vector3 fromPos = Camera.main.transform.position;
		Vector3 toPos = spawningPointList[nextPoint].transform.position;
		Quaternion fromRot = Camera.main.transform.rotation;
		Quaternion toRot = spawningPointList[nextPoint].transform.rotation;

		Camera.main.transform.position = ctgGlobalVariables.Lerp(fromPos, toPos, 1 * Time.deltaTime);
		Camera.main.transform.rotation = Quaternion.Slerp(fromRot, toRot, 1 * Time.deltaTime);

		float distance = Vector3.Distance(fromPos, toPos);

		if (distance < 50)
		{
			nextPoint += 1;
			if (nextPoint >= spawningPointList.Length)
				nextPoint = 0;
		}
	}
	
	#endregion
	
	#region Draw Functions

	/// <summary>
	/// Immediate-mode GUI pass, which Unity may call several times per frame. The order below is a
	/// priority list: the first blocking prompt shown returns early, so later prompts and menus
	/// wait until it is dismissed.
	/// </summary>
	public override void OnGUI()
	{
		if (!isReady)
			return;
		
		if (this.initialized == false)
			Initialize();
		
		if (firstGUI)
		{
			firstGUI = false;
			ctgSpaceCamera.SetSceneSpaceCameraMode(ctgSpaceCamera.Mode.Rotate);
		}
		
		// Do this first
		ctgUIHelper.GetScale(out this.xScale, out this.yScale);
		
		// A zero-size named label is created on every pass, giving the menu a fixed control name.
		GUI.SetNextControlName("mainMenuDummy");
		GUI.Label(new Rect(0f, 0f, 0f, 0f), string.Empty);
		
		GUI.depth = 1;
		
		// Below 720 pixels tall, the low-resolution notice replaces the whole menu until
		// hasSeenLowRes becomes nonzero.
		if (Screen.height < 720 && hasSeenLowRes == 0)
		{
			DrawLowRes();
			return;
		}
		// The controller prompt shows only when joysticks are present but not enabled and the
		// prompt has not been seen.
		if (!joystick.joystickEnabled && joystick.HasJoysticks(false) && hasSeenController == 0)
		{
			DrawController();
			return;
		}
		
		// Check for joystick
		joystick.CheckJoystick();
		if (joystick.DPadDownPressed())
		{

		}
		
		// only one popup at a time
		if (chat.displayPopup)
			return;
		if (ctgUIHelper.displayConsolePopup)
			return;

		if (joystick.MenuButtonPressed())
		{
			UnFocus();
			PlayButtonPress();
			options.drawOptions = !options.drawOptions;
			Event.current.Use();
		}
		
		float mouseX = Input.mousePosition.x;
		float mouseY = Input.mousePosition.y;			
		// Input.mousePosition counts y up from the bottom while GUI rectangles count down from the
		// top, so y is flipped for the scroll bar hit tests.
		Vector2 mousePos = new Vector2(mouseX, Screen.height - mouseY);	

		if (Input.GetMouseButton(0))
		{
			if (menuState == MenuState.MainScreen)
			{
				roomListScrollBar.CheckMouse(mousePos);
			}
			else if (menuState == MenuState.PickGameType)
			{
				scenarioListScrollBar.CheckMouse(mousePos);
			}
		
			// The user list scroll bar is checked in every menu state; the room and scenario bars
			// only on their own screens.
			userListScrollBar.CheckMouse(mousePos);
		}

		string playerName = ctgNetworkController.GetPlayerName();
		
		if (version.NeedNewerVersion())
		{
			DrawNeedNewVersion();
			return;
		}

		bool drawMore = true;
		
		// A broadcast being shown takes the whole pass.
		if (gs.HandleBroadcast())
		{
			return;
		}
		
		if (gs.errorPending != string.Empty &&
			options.isQuiting == false)
		{
			// avoid these error that has to do with established modes - which we auto-try
			if (gs.errorPending.StartsWith("Error connecting to Quintet server.") && ctgNet.networkSystem == ctgNetworkController.NetworkSystem.NotInitialized)
			{
				gs.errorPending = string.Empty;
				clickedJoin = false;
			}
			else if (ctgUIHelper.Message(gs.errorPending, true, "OK", string.Empty) == UIHelper.MessageResults.OK)
			{
				PlayButtonPress();
				gs.errorPending = string.Empty;
				clickedJoin = false;
				webAPIOverTimeLeft = 0f;

				// After OK, a web API scenario being set up in the ship picker sends the player
				// back to the game type picker.
				if (currentSelectedGameType != null)
				{
					if (currentSelectedGameType.map != null)
					{
						if (currentSelectedGameType.map.useWebAPI)
						{
							if (menuState == MenuState.PickShipType)
							{
								SwitchToPickGameType();
							}
						}
					}
				}
			}
			// The pass ends while an error is pending, and also on the pass where it is dismissed.
			return;
		}

		// Each flag below shows its own prompt and skips all other drawing; only the first set
		// flag in this order is visible.
		if (this.showNeedsUpgrade)
		{
			DrawNeedUpgrade();
			return;
		}
		
		if (this.showNeedsAccount)
		{
			DrawNeedAccount();
			return;
		}
		
		if (this.showNoTrio)
		{
			DrawNoTrio();
			return;
		}
		
		if (this.showNoScenario)
		{
			DrawNoScenario();
			return;
		}
		
		if (this.showShipNameMinimum)
		{
			DrawShipNameMinimum();
			return;
		}
		
		if (ctgGlobal.waitingForAppStore)
		{
			ctgUIHelper.Message("Please wait...", true);
			return;
		}

		// Unlike the prompts above, the joining message and the name messages below only hold back
		// DrawMainMenu; the header, footer, user list and news still draw.
		if (joining)
		{
			UIHelper.MessageResults messageResult = ctgUIHelper.Message(joiningPhrase + "...", true);
			drawMore = false;
		}

		if (showNameInUse)
		{
			// These reset tempPasswordStatus and clickedJoin on every pass while the message is
			// up, not just once.
			tempPasswordStatus = 0;
			clickedJoin = false;
			UIHelper.MessageResults results = ctgUIHelper.Message(ctgUIHelper.mediumHeading, "The name '" + playerName + "' is already being used.", true, "OK", string.Empty);
			if (results == UIHelper.MessageResults.OK) 
			{
				showNameInUse = false;
			}
			drawMore = false;
		}
		
		if (showNameUnavailable)
		{
			tempPasswordStatus = 0;
			clickedJoin = false;
			UIHelper.MessageResults results = ctgUIHelper.Message(ctgUIHelper.mediumHeading, "The name '" + playerName + "' is unavailable.", true, "OK", string.Empty);
			if (results == UIHelper.MessageResults.OK) 
			{
				showNameUnavailable = false;
			}
			drawMore = false;
		}

		if (showShipNameInUse)
		{
			tempPasswordStatus = 0;
			clickedJoin = false;
			UIHelper.MessageResults results = ctgUIHelper.Message(ctgUIHelper.mediumHeading, "The ship name '" + this.shipName + "' is already being used.", true, "OK", string.Empty);
			if (results == UIHelper.MessageResults.OK) 
			{
				showShipNameInUse = false;
			}
			drawMore = false;
		}
		
		if (showShipNameUnavailable)
		{
			tempPasswordStatus = 0;
			clickedJoin = false;
			UIHelper.MessageResults results = ctgUIHelper.Message(ctgUIHelper.mediumHeading, "The ship name '" + this.shipName + "' is unavailable.", true, "OK", string.Empty);
			if (results == UIHelper.MessageResults.OK) 
			{
				showShipNameUnavailable = false;
			}
			drawMore = false;
		}

		DrawTopOfScreen();
		DrawFooter();
		
		// Option buttons and the main menu draw only when Overlay returns false.
		if (Overlay() == false)
		{
			DrawOptionbuttons();

			if (drawMore)
			{
				DrawMainMenu();
			}
		}	
		
		DrawUserList();
		DrawNews();
		
		// Popup windows are drawn after the base panels so they appear on top.
		if (drawingCredits)
		{
			DrawCredits();
		}
		
		if (drawingNetworkSettings)
		{
			DrawNetworkSettings();
		}
		
		if (drawingLogin || drawingSignup || drawingExtraLogin)
		{
			DrawLoginScreen();
		}
		
		if (drawingHelp)
		{
			DrawHelp();
		}
		
		base.OnGUI();
	}

	/// <summary>
	/// Clears the saved login and ship name, the local fields and the session, returns to Begin and
	/// disconnects; Update's offline countdown then reconnects without a login.
	/// </summary>
	private void Logout()
	{
		PlayerPrefs.SetString("txtLogin", string.Empty);
		PlayerPrefs.SetString("shipName", string.Empty);
		this.shipName = string.Empty;
		this.txtLogin = string.Empty;
		this.txtEmail = string.Empty;
		this.txtPassword = string.Empty;
		options.logoutRequested = false;
		gs.Logout();
		menuState = MenuState.Begin;
		HideAllSampler();
		gs.chatData = string.Empty;
		chat.ClearMessages();
		ctgNetworkController.Disconnect();
	}
	
	/// <summary>
	/// Draws a centred label at the bottom edge and is skipped when a news image exists or on iOS.
	/// The tween gives the box height, and the top is Screen.height minus that height, so the label
	/// grows upward from the bottom edge as the height changes.
	/// </summary>
	private void DrawURL()
	{
		if (version.HasNewsImage())
			return;
		
		if (ctgGlobalVariables.IsIOS())
			return;
		
		float boxWidth = 300f * xScale;
		float boxHeight = urlTween.Float(3f, 2f, 0f, 60f * yScale);
		Rect myRect = new Rect(Screen.width / 2 - boxWidth / 2f, Screen.height - boxHeight, boxWidth, boxHeight);
		GUILayout.BeginArea(myRect);
		string html = "<color=#666666>www.</color>spacegame.example";

		ctgUIHelper.GUILayoutLabel(html, ctgUIHelper.normalTextCentered);
		GUILayout.EndArea();
	}
	
	#endregion
}

/*
 * Holds one game-mode or scenario definition read from a JSON dictionary and runs that mode's
 * rules while a match is in progress. ParseJson or ParseCustomScenario fill the settings,
 * objective flags, team lists, map and object lists. Initialize binds the scene singletons and
 * resets counters. Update is then called every frame: it runs GameStartup, ticks the timers in
 * HandleUpdate, runs PeriodicUpdate on a fixed interval and checks for game over. The master
 * client spawns objects through the ParseObject overloads and decides when the game ends, while
 * other clients copy timers and flags from room properties. OnGUI builds the on-screen status from
 * GameStatus and GameScore.
 */
using System;
using System.Collections.Generic;
using System.Text;

using UnityEngine;


public class ctgGameType
{
	//
	// User Settings
	//

	public string id = string.Empty;
	/// <summary>
	/// Raw JSON text last passed to ParseCustomScenario; ParseJson does not set it.
	/// </summary>
	public string customJSON = string.Empty;
	public string pendingCustomJSON = string.Empty;
	public string category = string.Empty;
	public string gameName = string.Empty;
	public string gameDescription = string.Empty;
	public string shortDescription = string.Empty;
	public string roomName = string.Empty;
	public string successDescription = string.Empty;
	/// <summary>
	/// Pipe-separated list of game type ids; GetPlaylistGameType splits it and looks up the entry
	/// at a given index.
	/// </summary>
	public string idlist = string.Empty;

	/// <summary>
	/// Countdown in seconds to the next spontaneous event. Only the master ticks it, and only when
	/// spontaneousEvents is set. HandleUpdate clamps it to at most 300. It starts at 60 here, is
	/// rerolled to 45–90 s when it runs out, and SpontaneousEvent then sets it to 240–359 s.
	/// </summary>
	private float spontaneousEventTimeLeft = 60;
	public bool spontaneousEvents;
	/// <summary>
	/// ParseJson replaces a missing or zero value with 1; a map built from "locations" forces it to
	/// 2.5.
	/// </summary>
	public float maxWarpDistance = 1.5f;

	/// <summary>
	/// Seconds between PeriodicUpdate runs. Each run also adds this amount to the timeWithout*
	/// counters, so those counters grow in steps of one interval, not by frame time.
	/// </summary>
	public float periodicUpdate = 1f;

	/// <summary>
	/// Overwritten from the UI helper on every OnGUI call and used to scale the HUD rectangle.
	/// </summary>
	public float xScale = 1f;
	public float yScale = 1f;

	/// <summary>
	/// When true, HandleUpdate counts respawnTimeLeft down and OnGUI shows the respawn message
	/// while it is above zero.
	/// </summary>
	public bool respawn = true;
	private float respawnTime = 5.0f;
	
	/// <summary>
	/// Read from the global variable "teamName" in Initialize; used to find this client's team
	/// entry for stats and mission reports.
	/// </summary>
	public string teamName = string.Empty;

	public string collectibleName = string.Empty;
	/// <summary>
	/// Faction index of the local player; -1 means none. GameScore shows the per-faction table only
	/// when this is zero or more.
	/// </summary>
	public int currentFaction = -1;
	public string localShipResource = string.Empty;
	public string localShipName = string.Empty;

	/// <summary>
	/// Result string passed to the network layer by SetGameOver. Reset sets it back to
	/// defaultGameStatus; ParseData, HandleUpdate and PeriodicUpdate overwrite it with "Score",
	/// "Failure", "Success", "Success-0" or "Success-1".
	/// </summary>
	public string finalGameStatus = "Success";
	/// <summary>
	/// Taken from the JSON "defaultGameStatus" key when that key is non-empty, otherwise "Success".
	/// </summary>
	private string defaultGameStatus = "Success";

	public string loginHeading = string.Empty;

	/// <summary>
	/// PeriodicUpdate spawns the updateObjects list on every run where the counted AI enemies are
	/// below this number. A parsed value of 0 becomes 4, but only when an updateObjects list
	/// exists.
	/// </summary>
	private int updateObjectsIfUnder = 4;

	public string attachEffect = string.Empty;
	public Color ambientLight = new Color(0.4f, 0.4f, 0.4f, 1.0f);

	//
	// Incoming externally through sceneData
	//
	public int lobbyType;
	/// <summary>
	/// Set from JSON, or to "race" by team setups 0 and 1 in ParseCustomTeamSetup.
	/// </summary>
	public string teamType = string.Empty;
	/// <summary>
	/// Set from JSON, or by ParseCustomTeamSetup: "openspace" for setup 0 and "basic" for setup 1.
	/// </summary>
	public string raceBehavior = string.Empty;
	public string cluster = string.Empty;
	public string captainHelp = string.Empty;
	public string startupAction = string.Empty;
	public string customActionInfoText = string.Empty;
	public string customActionButtonText = string.Empty;
	
	/// <summary>
	/// Lower-cased, pipe-separated objective keywords from JSON; split into objectiveList during
	/// parsing.
	/// </summary>
	private string objectives = string.Empty;
	/// <summary>
	/// Preset team layout; -1 means none. ParseCustomTeamSetup recognises 0, 1, 20 and 40.
	/// </summary>
	public int teamSetup = -1;

	//
	// Internal Variables
	//
	private bool initialized = false;
	/// <summary>
	/// Set only by SetGameOver on the master. Once true, HandleUpdate returns at once and OnGUI
	/// stops after drawing the HUD.
	/// </summary>
	private bool gameOver = false;
	/// <summary>
	/// The scene objects below are looked up again on every Initialize call, so they are null until
	/// the first Initialize.
	/// </summary>
	private ctgGlobalVariables ctgGlobal = null;
	public UIHelper ctgUIHelper = null;
	private ShipConsole shipConsole = null;
	private ctgNetworkController ctgNet = null;
	private ctgNetworkProperties ctgNetProp = null;
	private ctgGameService gs = null;
	private ctgClientController clientController = null;
	private ctgOptions options = null;
	private ctgVersion version = null;

	/// <summary>
	/// Integer "status" value copied from JSON; the class does not read it otherwise.
	/// </summary>
	public int status;

	/// <summary>
	/// Seconds left before respawn. StartRespawn sets it to respawnTime, HandleUpdate counts it
	/// down, and HandleMyTeamDeath zeroes it when forcing a warp home.
	/// </summary>
	private float respawnTimeLeft = 0f;
	/// <summary>
	/// These four are copied from this client's team entry every frame while connected, so values
	/// set here directly are overwritten.
	/// </summary>
	public int playerKills = 0;
	public int aiKills = 0;
	public int deaths = 0;
	public int points = 0;
	/// <summary>
	/// Fader used for blinking: the "waiting" lines in GameStatus show only while its alpha is at
	/// least 0.6, and a blank line is shown otherwise.
	/// </summary>
	private ctgFadeInOut infoBlink = new ctgFadeInOut(1f, 0.3f);

	/// <summary>
	/// Set to 10 by the "collectible10" objective. When it is above zero, the master ends the game
	/// once any team's points reach it.
	/// </summary>
	private int collectiblesToWin = 0;
	/// <summary>
	/// Set by GameStartup on the master, and on clients copied from the "gameInitialized" room
	/// property. Most PeriodicUpdate loss checks wait for this flag and startupObjectsCreated.
	/// </summary>
	public bool gameInitialized = false;
	/// <summary>
	/// True once the startup objects have been spawned, or once a client sees the room property
	/// saying so. It gates the loss checks and the first "waiting" message.
	/// </summary>
	public bool startupObjectsCreated = false;
	
	/// <summary>
	/// Raw JSON value of "localShipLayout", kept without conversion.
	/// </summary>
	public object localShipLayout;

	/// <summary>
	/// Number of AI enemy objects found in the last PeriodicUpdate, not counting those whose stats
	/// name starts with "(DAT".
	/// </summary>
	protected int aiLeft = 0;
	/// <summary>
	/// Number of teams in the "teamList" room property at the last PeriodicUpdate; set to 1 when
	/// that list cannot be read.
	/// </summary>
	protected int playerShipCount = 0;
	/// <summary>
	/// Number of distinct non-negative factions among those teams, compared with minTeamsToPlay.
	/// </summary>
	private int playerFactionCount = 0;

	// 
	// Server Only
	//
	public int sceneNumber;
	public int universeSeed;
	public int asteroidSeed;

	public bool requiresUpgrade;
	public bool requiresAccount;
	public bool upgradeOnly;

	public int instanceType;
	/// <summary>
	/// Minimum ship count before startup objects are created and before the first waiting message
	/// clears.
	/// </summary>
	private int minShipsToStart = 0;
	/// <summary>
	/// While fewer ships than this are present, the countdown timer pauses and collectibles are not
	/// respawned.
	/// </summary>
	private int minShipsToPlay = 0;

	/// <summary>
	/// Minimum number of distinct factions needed to play, checked the same way as minShipsToPlay.
	/// </summary>
	private int minTeamsToPlay = 0;

	// Team Setup
	public bool useSpawnPoints = false;
	public bool useRaceColors = false;
	public bool useDistressCall = false;
	public bool useLocationDescriptions = false;


	public bool hideCaptainsConsole = false;
	public bool hideSwitches = false;

	// Team Scores
	private int[] faction_playerKills = new int[10];
	private int[] faction_aiKills = new int[10];
	private int[] faction_deaths = new int[10];
	private int[] faction_points = new int[10];

	// Scoring
	private ctgAction ctgActionController = null;


	/// <summary>
	/// Dictionary the last ParseJson or ParseCustomScenario call read from; the other parse steps
	/// all read keys from it.
	/// </summary>
	private Dictionary<string, object> gameTypeDictionary = null;

	//
	// Lists
	//
	private float dummy_float = 0f;
	private long dummy_Int64 = 0;
	private double dummy_Double = 0.0;
	private float dummy_Single = 0.0f;

	/// <summary>
	/// Objective keywords after splitting; an empty objectives string gives one empty entry that
	/// matches no objective.
	/// </summary>
	private string[] objectiveList;
	// Scenario Lists
	private List<object> startupObjects;
	private List<object> updateObjects;
	private List<object> collectibleObjects;
	private List<object> teamList;
	private List<object> sceneObjects;
	/// <summary>
	/// Running number per alien tier, used to name spawned aliens. Indices 0–7 match Solo through
	/// Mothership in ParseObject. Each spawn takes the current value and then increments it, so the
	/// first Solo gets counter 1 and the next gets 2. Reset sets them all back to 1.
	/// </summary>
	private int[] levelCounters = new int[] { 1, 1, 1, 1, 1, 1, 1, 1, 1, 1 };	// 10 of them for anything

	// Lists Derived
	public Dictionary<string, string> actionList = null;
	public ctgMap map = null;
	public ctgMissionList missionList = null;

	/// <summary>
	/// Number of entries in teamNameList and teamColorList; a faction number is an index into both
	/// arrays.
	/// </summary>
	public int numberOfTeams = 0;
	public string[] teamNameList;
	public string[] teamColorList;

	// Specific Scenario Handling
	// Transport
	private GameObject[] transportShips = null;
	public bool transportAD = false;
	public bool transportMustSurvive = false;
	public bool spaceStationMustSurvive = false;
	/// <summary>
	/// Object name given to spawned transports; in transportAD games ParseData compares message
	/// senders with it.
	/// </summary>
	private string transportShipName = "Transport-Ship";

	/// <summary>
	/// Counts seconds of periodic checks in which no transport was found. It is not reset when a
	/// transport reappears, so misses add up. Once it reaches timeWithoutTransportMax (5), the
	/// master ends the game.
	/// </summary>
	private float timeWithoutTransport = 0.0f;
	private float timeWithoutTransportMax = 5.0f;

	// Alien Transport
	private GameObject alienTransportShip = null;
	public bool transportMustDie = false;
	/// <summary>
	/// Name given to the spawned alien transport; lookups and ParseData match it as a prefix.
	/// </summary>
	private string alienTransportName = "Transport-1";

	private float timeWithoutAlienTransport = 0.0f;
	private float timeWithoutAlienTransportMax = 5.0f;

	private float timeWithoutStation = 0.0f;
	private float timeWithoutStationMax = 5.0f;


	// Super Weapon
	private GameObject superWeapon = null;
	private bool superWeaponHasFired = false;
	public bool superWeaponMustDie = false;
	private string superWeaponName = "Super Weapon";

	private float timeWithoutSuperWeapon = 0.0f;
	private float timeWithoutSuperWeaponMax = 5.0f;
	

	// Reactor
	public static string reactorName = "Narucki Reactor";
	private GameObject reactor = null;
	public bool reactorMustDie = false;

	private float timeWithoutReactor = 0.0f;
	private float timeWithoutReactorMax = 5.0f;

	/// <summary>
	/// Countdown until the super weapon fires. Its maximum is 900 unless JSON "superWeaponFireTime"
	/// overrides it. The master fires the weapon once, when this reaches exactly zero and the
	/// weapon still exists.
	/// </summary>
	private float superWeaponTimeLeft = 0f;
	private float superWeaponTimeLeftMax = 900f;

	// Collectibles
	GameObject[] collectibleList = null;
	
	
	//
	// Game Types
	//
	public bool noAILeftMeansGameOver = false;
	public bool forcePVP = false;
	public bool localPlayerDiesMeansFailure = false;
	public bool useScore = false;
	public bool useCTF = false;
	// SET GAME TIME
	public bool useCountDownTimer = false;
	public int lengthInSeconds;
	/// <summary>
	/// Length of the pre-game countdown. Startup objects are created when the countdown reaches
	/// zero, and the main timer starts only after that.
	/// </summary>
	public float preLengthInSeconds;
	public float preLengthInSecondsLeft;
	/// <summary>
	/// Extra seconds added after the main timer or the super weapon timer hits zero; the countdown
	/// game ends only when both timeLeft and overtime are zero.
	/// </summary>
	public int overTimeInSeconds;
	private float overTimeInSecondsLeft;
	/// <summary>
	/// Seconds left on the main countdown. The master publishes it and clients overwrite their copy
	/// from the room property on each PeriodicUpdate.
	/// </summary>
	public float timeLeft;

	//
	// Map Based
	//
	public bool useMap = false;
	public bool useServerInstance = false;

	//
	// Coordinates Mode
	//
	public bool useCoordsMode = false;
	
	//
	// Internal Temp
	//
	public float spawnDistance;
	/// <summary>
	/// HUD text with newlines turned into &lt;br&gt;, pushed into the UI builder's scenario div
	/// every OnGUI call.
	/// </summary>
	public string htmlLabel = string.Empty;
	/// <summary>
	/// Master-only countdowns. They start at zero, so the first master frame runs Every5Seconds and
	/// Every10Seconds at once.
	/// </summary>
	private float every10SecondsLeft = 0f;
    private float every5SecondsLeft = 0f;
	/// <summary>
	/// Starts at zero, so the first HandleUpdate that gets past the lobby and game-over checks runs
	/// PeriodicUpdate at once.
	/// </summary>
	private float periodicUpdateTimeLeft = 0.0f;



	//
	// PUBLIC CLASS FUNCTIONS
	//

	public ctgGameType ()
	{
	}

	/// <summary>
	/// Builds a game type straight from an already-decoded JSON dictionary.
	/// </summary>
	public ctgGameType (Dictionary<string, object> dict)
	{
		ParseJson (dict);
	}

	//
	// PARSE TO GAMETYPE
	//

	public static bool GetBool(Dictionary<string, object> dict, string key, bool defaultIfNotFound) {

		// A missing key, or a value that is not a boxed bool (for example the string "true"),
		// returns the default; a null dictionary is caught the same way.
		try {
			if (!dict.ContainsKey(key)) {
				return defaultIfNotFound;
			}
			return ((bool)dict[key]);
		} catch {
			return defaultIfNotFound;
		}
	}
	
	/// <summary>
	/// A missing key throws and is caught, returning an empty string; a non-string value does the
	/// same. A key that is present with a JSON null value casts to null and returns null, not an
	/// empty string.
	/// </summary>
	public static string GetString(Dictionary<string, object> dict, string key)
	{
		try
		{
			return ((string)dict[key]);
		}
		catch
		{
			return string.Empty;
		}
	}

	/// <summary>
	/// Only a boxed long unboxes here, so JSON doubles such as 3.0 and boxed ints fall back to the
	/// default. A long outside the int range makes Convert.ToInt32 throw, so 5000000000 also
	/// returns the default.
	/// </summary>
	public static int GetInt(Dictionary<string, object> dict, string key, int defaultIfNotFound)
	{

		try
		{
			long l = ((long)dict[key]);
			return Convert.ToInt32(l);
		}
		catch
		{
			return defaultIfNotFound;
		}
	}

	/// <summary>
	/// Same as the three-argument overload with a default of 0; most settings are read through this
	/// one, so a missing integer key reads as 0.
	/// </summary>
	public static int GetInt(Dictionary<string, object> dict, string key)
	{

		try
		{
			long l = ((long)dict[key]);
			return Convert.ToInt32(l);
		}
		catch
		{
			return 0;
		}
	}
	/// <summary>
	/// Same as the three-argument overload with a default of 0.
	/// </summary>
	public static float GetFloat(Dictionary<string, object> dict, string key)
	{
		return GetFloat(dict, key, 0f);
	}
	
	/// <summary>
	/// Chooses the conversion from the value's runtime type: a long goes through GetInt, a double
	/// is narrowed to float, and anything else is unboxed as float. So 3 becomes 3f and 2.5 becomes
	/// 2.5f, while a string or bool falls to the catch and returns the default. A long outside the
	/// int range becomes 0 through GetInt, not the default.
	/// </summary>
	public static float GetFloat(Dictionary<string, object> dict, string key, float defaultValue)
	{
		try
		{
			float f = defaultValue;
			if (!dict.ContainsKey(key))
			{
				return f;
			}

			Type t = dict[key].GetType();
			if (t == typeof(long))
			{
				f = GetInt(dict, key);
			}
			else if (t == typeof(double))
			{
				double d = (double)dict[key];
				f = Convert.ToSingle(d);
			}
			else
			{
				f = (float)dict[key];
			}

			return f;
		}
		catch
		{
			return defaultValue;
		}
	}

	/// <summary>
	/// Returns the raw value, or null when the key is missing.
	/// </summary>
	public static object GetObject(Dictionary<string, object> dict, string key)
	{
		try
		{
			if (!dict.ContainsKey(key))
			{
				return null;
			}

			object obj = dict[key];

			return obj;
		}
		catch
		{
			return null;
		}
	}

	/// <summary>
	/// Converts the value with the global JSON helper; a missing key or a failed conversion gives
	/// null, so callers must check for null.
	/// </summary>
	public static List<object> GetList(Dictionary<string, object> dict, string key)
	{
		try
		{
			if (!dict.ContainsKey(key))
			{
				return null;
			}

			List<object> list = ctgGlobalVariables.GetListFromJsonObject(dict[key]);

			return list;
		}
		catch
		{
			return null;
		}
	}

	/// <summary>
	/// Like GetList but for a nested object; a missing key or a failed conversion gives null.
	/// </summary>
	public static Dictionary<string, object> GetDictionary(Dictionary<string, object> dict, string key)
	{
		try
		{
			if (!dict.ContainsKey(key))
			{
				return null;
			}

			Dictionary<string, object> d = ctgGlobalVariables.GetDictionaryFromJsonObject(dict[key]);

			return d;
		}
		catch
		{
			return null;
		}
	}

	/// <summary>
	/// Builds a help preference key from the game name and console. For example, game "Deep Space"
	/// with console "Helm" gives "help_deep_space-helm".
	/// </summary>
	public string GameTypeHelpPref(string consoleName)
	{
		string pref = gameName.ToLower().Replace(" ", "_");
		string s = "help_" + pref + "-" + consoleName.ToLower();

		return s;
	}

	
	//
	// REQUESTED OBJECT CREATION
	//

	public static int GetFactionByRace(string shipType)
	{
		// Checks prefixes in order; both "Ship-" and "White-" map to Human, and any other prefix
		// returns 0.
		if (shipType.StartsWith("Ship-"))	{ return (int)ctgFaction.Faction.Human; }
		if (shipType.StartsWith("White-"))	{ return (int)ctgFaction.Faction.Human; }
		if (shipType.StartsWith("Yellow-"))	{ return (int)ctgFaction.Faction.Zurna; }
		if (shipType.StartsWith("Red-"))	{ return (int)ctgFaction.Faction.Davul; }
		if (shipType.StartsWith("Green-"))	{ return (int)ctgFaction.Faction.Santoor; }
		if (shipType.StartsWith("Blue-"))	{ return (int)ctgFaction.Faction.Udu; }
		
		return 0;
	}
	

	//
	// TEAMS SCRIPT FUNCTIONS
	//
	public int FindTeamNum (string teamName)
	{
		// Empty, "None" and "Neutral" all mean no team and return -1.
		if (teamName == string.Empty)
		{
			return -1;
		}

		if (teamName == "None")
		{
			return -1;
		}

		if (teamName == "Neutral")
		{
			return -1;
		}

		// Converts the name to its color form and from that to its race form, so a list of race
		// names can match a color name and the reverse, using ctgMap's mapping.
		string firstWord = ctgMap.ColorNameForRace(teamName);
		string lastWord = ctgMap.RaceNameForColor(firstWord);

		// teamNameList must already be filled by a teams list or a preset. The lowest index that
		// matches any of the three forms wins.
		for (int i=0; i < teamNameList.Length; i++)
		{
			string tn = teamNameList[i];
			if (teamName == tn)
			{
				return i;
			}
			
			if (firstWord == tn)
			{
				return i;
			}
			
			if (lastWord == tn)
			{
				return i;
			}
		}
		
		return -1;
	}

	/// <summary>
	/// Applies a preset team layout chosen by teamSetup. Setups 0 and 1 build five race teams with
	/// race colors and differ only in raceBehavior, and setup 20 builds two fixed teams. Every
	/// value sets forcePVP true except 40, which sets it false and leaves the team arrays alone.
	/// Any other value also leaves the arrays alone.
	/// </summary>
	public void ParseCustomTeamSetup() {
		forcePVP = true;
		if (teamSetup == 0 || teamSetup == 1) {
			numberOfTeams = 5;
			teamNameList = new string[numberOfTeams];
			teamColorList = new string[numberOfTeams];

			teamNameList[0] = "Human";
			teamColorList[0] = "#cccccc";
			
			teamNameList[1] = "Zurna";
			teamColorList[1] = "#aaaa00";
			
			teamNameList[2] = "Davul";
			teamColorList[2] = "#aa0000";
			
			teamNameList[3] = "Santoor";
			teamColorList[3] = "#00aa00";
			
			teamNameList[4] = "Udu";
			teamColorList[4] = "#0055aa";

			if (teamSetup == 0) {
				raceBehavior = "openspace";
			} else if (teamSetup == 1) {
				raceBehavior = "basic";
			}
			teamType = "race";
			useRaceColors = true;
		} else if (teamSetup == 20) {
			numberOfTeams = 2;	// Always Have Two Teams
			teamNameList = new string[numberOfTeams];
			teamColorList = new string[numberOfTeams];
			
			teamNameList[0] = "Red";
			teamColorList[0] = "#aa0000";
			
			teamNameList[1] = "Blue";
			teamColorList[1] = "#00cfff";
		} else if (teamSetup == 40) {
			forcePVP = false;
		}
	}

	/// <summary>
	/// Lighter parse used for custom scenarios: only id, name, description, lobby type, team setup,
	/// actions and locations are read. Unlike ParseJson, the room name is always the version prefix
	/// plus the id, and a map is always built from "locations" with a warp distance of 2.5.
	/// </summary>
	public void ParseCustomScenario (string jsonString)
	{

		if (version == null) {
			version = ctgVersion.GetSceneVersion ();
		}
		customJSON = jsonString;
		gameTypeDictionary = ctgGlobalVariables.GetDictionaryFromJson (jsonString);
						
		id = GetString(gameTypeDictionary, "id");
		gameName = GetString(gameTypeDictionary, "name");
		gameDescription = GetString(gameTypeDictionary, "description");

		// Always adds the prefix, so an id that already carries it would get it twice.
		roomName = version.RoomPrefix() + id;
		
		lobbyType = GetInt(gameTypeDictionary, "lobbyType");
		
		teamSetup = GetInt(gameTypeDictionary, "teamSetup");
		ParseCustomTeamSetup();
		
		// This is how scenarios work
		Dictionary<string, object> dict = gameTypeDictionary;
		ParseIncomingActionList(dict);

		List<object> locations = GetList(gameTypeDictionary, "locations");

		maxWarpDistance = 2.5f;
		useMap = true;
		// Builds the map from "locations" whether or not the key exists.
		map = new ctgMap(roomName, locations);
		if (map.hasLocationTitles) {
			useLocationDescriptions = true;
		}
	}

	/// <summary>
	/// Decodes the JSON text and hands the dictionary to the dictionary overload.
	/// </summary>
	public void ParseJson (string jsonString)
	{
		gameTypeDictionary = ctgGlobalVariables.GetDictionaryFromJson (jsonString);

		ParseJson(gameTypeDictionary);
	}

	/// <summary>
	/// Full parse. Fields are read in a fixed order because later steps depend on earlier ones: the
	/// room name needs the id and version, the objective texts need gameName, collectibleName and
	/// sceneNumber, and the team preset must override any teams list. numberOfTeams is zeroed
	/// first, so teams come only from "teams" or a preset.
	/// </summary>
	public void ParseJson (Dictionary<string, object> dict)
	{
		if (version == null) {
			version = ctgVersion.GetSceneVersion ();
		}
		gameTypeDictionary = dict;
		numberOfTeams = 0;
		
		id = GetString (gameTypeDictionary, "id");
		category = GetString (gameTypeDictionary, "category");
		gameName = GetString (gameTypeDictionary, "name");
		gameDescription = GetString (gameTypeDictionary, "description");
		shortDescription = GetString (gameTypeDictionary, "shortdescription");
		lobbyType = GetInt (gameTypeDictionary, "lobbyType");
		instanceType = GetInt (gameTypeDictionary, "instanceType");
		roomName = GetString (gameTypeDictionary, "roomName");
		
		// Falls back to the id, then adds the version prefix once. With prefix P and id "arena"
		// the room becomes "Parena", and a name that already starts with P is kept as it is.
		if (roomName == string.Empty) { roomName = id; }
		
		if (!roomName.StartsWith(version.RoomPrefix())) {
			roomName = version.RoomPrefix() + roomName;
		}

		status = GetInt(gameTypeDictionary, "status");

		// Reset later copies this into finalGameStatus, which replaces any "Score" status the
		// objective loop sets below.
		defaultGameStatus = "Success";
		string tempDefaultGameStatus = GetString (gameTypeDictionary, "defaultGameStatus");
		if (tempDefaultGameStatus != string.Empty) {
			defaultGameStatus = tempDefaultGameStatus;
		}
		
		// Read through GetInt, so a fractional JSON number here gives 0 and no countdown.
		lengthInSeconds = GetInt(gameTypeDictionary, "lengthInSeconds");
		if (lengthInSeconds > 0)
		{
			useCountDownTimer = true;
		}
		// The pre-game countdown starts full, and Reset refills it from this value again.
		preLengthInSeconds = GetInt(gameTypeDictionary, "preLengthInSeconds");
		preLengthInSecondsLeft = preLengthInSeconds;

		minShipsToStart = GetInt(gameTypeDictionary, "minShipsToStart");
		minShipsToPlay = GetInt(gameTypeDictionary, "minShipsToPlay");
		minTeamsToPlay = GetInt(gameTypeDictionary, "minTeamsToPlay");

		overTimeInSeconds = GetInt(gameTypeDictionary, "overTimeInSeconds");

		forcePVP = GetBool (gameTypeDictionary, "forcePVP", false);
		
		idlist = GetString(gameTypeDictionary, "idlist");
		
		collectibleName = GetString (gameTypeDictionary, "collectibleName");
		
		// Objective keywords are compared in lower case, so "DontDie" and "dontdie" are treated
		// alike.
		objectives = GetString(gameTypeDictionary, "objectives").ToLower();
		objectiveList = objectives.Split(new []{'|'});
		successDescription = string.Empty;
		raceBehavior = GetString(gameTypeDictionary, "raceBehavior");

		requiresUpgrade = GetBool(gameTypeDictionary, "requiresUpgrade", false);
		requiresAccount = GetBool(gameTypeDictionary, "requiresAccount", false);
		upgradeOnly = GetBool(gameTypeDictionary, "upgradeOnly", false);

		sceneNumber = GetInt(gameTypeDictionary, "sceneNumber");
		universeSeed = GetInt(gameTypeDictionary, "universeSeed");
		asteroidSeed = GetInt(gameTypeDictionary, "asteroidSeed");
		useMap = GetBool(gameTypeDictionary, "useMap", false);
		useServerInstance = GetBool(gameTypeDictionary, "useServerInstance", false);

		// Team Setup
		useRaceColors = GetBool(gameTypeDictionary, "useRaceColors", false);
		useDistressCall = GetBool(gameTypeDictionary, "useDistressCall", false);
		useLocationDescriptions= GetBool(gameTypeDictionary, "useLocationDescriptions", false);
		loginHeading = GetString(gameTypeDictionary, "loginHeading");
		
		// Captain Settings
		hideCaptainsConsole = GetBool(gameTypeDictionary, "hideCaptainsConsole", false);
		hideSwitches = GetBool(gameTypeDictionary, "hideSwitches", false);

		// Ship Settings
		useCoordsMode = GetBool(gameTypeDictionary, "useCoordsMode", false);
		attachEffect = GetString(gameTypeDictionary, "attachEffect");
		useSpawnPoints = GetBool(gameTypeDictionary, "useSpawnPoints", false);		

		localShipResource = GetString(gameTypeDictionary, "localShipResource");
		localShipName = GetString (gameTypeDictionary, "localShipName");
		
		localShipLayout = GetObject(gameTypeDictionary, "localShipLayout");

		// Read as a float, with 0 when the key is missing.
		spawnDistance = GetFloat(gameTypeDictionary, "spawnDistance");
		spontaneousEvents = GetBool(gameTypeDictionary, "spontaneousEvents", false);

		// Surrounding whitespace is trimmed; the cluster is also lower-cased.
		captainHelp = GetString (gameTypeDictionary, "captainHelp").Trim ();
		cluster = GetString (gameTypeDictionary, "cluster").Trim ().ToLower ();
		
		// A missing key reads as 0, which becomes 1.
		maxWarpDistance = GetFloat(gameTypeDictionary, "maxWarpDistance");
		if (maxWarpDistance == 0f) {
			maxWarpDistance = 1f;
		}
		teamType = GetString (gameTypeDictionary, "teamType");
		
		// Map sources in order of priority: a "map" string, then "mapData", which replaces a map
		// built from the string. "locations" is used only when neither of the first two is
		// present, and it also forces useMap on and the warp distance to 2.5.
		string mapArray = GetString(gameTypeDictionary, "map");
		if (mapArray != string.Empty)
		{
			map = new ctgMap(roomName, mapArray);
		}
		object mapData = GetObject(gameTypeDictionary, "mapData");
		if (mapData != null)
		{
			ctgServer.Logger.Log(GetType().ToString(), "Found Map Data");
			map = new ctgMap(roomName, ctgGlobalVariables.GetDictionaryFromJsonObject(mapData));
		}
		if (mapArray == string.Empty && mapData == null)
		{
			List<object> locations = GetList(gameTypeDictionary, "locations");
			if (locations != null && locations.Count > 0)
			{
				maxWarpDistance = 2.5f;
				useMap = true;
				map = new ctgMap(roomName, locations);
				if (map.hasLocationTitles) {
					useLocationDescriptions = true;
				}
			}
		}
		// These two need to be together
		string missionArray = GetString(gameTypeDictionary, "missionList");
		// The mission list exists only when "missionList" is a non-empty string; ParseData and
		// PeriodicUpdate treat a non-null list as mission mode.
		if (missionArray != string.Empty)
		{
			missionList = new ctgMissionList(missionArray);
		}
		

		// Each keyword sets its flag and appends a sentence to successDescription, so several
		// objectives concatenate. For example, "dontdie|allai" gives "Don't get your ship
		// destroyed. Destroy all enemy ships. ". Unknown keywords are ignored.
		for (int i = 0; i < objectiveList.Length; i++) {
			string obj = objectiveList[i];
			if (obj == "war") {
				// The "war" text depends on whether the game name contains "assault" in any letter
				// case.
				if (gameName.ToLower().Contains("assault")) {
					successDescription = successDescription + "Destroy all enemy Bases and Outposts without losing all of yours.";
				} else {
					successDescription = successDescription + "Control all of the ancient artifacts.";
				}
			} else if (obj == "dontdie") {
				localPlayerDiesMeansFailure = true;	
				successDescription = successDescription + "Don't get your ship destroyed. ";
			} else if (obj == "allai") {
				noAILeftMeansGameOver = true;
				successDescription = successDescription + "Destroy all enemy ships. ";
			} else if (obj == "transport") {
				transportMustSurvive = true;
				successDescription = successDescription + "The transport ship must survive. ";
			} else if (obj == "transportdie") {
				transportMustDie = true;
				successDescription = successDescription + "Destroy alien transport before it can warp. ";
			} else if (obj == "transportad") {
				transportAD = true;
				successDescription = successDescription + "Offense must destroy the transport. Defense must protect.";
			} else if (obj == "collectible10") {
				collectiblesToWin = 10;
				successDescription = successDescription + "Collect 10 " + collectibleName;
				finalGameStatus = "Score";
				useScore = true;
			} else if (obj == "score") {
				finalGameStatus = "Score";
				successDescription = successDescription + "Have the most kills with least amount of deaths. ";
				useScore = true;				
			} else if (obj == "ctf" || obj == "ctfadvanced") {
				finalGameStatus = "Score";
				successDescription = successDescription + "Capture the flag and bring it back to your base. ";
				useScore = true;				
				useCTF = true;
			} else if (obj == "time") {
				finalGameStatus = "Score";
				successDescription = successDescription + "Spend the most time inside the object. ";
				useScore = true;				
			} else if (obj == "superweapon") {
				successDescription = successDescription + "Destory the weapon before it fires. ";
				superWeaponMustDie = true;
			} else if (obj == "reactordie") {
				successDescription = successDescription + "Destory the " + reactorName + ".";
				reactorMustDie = true;
			} else if (obj == "station") {
				// Scene 0 is described as a Space Station; every other scene number is described
				// as an Outpost.
				if (sceneNumber == 0) {
					successDescription = successDescription + "The Space Station must survive. ";
				} else {
					successDescription = successDescription + "The Outpost must survive. ";
				}
				spaceStationMustSurvive = true;
			}
		}
		
		// Read before the lists so the default of 4 below can depend on whether updateObjects
		// exists.
		updateObjectsIfUnder = GetInt(gameTypeDictionary, "updateObjectsIfUnder");
		
		//	These are a list of Dictionaries
		startupObjects = GetList(gameTypeDictionary, "startupObjects");
		sceneObjects = GetList(gameTypeDictionary, "sceneObjects");
		updateObjects = GetList(gameTypeDictionary, "updateObjects");
		collectibleObjects = GetList(gameTypeDictionary, "collectibleObjects");
		
		teamList = GetList(gameTypeDictionary, "teams");

		// A non-zero "superWeaponFireTime" replaces both the maximum and the current countdown; 0
		// keeps the default of 900 seconds.
		int tempSuperWeaponFireTime = GetInt(gameTypeDictionary, "superWeaponFireTime");
		if (tempSuperWeaponFireTime != 0) {
			superWeaponTimeLeftMax = tempSuperWeaponFireTime;
			superWeaponTimeLeft = tempSuperWeaponFireTime;
		}
		
		if (updateObjects != null && updateObjectsIfUnder == 0)
		{
			updateObjectsIfUnder = 4;
		}
		
		// Team order in JSON sets the faction numbers: the team at position i gets name and color
		// index i.
		if (teamList != null)
		{
			teamNameList = new string[teamList.Count];
			teamColorList = new string[teamList.Count];
			for (int i=0; i < teamList.Count; i++)
			{
				Dictionary<string, object> t = ctgGlobalVariables.GetDictionaryFromJsonObject(teamList[i]);
				
				teamNameList[i] = GetString (t, "name");
				teamColorList[i] = GetString (t, "color");
			}
			
			numberOfTeams = teamList.Count;
		}
		// The key is read with a default of -1, so a missing key keeps the current teamSetup. A
		// preset applied here replaces the arrays built from "teams".
		int newTeamSetup = GetInt(gameTypeDictionary, "teamSetup", -1);
		if (newTeamSetup != -1) {
			teamSetup = newTeamSetup;
			ParseCustomTeamSetup();
		}
		
		// This is how scenarios work
		ParseIncomingActionList(gameTypeDictionary);
		// Action id run by CreateStartupObjects when there is no map.
		startupAction = GetString (gameTypeDictionary, "startupAction");

		customActionInfoText = GetString (gameTypeDictionary, "customActionInfoText");
		customActionButtonText = GetString (gameTypeDictionary, "customActionButtonText");
	}

	/// <summary>
	/// Rebuilds the action map from scratch. Entries without an id are skipped, and a repeated id
	/// keeps the script of its last occurrence.
	/// </summary>
	private void ParseIncomingActionList(Dictionary<string, object> gameTypeDictionary) {
		actionList = new Dictionary<string, string>();
		List<object> actions = GetList (gameTypeDictionary, "actions");
		if (actions != null) {
			for (int i = 0; i < actions.Count; i++) {
				Dictionary<string, object> item = ctgGlobalVariables.GetDictionaryFromJsonObject (actions [i]);
				string key = GetString (item, "id");
				string value = GetString (item, "script");
				
				if (key == string.Empty) {
					continue;
				}
				
				if (actionList.ContainsKey (key)) {
					actionList [key] = value;
				} else {
					actionList.Add (key, value);
				}
			}
		}
	}
	
	/// <summary>
	/// Resets counters, binds the scene singletons, starts the countdown, publishes the timers when
	/// master, and calls Reset. Reset clears initialized, so the flag can only be set after Reset
	/// returns.
	/// </summary>
	public void Initialize ()
	{
		gameOver = false;
		gameInitialized = false;
		startupObjectsCreated = false;
		aiLeft = 0;
		playerKills = 0;
		aiKills = 0;
		deaths = 0;
		points = 0;
		currentFaction = -1;
		periodicUpdateTimeLeft = 0f;
		
		collectibleList = null;
		
		timeWithoutTransport = 0.0f;
		timeWithoutStation = 0.0f;
		timeWithoutSuperWeapon = 0f;
		timeWithoutAlienTransport = 0f;
		timeWithoutReactor = 0f;
		
		transportShips = null;
		alienTransportShip = null;
		
		superWeaponHasFired = false;
		superWeaponTimeLeft = superWeaponTimeLeftMax;
		
		ctgGlobal = ctgGlobalVariables.GetSceneGlobalVariables ();
		ctgNet = ctgNetworkController.GetSceneNetworkController ();
		ctgNetProp = ctgNetworkProperties.GetSceneNetworkProperties ();
		ctgUIHelper = UIHelper.GetSceneUIHelper ();
		gs		= ctgGameService.GetSceneGameService();
		clientController = ctgClientController.GetSceneClientController ();
		ctgActionController = ctgAction.GetSceneActionController ();
		options = ctgOptions.GetSceneOptions ();
		version = ctgVersion.GetSceneVersion ();
		shipConsole = ShipConsole.GetSceneShipConsole();

		// Non-countdown games leave timeLeft unchanged, but the master still publishes it below.
		if (useCountDownTimer)
		{
			timeLeft = lengthInSeconds;
		}

		// Only the master writes room properties; clients pick these values up in PeriodicUpdate.
		if (ctgNetworkController.IsMaster()) {
			ctgNetProp.SetRoomProperty ("timeLeftInSeconds", timeLeft);
			if (superWeaponMustDie) {
				ctgNetProp.SetRoomProperty ("superWeaponTimeLeft", superWeaponTimeLeft);
			}
		}
		teamName = ctgGlobal.Get ("teamName");
		
		Reset ();		

		initialized = true;
	}
	
	/// <summary>
	/// Runs Initialize only when it has not yet run.
	/// </summary>
	public void Start ()
	{
		if (!initialized)
		{
			Initialize ();
		}
	}
	
	/// <summary>
	/// Has effect only on the master: the team list is stored before the final status is sent, and
	/// only then is gameOver set. Clients never set gameOver through this method.
	/// </summary>
	public void SetGameOver ()
	{
		if (ctgNetworkController.IsMaster())
		{
			ctgServer.Logger.Log(GetType().ToString(), "SetGameOver()");

			ctgNet.SetStoredTeamList();
			
			ctgNet.SetGameOver(finalGameStatus);
			
			
			gameOver = true;
		}
	}

	/// <summary>
	/// Returns per-match state to its starting values. It clears initialized, so the next Update,
	/// Start or OnGUI call runs Initialize again, unless the caller is Initialize, which sets the
	/// flag itself right after.
	/// </summary>
	public virtual void Reset ()
	{	
		// Set Counters
		aiLeft = 0;
		
		// Set All Flags to False to you Reset Game
		initialized = false;
		gameInitialized = false;
		startupObjectsCreated = false;
		
		// Set Final Score to Default Game Score Result
		finalGameStatus = defaultGameStatus;
		
		// Reset Pre-Game Countdown
		preLengthInSecondsLeft = preLengthInSeconds;
		
		// Reset Over Time
		overTimeInSecondsLeft = 0f;
		
		// Do Not Spawn Any Objects
		transportShips = null;
		alienTransportShip = null;
		superWeapon = null;
		collectibleList = null;
		
		// Reset Periodic Timers
		timeWithoutTransport = 0.0f;
		timeWithoutAlienTransport = 0.0f;
		timeWithoutStation = 0.0f;
		timeWithoutSuperWeapon = 0.0f;
		timeWithoutReactor = 0.0f;
		
		superWeaponHasFired = false;
		superWeaponTimeLeft = superWeaponTimeLeftMax;

		// Reset For Alien Level Counting
		for (int i = 0; i < levelCounters.Length; i++)
		{
			levelCounters[i] = 1;
		}
		
		// Clear Faction Totals
		ClearFactionTotals ();
	}

	/// <summary>
	/// Builds the status text as newline-separated lines with color spans. Objective lines come
	/// first, then the super weapon timer or the transport distance. While the game is waiting for
	/// ships or teams, it returns early with only a blinking waiting line, so the timers and alien
	/// count are left out.
	/// </summary>
	public string GameStatus ()
	{
		string str = string.Empty;
		
		if (localPlayerDiesMeansFailure)
		{
			str += "Don't get your ship destroyed." + "\n";
		}
		
		if (useCTF)
		{
			str += "Capture the flag and bring it back to your base." + "\n";
		}
		else if (useScore)
		{
			if (collectiblesToWin == 10) {
				str += "Collect 10 " + collectibleName + "." + "\n";
			} else if (roomName.Contains("polyhedron")) {
				str += "Spend the most amount of time inside the Polyhedron." + "\n";
			} else {
				str += "Have the most kills with least amount of deaths." + "\n";
			}
		}

		if (useMap)
		{
			if (gameName.Contains("Capture"))
			{
				str += "Fly through all of the ancient artifacts." + "\n";
			}
			else if (gameName.Contains("Assault"))
			{
				str += "Destroy enemy Base and Outposts." + "\n";
			}
		}

		if (spaceStationMustSurvive)
		{
			if (sceneNumber == 0)
			{
				str += "The Space Station must survive." + "\n";
			}
			else if (sceneNumber == 2)
			{
				str += "The Outpost must survive." + "\n";
			}
		}

		if (reactorMustDie)
		{
			str += "The reactor must be destroyed." + "\n";
		}
		
		// Minutes and seconds, with the seconds padded to two digits: 905 s gives 905 % 60 = 5,
		// shown as "05", and floor(905 / 60) = 15, so the line reads "15:05".
		if (superWeapon != null || superWeaponMustDie)
		{
			int numSeconds = Mathf.FloorToInt (superWeaponTimeLeft % 60);
			string numSecondsString = numSeconds.ToString ();
			if (numSecondsString.Length == 1)
			{
				numSecondsString = "0" + numSecondsString;
			}
			
			int numMinutes = Mathf.FloorToInt (superWeaponTimeLeft / 60);
			string numMinutesString = numMinutes.ToString ();
			
			str += "Time Until Super Weapon Fires: " + ColorStart(ctgUIHelper.colorRedHex) + numMinutesString + ":" + numSecondsString + ColorEnd() + "\n";
		}
		else if (transportMustSurvive || transportAD || ctgGlobal.currentMissionInfo.Contains("transportescort"))
		{
			// Approach Distance
			str += "Distance left until warp: ";
			
			string distanceString = "--";
			
			if (transportShips != null && transportShips.Length > 0)
			{
				GameObject transportGame = FindMyTransportShip();
				if (transportGame != null) {
					ctgAITransport targetTransport = transportGame.GetComponent<ctgAITransport>();
					
					if (targetTransport != null)
					{
						float distance = targetTransport.DistanceUntilWarp();
						
						// Rounds to the nearest hundred. For example, 1234.4 rounds to 1234, 1234
						// / 100 = 12.34 rounds to 12, and the result is 1200.
						distance = Mathf.Round(Mathf.Round(distance) / 100f) * 100f;
						
						distanceString = ColorStart(ctgUIHelper.colorBlueHex) + distance.ToString("0") + ColorEnd();
					}
				}
			}
			
			str += distanceString;
			str += "\n";
		}
		
		if (transportMustDie)
		{
			// Approach Distance
			str += "Distance left until warp: ";
			
			string distanceString = "--";
			
			if (alienTransportShip != null)
			{
				ctgAITransport targetTransport = alienTransportShip.GetComponent<ctgAITransport>();
				
				if (targetTransport != null)
				{
					float distance = targetTransport.DistanceUntilWarp();
					
					distance = Mathf.Round(Mathf.Round(distance) / 100f) * 100f;
					
					distanceString = ColorStart(ctgUIHelper.colorRedHex) + distance.ToString("0") + ColorEnd();
				}
			}
			
			str += distanceString;
			str += "\n";
		}
		
		// The first gate applies only until startup objects exist; the next two apply until the
		// game is over. Setting gs.ignoreMinShipsAndTeams skips all three.
		if (playerShipCount < minShipsToStart && !startupObjectsCreated && !gs.ignoreMinShipsAndTeams)
		{
			if (infoBlink.GetAlpha() < 0.6f)
			{
				str += " " + "\n";
			}
			else
			{
				str += ColorStart(ctgUIHelper.colorRedHex) + "Waiting for more ships to join." + ColorEnd() + "\n";
			}
			
			return str;
		}

		if (playerShipCount < minShipsToPlay && !gameOver && !gs.ignoreMinShipsAndTeams)
		{
			if (infoBlink.GetAlpha() < 0.6f)
			{
				str += " " + "\n";
			}
			else
			{
				str += ColorStart(ctgUIHelper.colorRedHex) + "Waiting for more ships to join." + ColorEnd() + "\n";
			}

			return str;
		}
		
		if (playerFactionCount < minTeamsToPlay && !gameOver && !gs.ignoreMinShipsAndTeams)
		{
			if (infoBlink.GetAlpha() < 0.6f)
			{
				str += " " + "\n";
			}
			else
			{
				str += ColorStart(ctgUIHelper.colorRedHex) + "Waiting for another Team to join." + ColorEnd() + "\n";
			}
			
			return str;
		}
		else
		{
			// Countdown text is shown only after the ship and team gates pass.
			if (preLengthInSecondsLeft > 0f)
			{
				int numSeconds = Mathf.FloorToInt(preLengthInSecondsLeft % 60);
				string numSecondsString = numSeconds.ToString();
				if (numSecondsString.Length == 1)
				{
					numSecondsString = "0" + numSecondsString;
				}
				
				int numMinutes = Mathf.FloorToInt(preLengthInSecondsLeft / 60);
				string numMinutesString = numMinutes.ToString();
				
				str += "Time Until Start: " + ColorStart(ctgUIHelper.colorBlueHex) + numMinutesString + ":" + numSecondsString + ColorEnd() + "\n";
			}

			// A custom timer set elsewhere is shown whenever it is zero or more; a negative value
			// hides it.
			if (ctgGlobal.customTimeLeft >= 0)
			{
				int numSeconds = Mathf.FloorToInt(ctgGlobal.customTimeLeft % 60);
				string numSecondsString = numSeconds.ToString();
				if (numSecondsString.Length == 1)
				{
					numSecondsString = "0" + numSecondsString;
				}
				
				int numMinutes = Mathf.FloorToInt(ctgGlobal.customTimeLeft / 60);
				string numMinutesString = numMinutes.ToString();
				
				str += "Time Left: " + ColorStart(ctgUIHelper.colorBlueHex) + numMinutesString + ":" + numSecondsString + ColorEnd() + "\n";
			}
			
			// The main timer line is hidden while the pre-game countdown is still running.
			if (useCountDownTimer && preLengthInSecondsLeft <= 0f)
			{
				int numSeconds = Mathf.FloorToInt(timeLeft % 60);
				string numSecondsString = numSeconds.ToString();
				if (numSecondsString.Length == 1)
				{
					numSecondsString = "0" + numSecondsString;
				}
				
				int numMinutes = Mathf.FloorToInt(timeLeft / 60);
				string numMinutesString = numMinutes.ToString();

				str += "Time Left: " + ColorStart(ctgUIHelper.colorBlueHex) + numMinutesString + ":" + numSecondsString + ColorEnd() + "\n";
			}
			
			if (noAILeftMeansGameOver)
			{
				str += "Alien ships remaining: " + ColorStart(ctgUIHelper.colorBlueHex) + aiLeft.ToString() + ColorEnd() + "\n";
			}

			return str;
		}
	}

	/// <summary>
	/// Uses the GUID of the mission stored in the global mission info.
	/// </summary>
	public bool MissionObjectsExist() {
		ctgMissionData mission = new ctgMissionData(ctgGlobal.currentMissionInfo);
		
		return MissionObjectsExist(mission.missionGUID);
	}

	/// <summary>
	/// Searches ally and enemy AI objects for one whose interface carries this mission GUID, and
	/// returns true at the first match.
	/// </summary>
	public bool MissionObjectsExist(string missionGUID) {
		// Mission Objects Defend Me
		string[] aiTypes = new string[] { "AIAlly", "AIEnemy" };
		foreach (string aiType in aiTypes) {
			GameObject[] aiObjects = GameObject.FindGameObjectsWithTag(aiType);
			if (aiObjects == null) {
				continue;
			}
			if (aiObjects.Length == 0) {
				continue;
			}
			for (int i = 0; i < aiObjects.Length; i++) {
				GameObject go = aiObjects[i];
				if (go == null) {
					continue;
				}
				
				ctgInterface ctgInt = go.GetComponent<ctgInterface>();
				if (ctgInt == null) {
					continue;
				}
				
				if (ctgInt.missionGUID == missionGUID) {
					return true;
				}
			}
		}

		return false;
	}

	/// <summary>
	/// Without a map, the first tracked transport is returned. With a map, only the transport
	/// carrying the current mission's GUID counts, and null means none belongs to this mission.
	/// </summary>
	public GameObject FindMyTransportShip() {
		if (transportShips == null) {
			return null;
		}
		
		if (transportShips.Length <= 0) {
			return null;
		}

		if (!useMap) {
			return transportShips[0];
		}
		
		// Find My Ship
		ctgMissionData mission = new ctgMissionData(ctgGlobal.currentMissionInfo);
		for (int i = 0; i < transportShips.Length; i++) {
			GameObject go = transportShips[i];
			if (go == null) {
				continue;
			}
			
			ctgInterface ctgInt = go.GetComponent<ctgInterface>();
			if (ctgInt == null) {
				continue;
			}
			
			if (ctgInt.missionGUID == mission.missionGUID) {
				return go;
			}
		}
		return null;
	}

	/// <summary>
	/// Unlike GameStatus, this ignores gs.ignoreMinShipsAndTeams and minShipsToStart. HandleUpdate
	/// uses it to pause the main countdown.
	/// </summary>
	private bool WaitingForShipsToPlay()
	{
		if (playerShipCount < minShipsToPlay && !gameOver)
		{
			return true;
		}
		
		if (playerFactionCount < minTeamsToPlay && !gameOver)
		{
			return true;
		}

		return false;
	}
	
	public float GetRespawnTimeLeft()
	{
		return respawnTimeLeft;
	}

	/// <summary>
	/// Runs once per periodicUpdate interval. Every client recounts ships, factions, AI and
	/// objective objects. The master then applies the win and loss rules and publishes the timers,
	/// while other clients copy timers and startup flags from room properties. The countdown is
	/// reset at the end, so the early return on the master skips that reset and the method runs
	/// again on the next frame.
	/// </summary>
	public virtual void PeriodicUpdate()
	{
		// Check Player Ships
		string consoleName = ctgGlobal.Get("consoleName").ToLower();

		// This local list shadows the teamList field of the same name.
		string teamList = ctgNetProp.GetRoomProperty("teamList");
		
		ctgTeam[] teamArray = ctgTeam.FromTeamList(teamList);
		if (teamArray == null)
		{
			playerShipCount = 1;
			playerFactionCount = 1;
		} else {
			// Player Ship Count
			playerShipCount = teamArray.Length;
			
			// Player Faction Count
			int[] playerFactionArray = new int[10];
			// Counts distinct factions: teams with factions 0, 0 and 2 give a count of 2. A
			// negative faction is skipped, and a faction must be below 10.
			foreach (ctgTeam team in teamArray)
			{
				if (team.faction < 0) { continue; }
				playerFactionArray[team.faction] += 1;
			}
			int count = 0;
			for (int i = 0; i < playerFactionArray.Length; i++)
			{
				if (playerFactionArray[i] <= 0) { continue; }
				count += 1;
			}
			playerFactionCount = count;

			CalculateTeamScores(teamArray);
		}

		// Check AIs
		GameObject[] aiArray = GameObject.FindGameObjectsWithTag("AIEnemy");
		if (aiArray == null)
		{
			aiLeft = 0;
		}
		else
		{
			aiLeft = aiArray.Length;
			if (aiArray.Length > 0)
			{
				int count = 0;
				foreach (GameObject ai in aiArray)
				{
					ctgStats stats = ai.GetComponent<ctgStats>();
					// Objects without stats, or whose name starts with "(DAT", are left out of
					// aiLeft.
					if (stats != null && !stats.objectName.StartsWith("(DAT"))
					{
						count += 1;
					}
				}
				aiLeft = count;
			}
		}
		
		// Spawns a fresh batch on every periodic run while the count stays below the threshold, so
		// one batch can follow another each interval. CreateUpdateObjects itself does nothing on
		// non-master clients.
		if (aiLeft < updateObjectsIfUnder)
		{
			CreateUpdateObjects();
		}
		
		// Only the captain console evaluates missions, and only at the mission's coordinates while
		// its status is "started".
		if (ctgGlobal.currentMissionInfo != string.Empty && consoleName == "captain") {
			ctgMissionData mission = new ctgMissionData(ctgGlobal.currentMissionInfo);
			string myCoords = CoordsName(ctgGlobal.currentCoords);
			if (myCoords == mission.missionCoords && mission.missionStatus == "started") {
				ctgMission m = missionList.FindMission(mission.missionKey);
				if (m != null) {
					if (m.PeriodicUpdate(aiArray, mission.missionGUID)) {
						ctgNet.SetMissionComplete(teamName, ctgGlobal.currentMissionInfo);
					}
				} else {
					ctgServer.Logger.Log(GetType().ToString(), "Mission not found.");
				}
			}
		}

		// Check Transport Ships
		int transportShipCount = 0;
		
		// Transport-AD (Transport Approach/Defend)
		if (transportAD)
		{
			// The first enemy-tagged object with a transport AI component becomes the only tracked
			// transport.
			GameObject[] aiEnemyArray = GameObject.FindGameObjectsWithTag("AIEnemy");
			
			GameObject transportGo = null;
			
			for (int i = 0; i < aiEnemyArray.Length; i++)
			{
				if (aiEnemyArray[i].GetComponent<ctgAITransport>() != null)
				{
					transportGo = aiEnemyArray[i];
					break;
				}
			}
			
			if (transportGo == null)
			{
				transportShips = null;
				transportShipCount = 0;
			}
			else
			{
				transportShips = new GameObject[1];
				transportShips[0] = transportGo;
				transportShipCount = 1;
			}
		}
		
		// Transport
		if (transportMustSurvive || ctgGlobal.currentMissionInfo.Contains("transportescort"))
		{
			// Every ally-tagged object counts as a transport here. A single null entry is a
			// destroyed object and counts as zero.
			transportShips = GameObject.FindGameObjectsWithTag("AIAlly");
			if (transportShips != null)
			{
				transportShipCount = transportShips.Length;
				if (transportShipCount == 1 && transportShips[0] == null)
				{
					transportShipCount = 0;
				}
			}
		}
		
		if (transportMustDie) {
			alienTransportShip = FindAlienTransportShip();
		}
		
		// Super Weapon
		int superWeaponCount = 0;
		if (superWeaponMustDie)
		{
			superWeapon = ctgInterface.FindByObjectID(superWeaponName);
			if (superWeapon != null)
			{
				superWeaponCount = 1;
			}
		}
		
		// Collectibles
		int collectibleCount = 0;
		// Collectibles are counted only after the pre-game countdown, and inactive ones do not
		// count.
		if (collectibleObjects != null && collectibleObjects.Count > 0 && preLengthInSecondsLeft <= 0f)
		{
			collectibleList = GameObject.FindGameObjectsWithTag("Collectible");
			if (collectibleList != null)
			{
				foreach (GameObject go in collectibleList)
				{
					if (!go.GetActive()) {
						continue;
					}
					collectibleCount += 1;
				}
			}
		}

		// Reactor
		int reactorCount = 0;
		if (reactorMustDie)
		{
			reactor = ctgInterface.FindByObjectID(reactorName);
			if (reactor != null)
			{
				reactorCount = 1;
			}
		}
		
		if (ctgNetworkController.IsMaster())
		{
			// In manual networking, a pending leave skips all master checks for this run.
			if (ctgNet.networkSystem == ctgNetworkController.NetworkSystem.Manual)
			{
				if (options.leaveRoom) {
					return;
				}
			}

			if (useCountDownTimer)
			{
				ctgNetProp.SetRoomProperty("timeLeftInSeconds", timeLeft);
			}
			
			if (preLengthInSeconds > 0)
			{
				ctgNetProp.SetRoomProperty("preLengthInSecondsLeft", preLengthInSecondsLeft);
			}

			// With no AI left, the game ends only after startup objects exist, so it does not end
			// before the first wave has spawned.
			if (noAILeftMeansGameOver && gameInitialized && startupObjectsCreated)
			{
				if (aiLeft == 0)
				{
					SetGameOver();
				}
			}

			// Respawns the collectible set when none are active, but only once the ship and
			// faction minimums are met or ignored.
			if (collectibleObjects != null && preLengthInSecondsLeft <= 0f && collectibleObjects.Count > 0 && collectibleCount == 0)
			{
				if (playerShipCount >= minShipsToPlay || gs.ignoreMinShipsAndTeams)
				{
					if (playerFactionCount >= minTeamsToPlay || gs.ignoreMinShipsAndTeams)
					{
						CreateCollectibleObjects();
					}
				}
			}
			
			if (transportMustSurvive || transportAD)
			{
				if (gameInitialized && startupObjectsCreated)
				{
					if (transportShipCount == 0)
					{
						timeWithoutTransport += periodicUpdate;
						if (timeWithoutTransport >= timeWithoutTransportMax)
						{
							SetGameOver();
						}
					}
				}
			}

			if (transportMustDie && gameInitialized && startupObjectsCreated && alienTransportShip == null)
			{
				timeWithoutAlienTransport += periodicUpdate;
				if (timeWithoutAlienTransport >= timeWithoutAlienTransportMax)
				{
					SetGameOver();
				}
			}

			if (reactorMustDie && gameInitialized && startupObjectsCreated)
			{
				if (reactorCount == 0)
				{
					timeWithoutReactor += periodicUpdate;
					if (timeWithoutReactor >= timeWithoutReactorMax)
					{
						finalGameStatus = "Success";
						SetGameOver();
					}
				}
			}
			
			
			if (superWeaponMustDie)
			{
				ctgNetProp.SetRoomProperty("superWeaponTimeLeft", superWeaponTimeLeft);
				// The timer is clamped in HandleUpdate, so it reaches exactly 0.
				// superWeaponHasFired makes the shot happen once per match; Reset clears it.
				if (superWeaponCount == 1 && superWeaponTimeLeft == 0f && !superWeaponHasFired)
				{
					superWeaponHasFired = true;
					ctgAI superWeaponAI = superWeapon.GetComponent<ctgAI>();
					if (superWeaponAI != null)
					{
						superWeaponAI.dontAttack = false;
						superWeaponAI.FirePrimary();
						superWeaponAI.FireSecondary();
					}
				}
				
				// Losing the weapon object for the accumulated grace time counts as success.
				if (gameInitialized && startupObjectsCreated)
				{
					if (superWeaponCount == 0)
					{
						timeWithoutSuperWeapon += periodicUpdate;
						if (timeWithoutSuperWeapon >= timeWithoutSuperWeaponMax)
						{
							finalGameStatus = "Success";
							SetGameOver();
						}
					}
				}
			}
			
			if (spaceStationMustSurvive)
			{
				int spaceStationCount = 0;
				
				GameObject[] spaceStationArray = GameObject.FindGameObjectsWithTag("SpaceStation");
				if (spaceStationArray != null)
				{
					spaceStationCount = spaceStationArray.Length;
					if (spaceStationCount == 1 && spaceStationArray[0] == null)
					{
						spaceStationCount = 0;
					}
				}
				
				if (gameInitialized && startupObjectsCreated)
				{
					if (spaceStationCount == 0)
					{
						timeWithoutStation += periodicUpdate;
						if (timeWithoutStation >= timeWithoutStationMax)
						{
							SetGameOver();
						}
					}
				}
			}
			
			// Any team whose points reach the target ends the game; SetGameOver may run more than
			// once in the same pass.
			if (collectiblesToWin > 0) {
				foreach (ctgTeam team in teamArray)
				{
					if (team.points >= collectiblesToWin)
					{
						SetGameOver();
					}
				}
			}
		}
		else
		{
			// Non-master clients take these timers from room properties and count them down
			// locally in HandleUpdate between updates.
			if (useCountDownTimer)
			{
				timeLeft = ctgNetProp.GetRoomPropertyAsFloat("timeLeftInSeconds");
			}

			if (preLengthInSeconds > 0)
			{
				preLengthInSecondsLeft = ctgNetProp.GetRoomPropertyAsFloat("preLengthInSecondsLeft");
			}
			
			if (superWeaponMustDie)
			{
				superWeaponTimeLeft = ctgNetProp.GetRoomPropertyAsFloat("superWeaponTimeLeft");
			}

			// Eliminate rpc looping
			if (!gameInitialized)
			{
				// These flags only ever change from false to true here.
				if (ctgNetProp.GetRoomProperty("gameInitialized") == "1")
				{
					gameInitialized = true;
				}
			}
			// Eliminate rpc looping
			if (!startupObjectsCreated)
			{
				if (ctgNetProp.GetRoomProperty("startupObjectsCreated") == "1")
				{
					startupObjectsCreated = true;
				}
			}
		} 
		
		// Restarts the interval; HandleUpdate counts it down again.
		periodicUpdateTimeLeft = periodicUpdate;
	}

	/// <summary>
	/// Per-frame entry point: makes sure setup has run, asks GameStartup to mark the game
	/// initialized until that happens, advances the blink fader, then runs the game logic.
	/// </summary>
	public void Update ()
	{
		if (!initialized)
		{
			Initialize ();
		}

		if (!gameInitialized)
		{
			GameStartup();
		}

		infoBlink.UpdateFade();
		
		HandleUpdate ();
	}
	
	/// <summary>
	/// True only for a Basic lobby type, while in a room, when the "roomState" property equals
	/// "lobby" in any letter case. HandleUpdate pauses while it is true.
	/// </summary>
	public bool InLobby ()
	{
		if (lobbyType == (int)LobbyType.None)
		{
			return false;
		}

		if (ctgNet == null)
		{
			return false;
		}
		
		if (!ctgNet.InRoom())
		{
			return false;
		}
		
		if (lobbyType == (int)LobbyType.Basic)
		{
			if (ctgNetProp != null)
			{
				string roomState = ctgNetProp.GetRoomProperty("roomState");
				if (roomState.ToLower() == "lobby")
				{
					return true;
				}
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Ticks every countdown by the frame time, runs PeriodicUpdate when its interval runs out,
	/// copies the local team's stats and runs master-only timers. It does nothing after game over
	/// or while in the lobby.
	/// </summary>
	private void HandleUpdate ()
	{
		if (gameOver)
		{
			return;
		}

		if (InLobby())
		{
			return;
		}
		
		// Clamped to the range [0, periodicUpdate]. With a 1 s interval and 0.016 s frames,
		// PeriodicUpdate runs about once every 63 frames.
		periodicUpdateTimeLeft = Mathf.Clamp(periodicUpdateTimeLeft - Time.deltaTime, 0f, periodicUpdate);
		if (periodicUpdateTimeLeft <= 0f) {
			PeriodicUpdate ();
		}


		//
		//	Compute Timers
		//
		bool waitingForShipsToPlay = WaitingForShipsToPlay();
		
		// The pre-game countdown runs even while waiting for ships, but startup objects need
		// minShipsToStart ships.
		preLengthInSecondsLeft = Mathf.Clamp(preLengthInSecondsLeft - Time.deltaTime, 0f, preLengthInSeconds);
		if (preLengthInSecondsLeft == 0f && !startupObjectsCreated && playerShipCount >= minShipsToStart)
		{
			CreateStartupObjects ();
		}

		// The main countdown pauses while too few ships or factions are present, and it starts
		// only after the pre-game countdown has ended.
		if (useCountDownTimer && !waitingForShipsToPlay)
		{
			if (useScore)
			{
				finalGameStatus = "Score";
			}
			
			if (timeLeft > 0f && preLengthInSecondsLeft == 0f)
			{
				timeLeft = Mathf.Clamp(timeLeft - Time.deltaTime, 0f, lengthInSeconds);
				// Reaching exactly zero starts the overtime countdown once.
				if (timeLeft == 0f)
				{
					overTimeInSecondsLeft = overTimeInSeconds;
				}
			}

			if (overTimeInSecondsLeft > 0f)
			{
				overTimeInSecondsLeft = Mathf.Clamp(overTimeInSecondsLeft - Time.deltaTime, 0f, overTimeInSeconds);
			}
		}

		if (superWeaponMustDie && superWeaponTimeLeft > 0f)
		{
			superWeaponTimeLeft = Mathf.Clamp(superWeaponTimeLeft - Time.deltaTime, 0f, superWeaponTimeLeftMax);
			// The super weapon timer reaching zero also starts overtime.
			if (superWeaponTimeLeft == 0f)
			{
				overTimeInSecondsLeft = overTimeInSeconds;
			}
		}
		
		if (respawn)
		{
			respawnTimeLeft = Mathf.Clamp(respawnTimeLeft - Time.deltaTime, 0f, respawnTime);
		}
		
		// Overwrites the local stat counters with this client's team entry, when one is found.
		if (ctgNetworkController.IsConnected())
		{
			ctgTeam team = ctgTeam.FindTeam(ctgNetProp, this.teamName);
			if (team != null)
			{
				this.deaths = team.deaths;
				this.playerKills = team.playerKills;
				this.aiKills = team.aiKills;
				this.points = team.points;
			}
		}
		
		if (ctgNetworkController.IsMaster())
		{
			every5SecondsLeft = Mathf.Clamp(every5SecondsLeft - Time.deltaTime, 0f, 5f);
			if (every5SecondsLeft == 0f)
			{
                every5SecondsLeft = 5f;
                Every5Seconds();
			}

			every10SecondsLeft = Mathf.Clamp(every10SecondsLeft - Time.deltaTime, 0f, 10f);
			if (every10SecondsLeft == 0f)
			{
                every10SecondsLeft = 10f;
                Every10Seconds();
			}

			if (spontaneousEvents)
			{
				// Clamped to at most 300 s; each time it runs out a new delay of 45–90 s is rolled
				// before the event runs.
				spontaneousEventTimeLeft = Mathf.Clamp(spontaneousEventTimeLeft - Time.deltaTime, 0f, 300f);
				if (spontaneousEventTimeLeft <= 0f) {
					spontaneousEventTimeLeft = UnityEngine.Random.Range(45f, 90f);
					SpontaneousEvent ();
				}
			}

		}
		
		// Runs every frame; it only acts on the master with a countdown.
		CheckForGameOver ();
		
		if (gameOver)
		{
			return;
		}
	}

	/// <summary>
	/// Spawns a random alien group at the current map location, scaled to the players present. Home
	/// and neutral locations, and neutral-race locations, are skipped. The number of groups and
	/// their sizes come from the player ship count, crew, ship points and any fleet of the
	/// location's race already nearby.
	/// </summary>
	private void SpontaneousEvent () {
		if (map == null) { return; }
		if (!useMap) { return; }

		int numAdded = UnityEngine.Random.Range(0, 3);	// 0 is to not do anything
		if (numAdded == 0) { return; }

		ctgLocation thisLocation = map.FindLocation(ctgGlobal.currentCoords);

		if (thisLocation == null) { return; }
		if (thisLocation.locationType.ToLower() == "home") { return; }
		if (thisLocation.locationType.ToLower() == "neutral") { return; }
		if (thisLocation.race.ToLower() == "neutral") { return; }

		ctgTeam[] teams = ctgTeam.FromTeamList(ctgNetProp);
		// This local count shadows the playerShipCount field.
		int playerShipCount = teams.Length;
		int playerCount = 0;	// How many human positions are filled in the game
		int pointCount = 0;		// How many points the player ships are worth
		int enemyCount = 0;		// How many enemy ships in the near area
		int enemyPoints = 0;	// How many points are in the area

		string raceSearch = thisLocation.race.ToLower();
		int shipCount = 0;
		if (shipConsole != null && shipConsole.fullObjectList != null) {
			foreach (GameObject go in shipConsole.fullObjectList) {
				if (go == null) {
					continue;
				}
				
				ctgAI ai = go.GetComponent<ctgAI>();
				if (ai == null) {
					continue;
				}

				if (ai.enabled) {
					shipCount++;
				}

				ctgInterface ctgInt = go.GetComponent<ctgInterface>();
				if (ctgInt == null) {
					continue;
				}

				// Ships whose resource name starts with the location race add their points; names
				// containing "-thing-" are skipped.
				string ctgIntResourceName = ctgInt.originalResourceName.ToLower();
				if (ctgIntResourceName.Contains("-thing-")) {
					continue;
				}
				
				if (ctgIntResourceName.StartsWith(raceSearch + "-")) {
					int shipPoints = ShipTypeToPoints(ctgIntResourceName);
					if (shipPoints > 0) {
						enemyCount++;
						enemyPoints += shipPoints;
					}
				}
			}
		}


		for (int i = 0; i < playerShipCount; i++) {
			ctgTeam team = teams[i];
			if (team == null) {
				continue;
			}
			
			// Each filled crew seat counts as one player position.
			if (team.captain != string.Empty) {
				playerCount++;
			}
			if (team.helm != string.Empty) {
				playerCount++;
			}
			if (team.tactical != string.Empty) {
				playerCount++;
			}
			if (team.engineering != string.Empty) {
				playerCount++;
			}
			if (team.science != string.Empty) {
				playerCount++;
			}

			
			pointCount += ShipTypeToPoints(team.shipType);
		}

		// Find How Many Enemies You Could Face
		int enemyLowShipCount = playerShipCount;
		// With 2 player ships the group count ranges from 2 to 3 + 2 × 1 = 5.
		int enemyHighShipCount = 3 + (2 * (playerShipCount - 1));
		
		// The point budget is the smaller of ship points and filled seats, but never below 3. Two
		// duets (4 points) with 6 seats give 4.
		int positionLowCount = pointCount;
		if (playerCount < positionLowCount) { positionLowCount = playerCount; }
		if (positionLowCount < 3) { positionLowCount = 3; }

		//
		// Handle Enemy Race Fleet in Area
		//
		if (enemyCount > 0) {
			enemyLowShipCount++;
			enemyHighShipCount += 2;
			positionLowCount += enemyPoints;
		}


		//
		// Generate Script
		//
		string prefix = "Alien-";

		ctgChat ctgChat = ctgChat.GetSceneChat();
		// The integer Range excludes its upper bound, hence the +1, making the high count
		// reachable.
		int numberOfEnemies = UnityEngine.Random.Range(enemyLowShipCount, enemyHighShipCount + 1);
		int points = positionLowCount;
		for (int i = 0; i < numberOfEnemies; i++) {
			if (points <= 0) {
				break;
			}

			int high = points;
			if (high > 5) { high = 5; }
			// Each group costs 1 to min(points, 5): with 4 points left the roll is 1–4, and the
			// loop stops once the budget is spent.
			int pointInCreate = UnityEngine.Random.Range(0, high) + 1;	// Solo, Duet, Trio, Quartet, Quintet
			
			points -= pointInCreate;
			
			string suffix = PointsToSuffix(pointInCreate);
			if (suffix == string.Empty) {
				break;
			}

			if (ctgChat != null) {
				// Spawns through the chat command parser, for example "/spawn Alien-Trio".
				ctgChat.ParseMessage("/spawn " + prefix + suffix);
			}
		}
		// Integer Range, so the next event comes after 240–359 seconds.
		spontaneousEventTimeLeft = UnityEngine.Random.Range(240, 360);
	}

	/// <summary>
	/// Point value from the name's ending, checked in lower case: solo through quintet give 1–5,
	/// nebula, station and outpost give 0.
	/// </summary>
	private int ShipTypeToPoints(string shipType) {
		string shapeType = shipType.ToLower();
		if (shapeType.EndsWith("solo")) { return 1; }
		if (shapeType.EndsWith("duet")) { return 2; }
		if (shapeType.EndsWith("trio")) { return 3; }
		if (shapeType.EndsWith("quartet")) { return 4; }
		if (shapeType.EndsWith("quintet")) { return 5; }
		if (shapeType.EndsWith("nebula")) { return 0; }
		if (shapeType.EndsWith("station")) { return 0; }
		if (shapeType.EndsWith("outpost")) { return 0; }

		// Burst, Bouy, Torpedo, Neptune
		return 1;
	}

	/// <summary>
	/// Inverse of ShipTypeToPoints for 1–5; any other value gives an empty string, which stops the
	/// spawn loop.
	/// </summary>
	private string PointsToSuffix(int points) {
		if (points == 0) {
			return string.Empty;
		}
		if (points == 1) {
			return "Solo";
		}
		if (points == 2) {
			return "Duet";
		}
		if (points == 3) {
			return "Trio";
		}
		if (points == 4) {
			return "Quartet";
		}
		if (points == 5) {
			return "Quintet";
		}
		return string.Empty;
	}

    private void Every5Seconds()
    {
        // Do Nothing
    }
	
	private void Every10Seconds()
	{
		// Runs on the master every ten seconds, driven from HandleUpdate.
		ctgNet.ClearStalePlayersAndShips ();
	}

	/// <summary>
	/// On the master, a countdown game ends when both the main timer and overtime have reached
	/// zero.
	/// </summary>
	private void CheckForGameOver ()
	{
		if (gameOver)
		{
			return;
		}
		
		if (ctgNetworkController.IsMaster() && useCountDownTimer)
		{
			if (timeLeft <= 0f)
			{
				if (overTimeInSecondsLeft <= 0f)
				{
					SetGameOver();
				}
			}
		}
	}
	
	public void StartRespawn ()
	{
		// Restarts the respawn countdown at its full length.
		respawnTimeLeft = respawnTime;
	}
	
	/// <summary>
	/// Draws the top-centre HUD text, pushes it to the UI builder and shows the respawn countdown.
	/// It also runs Initialize when needed, so drawing before the first Update still works. During
	/// a warp sequence it clears the label and draws nothing.
	/// </summary>
	public virtual void OnGUI ()
	{
		if (!initialized)
		{
			Initialize ();
		}
		
		if (ctgGlobal.warpSequenceActivated)
		{
			htmlLabel = string.Empty;
			return;
		}
		
		bool hideUI = shipConsole.HideUI();
		ctgUIHelper.GetScale(out xScale, out yScale);
		
		//
		// TOP MIDDLE MESSAGES
		//
		bool tightFit = (UIHelper.TightFit());
		bool isMobile = ctgGlobalVariables.IsMobileDevice ();

		if (!hideUI)
		{
			float m_offset = ctgUIHelper.masterTopOffset;
			float h = 240f * yScale;
			float w = 620f * xScale;
			float topMargin = 80f * yScale;
			float x_offset = 10f * xScale;

			string HUDText = string.Empty;
			HUDText += GameStatus();
			HUDText += GameScore();

			// Centred horizontally: with a 1920-pixel screen and xScale 1, w is 620 and x is 960 −
			// 310 = 650.
			Rect rect = new Rect(Screen.width/2-w/2, topMargin + m_offset, w, h);
			rect.y += ctgUIHelper.masterMarginTop;

			// The builder gets the text as HTML with <br> tags; otherwise each line is padded with
			// a sized space and drawn with GUI.Label.
			if (ctgUIHelper.useBuilder) {
				htmlLabel = HUDText.Replace("\n", "<br>");
			} else {
				int size = (int)(50f * yScale);
				string spacing = "<size=" + size.ToString() + "> </size>";
				HUDText = HUDText.Replace ("\n", spacing + "\n");

				GUI.Label (rect, HUDText, ctgUIHelper.smallTextCenteredTop);
			}
		}
		else
		{
			htmlLabel = string.Empty;
		}
		ctgUIBuilder builder = ctgUIBuilder.GetSceneUIBuilder();
		// Runs every frame, even when the UI is hidden, so the div is cleared in that case.
		builder.SetElement(builder.divScenarioInfo, htmlLabel);

		if (gameOver)
		{
			return;
		}
		
		
		if (respawn && respawnTimeLeft > 0f)
		{
			RespawnCount();
		}
	}
	
	public void SetRespawnTimeLeft(float f)
	{
		respawnTimeLeft = f;
	}
	
	/// <summary>
	/// Gives the display color for a map tile and reports its owner. The owner starts as the
	/// location race, is replaced by a captured-owner value when the location has a capture setting
	/// and a value is stored, and is then turned into its color name. Names without a match stay
	/// white, and a null location returns white with an empty owner.
	/// </summary>
	public static Color GetTileColor(ctgClientController clientController, ctgGameType currentGameType, ctgLocation currentLocation, out string currentOwner)
	{
		currentOwner = string.Empty;
		Color c = Color.white;
		float alpha = 1f;

		// Referenced in ConsoleWindow_Helm
		if (currentLocation == null)
		{
			return c;
		}
		currentOwner = currentLocation.race;
		
		if (currentLocation.capture != string.Empty)
		{
			string cap = ctgLocation.GetCaptureVariableName(currentGameType, currentLocation);
			string gameCap = clientController.GetNVPValue(cap);
			if (gameCap != string.Empty)
			{
				currentOwner = gameCap;
			}
		}
		currentOwner = ctgMap.ColorNameForRace(currentOwner);

		if (currentOwner == "White")
		{
			c = UIHelper.HexToColor("#ffffff");
			c.a = alpha;
		}
		if (currentOwner == "Yellow")
		{
			c = UIHelper.HexToColor("#aaaa00");
			c.a = alpha;
		}
		if (currentOwner == "Red")
		{
			c = UIHelper.HexToColor("#aa0000");
			c.a = alpha;
		}
		
		if (currentOwner == "Green")
		{
			c = UIHelper.HexToColor("#00aa00");
			c.a = alpha;
		}
		if (currentOwner == "Blue")
		{
			c = UIHelper.HexToColor("#0055aa");
			c.a = alpha;
		}
		
		if (currentOwner == "Alien")
		{
			c = UIHelper.HexToColor("#aa00aa");
			c.a = alpha;
		}
		
		if (currentOwner == "Neutral" || currentOwner == "None")
		{
			c = UIHelper.HexToColor("#ffaa00");
			c.a = alpha;
		}

		return c;
	}

	private static string ColorEnd ()
	{
		return "</span>";
	}
	
	/// <summary>
	/// Opens an HTML span colored with the given value; ColorEnd closes it.
	/// </summary>
	private static string ColorStart (string s)
	{
		return "<span style=\"color:" + s + ";\">";
	}
	
	
	/// <summary>
	/// Only the first numberOfTeams entries are cleared; higher entries keep their totals.
	/// </summary>
	private void ClearFactionTotals ()
	{
		for (int i = 0; i < numberOfTeams; i++)
		{
			faction_playerKills[i] = 0;
			faction_aiKills[i] = 0;
			faction_deaths[i] = 0;
			faction_points[i] = 0;
		}
	}
	
	/// <summary>
	/// Recomputes the faction totals from scratch by adding up every team with a non-negative
	/// faction.
	/// </summary>
	private void CalculateTeamScores (ctgTeam[] teams)
	{
		ClearFactionTotals ();
		
		foreach (ctgTeam t in teams)
		{
			int faction = t.faction;
			if (faction < 0) { continue; }
			
			faction_playerKills[faction] += t.playerKills;
			faction_aiKills[faction] += t.aiKills;
			faction_deaths[faction] += t.deaths;
			faction_points[faction] += t.points;
		}
	}
	
	/// <summary>
	/// In map mode this returns the current location line plus either the action text or the
	/// current mission. Otherwise it returns an HTML score table, with the local faction first and
	/// marked "(you)", or a single row of the local player's stats when there are no factions.
	/// </summary>
	public string GameScore()
	{
		string s = string.Empty;
		
		if (useMap)
		{
			ctgLocation myLocation = map.FindLocation(ctgGlobal.currentCoords);

			string currentCoordName = string.Empty;
			// An empty catch keeps the coordinate name empty when the location is null.
			try {
				currentCoordName = ctgGameType.CoordsName(myLocation.coords);
				if (map.useWebAPI) {
					currentCoordName = myLocation.coords.Replace(",", " - ");
				}
			} catch {
			}

			string currentOwner = string.Empty;
			Color currentColor = GetTileColor(clientController, this, myLocation, out currentOwner);
			string currentColorHex = UIHelper.ColorToHex(currentColor);

			string currentLocationString = ColorStart("#ffffff") + currentCoordName + ColorEnd();
			try {
				if (myLocation.title != string.Empty) {
					currentLocationString = ColorStart(currentColorHex) + ctgUIHelper.LanguageFilter(currentCoordName + " - " + myLocation.title) + ColorEnd();
				}
			} catch {
			}
			s += ColorStart("#888888") + ctgUIHelper.LanguageFilter("Current Location:") + ColorEnd() + " " + currentLocationString + "\n";

			
			if (ctgGlobal.actionMissionText != string.Empty)
			{
				// %COORDS% and %OWNER% are filled in first. Then @0, @1 and @2 are each replaced
				// by the stored value whose key is this game's id, a "|" and the matching
				// filled-in variable name.
				string actionText = ctgGlobal.actionMissionText.Replace("%COORDS%", currentCoordName).Replace("%OWNER%", myLocation.race) + "\n";
				
				string key;
				if (actionText.Contains("@0"))
				{
					string varToSet = ctgGlobal.actionMissionText_var0.Replace("%COORDS%", currentCoordName).Replace("%OWNER%", myLocation.race);
					key = id + "|" + varToSet;
					actionText = actionText.Replace("@0", clientController.GetNVPValue(key));
				}
				if (actionText.Contains("@1"))
				{
					string varToSet = ctgGlobal.actionMissionText_var1.Replace("%COORDS%", currentCoordName).Replace("%OWNER%", myLocation.race);
					key = id + "|" + varToSet;
					actionText = actionText.Replace("@1", clientController.GetNVPValue(key));
				}
				if (actionText.Contains("@2"))
				{
					string varToSet = ctgGlobal.actionMissionText_var2.Replace("%COORDS%", currentCoordName).Replace("%OWNER%", myLocation.race);
					key = id + "|" + varToSet;
					actionText = actionText.Replace("@2", clientController.GetNVPValue(key));
				}
				
				s += actionText;
			}
			else if (missionList != null)
			{
				if (ctgGlobal.currentMissionInfo == string.Empty)
				{
					s += ColorStart("#888888") + ctgUIHelper.LanguageFilter("Current Mission:") + " None" + ColorEnd();
				}
				else
				{
					ctgMissionData mission = new ctgMissionData(ctgGlobal.currentMissionInfo);
					s += ColorStart("#888888") + ctgUIHelper.LanguageFilter("Current Mission:") + " " + ColorEnd()
						+ ColorStart("#ffffff") 
							+ mission.missionCoords + " - " + ctgUIHelper.LanguageFilter(mission.missionName) 
						+ ColorEnd();
				}
			}

			return s;
		}

		s += "<table class=\"scoreTable\">";
		// The local faction row comes first, and the loop skips that faction so it is not listed
		// twice.
		if (numberOfTeams > 0 && currentFaction >= 0)
		{
			s += "<tr>" + FactionScore(currentFaction, string.Empty, "<span style=\"\"> (" + ctgUIHelper.LanguageFilter("you") + ")</span>") + "</tr>";
			for (int i = 0; i < numberOfTeams; i++)
			{
				if (i == currentFaction) { continue; }
				s += "<tr>" + FactionScore(i) + "</tr>";
			}
		}
		else
		{
			s += "<tr>" + SubScore(points, playerKills, aiKills, deaths) + "</tr>";
		}
		
		s += "</table>";

		return s;
	}
	
	private string FactionScore (int currentFaction)
	{
		return FactionScore(currentFaction, string.Empty, string.Empty);
	}
	
	/// <summary>
	/// Builds one table row for a faction, coloring the team name with the faction's color.
	/// </summary>
	private string FactionScore (int currentFaction, string prefix, string postfix)
	{
		string teamColor = teamColorList[currentFaction];
		string teamName = teamNameList[currentFaction];
		
		string str = string.Empty;
		str += "<td class=\"scoreTable_name\">" + prefix + ColorStart(teamColor) + teamName + ColorEnd()+ postfix + "</td>";
		str += SubScore(faction_points[currentFaction], faction_playerKills[currentFaction], faction_aiKills[currentFaction], faction_deaths[currentFaction]);
		
		return str;
	}
	
	
	/// <summary>
	/// The collectible column appears only when collectibleName is set.
	/// </summary>
	private string SubScore (int points, int playerKills, int aiKills, int deaths)
	{
		string str = string.Empty;
		
		if (collectibleName != string.Empty)
		{
			str += "<td class=\"scoreTable_points\">" + collectibleName + ": " + ColorStart(ctgUIHelper.colorYellowHex) + points.ToString() + ColorEnd() + "</td>";
		}
		str += "<td class=\"scoreTable_playerKills\">" + "PvP Kills: " + ColorStart(ctgUIHelper.colorRedHex) + playerKills.ToString() + ColorEnd() + "</td>";
		str += "<td class=\"scoreTable_aiKills\">" + "AI Kills: " + ColorStart(ctgUIHelper.colorRedHex) + aiKills.ToString() + ColorEnd() + "</td>";
		str += "<td class=\"scoreTable_deaths\">" + "Deaths: " + ColorStart(ctgUIHelper.colorRedHex) + deaths.ToString() + ColorEnd() + "</td>";
		
		return str;
	}
	
	/// <summary>
	/// Only the master marks the game initialized and publishes it. Update keeps calling this on
	/// other clients, which do nothing until PeriodicUpdate copies the flag from the room property.
	/// </summary>
	public virtual void GameStartup()
	{
		if (!ctgNetworkController.IsMaster()) 
		{
			return;
		}

		gameInitialized = true;
		ctgNetProp.SetRoomProperty("gameInitialized", "1");
	}
	
	public void RespawnCount()
	{
		// One decimal place, so 2.46 s shows as "2.5".
		string respawnString = respawnTimeLeft.ToString("0.0");
		
		string message = "Respawning... " + respawnString + "s";
		ctgUIHelper.Message(message, true);
	}
	
	public bool IsGameOver()
	{
		return gameOver;
	}
	
	/// <summary>
	/// Text that does not parse as an integer gives 0.
	/// </summary>
	public static int CheckInt (string s)
	{
		int r = 0;
		Int32.TryParse(s, out r);
		
		return r;
	}
	
	/// <summary>
	/// Interprets an event message from a named sender. Mission games only pass it to the current
	/// mission's failure and completion tests and then return. Other game types set finalGameStatus
	/// according to the active objective flags and the message prefix. The status only takes effect
	/// when SetGameOver later runs.
	/// </summary>
	public virtual void ParseData (string sender, string senderTag, string msg)
	{
		string consoleName = ctgGlobal.Get("consoleName");

		if (missionList != null)
		{
			if (ctgGlobal.currentMissionInfo != string.Empty && consoleName == "captain") {
				ctgMissionData mission = new ctgMissionData(ctgGlobal.currentMissionInfo);
				string myCoords = CoordsName(ctgGlobal.currentCoords);
				if (myCoords == mission.missionCoords && mission.missionStatus == "started") {
					ctgMission m = missionList.FindMission(mission.missionKey);
					if (m != null) {
						if (m.IsFailure(mission, sender, senderTag, msg)) {
							ctgNet.SetMissionFailure(teamName, ctgGlobal.currentMissionInfo);
						}
						if (m.IsComplete(mission, sender, senderTag, msg)) {
							ctgNet.SetMissionComplete(teamName, ctgGlobal.currentMissionInfo);
						}
					} else {
						ctgServer.Logger.Log(GetType().ToString(), "Mission not found.");
					}
				}
			}
			
			// Stop all non-mission game types
			return;
		}
		
		// Local Player Death
		if (localPlayerDiesMeansFailure)
		{
			if (senderTag == "LocalPlayer")
			{
				// Either prefix from the local player marks failure; the game does not end until
				// SetGameOver runs elsewhere.
				if (msg.StartsWith("a|d") || msg.StartsWith("a|a|a"))
				{
					finalGameStatus = "Failure";
				}
			}
		}
		
		// PASSIVE -------------------------
		// Success if Transport GetsThrough
		if (transportAD)
		{
			if (sender == transportShipName)	// Name of offense
			{
				if (msg.StartsWith("a|v"))
				{
					finalGameStatus = "Success-1";
				}
				if (msg.StartsWith("a|d"))
				{
					finalGameStatus = "Success-0";
				}
			}
		}
		
		// Fail if Transport Dies
		if (transportMustSurvive)
		{
			if (senderTag == "AIAlly")
			{
				if (msg.StartsWith("a|d"))
				{
					finalGameStatus = "Failure";
				}
			}
		}
		
		// ACTIVE -------------------------
		if (transportMustDie)
		{
			if (senderTag == "AIEnemy")
			{
				// The sender is matched by prefix, so any name that starts with the transport name
				// counts.
				if (msg.StartsWith("a|v") && sender.StartsWith(alienTransportName))
				{
					finalGameStatus = "Failure";
				}
				
				if (msg.StartsWith("a|d") && sender.StartsWith(alienTransportName))
				{
					finalGameStatus = "Success";
				}
			}
		}
		
		if (superWeaponMustDie)
		{
			if (sender == superWeaponName)
			{
				if (msg.StartsWith("a|d"))
				{
					finalGameStatus = "Success";
				}
			}
		}
		
		if (reactorMustDie)
		{
			if (sender == reactorName)
			{
				if (msg.StartsWith("a|d"))
				{
					finalGameStatus = "Success";
				}
			}
		}
		
		// Applies in every non-mission game type, whatever the objective flags.
		if (senderTag == "SpaceStation")
		{
			if (msg.StartsWith("a|d"))
			{
				finalGameStatus = "Failure";
			}
		}
	}
	
	/// <summary>
	/// Spawns the global sceneObjects list as local, non-networked objects, then, for map games,
	/// the current location's planet and sun backgrounds and its scene objects. It returns early
	/// without a map or when the location is not found.
	/// </summary>
	public void CreateSceneObjects ()
	{
		ctgServer.Logger.Log(GetType().ToString(), "CreateSceneObjects");
		if (sceneObjects != null)
		{
			if (sceneObjects.Count > 0)
			{
				ctgServer.Logger.Log(GetType().ToString(), "Creating " + sceneObjects.Count + " objects.");
				for (int i = 0; i < sceneObjects.Count; i++)
				{
					Dictionary<string, object> dict = ctgGlobalVariables.GetDictionaryFromJsonObject(sceneObjects[i]);
					ParseObject(dict, true);
				}
			}
		}
		else
		{
			ctgServer.Logger.Log(GetType().ToString(), "No scene objects.");
		}
		
		if (!useMap)
		{
			ctgServer.Logger.Log(GetType().ToString(), "No map.");
			return;
		}
		
		ctgLocation location = map.FindLocation(ctgGlobal.currentCoords);
		
		if (location == null)
		{
			ctgServer.Logger.Log(GetType().ToString(), "Location is null");
			return;
		}
		ctgServer.Logger.Log(GetType().ToString(), "Found Location: " + ctgGlobal.currentCoords);


		if (location.planet != string.Empty)
		{
			CreateBackgroundObject(location.planet);
		}
		
		if (location.sun != string.Empty)
		{
			CreateBackgroundObject(location.sun);
		}

		if (location.sceneObjects == null)
		{
			ctgServer.Logger.Log(GetType().ToString(), "No scene objects");
			return;
		}
		
		if (location.sceneObjects.Count <= 0)
		{
			return;
		}
		
		ctgServer.Logger.Log(GetType().ToString(), "Creating " + location.sceneObjects.Count + " objects.");
		for (int i = 0; i < location.sceneObjects.Count; i++)
		{
			Dictionary<string, object> dict = ctgGlobalVariables.GetDictionaryFromJsonObject(location.sceneObjects[i]);
			ParseObject(dict, true);
		}
	}

	
	/// <summary>
	/// Non-master clients only copy the created flag from the room property. The master picks the
	/// object list (the location's list in map games, which replaces the global one), spawns a gate
	/// for capture locations, runs the startup action, spawns the list and publishes the flag. The
	/// flag is set even when there is nothing to spawn, so this runs once per match.
	/// </summary>
	private void CreateStartupObjects ()
	{
		if (startupObjectsCreated)
		{
			return;
		}
		
		if (!ctgNetworkController.IsMaster())
		{
			if (ctgNetProp.GetRoomProperty("startupObjectsCreated") == "1")
			{
				startupObjectsCreated = true;
			}
			return;
		}
		
		if (useMap)
		{
			string myCords = ctgGlobal.currentCoords;
			ctgLocation location = map.FindLocation(myCords);
			
			startupObjects = null;
			
			if (location != null)
			{
				startupObjects = location.startupObjects;
			}

			if (location != null && (location.capture == "simple" || location.capture == "permalock" || location.capture == "factionlock"))
			{
				CreateAlienGate(Vector3.zero);
			}

			if (location != null)
			{
				ctgActionController.ParseAction(location.startupAction, this, location);
			}
		}
		else
		{
			ctgActionController.ParseAction(startupAction, this, null);						
		}
		
		if (startupObjects == null)
		{
			ctgNetProp.SetRoomProperty("startupObjectsCreated", "1");
			startupObjectsCreated = true;

			return;
		}

		// Startup objects go through the networked path; scene objects do not.
		for (int i = 0; i < startupObjects.Count; i++)
		{
			Dictionary<string, object> dict = ctgGlobalVariables.GetDictionaryFromJsonObject(startupObjects[i]);
			ParseObject(dict);
		}

		ctgNetProp.SetRoomProperty("startupObjectsCreated", "1");
		startupObjectsCreated = true;
	}

	/// <summary>
	/// Spawns every entry of updateObjects; only the master does this.
	/// </summary>
	private void CreateUpdateObjects()
	{
		if (updateObjects == null)
		{
			return;
		}
		
		if (!ctgNetworkController.IsMaster())
		{
			return;
		}

		for (int i = 0; i < updateObjects.Count; i++)
		{
			Dictionary<string, object> dict = ctgGlobalVariables.GetDictionaryFromJsonObject(updateObjects[i]);
			ParseObject(dict);
		}
	}
	
	/// <summary>
	/// Spawns the collectible set; only the master does this, and only after a null check on the
	/// list.
	/// </summary>
	private void CreateCollectibleObjects ()
	{
		ctgServer.Logger.Log(GetType().ToString(), "CreateCollectibleObjects");
		if (collectibleObjects == null)
		{
			return;
		}
		
		if (!ctgNetworkController.IsMaster())
		{
			return;
		}

		for (int i = 0; i < collectibleObjects.Count; i++)
		{
			Dictionary<string, object> dict = ctgGlobalVariables.GetDictionaryFromJsonObject(collectibleObjects[i]);
			ParseObject(dict);
		}
	}

	/// <summary>
	/// Spawns persisted instance objects for the given coordinates, skipping those whose state is
	/// 1. Only "spacestation", "outpost" and "lock" types create anything. The custom action passes
	/// name, id, faction, maximum health and current health on separate lines, and the spawned
	/// object's stats are then overwritten from the stored record.
	/// </summary>
	private void ParseInstanceObjectList (string coords, ctgInstance id) {
		if (id.objectList == null) {
			// Do Nothing If Object List Is Null
			return;
		}
		
		if (id.objectList.Count == 0) {
			// Do Nothing If There Is No Object In List
			return;
		}
		
		foreach (string key in id.objectList.Keys) {
			ctgInstanceObject currentIO = id.objectList[key];
			
			if (currentIO.currentCoords != coords) {
				// Do Nothing If Not Current Location
				continue;
			}
			
			if (currentIO.state == 1) {
				// Don't Spawn It Back Up
				continue;
			}
			
			Quaternion rot = Quaternion.identity;
			Vector3 pos = Vector3.zero;
			GameObject go = null;
			
			string customAction = currentIO.name + "\n" + currentIO.object_id + "\n" + currentIO.faction.ToString () + "\n" + currentIO.health + "\n" + currentIO.healthCurrent + "\n";
			
			if (currentIO.objectType == "spacestation") {
				go = ctgNetworkController.NetworkInstantiate(ctgGlobalVariables.resourceEnvironmentAeon, customAction, pos, rot, ctgNetworkController.NetworkLevels.AI, true);
			}
			if (currentIO.objectType == "outpost") {
				go = ctgNetworkController.NetworkInstantiate(ctgGlobalVariables.resourceEnvironmentOutpost, customAction, pos, rot, ctgNetworkController.NetworkLevels.AI, true);
			}
			if (currentIO.objectType == "lock") {
				go = ctgNetworkController.NetworkInstantiate(ctgGlobalVariables.resourceEnvironmentAlienGateLock, customAction, pos, rot, ctgNetworkController.NetworkLevels.AI, true);
			}
			
			UpdateGameObjectFromInstanceObject(go, currentIO);
		}
	}
	
	/// <summary>
	/// Copies id, health and faction from the stored record onto the spawned object and makes it
	/// destructible and PvP-eligible. A null object or record does nothing.
	/// </summary>
	public static void UpdateGameObjectFromInstanceObject(GameObject go, ctgInstanceObject io) {
		if (go == null) {
			return;
		}
		
		if (io == null) {
			return;
		}
		
		ctgStats stats = go.GetComponent<ctgStats>();
		if (stats != null) {
			stats.instanceObjectID = io.object_id;
			stats.healthMax = io.health;
			stats.healthCurrent = io.healthCurrent;
			stats.indestructible = false;
		}

		ctgInterface ctgInt = go.GetComponent<ctgInterface>();
		if (ctgInt != null) {
			ctgInt.currentFaction = io.faction;
			ctgInt.iAmNoPVP = false;
		}
	}
	
	private void ParseObject (Dictionary<string, object> dict)
	{
		ParseObject(dict, false);
	}
	
	/// <summary>
	/// Spawns one object entry, repeating it count times. A non-scene entry with both resource name
	/// and path goes to the static networked overload instead. The count comes from "count" plus
	/// "countAdd" for each extra ship, is replaced by "countPerShip" × ships when given, and is
	/// replaced again by a random pick when "countLow" or "countHigh" is set.
	/// </summary>
	private void ParseObject (Dictionary<string, object> dict, bool isSceneObject)
	{
		string resourceName = GetString(dict, "resourceName");
		string resourcePath = GetString(dict, "resourcePath");
		string customaction = GetString(dict, "customaction");
		if (resourceName != string.Empty && resourcePath != string.Empty && !isSceneObject)
		{
			ParseObject(dict, string.Empty);
			return;
		}
		
		int extraCountPerShip = GetInt(dict, "countAdd");
		if (playerShipCount >= 2) {
			// With count 2, countAdd 1 and 3 ships, the extra is 1 × (3 − 1) = 2, so the count
			// becomes 4.
			extraCountPerShip = extraCountPerShip * (playerShipCount - 1);
			if (extraCountPerShip <= 0) {
				extraCountPerShip = 0;
			}
		} else {
			extraCountPerShip = 0;
		}
		int count = GetInt(dict, "count") + extraCountPerShip;
		if (count == 0) {
			count = 1;
		}
		int countPerShip = GetInt(dict, "countPerShip");
		if (countPerShip > 0) {
			if (playerShipCount > 0) {
				// countPerShip overrides everything above: 2 per ship with 3 ships gives 6.
				count = playerShipCount * countPerShip;
			} else {
				count = countPerShip;
			}
		}


		int countLow = GetInt(dict, "countLow");
		int countHigh = GetInt(dict, "countHigh");
		// The range shifts by the per-ship extra only when countHigh is set; low 1 and high 3 with
		// an extra of 2 gives a count of 3–5.
		if (countHigh != 0) {
			countLow += extraCountPerShip;
			countHigh += extraCountPerShip;
		}
		if (countLow != 0 || countHigh != 0) {
			count = UnityEngine.Random.Range(countLow, countHigh + 1);
		}

		string findByTag = GetString(dict, "findByTag");
		if (findByTag == "allTheGoodGuys")
		{
			findByTag = ctgAI.allTheGoodGuys;
		}
		
		bool dontAttack = GetBool(dict, "dontAttack", false);
		bool useAIControllerTargeting = GetBool(dict, "useAIControllerTargeting", false);
		
		int distance = GetInt(dict, "distance");
		string position = GetString(dict, "position");
		string rotation = GetString(dict, "rotation");
		int faction = GetInt(dict, "faction");
		
		// With one team or none, every spawned object is left without a faction.
		if (numberOfTeams <= 1)
		{
			faction = (int)ctgFaction.Faction.None;
		}
		
		// Objects tagged "SpawnBadGuy" are used as spawn positions in turn, wrapping around. An
		// explicit position string overrides them.
		GameObject[] spawnArray = GameObject.FindGameObjectsWithTag("SpawnBadGuy");
		
		int spawnCounter = -1;
		if (spawnArray != null && spawnArray.Length > 0)
		{
			spawnCounter = 0;
		}
		
		for (int i = 0; i < count; i++)
		{
			
			Vector3 pos = PosByDistance((float)distance);
			
			Quaternion rot = Quaternion.identity;
			
			if (spawnCounter >= 0)
			{
				pos = spawnArray[spawnCounter].transform.position;
				spawnCounter++;
				if (spawnCounter >= spawnArray.Length)
				{
					spawnCounter = 0;
				}
			}
			
			if (position != string.Empty)
			{
				pos = ParsePosition(position, false);
			}
			
			if (rotation != string.Empty)
			{
				rot = ParseRotation(rotation, false);
			}
			
			if (resourceName != string.Empty && resourcePath != string.Empty)
			{
				if (position == string.Empty)
				{
					pos = Vector3.zero;
				}
				CreateResource(pos, rot, resourcePath, resourceName, isSceneObject);
			}
			else if (resourceName == "Alien-Solo")
			{
				// Each alien tier uses its own running counter, so names are numbered per tier.
				CreateAlien((int)ctgAI.AILevel.Level1, levelCounters[0]++, ctgGlobalVariables.resourceAlienSolo, pos, findByTag, dontAttack, useAIControllerTargeting);
			}
			else if (resourceName == "Alien-Duet")
			{
				CreateAlien((int)ctgAI.AILevel.Level2, levelCounters[1]++, ctgGlobalVariables.resourceAlienDuet, pos, findByTag, dontAttack, useAIControllerTargeting);
			}
			else if (resourceName == "Alien-Trio")
			{
				CreateAlien((int)ctgAI.AILevel.Level3, levelCounters[2]++, ctgGlobalVariables.resourceAlienTrio, pos, findByTag, dontAttack, useAIControllerTargeting);
			}
			else if (resourceName == "Alien-Quartet")
			{
				CreateAlien((int)ctgAI.AILevel.Level4, levelCounters[3]++, ctgGlobalVariables.resourceAlienQuartet, pos, findByTag, dontAttack, useAIControllerTargeting);
			}
			else if (resourceName == "Alien-Quintet")
			{
				CreateAlien((int)ctgAI.AILevel.Level5, levelCounters[4]++, ctgGlobalVariables.resourceAlienQuintet, pos, findByTag, dontAttack, useAIControllerTargeting);
			}
			else if (resourceName == "Alien-Sentry")
			{
				CreateAlien((int)ctgAI.AILevel.Level6, levelCounters[5]++, ctgGlobalVariables.resourceAlienSentry, pos, findByTag, dontAttack, useAIControllerTargeting);
			}
			else if (resourceName == "Alien-SentryII")
			{
				CreateAlien((int)ctgAI.AILevel.Level7, levelCounters[6]++, ctgGlobalVariables.resourceAlienSentryII, pos, findByTag, dontAttack, useAIControllerTargeting);
			}
			else if (resourceName == "Alien-Mothership")
			{
				CreateAlien((int)ctgAI.AILevel.Level8, levelCounters[7]++, ctgGlobalVariables.resourceAlienMothership, pos, findByTag, dontAttack, useAIControllerTargeting);
			}
			else if (resourceName == "TransportShip" || resourceName == "TransportShipAD")
			{
				CreateTransport(transportShipName, pos, Quaternion.identity, resourceName);
			}
			else if (resourceName == "AlienTransport")
			{
				CreateAlienTransport(alienTransportName, pos, Quaternion.identity);
			}
			else if (resourceName == "AlienGate" || resourceName == "CaptureGate" || resourceName == "CaptureRing")
			{
				if (position == string.Empty)
				{
					pos = Vector3.zero;
				}
				CreateAlienGate(pos);
			}
			else if (resourceName == "Aeon")
			{
				if (position == string.Empty)
				{
					pos = Vector3.zero;
				}
				CreateAeon(pos);
			}
			else if (resourceName == "Outpost")
			{
				if (position == string.Empty)
				{
					pos = Vector3.zero;
				}
				CreateOutpost(pos);
			}
			else if (resourceName == "ScienceStation")
			{
				if (position == string.Empty)
				{
					pos = Vector3.zero;
				}
				CreateScienceStation(pos);
			}
			else if (resourceName == "Missiles")
			{
				CreateMissiles();
			}
			else if (resourceName == "Turrets")
			{
				CreateTurrets();
			}
			else if (resourceName == "AAANaruckiReactor")
			{
				CreateNaruckiReactor();
			}
			else if (resourceName == "Base" || resourceName == "HedronBase" || resourceName == "BaseBig")
			{
				CreateBase(pos, faction, resourceName);
			}
			else if (resourceName == "Flag" || resourceName == "FlagAdvanced")
			{
				CreateFlag(pos, faction, resourceName);
			}
			else if (resourceName == "Ring")
			{
				CreateRing();
			}
			else if (resourceName == "SoccerBall")
			{
				CreateSoccerBall(pos);
			}
			else if (resourceName == "PolyHedron")
			{
				CreatePolyHedron(pos);
			}
			else if (resourceName == "FriendlyAnomoly")
			{
				CreateFriendlyAnomoly(pos);
			}
			else if (resourceName == "Fleet")
			{
				// A missing location ends the whole method, skipping the remaining repeats and the
				// background call.
				ctgLocation myLocation = map.FindLocation(ctgGlobal.currentCoords);
				if (myLocation == null)
				{
					ctgServer.Logger.Log(GetType().ToString(), "No Map Found!");
					return;
				}
				
				CreateLocationFleet(myLocation);
			}
			else if (resourceName == "HiveFleet")
			{
				ctgLocation myLocation = new ctgLocation();
				myLocation.race = "Alien";
				myLocation.locationType = "home";
				CreateLocationFleet(myLocation);
			}				
			
			// Has to be here
			CreateBackgroundObject(resourceName);
		}
	}

	/// <summary>
	/// Networked spawn used for mission and spawn-script objects. It builds a custom-action header,
	/// picks the position and facing, and names "AUTO" objects. The master instantiates directly;
	/// other clients send a request over the network instead.
	/// </summary>
	public static void ParseObject (Dictionary<string, object> dict, string missionGUID)
	{
		string resourceName = GetString(dict, "resourceName");
		string resourcePath = GetString(dict, "resourcePath");
		string position = GetString(dict, "position");
		string rotation = GetString(dict, "rotation");
		string customaction = GetString(dict, "customaction");
		// Paths under "Ships/White" are redirected to "Ships/Ship".
		resourcePath = resourcePath.Replace("Ships/White", "Ships/Ship");
		
		string findByTag = GetString(dict, "findByTag");
		string lookat = GetString(dict, "lookat");
		
		int count = GetInt(dict, "count");
		if (count == 0) {
			count = 1;
		}
		
		if (findByTag == "allTheGoodGuys")
		{
			findByTag = ctgAI.allTheGoodGuys + "|AIEnemy|AIAlly";
		}
		
		// Without a distance key, objects are placed 10000 units from the origin in a random
		// direction.
		int distance = GetInt(dict, "distance", 10000);
		string aiBehavior = GetString(dict, "aiBehavior");
		if (aiBehavior == string.Empty)
		{
			aiBehavior = "Default";
		}
		for (int i = 0; i < count; i++)
		{
			
			Vector3 pos = PosByDistance((float)distance);
			if (position != string.Empty)
			{
				pos = ParsePosition(position, false);
			}
			
			if (position == string.Empty)
			{
				// Stations and outposts without a position go to the origin.
				if (resourcePath.EndsWith("Station") || resourcePath.EndsWith("Outpost"))
				{
					pos = Vector3.zero;
				}
			}
			
			Quaternion rot = Quaternion.identity;
			if (rotation != string.Empty)
			{
				rot = ParseRotation(rotation, false);
			}
			
			// "center" turns the object toward the origin and "away" turns it away from the
			// origin; this replaces any parsed rotation.
			if (lookat == "center")
			{
				Vector3 s = (Vector3.zero - pos).normalized;
				rot = Quaternion.LookRotation(s);
			}
			else if (lookat == "away")
			{
				Vector3 s = (Vector3.zero - pos).normalized;
				rot = Quaternion.LookRotation(-s);
			}

			
			string objName = resourceName;
			
			if (resourceName == "AUTO") {
				string typeCode = GetTypeCode(resourcePath);
				string raceName = ctgGlobalVariables.ColorToRace(resourcePath);
				
				// Builds a name from the race, the type code and a random number from 100 to 998,
				// retrying until no scene object has that name; for example, a Duet resource gives
				// "<race>-2.417".
				objName = raceName + "-" + typeCode + UnityEngine.Random.Range(100, 999);
				while (GameObject.Find (objName) != null) {
					objName = raceName + "-" + typeCode + UnityEngine.Random.Range(100, 999);
				}
			}
			
			// An empty GUID becomes "x", and the header line then reads SPAWN instead of MISSION.
			string dataObject = missionGUID;
			if (dataObject == string.Empty) {
				dataObject = "x";
			}
			
			string customAction = "***SPAWN***\n";
			if (dataObject != "x") {
				customAction = "***MISSION***\n";
			}
			customAction += missionGUID + "\n";
			customAction += objName + "\n";
			customAction += findByTag + "\n";
			customAction += aiBehavior + "\n";
			if (customaction != string.Empty) {
				
				customAction += customaction + "\n";
			}
			if (ctgNetworkController.IsMaster ()) {
				GameObject monster = ctgNetworkController.NetworkInstantiate (resourcePath, customAction, pos, rot, ctgNetworkController.NetworkLevels.AI, true);
				if (monster != null) {
					monster.transform.position = pos;
					monster.transform.rotation = rot;
				}
			} else {
				ctgNetworkController.GetSceneNetworkController ().RequestNetworkInstantiate (resourcePath, customAction, pos, rot);
			}
		}
	}
	/// <summary>
	/// Spawns a planet or star backdrop for a known name; any other name does nothing.
	/// </summary>
	private void CreateBackgroundObject (string resourceName)
	{
		if (resourceName == string.Empty)
		{
			return;
		}
		
		if (resourceName == "PlanetEarth")
		{
			CreateSpaceResource(ctgGlobalVariables.resourceEnvironmentPlanetEarth);
		}
		if (resourceName == "StarEarth")
		{
			CreateSpaceResource(ctgGlobalVariables.resourceEnvironmentStarEarth);
		}
		
		if (resourceName == "PlanetRed")
		{
			CreateSpaceResource(ctgGlobalVariables.resourceEnvironmentPlanetRed);
		}
		if (resourceName == "PlanetYellow")
		{
			CreateSpaceResource(ctgGlobalVariables.resourceEnvironmentPlanetYellow);
		}
		if (resourceName == "StarRed")
		{
			CreateSpaceResource(ctgGlobalVariables.resourceEnvironmentStarRed);
		}
		if (resourceName == "StarYellow")
		{
			CreateSpaceResource(ctgGlobalVariables.resourceEnvironmentStarYellow);
		}
		if (resourceName == "StarNone")
		{
			CreateSpaceResource(ctgGlobalVariables.resourceEnvironmentStarNone);
		}
		if (resourceName == "StarLight")
		{
			CreateSpaceResource(ctgGlobalVariables.resourceEnvironmentStarLight);
		}
		
		if (resourceName == "PlanetBlue")
		{
			CreateSpaceResource(ctgGlobalVariables.resourceEnvironmentPlanetBlue);
		}
		if (resourceName == "StarBlue")
		{
			CreateSpaceResource(ctgGlobalVariables.resourceEnvironmentStarBlue);
		}
		
		if (resourceName == "PlanetGreen")
		{
			CreateSpaceResource(ctgGlobalVariables.resourceEnvironmentPlanetGreen);
		}
		if (resourceName == "StarGreen")
		{
			CreateSpaceResource(ctgGlobalVariables.resourceEnvironmentStarGreen);
		}
	}
	
	/// <summary>
	/// Maps a race or its color to a signed axis, in either letter case; an unknown race gives an
	/// empty string.
	/// </summary>
	public static string RaceCluster(string race) {
		string myRace = race.ToLower();
		if (myRace == "human" || myRace == "white") {
			return "-z";
		}
		if (myRace == "zurna" || myRace == "yellow") {
			return "-x";
		}
		if (myRace == "davul" || myRace == "red") {
			return "+x";
		}
		if (myRace == "santoor" || myRace == "green") {
			return "-y";
		}
		if (myRace == "udu" || myRace == "blue") {
			return "+y";
		}
		return string.Empty;
	}
	
	/// <summary>
	/// Places an object near one axis: the chosen coordinate is set to ±distance × 80–100 % and the
	/// others are random within a 2000 radius. For example, distance 10000, cluster "+x" and a
	/// factor of 0.9 put x at 9000. It tries up to 10 times for a spot with no collider within 200
	/// units and keeps the last try otherwise. A cluster that resolves to an empty string falls
	/// back to a random direction.
	/// </summary>
	public static Vector3 PosByDistance(float distance, string cluster, string race) {
		Vector3 pos = Vector3.zero;
		
		if (distance == 0f) {
			return pos;
		}
		
		string myCluster = cluster;
		if (myCluster == "race") {
			myCluster = RaceCluster(race);
		}
		
		if (myCluster == string.Empty) {
			return PosByDistance(distance);
		}

		float percent = UnityEngine.Random.Range(0.8f, 1.0f);

		int i = 0;
		while (i < 10) {
			pos = UnityEngine.Random.insideUnitSphere * 2000;
			if (myCluster == "-x") {
				pos.x = -distance * percent;	// Zurna
			}
			if (myCluster == "+x") {
				pos.x = distance * percent;	// Davul
			}
			if (myCluster == "-y") {
				pos.y = -distance * percent;	// Santoor
			}
			if (myCluster == "+y") {
				pos.y = distance * percent;	// Udu
			}
			if (myCluster == "-z") {
				pos.z = -distance * percent;	// Human
			}
			if (myCluster == "+z") {
				pos.z = distance * percent;	// Nothing
			}
			
			if (!Physics.CheckSphere(pos, 200)) {
				return pos;
			}
			i++;
		}
		return pos;
	}
	
	/// <summary>
	/// Random point on a sphere of the given radius; up to 10 tries for a spot with no collider
	/// within 200 units, keeping the last try otherwise. A distance of 0 gives the origin.
	/// </summary>
	public static Vector3 PosByDistance(float distance)
	{
		Vector3 pos = Vector3.zero;
		
		if (distance == 0f)
		{
			return pos;
		}
		
		int i = 0;
		while (i < 10)
		{
			pos = UnityEngine.Random.onUnitSphere * distance;
			if (!Physics.CheckSphere(pos, 200))
			{
				return pos;
			}
			i++;
		}
		return pos;
	}
	
	public void CreateLocationFleet(ctgLocation location)
	{
		CreateLocationFleet(location, string.Empty);
	}
	
	/// <summary>
	/// Rejects unknown races and location types and logs them. Otherwise it lets the global
	/// variables pick a fleet for the location and spawns the number of ships that fleet lists for
	/// each size from Solo to Quintet.
	/// </summary>
	public void CreateLocationFleet(ctgLocation location, string group)
	{
		if (location.race != "White" && location.race != "Yellow" && location.race != "Red" && location.race != "Green" && location.race != "Blue" && location.race != "Alien")
		{
			ctgServer.Logger.Log(GetType().ToString(), "Unknown race: " + location.race);
			return;
		}
		
		if (location.locationType != "Small" && location.locationType != "Medium" && location.locationType != "Large" && location.locationType != "XLarge" && location.locationType != "Super" && location.locationType != "home" && location.locationType != "colony" && location.locationType != "outpost" && location.locationType != "nebula" && location.locationType != "backup")
		{
			ctgServer.Logger.Log(GetType().ToString(), "Unknown location type: " + location.locationType);
			return;
		}
		
		Dictionary<string, object> dict = ctgGlobal.PickFleet(location);
		string name = GetString(dict, "name");
		
		string[] sizeArray = new string[] { "Solo", "Duet", "Trio", "Quartet", "Quintet" };
		for (int i = 0; i < sizeArray.Length; i++)
		{
			string pointType = sizeArray[i];
			int count = GetInt(dict, sizeArray[i]);
			for (int z = 0; z < count; z++)
			{
				CreateFleetResource(location, pointType, group);
			}
		}
	}
	
	/// <summary>
	/// The first match wins, so names are tested in this order. For example, "Alien-Duet" gives
	/// "2.". The last two codes begin with a space.
	/// </summary>
	public static string GetTypeCode (string resourceName)
	{
		if (resourceName.Contains("Solo")) { return "1."; }
		if (resourceName.Contains("Duet")) { return "2."; }
		if (resourceName.Contains("Trio")) { return "3."; }
		if (resourceName.Contains("Quartet")) { return "4."; }
		if (resourceName.Contains("Quintet")) { return "5."; }
		if (resourceName.Contains("Mothership")) { return "M."; }
		if (resourceName.Contains("Station")) { return "S."; }
		if (resourceName.Contains("Outpost")) { return "O."; }
		if (resourceName.Contains("AlienBomb")) { return " T."; }
		if (resourceName.Contains("Seeker")) { return " S."; }
		
		return string.Empty;
	}

	/// <summary>
	/// Spawns one fleet ship 6000–9999 units away in a random direction, with a unique random name.
	/// White becomes the "Ship-" prefix, and the folder follows the race, so a Red location's Trio
	/// loads "Reds/Red-Trio". Backup locations use a different header and pass the location note
	/// along.
	/// </summary>
	private void CreateFleetResource(ctgLocation location, string resourceName, string group)
	{
		float distance = UnityEngine.Random.Range(6000, 10000);
		Vector3 pos = PosByDistance(distance);
		
		Quaternion rot = Quaternion.identity;
		string typeCode = GetTypeCode(resourceName);
		
		string objName = ctgGlobalVariables.ColorToRace(location.race) + "-" + typeCode + UnityEngine.Random.Range(100, 999);
		while (GameObject.Find (objName) != null) {
			objName = ctgGlobalVariables.ColorToRace(location.race) + "-" + typeCode + UnityEngine.Random.Range(100, 999);
		}
		string raceName = location.race + "-";
		if (raceName == "White-") {
			raceName = "Ship-";
		}
		
		string findByTag = ctgAI.allTheGoodGuys + "|AIEnemy|AIAlly";
		string customAction = "***INSTANTFLEET***\n";
		string note = string.Empty;
		if (location.locationType == "backup")
		{
			customAction = "***BACKUPFLEET***\n";
			note = location.note;
		}
		customAction += findByTag + "\n";
		customAction += objName + "\n";
		customAction += raceName + "\n";
		customAction += note + "\n";
		customAction += group + "\n";
		
		string path = "Ships/";
		if (raceName.StartsWith("Blue-"))
		{
			path = "Blues/";
		}
		if (raceName.StartsWith("Red-"))
		{
			path = "Reds/";
		}
		if (raceName.StartsWith("Green-"))
		{
			path = "Greens/";
		} 
		if (raceName.StartsWith("Yellow-"))
		{
			path = "Yellows/";
		} 
		if (raceName.StartsWith("Alien-"))
		{
			path = "Aliens/";
		}
		
		string fullName = path + raceName + resourceName;
		
		GameObject go = ctgNetworkController.NetworkInstantiate(fullName, customAction, pos, rot, ctgNetworkController.NetworkLevels.AI, true);
		if (go != null)
		{
			go.transform.position = pos;
			go.transform.rotation = rot;
		}
	}
	
	/// <summary>
	/// Counts what belongs to a faction: one for the local team if it matches, plus every listed
	/// object with that faction or, for faction-less objects, a name starting with the faction's
	/// color name. Collectibles, nebulae and anomalies are skipped.
	/// </summary>
	public int GetOwnerCount (ctgLocation location, int faction)
	{
		int gotcha = 0;
		
		string myTeamName = ctgGlobal.Get("teamName");
		
		ctgTeam me = ctgTeam.FindTeam(ctgNetProp, myTeamName);
		if (me.faction == faction)
		{
			gotcha += 1;
		}
		
		string factionName = "None";
		if (faction >= 0)
		{
			factionName = ctgMap.ColorNameForRace(teamNameList[faction]);
		} else if (location != null) {
			factionName = ctgMap.ColorNameForRace(location.race);
		}
		
		
		foreach (GameObject go in shipConsole.fullObjectList)
		{
			if (go == null)
			{
				continue;
			}
			
			if (go.tag == "Collectible")
			{
				continue;
			}
			
			if (go.tag == "SpaceStation")
			{
				ctgNebula nebula = go.GetComponent<ctgNebula>();
				if (nebula != null)
				{
					continue;
				}
				
				ctgSpaceAnomoly anomoly = go.GetComponent<ctgSpaceAnomoly>();
				if (anomoly != null)
				{
					continue;
				}
			}
			
			ctgInterface targetInterface = go.GetComponent<ctgInterface>();
			if (targetInterface == null)
			{
				continue;
			}
			
			if (targetInterface.currentFaction == faction)
			{
				gotcha += 1;
				continue;
			}
			else if (targetInterface.currentFaction < 0)
			{
				if (targetInterface.gameObject.name.StartsWith(factionName))
				{
					gotcha += 1;
					continue;
				}
			}
		}
		
		return gotcha;
	}
	
	public void CreateAlien(int aiLevel, int counter, string resourceName, Vector3 pos, string findByTag, bool dontAttack, bool useAIControllerTargeting)
	{
		// aiLevel starts at 1, so it is shifted to index the name table from 0.
		string objName = ctgGlobalVariables.alienShipNames[aiLevel - 1] + "-" + counter.ToString();
		string customAction = objName + "\n" + findByTag + "\n";
		
		GameObject alien = ctgNetworkController.NetworkInstantiate(resourceName, customAction, pos, Quaternion.identity, ctgNetworkController.NetworkLevels.AI, true);
		alien.transform.position = pos;
		alien.tag = "AIEnemy";
		
		ctgStats stats = alien.GetComponent<ctgStats>();
		stats.objectName = objName;
		
		ctgAI ai = alien.GetComponent<ctgAI>();
		ai.Initialize();
		ai.SetFindByTag(findByTag);
		
		ai.dontAttack = dontAttack;
		ai.useAIControllerTargeting = useAIControllerTargeting;
		
		ai.targetInterface.SendStatsUpdateToAllBut(ctgNetworkController.GetPlayerName());
	}
	
	/// <summary>
	/// Spawns the requested number of each tier, each tier on a larger sphere: spacing × 2 for Solo
	/// up to spacing × 6 for Quintet.
	/// </summary>
	public void CreateGroupOfAliens(string findByTag, bool dontAttack, bool useAIControllerTargeting, float spacing, 
	                                int level1, int level2, int level3, int level4, int level5)
	{
		
		for (int i = 0; i < level1; i++)
		{
			Vector3 pos = PosByDistance(spacing * 2f);
			CreateAlien((int)ctgAI.AILevel.Level1, levelCounters[0]++, ctgGlobalVariables.resourceAlienSolo, pos, findByTag, dontAttack, useAIControllerTargeting);
		}
		for (int i = 0; i < level2; i++)
		{
			Vector3 pos = PosByDistance(spacing * 3f);
			CreateAlien((int)ctgAI.AILevel.Level2, levelCounters[1]++, ctgGlobalVariables.resourceAlienDuet, pos, findByTag, dontAttack, useAIControllerTargeting);
		}
		for (int i = 0; i < level3; i++)
		{
			Vector3 pos = PosByDistance(spacing * 4f);
			CreateAlien((int)ctgAI.AILevel.Level3, levelCounters[2]++, ctgGlobalVariables.resourceAlienTrio, pos, findByTag, dontAttack, useAIControllerTargeting);
		}
		for (int i = 0; i < level4; i++)
		{
			Vector3 pos = PosByDistance(spacing * 5f);
			CreateAlien((int)ctgAI.AILevel.Level4, levelCounters[3]++, ctgGlobalVariables.resourceAlienQuartet, pos, findByTag, dontAttack, useAIControllerTargeting);
		}
		for (int i = 0; i < level5; i++)
		{
			Vector3 pos = PosByDistance(spacing * 6f);
			CreateAlien((int)ctgAI.AILevel.Level5, levelCounters[4]++, ctgGlobalVariables.resourceAlienQuintet, pos, findByTag, dontAttack, useAIControllerTargeting);
		}
	}
	
	//
	// CUSTOM OBJECT CREATION
	//
	private void CreateTransport(string transportObjectName, Vector3 pos, Quaternion rot, string resourceName)
	{
		// The transport's name doubles as its whole custom-action string.
		string objName = transportObjectName;
		
		string customAction = objName;

		string prefab_path = ctgGlobalVariables.resourceScenarioTransport;
		if (resourceName == "TransportShipAD")
		{
			prefab_path = ctgGlobalVariables.resourceScenarioTransportAD;
		}

		GameObject transport = ctgNetworkController.NetworkInstantiate(prefab_path, customAction, pos, rot, ctgNetworkController.NetworkLevels.AI, true);
		
		// Transports placed on the negative z side are turned to face backward; the rotation is
		// applied to both the transform and the rigidbody after spawning.
		if (pos.z < 0f)
		{
			rot = Quaternion.LookRotation(Vector3.back);
		}
		
		transport.transform.position = pos;
		transport.transform.rotation = rot;
		transport.rigidbody.position = pos;
		transport.rigidbody.rotation = rot;
		
		transport.tag = "AIAlly";
		// The AD variant is tagged as an enemy, so the transportAD search in PeriodicUpdate finds
		// it.
		if (resourceName == "TransportShipAD")
		{
			transport.tag = "AIEnemy";
		}
		
		ctgStats stats = transport.GetComponent<ctgStats>();
		stats.objectName = transportObjectName;
		
		ctgAI ai = transport.GetComponent<ctgAI>();
		ai.Initialize();
		ai.dontAttack = true;
		ai.useAIControllerTargeting = false;		
		
		ai.targetInterface.SendStatsUpdateToAllBut(ctgNetworkController.GetPlayerName());
	}
	
	/// <summary>
	/// Same pattern as CreateTransport, but always enemy-tagged; its name lets
	/// FindAlienTransportShip and ParseData recognise it.
	/// </summary>
	private void CreateAlienTransport(string transportObjectName, Vector3 pos, Quaternion rot)
	{
		string objName = transportObjectName;
		
		string customAction = objName;

		string prefab_path = ctgGlobalVariables.resourceScenarioAlienTransport;
		
		GameObject transport = ctgNetworkController.NetworkInstantiate(prefab_path, customAction, pos, rot, ctgNetworkController.NetworkLevels.AI, true);
		
		if (pos.z < 0f)
		{
			rot = Quaternion.LookRotation(Vector3.back);
		}
		
		transport.transform.position = pos;
		transport.transform.rotation = rot;
		transport.rigidbody.position = pos;
		transport.rigidbody.rotation = rot;
		
		transport.tag = "AIEnemy";
		
		ctgStats stats = transport.GetComponent<ctgStats>();
		stats.objectName = transportObjectName;
		
		ctgAI ai = transport.GetComponent<ctgAI>();
		ai.Initialize();
		ai.dontAttack = true;
		ai.useAIControllerTargeting = false;		
		
		ai.targetInterface.SendStatsUpdateToAllBut(ctgNetworkController.GetPlayerName());
	}
	
	/// <summary>
	/// Spaces are removed before splitting. One value gives a random direction at that radius, so
	/// "500" lands 500 units out; three values give x, y and z, as in "100, 0, -50". Values are
	/// read as integers unless asFloat is set.
	/// </summary>
	public static Vector3 ParsePosition(string position, bool asFloat)
	{
		Vector3 pos = Vector3.zero;
		
		if (position == string.Empty)
		{
			return Vector3.zero;
		}
		
		string posClean = position.Replace(" ", string.Empty);
		string[] array = posClean.Split(new [] {','});
		
		if (array.Length == 1)
		{
			return (UnityEngine.Random.onUnitSphere * CheckInt(array[0]));
		}
		
		if (asFloat)
		{
			pos.x = ctgGlobalVariables.CheckFloat(array[0]);
			pos.y = ctgGlobalVariables.CheckFloat(array[1]);
			pos.z = ctgGlobalVariables.CheckFloat(array[2]);
		}
		else
		{
			pos.x = CheckInt(array[0]);
			pos.y = CheckInt(array[1]);
			pos.z = CheckInt(array[2]);
		}
		return pos;
	}
	
	/// <summary>
	/// The parsed three values are used as Euler angles in degrees.
	/// </summary>
	public static Quaternion ParseRotation (string rotation, bool asFloat)
	{
		Vector3 pos = ParsePosition(rotation, asFloat);
		
		return Quaternion.Euler(pos);
	}
	
	/// <summary>
	/// Returns the first enemy-tagged object whose stats name starts with the alien transport name,
	/// or null.
	/// </summary>
	private GameObject FindAlienTransportShip ()
	{
		GameObject[] aiArray = GameObject.FindGameObjectsWithTag("AIEnemy");
		if (aiArray == null)
		{
			return null;
		}
		
		if (aiArray.Length == 0)
		{
			return null;
		}
		
		foreach (GameObject go in aiArray)
		{
			ctgStats stats = go.GetComponent<ctgStats>();
			if (stats == null)
			{
				continue;
			}
			
			if (stats.objectName.StartsWith(alienTransportName))
			{
				return go;
			}
		}
		
		return null;
	}
	
	private GameObject CreateOutpost(Vector3 pos)
	{
		Quaternion rot = Quaternion.identity;
		
		// The display name doubles as the custom-action string here and in the other simple Create
		// methods.
		GameObject go = ctgNetworkController.NetworkInstantiate(ctgGlobalVariables.resourceEnvironmentOutpost, "Outpost", pos, rot, ctgNetworkController.NetworkLevels.AI, true);
		
		return go;
	}
	
	private GameObject CreateScienceStation(Vector3 pos)
	{
		Quaternion rot = Quaternion.identity;
		
		GameObject go = ctgNetworkController.NetworkInstantiate(ctgGlobalVariables.resourceEnvironmentScienceStation, "Science Station", pos, rot, ctgNetworkController.NetworkLevels.AI, true);
		
		return go;
	}
	
	/// <summary>
	/// Non-scene objects are network-spawned. Scene objects are created locally, named and placed
	/// under "_spaceScene"; when that parent is missing they stay at the scene root.
	/// </summary>
	private GameObject CreateResource(Vector3 pos, Quaternion rot, string resourcePath, string resourceName, bool isSceneObject)
	{
		string objName = resourceName;
		
		if (resourceName == "AUTO") {
			string typeCode = GetTypeCode(resourcePath);
			string raceName = ctgGlobalVariables.ColorToRace(resourcePath);
			
			objName = raceName + "-" + typeCode + UnityEngine.Random.Range(100, 999);
			while (GameObject.Find (objName) != null) {
				objName = raceName + "-" + typeCode + UnityEngine.Random.Range(100, 999);
			}
		}

		GameObject go;
		if (!isSceneObject) {
			go = ctgNetworkController.NetworkInstantiate(resourcePath, resourceName, pos, rot, ctgNetworkController.NetworkLevels.AI, true);
		} else {
			go = (GameObject) GameObject.Instantiate(Resources.Load(resourcePath), pos, rot);
			go.name = resourceName;

			GameObject sceneAsset = GameObject.Find("_spaceScene");
			if (sceneAsset == null)
			{
				ctgServer.Logger.Log(GetType().ToString(), "Could not find: _spaceScene");
				return go;
			}
			go.transform.parent = sceneAsset.transform;
		}
		
		return go;
	}
	
	private GameObject CreateAlienGate(Vector3 pos)
	{
		Quaternion rot = Quaternion.identity;
		
		GameObject go = ctgNetworkController.NetworkInstantiate(ctgGlobalVariables.resourceEnvironmentAlienGate, "Artifact", pos, rot, ctgNetworkController.NetworkLevels.AI, true);
		
		return go;
	}
	
	private GameObject CreateAeon(Vector3 pos)
	{
		Quaternion rot = Quaternion.identity;
		GameObject go = ctgNetworkController.NetworkInstantiate(ctgGlobalVariables.resourceEnvironmentAeon, "Space Station", pos, rot, ctgNetworkController.NetworkLevels.AI, true);
		
		return go;
	}
	
	/// <summary>
	/// A base with a faction is named after its team and tinted with the team color; with no
	/// faction it is just "Base".
	/// </summary>
	private GameObject CreateBase(Vector3 pos, int faction, string resourceName)
	{
		Quaternion rot = Quaternion.identity;
		string objName = "Base";
		if (faction >= 0)
		{
			objName = "Base-" + teamNameList[faction];
		}
		string rp = ctgGlobalVariables.resourceEnvironmentBase;
		if (resourceName == "BaseBig")
		{
			rp = ctgGlobalVariables.resourceEnvironmentBaseBig;
		}
		if (resourceName == "HedronBase")
		{
			rp = ctgGlobalVariables.resourceEnvironmentHedronBase;
		}
		GameObject go = ctgNetworkController.NetworkInstantiate(rp, objName, pos, rot, ctgNetworkController.NetworkLevels.AI, true);
		
		ctgStats stats = go.GetComponent<ctgStats>();
		stats.objectName = objName;
		
		ctgInterface targetInterface = go.GetComponent<ctgInterface>();
		targetInterface.currentFaction = faction;
		if (faction >= 0)
		{
			stats.tagColorOverride = UIHelper.HexToColor(teamColorList[faction]);
		}
		
		return go;
	}
	
	private GameObject CreateFlag(Vector3 pos, int faction, string resourceName)
	{
		Quaternion rot = Quaternion.identity;
		string objName = "Flag";
		if (faction >= 0)
		{
			objName = "Flag-" + teamNameList[faction];
		}
		string rp = ctgGlobalVariables.resourceEnvironmentFlag;
		if (resourceName == "FlagAdvanced")
		{
			rp = ctgGlobalVariables.resourceEnvironmentFlagAdvanced;
		}
		
		// A flag with the same id that already exists is reused, so each team has at most one flag
		// from this method.
		GameObject go0 = ctgInterface.FindByObjectID(objName);
		if (go0 != null) {
			return go0;
		}
		
		GameObject go = ctgNetworkController.NetworkInstantiate(rp, objName, pos, rot, ctgNetworkController.NetworkLevels.AI, true);
		
		ctgStats stats = go.GetComponent<ctgStats>();
		stats.objectName = objName;
		if (faction >= 0)
		{
			ctgInterface targetInterface = go.GetComponent<ctgInterface>();
			targetInterface.currentFaction = faction;		
			stats.tagColorOverride = UIHelper.HexToColor(teamColorList[faction]);
		}
		
		return go;
	}
	
	/// <summary>
	/// Always spawned 10000 units out in a random direction.
	/// </summary>
	private GameObject CreateRing()
	{
		Vector3 pos = PosByDistance(10000);
		Quaternion rot = Quaternion.identity;
		
		string objName = "Precious";
		
		GameObject go = ctgNetworkController.NetworkInstantiate(ctgGlobalVariables.resourceEnvironmentRing, objName, pos, rot, ctgNetworkController.NetworkLevels.AI, true);
		
		ctgStats stats = go.GetComponent<ctgStats>();
		stats.objectName = objName;
		
		return go;
	}
	
	/// <summary>
	/// Loading a local star prefab turns off the scene's default directional light first. Planets
	/// lose their atmosphere mesh when the options disable atmosphere drawing.
	/// </summary>
	private void CreateSpaceResource(string resource)
	{
		if (resource.StartsWith("Environment/LocalStar"))
		{
			// Turn Off Default Light
			GameObject defaultLight = GameObject.Find("DirectionalLight");
			if (defaultLight != null)
			{
				defaultLight.light.enabled = false;
			}
		}
		
		GameObject proto = (GameObject)GameObject.Instantiate(Resources.Load(resource));
		GameObject sceneAsset = GameObject.Find("_spaceScene");
		if (sceneAsset == null)
		{
			ctgServer.Logger.Log(GetType().ToString(), "Could not find: _spaceScene");
			return;
		}
		proto.transform.parent = sceneAsset.transform;
		if (options != null) {
			if (!options.drawPlanetAtmosphere && proto.name.StartsWith("Planet")) {
				//		Atmosphere
				Transform trans = proto.transform.FindChild("Atmosphere");
				if (trans != null) {
					MeshRenderer m = trans.GetComponent<MeshRenderer>();
					if (m != null) {
						m.enabled = false;
					}
				}
			}
			
		}


	}
	
	private GameObject CreateSoccerBall(Vector3 pos)
	{
		Quaternion rot = Quaternion.identity;
		string objName = "Ball";
		
		GameObject go = ctgNetworkController.NetworkInstantiate(ctgGlobalVariables.resourceEnvironmentSoccerBall, objName, pos, rot, ctgNetworkController.NetworkLevels.AI, true);
		
		ctgStats stats = go.GetComponent<ctgStats>();
		stats.objectName = objName;
		
		return go;
	}
	
	private GameObject CreatePolyHedron(Vector3 pos)
	{
		Quaternion rot = Quaternion.identity;
		string objName = "Polyhedron";
		
		GameObject go = ctgNetworkController.NetworkInstantiate(ctgGlobalVariables.resourceEnvironmentPolyHedron, objName, pos, rot, ctgNetworkController.NetworkLevels.AI, true);
		
		ctgStats stats = go.GetComponent<ctgStats>();
		stats.objectName = objName;
		
		return go;
	}
	
	private GameObject CreateFriendlyAnomoly(Vector3 pos)
	{
		Quaternion rot = Quaternion.identity;
		string objName = "Anomaly Type B";
		
		GameObject go = ctgNetworkController.NetworkInstantiate(ctgGlobalVariables.resourceEnvironmentFriendlyAnomoly, objName, pos, rot, ctgNetworkController.NetworkLevels.AI, true);
		
		ctgStats stats = go.GetComponent<ctgStats>();
		stats.objectName = objName;
		
		return go;
	}
	
	
	/// <summary>
	/// Spawns four torpedoes on the x and z axes, each facing the origin and targeting space
	/// stations, with attacking, obstacle avoidance and target switching off.
	/// </summary>
	private void CreateMissiles()
	{
		string findByTag = "SpaceStation";
		
		for (int i = 0; i < 4; i++)
		{
			string customAction = "Torpedo-" + (i + 1).ToString() + "\n" + findByTag + "\n";
			
			Vector3 pos = PosiitonList(i);
			
			Vector3 dir = (Vector3.zero - pos).normalized;
			Quaternion rot = Quaternion.LookRotation(dir);
			
			GameObject weaponObject = ctgNetworkController.NetworkInstantiate(ctgGlobalVariables.resourceScenarioAlienMissile, customAction, pos, rot, ctgNetworkController.NetworkLevels.AI, true);
			weaponObject.transform.position = pos;
			weaponObject.transform.rotation = rot;
			weaponObject.rigidbody.position = pos;
			weaponObject.rigidbody.rotation = rot;
			
			ctgStats stats = weaponObject.GetComponent<ctgStats>();
			stats.objectName = "Torpedo-" + (i + 1).ToString();
			
			ctgAI ai = weaponObject.GetComponent<ctgAI>();
			ai.Initialize();
			ai.dontAttack = true;
			ai.SetFindByTag(findByTag);
			ai.useAIControllerTargeting = false;
			ai.avoidObstacles = false;
			ai.changeTargetIfAttacked = false;
			
			ai.targetInterface.SendStatsUpdateToAllBut(ctgNetworkController.GetPlayerName());
		}
	}
	
	/// <summary>
	/// Spawns the asteroid turret field, the super weapon and eight turrets at fixed positions.
	/// </summary>
	private void CreateTurrets()
	{
		ctgNetworkController.NetworkInstantiate(ctgGlobalVariables.resourceEnvironmentAsteroidsTurrets, string.Empty, new Vector3(20000f, -1200f, 20000f), Quaternion.identity, ctgNetworkController.NetworkLevels.AI, true);
		
		CreateSuperWeapon();
		
		CreateTurret(new Vector3(15600f, -780f, 20200f), 1);
		CreateTurret(new Vector3(15920f, -720f,	19910f), 2);
		CreateTurret(new Vector3(18400f, -780f,	15100f), 3);
		CreateTurret(new Vector3(18850f, -780f,	14954f), 4);
		CreateTurret(new Vector3(15900f, 110f, 	15800f), 5);
		CreateTurret(new Vector3(16308f,  100f,	15842), 6);
		CreateTurret(new Vector3(18800f,  380f,	20400f), 7);
		CreateTurret(new Vector3(19200f,  420f,	20400f), 8);
	}
	
	private void CreateNaruckiReactor()
	{
		string source = "Scenarios/AAANaruckiReactor";
		Vector3 pos = new Vector3(2400, -20000, 46300);
		string objectName = reactorName;
		string customAction = objectName;
		GameObject targetGameObject = ctgNetworkController.NetworkInstantiate(source, customAction, pos, Quaternion.identity, ctgNetworkController.NetworkLevels.AI,true);
		targetGameObject.tag = "AIEnemy";
		ctgStats stats = targetGameObject.GetComponent<ctgStats>();
		stats.objectName = objectName;
	}
	
	private void CreateTurret(Vector3 pos, int which)
	{
		string source = "Scenarios/Alien-Turret";
		string objectName = "Turret-" + which.ToString();
		string findByTag = ctgAI.allTheGoodGuys;
		
		string customAction = objectName + "\n" + findByTag + "\n";
		
		GameObject targetGameObject = ctgNetworkController.NetworkInstantiate(source, customAction, pos, Quaternion.identity, ctgNetworkController.NetworkLevels.AI, true);
		targetGameObject.transform.position = pos;
		targetGameObject.tag = "AIEnemy";
		ctgStats stats = targetGameObject.GetComponent<ctgStats>();
		stats.objectName = objectName;
		
		ctgAI ai = targetGameObject.GetComponent<ctgAI>();
		ai.Initialize();
		ai.SetFindByTag(findByTag);
		ai.useAIControllerTargeting = false;		
		ai.targetInterface.SendStatsUpdateToAllBut(ctgNetworkController.GetPlayerName());
	}
	
	private void CreateSuperWeapon()
	{
		string source = "Scenarios/Alien-SuperTurret";
		string objectName = superWeaponName;
		string findByTag = "SpaceStation";
		
		string customAction = objectName + "\n" + findByTag + "\n";
		
		Vector3 pos = new Vector3(18847f, 200f, 18074f);
		
		GameObject targetGameObject = ctgNetworkController.NetworkInstantiate(source, customAction, pos, Quaternion.identity, ctgNetworkController.NetworkLevels.AI, true);
		
		targetGameObject.tag = "AIEnemy";
		ctgStats stats = targetGameObject.GetComponent<ctgStats>();
		stats.objectName = objectName;
		
		ctgAI ai = targetGameObject.GetComponent<ctgAI>();
		ai.Initialize();
		ai.SetFindByTag(findByTag);
		ai.useAIControllerTargeting = false;		
		ai.dontAttack = true;
		ai.targetInterface.SendStatsUpdateToAllBut(ctgNetworkController.GetPlayerName());
	}
	
	/// <summary>
	/// Indices 0–3 pick +x, −x, +z and −z at 20000–39999 units; any other index falls back to +z.
	/// </summary>
	private Vector3 PosiitonList(int i)
	{
		float distance = UnityEngine.Random.Range(20000, 40000);
		if (i == 0)
		{
			return new Vector3(distance, 0f, 0f);
		}
		
		if (i == 1)
		{
			return new Vector3(-distance, 0f, 0f);
		}
		
		if (i == 2)
		{
			return new Vector3(0f, 0f, distance);
		}
		
		if (i == 3)
		{
			return new Vector3(0f, 0f, -distance);
		}
		
		return new Vector3(0f, 0f, distance);
		
	}
	
	
	/// <summary>
	/// Decides what happens after the local team dies in a map game. It returns true to respawn
	/// where the team is, either outside map games, without a faction, at a respawn location or
	/// when already home. Otherwise it starts a warp to the team's start location, zeroes the
	/// respawn timer and the carried hull, shield and distress values, and returns false.
	/// </summary>
	public bool HandleMyTeamDeath(int faction)
	{
		if (!useMap)
		{
			return true;
		}
		
		// No faction for you
		if (faction < 0)
		{
			return true;
		}
		
		string teamHomeName = string.Empty;
		if (teamNameList != null)
		{
			teamHomeName = teamNameList[faction];
		}
		
		// Scan For HomeLocation
		ctgLocation startLocation = map.GetStartLocation(teamHomeName);
	
		ctgLocation currentLocation = map.FindLocation(ctgGlobal.currentCoords);
		if (currentLocation != null && currentLocation.respawn)
		{
			ctgGlobal.nextDesiredLocation = string.Empty;
			ctgGlobal.forcedHome = false;
			return true;
		}
		
		ctgGlobal.nextDesiredLocation = startLocation.coords;
		
		if (ctgGlobal.nextDesiredLocation != ctgGlobal.currentCoords)
		{
			ctgGlobal.warpSequenceStarted = true;
			ctgGlobal.warpSequenceActivated = true;
			// Set Respawn to Zero
			
			SetRespawnTimeLeft(0f);
			
			ctgGlobal.forcedHome = true;
			ctgGlobal.hullBeforeJump = 0f;
			ctgGlobal.shieldBeforeJump = 0f;
			ctgGlobal.distressCallbeforeJump = 0f;
			
			return false;
		}
		else
		{
			ctgGlobal.nextDesiredLocation = string.Empty;
			ctgGlobal.forcedHome = false;
			return true;
		}
	}
	
	/// <summary>
	/// Turns "x,y" coordinates into a letter and a number: "3,2" gives 2 + 'A' = 'C', so the name
	/// is "C3". Input without a comma is returned unchanged.
	/// </summary>
	public static string CoordsName(string currentCords)
	{
		string[] myCoords = currentCords.Split(new char[]{','});
		if (myCoords == null)
		{
			return currentCords;
		}
		if (myCoords.Length < 2)
		{
			return currentCords;
		}
		
		int temp = (ctgGlobalVariables.CheckInt(myCoords[1]) + (int)'A');
		
		char c = (char)temp;
		
		return c + myCoords[0];
	}
	
	/// <summary>
	/// Reverses CoordsName: "C3" gives "3,2", and a single letter "C" gives "0,2". Text that
	/// already contains a comma is returned unchanged.
	/// </summary>
	public static string NameToCoords(string coordName) {
		if (coordName.Contains(",")) {
			return coordName;
		}
		string letter = coordName.Substring(0, 1).ToUpper();
		string num = "0";
		if (coordName.Length > 1) {
			num = coordName.Substring(1);
		}
		if (Char.IsLetter(letter[0])) {
			int i = (int)letter[0];
			i -= 65;
			letter = i.ToString();
		}
		return num + "," + letter;
	}
	
	
	public static string EncodeJSON(string s)
	{
		StringBuilder sb = new StringBuilder();
		char c;
		for (int i = 0; i < s.Length; i++)
		{
			c = s[i];
			switch (c)
			{
				case '"':
					sb.Append("\\\"");
					break;
				case '\\':
					sb.Append("\\\\");
					break;
				case '\b':
					sb.Append("\\b");
					break;
				case '\f':
					sb.Append("\\f");
					break;
				case '\n':
					sb.Append("\\n");
					break;
				case '\r':
					sb.Append("\\r");
					break;
				case '\t':
					sb.Append("\\t");
					break;
				default:
					int cc = (int)c;
					if (cc < 32 || cc > 127)
					{
						sb.AppendFormat("\\u{0:X04}", cc);
					}
					else
					{
						sb.Append(c);
					}
					break;
			}
		}
		
		return sb.ToString();
	}
	
	public ctgGameType GetPlaylistGameType(int index)
	{	
		// Returns null for an index outside the list, and looks the global variables up itself
		// when Initialize has not yet run.
		string[] idList = this.idlist.Split(new char[] { '|' });
		if (index < 0)
			return null;
		if (index >= idList.Length)
			return null;
		if (ctgGlobal == null) {
			ctgGlobal = ctgGlobalVariables.GetSceneGlobalVariables();
		}
		return ctgGlobal.GetGameType(idList[index]);
	}

}

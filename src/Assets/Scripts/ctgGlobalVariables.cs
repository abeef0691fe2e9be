using UnityEngine;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Security.Cryptography;
using System.Text;

#region loot
public class ctgGlobalVariables : MonoBehaviour
{
	/*
	GlobalVariables is a global script that is an instance in every scene
	it contains a hashtable called Dictionary that holds all important variables
	since they are not accessable from singleton classes
	*/	
	public Dictionary<string,string> dictionary;
	public ctgGameType[] gameTypes;
	public bool showDebug;
	static public int guidanceColliderLayerMask = 65536;
	static public int layersForObstacleAvoid = ~(1 << 2 | 1 << 9 | 1 << 10); // check all layers except 2,9,10
	static public int layersForRayCasting = ~(1 << 2 | 1 << 9 | 1 << 10 | 1 << 16);
	static public int layersForMainCamera = ~(1 << 9 | 1 << 10 | 1 << 24);
	#region warp vars
	public string nextDesiredScenario = string.Empty;
	public string nextDesiredScenarioName = string.Empty;
	public string currentCoords = string.Empty;
	public string nextDesiredLocation = string.Empty;
	public int nextDesiredFaction = -1;
	public bool warpSequenceStarted;
	public bool warpSequenceActivated;
	public bool forcedHome;
	public float shieldBeforeJump = 0;
	public float hullBeforeJump = 0;
	public float distressCallbeforeJump = 0;
	public bool storedScoreBeforeJump = false;
	public int aiKillsBeforeJump = 0;
	public int playerKillsBeforeJump = 0;
	public int deathsBeforeJump = 0;
	public int pointsBeforeJump = 0;
	#endregion

	#region actionText
	public string currentMissionInfo = string.Empty;
	public string actionMissionText = string.Empty;
	public string actionMissionText_var0 = string.Empty;
	public string actionMissionText_var1 = string.Empty;
	public string actionMissionText_var2 = string.Empty;
	#endregion

	public string currentInstance = string.Empty;
	public string consoleFilter = string.Empty;
	public string passwordFilter = string.Empty;
	public string friendFilter = string.Empty;

	private string currentPlaylist = string.Empty;
	private ctgAudioController ctgAudio;
	public AudioClip buttonPress;
	public AudioClip buttonSelect;
	public AudioClip chirp;

	public GameObject spaceDust;
	private bool initialized = false;
	public bool nameUnlock;
	private bool useIncluded;
	private Dictionary<string,ctgGameType> customScenarios;

	#region purchase vars
	public bool isPurchasedInEditor;
	public bool defaultToFree;
	private ctgGameService gs;
	public bool isOuya;
	#endregion
	#region customEndGame
	public float customTimeLeft = -1;
	public bool customTimeWarning;
	public string customScoreHTML = string.Empty;
	public string customScoreCSS = string.Empty;
	#endregion
	#region lists
	static public string resourceAlienSolo = "Aliens/Alien-Solo";
	static public string resourceAlienDuet = "Aliens/Alien-Duet";
	static public string resourceAlienTrio = "Aliens/Alien-Trio";
	static public string resourceAlienQuartet = "Aliens/Alien-Quartet";
	static public string resourceAlienQuintet = "Aliens/Alien-Quintet";
	static public string resourceAlienSentry = "Aliens/Alien-Sentry";
	static public string resourceAlienSentryII = "Aliens/Alien-SentryII";
	static public string resourceAlienMothership = "Aliens/Alien-Mothership";
	
	static public string resourceShipSolo = "Ships/Ship-Solo";
	static public string resourceShipDuet = "Ships/Ship-Duet";
	static public string resourceShipTrio = "Ships/Ship-Trio";
	static public string resourceShipQuartet = "Ships/Ship-Quartet";
	static public string resourceShipQuintet = "Ships/Ship-Quintet";
	static public string resourceShipEscapePod = "Ships/Ship-EscapePod";
	
	static public string resourceScenarioTransport = "Scenarios/TransportShip";
	static public string resourceScenarioTransportAD = "Scenarios/TransportShipAD";
	static public string resourceScenarioAlienTransport = "Scenarios/AAAlienTransportShip";
	static public string resourceScenarioAlienMissile = "Scenarios/AlienBomb";

	static public string resourceVersion = "UI/Version";
	static public string resourceGlobalVariables = "UI/GlobalVariables";
	static public string resourceSceneController = "UI/SceneController";
	static public string resourceUIController = "UI/UIController";
	static public string resourceShipConsoleController = "UI/ShipConsoleController";
	static public string resourceRadar = "UI/Radar";


	static public string resourceEnvironmentAeon = "Environment/Aeon";
	static public string resourceEnvironmentOutpost = "Environment/Outpost";
	static public string resourceEnvironmentScienceStation = "Environment/ScienceStation";
	static public string resourceEnvironmentWarpTunnel = "Environment/WarpTunnel";
	static public string resourceEnvironmentAsteroidsTurrets = "Environment/AsteroidTurrets";
	static public string resourceEnvironmentBase = "Environment/Base";
	static public string resourceEnvironmentBaseBig = "Environment/BaseBig";
	static public string resourceEnvironmentHedronBase = "Environment/HedronBase";
	static public string resourceEnvironmentFlag = "Environment/Flag";
	static public string resourceEnvironmentFlagAdvanced = "Environment/FlagAdvanced";
	static public string resourceEnvironmentSoccerBall = "Environment/SoccerBall";
	static public string resourceEnvironmentPolyHedron = "Environment/PolyHedron";
	static public string resourceEnvironmentRing = "Environment/Ring";
	static public string resourceEnvironmentGiantRock = "Environment/GiantRock";
	static public string resourceEnvironmentFriendlyAnomoly = "Environment/FriendlyAnomoly";
	static public string resourceEnvironmentSpawningPoints = "Environment/SpawningPoints";
	static public string resourceEnvironmentAlienGate = "Scenarios/CaptureGate";
	static public string resourceEnvironmentAlienGateLock = "Scenarios/CaptureGateLock";
	static public string resourceEnvironmentSplashDamage = "Environment/SplashDamage";
	static public string resourceEnvironmentPushForce = "Environment/PushForce";
	static public string resourceEnvironmentPlanetRed = "Environment/PlanetRed";
	static public string resourceEnvironmentStarRed = "Environment/LocalStarLargeRed";
	static public string resourceEnvironmentRedStation = "Environment/RedStation";
	static public string resourceEnvironmentPlanetBlue = "Environment/PlanetBlue";
	static public string resourceEnvironmentStarBlue = "Environment/LocalStarBlue";
	static public string resourceEnvironmentPlanetGreen = "Environment/PlanetGreen";
	static public string resourceEnvironmentStarGreen = "Environment/LocalStarGreen";
	static public string resourceEnvironmentStarNone = "Environment/LocalStarNone";
	static public string resourceEnvironmentStarLight = "Environment/LocalStarLight";
	static public string resourceEnvironmentPlanetEarth = "Environment/PlanetEarth";
	static public string resourceEnvironmentStarEarth = "Environment/LocalStarEarthSun";
	static public string resourceEnvironmentStarYellow = "Environment/LocalStarYellow";
	static public string resourceEnvironmentPlanetYellow = "Environment/PlanetYellow";
	static public string resourceFakeTarget = "Aliens/fakeTarget";
	static public string resourceThings = "Things/";
	
	static public string[] raceNameList = new string[]{"Human","Zurna","Davul","Santoor","Udu"};
	static public string[] alienShipNames = new string[]{"Drone","Fighter","Cruiser","Destroyer","Battleship","Sentry","SentryII","Mothership"};
	static public string[] productIdentifiers = new string [] {"IAP_QUINTET_PACK"}; 
	#endregion
	#region gametypes
	public Dictionary<string,ctgConfig> configList;
	public object localShipLayout;
	public string exFile = string.Empty;

	public string localShipResource = string.Empty;
	public string localShipName = string.Empty;
	#endregion
	#region getsceneglobalvariables
	public static ctgGlobalVariables GetSceneGlobalVariables()
	{
		GameObject go = GameObject.Find("GlobalVariables");
		if (go == null)
		{
			go = GameObject.Find("GlobalVariables(Clone)");
		}
		if (go == null)
		{
			go = (GameObject)GameObject.Instantiate(Resources.Load(resourceGlobalVariables));
			go.GetComponent<ctgGlobalVariables>().Initialize();
		}
		return go.GetComponent<ctgGlobalVariables>();
	}
	#endregion

	#region Initialize
	public void Initialize()
	{
		isOuya = IsOUYA();
		ctgAudio = ctgAudioController.GetSceneAudioController();
			
		quickTick = 0.3f;
		quickTickLeft = 0;
		DontDestroyOnLoad(this.gameObject);
		dictionary = new Dictionary<string,string>();
		// load other stuf, like crappy JSON files
		LoadObjectConfigs();
		LoadFleetTypes();
		LoadGameTypes();
		// purchases
		gs = ctgGameService.GetSceneGameService();
		isUpgraded = CheckUpgraded();
		if (defaultToFree)
		{
			isUpgraded = true;
		}
		if (IsUnityEditor())
		{
			nameUnlock = true;
			if (isPurchasedInEditor)
			{
				isUpgraded = true;
			}
		}
		
		initialized = true;
	}
	#endregion
	
	public static string ColorToRace(string s)
	{
		if (s.Contains("Alien"))
		{
			return "Hive";
		}
		else if (s.Contains("White") || s.Contains("Ship"))
		{
			return "Human";
		}				
		else if (s.Contains("Yellow"))
		{
			return "Zurna";
		}
		else if (s.Contains("Red"))
		{
			return "Davul";
		}	
		else if (s.Contains("Green"))
		{
			return "Santoor";
		}
		else if (s.Contains("Blue"))
		{
			return "Udu";
		}
		if (s.Contains("Neutral-Solo")) { s = "Target"; } // ships die and drop a neutral-solo, but we don't want to see 'nerual' on the UI, so let's call it 'target'
		return s;		
	}
	private List<object> fleetList;
	#region LoadFleetTypes
	private void LoadFleetTypes()
	{
		TextAsset configTextAsset = (TextAsset)Resources.Load("json/fleets");
		Dictionary<string,object> dict = GetDictionaryFromJson(configTextAsset.text);
		fleetList = GetListFromJsonObject(dict["fleets"]);
	}
	#endregion
	#region PickFleet
	public Dictionary<string,object> PickFleet(ctgLocation location)
	{
		string locationType = location.locationType;
		List<object> fleets = new List<object>();
		for (int i = 0; i < fleetList.Count; i++)
		{
			Dictionary<string,object> fleetDict = GetDictionaryFromJsonObject(fleetList[i]);
			string locationsForFleet = ctgGameType.GetString(fleetDict,"locationTypes");
			if (locationsForFleet.Contains(locationType))
			{
				fleets.Add(fleetDict);
			}
			else
			{
				string fleetName = ctgGameType.GetString(fleetDict,"name");
				if (fleetName.Contains(locationType))
				{
					fleets.Add(fleetDict);
				}
			}			
		}
		if (fleets.Count == 0) { return null; }
		int coin = UnityEngine.Random.Range( 0, fleets.Count );
		return GetDictionaryFromJsonObject(fleets[coin]);
	}
	#endregion
	#region GetScenariosDict
	private List<object> GetScenariosDict(string filePath)
	{
		TextAsset scenariosTextAsset = (TextAsset)Resources.Load(filePath);
		Dictionary<string,object> scenariosDict = GetDictionaryFromJson(scenariosTextAsset.text);
		List<object> scenariosList = GetListFromJsonObject(scenariosDict["scenarios"]);
		return scenariosList;
	}	
	#endregion
	#region LoadGameTypes
	public void LoadGameTypes()
	{
		List<object> dictTutorial = GetScenariosDict("json/gametypes-tutorial");
		List<object> dictTop = GetScenariosDict("json/gametypes-top");
		List<object> dictOS2 = GetScenariosDict("json/gametypes-os2");
		List<object> dictCW = GetScenariosDict("json/gametypes-cw");
		int skipCount = 0;// use to disable a scenario or two
		gameTypes = new ctgGameType[dictTutorial.Count + dictTop.Count + dictOS2.Count + dictCW.Count - skipCount];
		int currentIndex = 0;
		for(int i = 0; i < dictTutorial.Count; i++)
		{
			gameTypes[currentIndex] = new ctgGameType(GetDictionaryFromJsonObject(dictTutorial[i]));
			currentIndex ++;
		}
		for(int i = 0; i < dictTop.Count; i++)
		{
			gameTypes[currentIndex] = new ctgGameType(GetDictionaryFromJsonObject(dictTop[i]));
			currentIndex ++;
		}
		for(int i = 0; i < dictOS2.Count; i++)
		{
			gameTypes[currentIndex] = new ctgGameType(GetDictionaryFromJsonObject(dictOS2[i]));
			gameTypes[currentIndex].category = "open";
			currentIndex ++;
		}
		for(int i = 0; i < dictCW.Count; i++)
		{
			gameTypes[currentIndex] = new ctgGameType(GetDictionaryFromJsonObject(dictCW[i]));
			gameTypes[currentIndex].category = "open";
			gameTypes[currentIndex].requiresAccount = true;
			gameTypes[currentIndex].requiresUpgrade = true;
			gameTypes[currentIndex].upgradeOnly = true;
			currentIndex ++;
		}

	}
	#endregion
	#region HasScenario
	public bool HasScenario(string id)
	{
		ctgGameType g = GetGameType(id);
		if (g != null)
		{
			return true;
		}
		return false;
	}
	#endregion
	public void Set(string key, int val)
	{
		Set (key, val.ToString());
	}
	public void Set(string key, string val)
	{
		if (initialized == false)
		{
			Initialize();
		}
		if (dictionary.ContainsKey(key) == false)
		{
			dictionary.Add (key, val);
		}
		else
		{
			dictionary[key] = val;
		}
	}
	public string Get(string key)
	{
		if (initialized == false)
		{
			Initialize();
		}
		if (dictionary == null)
		{
			Initialize();
		}
		if (dictionary.ContainsKey(key) == false)
		{
			return string.Empty;
		}
		return dictionary[key];
	}
	public ctgGameType GetGameType()
	{
		string sceneName = Get("gameType");
		return GetGameType(sceneName);
	}
	#region IsBuiltInGameType
	public bool IsBuiltInGameType(string id)
	{
		foreach (ctgGameType g in gameTypes)
		{
			if(g.id == id)
			{
				return true;
			}
		}
		return false;
	}
	#endregion
	public ctgGameType GetGameType(string id)
	{
		foreach (ctgGameType g in gameTypes)
		{
			if(g.id == id)
			{
				return g;
			}
		}
		if (gs != null && gs.customScenarioFileData != null && gs.customScenarioFileData.ContainsKey(id))
		{
			if (customScenarios == null)
			{
				customScenarios = new Dictionary<string, ctgGameType>();
			}	
			if (customScenarios.ContainsKey(id))
			{
				return customScenarios[id];
			}
			else
			{
				ctgGameType newGameType = new ctgGameType();
				newGameType.ParseCustomScenario(gs.customScenarioFileData[id]);
				if (newGameType.category == string.Empty)
				{
					// set this as custom, because it's not otherwise defined
					newGameType.category = "custom";
				}
				customScenarios.Add(id, newGameType);
				return newGameType;
			}
		}
		if (gs == null)
		{
			return null;
		}
		else if (gs.customList == null)
		{
			return null;
		}
		else if (gs.customList.Count > 0)
		{
			foreach (ctgGameType g in gs.customList)
			{
				if(g.id == id)
				{
					return g;
				}
			}			
		}
		return null;
	}
	#region Update
	void Update()
	{
		if (initialized == false)
		{
			Initialize();
		}
		quickTickLeft = Mathf.Clamp(quickTickLeft - Time.deltaTime, 0, quickTick);
		if ( showDebug )
		{
			showDebug = false;
			DebugGlobalVariables();
		}
	}
	#endregion
	#region BackGroundLoad
	public void BackGroundLoad()
	{
		if (initialized == false)
		{
			Initialize();
		}
		if (backgroundLoadStarted == true)
		{
			return;
		}
		backgroundLoadStarted = true;
	}
	#endregion
	private string FilterObjectName(string s)
	{
		int sep = s.IndexOf("/");
		if (sep <= 0) { return s; }
		return s.Substring(sep + 1);
	}
	#region AlienShipName
	public static string AlienShipName(string s)
	{
		int numShips = NameToNumberOfPlayers(s);
		return alienShipNames[numShips - 1];
	}
	#endregion	
	#region NameToNumberOfPlayers
	public static int NameToNumberOfPlayers(string s)
	{	
		if (s == "Solo") { return 1; }
		if (s == "Duet") { return 2; }
		if (s == "Trio") { return 3; }
		if (s == "Quartet") { return 4; }
		if (s == "Quintet") { return 5; }
		return 1;
	}	
	#endregion	

	#region DebugGlobalVariables
	public void DebugGlobalVariables()
	{
		ctgServer.Logger.Log(this.GetType().ToString(), "------------DebugGlobalVariables------------");
		foreach (string key in dictionary.Keys)
		{
			ctgServer.Logger.Log(this.GetType().ToString(), key + ": " + dictionary[key]);
		}
		ctgServer.Logger.Log(this.GetType().ToString(), "-------------------------------------------");
	}
	#endregion
	private float appStoreWait = 10.0f;
	private float appStoreWaitLeft = 0.0f;
	bool backgroundLoadStarted = false;
	public bool waitingForAppStore = false;
#region LoadScreen
	
	private int savedWidth = 1024;
	private int savedHeight = 768;
	private bool isUpgraded = false;
	private bool savedRes = false;
	#endregion
	#region purchases/restore

	public void RequestProductInfo()
	{
		
	}
	public void RestorePurchase()
	{
		
	}
	public void SetUpgraded(bool b)
	{
		isUpgraded = b;
	}
	public bool IsUpgraded()
	{
		if (gs == null)
		{
			gs = ctgGameService.GetSceneGameService();
		}
		if (gs != null)
		{
			if (gs.IsUpgraded())
			{
				return true;
			}
		}
		return isUpgraded;
	}

	public bool CheckUpgraded()
	{
		if (gs == null)
		{
			gs = ctgGameService.GetSceneGameService();
		}
		if (gs != null)
		{
			if (gs.isUpdated)
			{
				return true;
			}
		}
		string purchased = PlayerPrefs.GetString("PURCHASED", string.Empty);
		if (purchased == string.Empty)
		{
			return false;
		}
		else if (purchased.Contains(productIdentifiers[0]))
		{
			
		}
		else
		{
			return false;
		}
		return true;
	}
	// purchase logic done
	#endregion
	#region DisplayAds
	public bool DisplayAds()
	{
		if (IsUnityEditor())
		{
			return false;
		}
		else if (IsWebPlayer())
		{
			return false;
		}
		return false;
	}
	#endregion
	#region ShowQuit
	public static bool ShowQuit()
	{
		
		#if UNITY_STANDALONE || UNITY_WEBPLAYER || UNITY_EDITOR
			return true;
		#else
			return false;
		#endif
	}
	#endregion
	#region IsDesktop
	public static bool IsDesktop()
	{
		bool b = false;

		#if UNITY_STANDALONE || UNITY_WEBPLAYER || UNITY_EDITOR
		b = true;
		#endif
		return b;
	}
	#endregion
	#region IsIOS
	public static bool IsIOS()
	{
		bool b = false;

		#if UNITY_IPHONE
		b = true;
		#endif
		return b;
	}
	#endregion
	#region IsMac
	public static bool IsMac()
	{
		bool b = false;

		#if UNITY_IPHONE || UNITY_STANDALONE_MAC || UNITY_WEBPLAYER_MAC
		b = true;
		#endif
		return b;
	}
	#endregion
	#region IsPC
	public static bool IsPC()
	{
		bool b = false;
		return b;
	}
	#endregion
	#region IsWebPlayer
	public static bool IsWebPlayer()
	{
		bool b = false;

		#if UNITY_WEBPLAYER
		b = true;
		#endif
		return b;
	}
	#endregion
	#region IsLinux
	public static bool IsLinux()
	{
		bool b = false;
		#if UNITY_STANDALONE_LINUX
		b = true;
		#endif
		return b;
	}
	#endregion
	#region IsAndroid
	public static bool IsAndroid()
	{
		bool b = false;

		#if UNITY_ANDROID
		b = true;
		#endif
		return b;
	}
	#endregion
	#region IsMobileDevice
	public static bool IsMobileDevice()
	{
		bool b = false;
		#if UNITY_IPHONE || UNITY_ANDROID
		b = true;
		#endif
		if (IsOUYA())
		{
			return false;
		}
		return b;
	}
	#endregion
	#region OKToBeTakei
	public static bool OKToBeTakei()
	{
		bool b = true;

		#if UNITY_ANDROID
		b = false;
		#endif
		#if UNITY_IPHONE
		b = false;
		#endif
		return b;
	}
	#endregion

	#region SloMo
	public static bool SloMo()
	{
		if (IsOUYA()) { return true; }
		if (IsMobileDevice() == false) { return false; }
		return false;
	}
	public static void SloMoObject(GameObject go)
	{
		if (SloMo() == false && IsOUYA() == false) { return; }
		if (go.name == "DirectionalLight" || go.name == "LocalDirectionalLight")
		{
			Light l = go.GetComponent<Light>();
			l.flare = null;
			return;
		}
		else if (go.name == "SpaceAnomoly")
		{
			return;
		}
		Light[] lights = go.GetComponentsInChildren<Light>();
		if (lights != null && lights.Length > 0)
		{
			for (int i = 0; i < lights.Length; i++)
			{
				lights[i].enabled = false;
			}
		}
		FlashingLight[] flashings = go.GetComponentsInChildren<FlashingLight>();
		if (flashings != null && flashings.Length > 0)
		{
			for (int i = 0; i < flashings.Length; i++)
			{
				flashings[i].enabled = false;
			}
		}
	}
	#endregion

	public void SaveRes()
	{
		if (Screen.fullScreen == false)
		{
			savedWidth = Screen.width;
			savedHeight = Screen.height;
		}
		savedRes = true;
	}
	#region AskFullScreen
	public static bool AskFullScreen()
	{
		bool b = false;

		#if UNITY_STANDALONE || UNITY_WEBPLAYER || UNITY_EDITOR
		b = true;
		#endif
		return b;
	}
	#endregion
	#region SetFullScreen
	public void SetFullScreen()
	{
		ctgServer.Logger.Log(this.GetType().ToString(), "SetFullScreen (Resolution): " + Screen.currentResolution.width.ToString() + "x" + Screen.currentResolution.height.ToString());
		if (IsOUYA())
		{
			// would do something for ouya, but it can't know the screen size, so just leave it
		}
		else
		{
			Screen.SetResolution(Screen.currentResolution.width,Screen.currentResolution.height,true);	
		}
	}
	#endregion
	#region SetWindow
	public void SetWindow()
	{
		ctgServer.Logger.Log(this.GetType().ToString(), "SetWindow: " + savedWidth.ToString() + "x" + savedHeight.ToString());
		if (savedRes)
		{
			Screen.SetResolution(savedWidth, savedHeight, false);
		}
		else
		{
			Screen.fullScreen = false;
		}
	}
	#endregion
	#region Quit
	public void Quit()
	{
		if (gs != null)
		{
			gs.RequestTerminateSession();
		}
	}
	#endregion
	public void ApplicationQuit()
	{
		Application.Quit();
	}
	#region IsOUYA
	public static bool IsOUYA()
	{
		bool b = false;
		return b;
	}
	#endregion	
	#region HasKeyboard
	public static bool HasKeyboard()
	{
		if (IsMobileDevice())
		{
			return false;
		}
		return true;
	}
	#endregion
	#region MightHaveJoystick
	public static bool MightHaveJoystick()
	{
		return true;
	}
	#endregion
	#region IsUnityEditor
	public static bool IsUnityEditor()
	{
		bool b = false;

		#if UNITY_EDITOR
		b = true;
		#endif
		return b;
	}
	#endregion

	public float quickTick = 0.5f;// wait this long before allowing another SoundEffect
	public float quickTickLeft = 0.0f;// wait this long before allowing another SoundEffect

	private void PlaySoundEffect(AudioClip audioClip)
	{
		quickTickLeft = quickTick;
		if (ctgAudio == null)
		{
			ctgAudio = ctgAudioController.GetSceneAudioController();
			if (ctgAudio == null)
			{
				return;
			}
		}
		Vector3 currentPosition = Vector3.zero;
		if (Camera.main != null)
		{
			currentPosition = Camera.main.transform.position;	
		}		
		ctgAudio.PlaySoundEffect(audioClip, currentPosition);
	}	
	#region PlayButtonPress
	public void PlayButtonPress()
	{
		PlaySoundEffect(buttonPress);
	}
	#endregion
	#region PlayButtonSelect
	public void PlayButtonSelect()
	{
		PlaySoundEffect(buttonSelect);
	}
	#endregion
	#region PlayChirp
	public void PlayChirp()
	{
		PlaySoundEffect(chirp);
	}
	#endregion	
	#region CheckInt
	public static int CheckInt(string s)
	{		
		int i = 0;
		int.TryParse(s, out i);
		return i;
	}
	#endregion
	#region CheckFloat
	public static float CheckFloat(string s)
	{
		return CheckFloat(s, System.Globalization.CultureInfo.CurrentCulture);
	}
	// a number written in the given culture (another client writes in the invariant one)
	public static float CheckFloat(string s, IFormatProvider format)
	{
		string t = s.Replace("%","");
		float f = 0.0f;
		float.TryParse(t, System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands, format, out f);
		return f;
	}
	#endregion
	#region ResetJumpSaves
	public void ResetJumpSaves()
	{
		hullBeforeJump = 0;
		shieldBeforeJump = 0;
		distressCallbeforeJump = 0;
		storedScoreBeforeJump = false;
		aiKillsBeforeJump = 0;
		playerKillsBeforeJump = 0;
		deathsBeforeJump = 0;
		pointsBeforeJump = 0;
	}
	#endregion
	public string GetCurrentPlaylist()
	{
		return currentPlaylist;
	}
	public void SetCurrentPlaylist(string s)
	{
		currentPlaylist = s;
	}
	public void ClearWarp()
	{
		warpSequenceStarted = false;
		warpSequenceActivated = false;
		nextDesiredLocation = string.Empty;
	}
	#region WarpDistance
	public float WarpDistance(string currentCoords, string nextDesiredLocation)
	{
		float t = 1.0f;
		try
		{
			string[] current = currentCoords.Split(new char[]{','});
			string[] desired = nextDesiredLocation.Split(new char[]{','});
			Vector2 a = new Vector2(
				CheckInt(current[0]),
				CheckInt(current[1])
			);
			Vector2 b = new Vector2(
				CheckInt(desired[0]),
				CheckInt(desired[1])
			);
			t = Vector2.Distance(a,b);
			if (t < 1.0f){ t = 1.0f; }
		}
		catch
		{
			t = 1.0f;
		}
		return t;
	}
	#endregion
	#region RayCastToTargetAdvanced
	public static bool RayCastToTargetAdvanced(Transform currentObject, ctgStats currentStats, GameObject targetObject, ctgStats targetObjectStats, ctgShipComponent shipComponent, bool testForLock, out RaycastHit hitInfoOut)
	{		
		hitInfoOut = new RaycastHit();		
		if (currentObject == null) { return false; }
		if (currentStats == null) { return false; }
		float max = 50000; // extended range components need this to be big
		if (targetObject != null)
		{
			float targetDistance = Vector3.Distance(currentObject.position, targetObject.transform.position);
		}
		Vector3 targetRayCast = currentObject.forward;
		if (targetObject != null)
		{
			targetRayCast = (targetObject.transform.position - currentObject.position).normalized;
		}
		// special handling for ship components
		if (shipComponent != null)
		{
			max = shipComponent.CalculatedRange();		
			float anglefromForwardVector = Vector3.Angle(targetRayCast, currentObject.forward); 
			if (anglefromForwardVector > (shipComponent.firingArc/2.0f))
			{
					// target is outside of firing arc
					if (shipComponent.firingArc != 0 && shipComponent.firingArc != 360)
					{
						targetRayCast = currentObject.forward;	
					}
			}
			if (testForLock)
			{
				if (((ctgWeapon)shipComponent).lockStatus != ctgWeapon.LockStatus.Locked)
				{
					targetRayCast = currentObject.forward;			
				}
			}		
		}
		if (max <= 0) { max = 1.0f; }
		RaycastHit[] allHits = Physics.RaycastAll(currentObject.position, targetRayCast, max, layersForRayCasting);
		if (allHits == null) { return false; }
		if (allHits.Length > 0) 
		{ 
			bool hitsTarget = false;
			float targetDist = float.MaxValue;
			float nextHitDist = float.MaxValue;
			RaycastHit targetRaycastHit = new RaycastHit();
			foreach (RaycastHit h in allHits)
			{
				if (h.collider.enabled == false)
				{
					continue;
				}
				else if (h.collider.isTrigger == true)
				{
					ctgShieldSegment ss = h.collider.GetComponent<ctgShieldSegment>();
					if(ss == null)
					{
						continue;
					}
				}
				ctgStats aStats = ctgStats.GetObjectStats(h.collider.gameObject);
				if (aStats != null) 
				{
					// ignore the parent, and any subparts of the parent
					if (aStats.objectName == currentStats.objectName)
					{
						continue;
					}
					bool isTarget = false;
					if (targetObjectStats != null && aStats.objectName == targetObjectStats.objectName) 
					{					
						isTarget = true;
					}
					if (isTarget && h.distance < targetDist) {
						hitsTarget = true;
						targetDist = h.distance;
						targetRaycastHit = h;
					}
					else
					{
						if (h.distance < nextHitDist)
						{
							nextHitDist = h.distance;
							hitInfoOut = h;
						}
						
					}
				}
				else 
				{	
					if (h.distance < nextHitDist)
					{
						nextHitDist = h.distance;
						hitInfoOut = h;
					}
				}
			}
			if (hitsTarget == false) 
			{ 
				return false; 
			}
			if (targetDist < nextHitDist)
			{
				hitInfoOut = targetRaycastHit;
				return true;
			}
		}
		return false;
	}
	#endregion
	#region UpperCaseFirstLetter
	public static string UpperCaseFirstLetter(string s)
	{
		if ( s == string.Empty ) { return s; }
		if ( s.Length <= 1 ) { return s.ToUpper(); }
		return char.ToUpper(s[0]) + s.Substring(1);
	}
	#endregion
	#region StringListContains
	public static bool StringListContains(List<string> list, string search)
	{
		string lowerSearch = search.ToLower();
		foreach(string s in list)
		{
			if (lowerSearch == s.ToLower())
			{
				return true;
			}
		}
		return false;
	}
	#endregion
	#region LoadObjectConfigs
	private void LoadObjectConfigs()
	{
		if (configList == null)
		{
			configList = new Dictionary<string,ctgConfig>();
		}
		LoadConfig("json/config-white");
		LoadConfig("json/config-yellow");
		LoadConfig("json/config-red");
		LoadConfig("json/config-green");
		LoadConfig("json/config-blue");
		LoadConfig("json/config-alien");
	}
	#endregion
	#region LoadConfig
	private void LoadConfig(string configFile)
	{
		ctgServer.Logger.Log(this.GetType().ToString(), "LoadConfig: " + configFile);
		TextAsset configTextAsset = (TextAsset)Resources.Load(configFile);
		Dictionary<string,object> dict = GetDictionaryFromJson(configTextAsset.text);
		List<object> configs = GetListFromJsonObject(dict["config"]);
		int count = configs.Count;
		if (count <= 0)
		{
			return;
		}
		for (int z = 0; z < count; z++)
		{
			Dictionary<string,object> configDict = GetDictionaryFromJsonObject(configs[z]);
			ctgConfig config = new ctgConfig(configDict);
			if (configList.ContainsKey(config.id))
			{
				configList.Remove(config.id);
			}
			configList.Add(config.id, config);
		}
	}
	#endregion
	#region FindMainCamera
	public static Camera FindMainCamera()
	{
		if (Camera.main != null) { return Camera.main; }
		GameObject mainCameraObject = GameObject.Find("Main Camera");
		if (mainCameraObject != null)
		{
			return mainCameraObject.GetComponent<Camera>();
		}
		return null;
	}
	#endregion
	#region UseEx
	public bool UseEx()
	{
		if (exFile == string.Empty)
		{
			return false;
		}
		if (IsUnityEditor())
		{
			return true;
		}
		else if (ctgNetworkController.GetSceneNetworkController().networkSystem == ctgNetworkController.NetworkSystem.LAN)
		{
			return true;
		}
		return false;
	}
	#endregion
	#region LoadEx
	public void LoadEx(string URL, ctgChat chat)
	{
		if (URL == string.Empty)
		{
			chat.AddErrorMessage("URL Can not be blank");
			return;
		}
		StartCoroutine(ExWebRequest(URL, chat));
	}
	#endregion
	#region ExWebRequest
	IEnumerator ExWebRequest(string URL, ctgChat chat)
	{
		WWW www = new WWW(URL);		
		yield return www;
		bool hasError = false;
		if (www.error != null && www.error != string.Empty)
		{
			hasError = true;
			chat.AddErrorMessage("LoadEx Failed: " + www.error);
		}
		if (!hasError)
       	{
			exFile = www.text;
			chat.AddLogMessage("LoadEx OK!");
       	}
	}
	#endregion
	#region ResourceFolder
	public static string ResourceFolder(string resourcePath)
	{
		if (resourcePath.Contains("/")) { return resourcePath; }
		string prefix = string.Empty;
		if (resourcePath.StartsWith("White-"))
		{
			prefix = "Ships/";
		}
		if (resourcePath.StartsWith("Ship-"))
		{
			prefix = "Ships/";
		}
		if (resourcePath.StartsWith("HUman-"))
		{
			prefix = "Ships/";
		}
		if (resourcePath.StartsWith("Blue-")) 
		{
			prefix = "Blues/";
		}
		if (resourcePath.StartsWith("Red-"))
		{
			prefix = "Reds/";
		}
		if (resourcePath.StartsWith("Green-"))
		{
			prefix = "Greens/";
		}
		if (resourcePath.StartsWith("Yellow-"))
		{
			prefix = "Yellows/";
		}
		if (resourcePath.StartsWith("Alien-"))
		{
			prefix = "Aliens/";
		}
		if (resourcePath == "ScienceStation" || resourcePath == "Outpost" || resourcePath == "SpaceAnomoly" || resourcePath == "FriendlyAnomoly")
		{
			prefix = "Environment/";
		}
		if (resourcePath == "Transport" || resourcePath == "TransportShip" || 
				resourcePath == "Point" || resourcePath == "AlienBomb")
		{
			prefix = "Scenarios/";
		}
		if (resourcePath.Contains("-Thing-"))
		{
			prefix = "Things/";
		}
		return prefix;
	}
	#endregion
	#region FindChildTrandform
	public static Transform FindChildTrandform(Transform start, string name)
	{
		Component[] a = start.GetComponentsInChildren(typeof(Transform), true);
		if (a == null) { return null; }
		if (a.Length <= 0) { return null; }
		for (int i = 0; i < a.Length; i++)
		{
			Transform t = (Transform)a[i];
			if (t.name == name)
			{
				return t;
			}
		}
		return null;
	}
	#endregion
	#region GetBytes
	public static byte[] GetBytes(string str)
	{
		byte[] bytes = new byte[str.Length * sizeof(char)];
		System.Buffer.BlockCopy(str.ToCharArray(), 0, bytes, 0, bytes.Length);
		return bytes;
	}
	#endregion
	#region CompressBytes
	public static byte[] CompressBytes(byte[] inputBuffer)
	{
		byte[] outputBuffer = new byte[inputBuffer.Length * 2];
		Lzf.LZF compressor = new Lzf.LZF();

		int outputLength = compressor.Compress(inputBuffer, inputBuffer.Length, outputBuffer, outputBuffer.Length);

		byte[] outputBufferFinal = new byte[outputLength];
		System.Buffer.BlockCopy(outputBuffer, 0, outputBufferFinal, 0, outputLength);
		return outputBufferFinal;
	}
	#endregion
	#region DecompressBytes
	public static byte[] DecompressBytes(byte[] inputBuffer, int originalSize)
	{
		byte[] outputBuffer = new byte[originalSize * 2];
		Lzf.LZF compressor = new Lzf.LZF();
		int outputLength = compressor.Decompress(inputBuffer, inputBuffer.Length, outputBuffer, outputBuffer.Length);
		byte[] outputBufferFinal = new byte[outputLength];
		System.Buffer.BlockCopy(outputBuffer, 0, outputBufferFinal, 0, outputLength);
		return outputBufferFinal;
	}
	#endregion
	#region GetString
	public static string GetString(byte[] bytes)
	{
		char[] chars = new char[bytes.Length / sizeof(char)];
		System.Buffer.BlockCopy(bytes, 0, chars, 0, bytes.Length);
		return new string(chars);
	}
	#endregion
	private Dictionary<string,ctgStringCache> stringCacheDict;
	#region NeedsUpdate
	public bool NeedsUpdate(string id, string value)
	{
		if (stringCacheDict == null)
		{
			ClearCache();
		}
		if (stringCacheDict.ContainsKey(id) == false)
		{
			ctgStringCache newItem = new ctgStringCache();
			newItem.id = id;
			newItem.currentValue = value;
			stringCacheDict.Add(id,newItem);
			return true;
		}
		else
		{
			ctgStringCache existingItem = stringCacheDict[id];
			if (existingItem.currentValue != value)
			{
				existingItem.currentValue = value;
				stringCacheDict[id] = existingItem;
				return true;
			}
			return false;
		}
	}
	#endregion
	#region RemoveCache
	public void RemoveCache(string key)
	{
		if (stringCacheDict == null)
		{
			return;
		}
		if (stringCacheDict.ContainsKey(key) == false)
		{
			return;
		}
		stringCacheDict.Remove(key);
	}
#endregion
#region ClearCache
	public void ClearCache()
	{
		ctgServer.Logger.Log(this.GetType().ToString(), "ClearCache");
		try
		{
			stringCacheDict = new Dictionary<string, ctgStringCache>();
		}
		catch (Exception ex)
		{
			ctgServer.Logger.Log(this.GetType().ToString(), ex);
		}
	}
#endregion
#region EffectEnemy
	public static bool EffectEnemy(ctgInterface parentInterface, ctgInterface iface)
	{
		if (iface == null) { return false; }
		if (parentInterface != null && parentInterface.gameObject.name.Contains("-Nebula"))
		{
			
			return false;
		}
		string tag = iface.tag;
		int faction = iface.currentFaction;
		if (iface.name.Contains("SuperTurret"))
		{
			return false;
		}
		if (tag == "SpaceStation")
		{
			return false;
		}else if (iface.iAmNoPVP){
			return false;
		}
		if (tag.Contains("EnemyPlayer"))
		{
			return true;
		}
		if (tag == "AllyPlayer" || tag == "NOPVPPlayer")
		{
			return false;
		}
		if (parentInterface != null)
		{	
			int enemyFac = parentInterface.currentFaction;
			if (iface.createdByTeam != string.Empty && iface.createdByTeam == parentInterface.ObjectID())
			{
				// remote players and created AI ships that match the parent can not attack the missile
				return false;			
			}
			if (tag == "AIEnemy")
			{
				if (enemyFac >= 0 && faction >= 0)
				{
					if (enemyFac != faction)
					{
						return true;
					}
					return false;
				}
				return true;
			}
			if (tag.StartsWith("Team") && tag.Contains("Player"))
			{
				if (tag == parentInterface.tag)
				{
					return false;
				}
				if (faction == enemyFac)
				{
					return false;
				}
				return true;
			}
		}
		return true;
	}
#endregion
	public static string CFMXEncrypt(string message, string key)
	{
		RailoUtil.RailoCFMXCompat rc = new RailoUtil.RailoCFMXCompat();		
		byte[] data = System.Text.Encoding.ASCII.GetBytes(message);		
		byte[] encrypted = rc.transformString(key,data);
		if (IsUnityEditor())
		{
			string debug = string.Empty;
			debug += "message.length: " + message.Length + "\n";
			debug += "data.length:" + data.Length + "\n";
			debug += "encrypted.length:" + encrypted.Length + "\n";
			Debug.Log(debug);
		}
		string result = string.Empty;
		for (int i = 0 ; i < encrypted.Length; i++)
		{
			result += encrypted[i].ToString("X2");
		}
		return result;
	}
	#region CalculateMD5Hash
	public static string CalculateMD5Hash(string input)
	{
		// step 1, calculate MD5 hash from input
		MD5 md5 = System.Security.Cryptography.MD5.Create();
		byte[] inputBytes = System.Text.Encoding.ASCII.GetBytes(input);
		byte[] hash = md5.ComputeHash(inputBytes);
		
		// step 2, convert byte array to hex string
		string result = string.Empty;
		for (int i = 0; i < hash.Length; i++)
		{
			result += hash[i].ToString("X2");
		}
		return result;
	}
	#endregion
	#region Lerp
	public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
	{
		if ( t <= 0.0f ) { return a; }
		if ( t >= 1.0f ) { return b; }
		Vector3 result = Vector3.Lerp(a,b,t);
		if ( float.IsNaN(result.x))
		{
			result.x = Mathf.Lerp(a.x,b.x,t);
		}
		if ( float.IsNaN(result.y))
		{
			result.y = Mathf.Lerp(a.y,b.y,t);
		}
		if ( float.IsNaN(result.z))
		{
			result.z = Mathf.Lerp(a.z,b.z,t);
		}
		return result;
	}
	#endregion
	#region SuperSmoothLerp
	/*
	// x0 - starting position (vector3)
	// y0 - you are smooth lerping towards this position
	// yt - position of what y0 will be after t time has elapsed
	// t - a value representing the time interval between the previous position and the current positon
	// k - a value 1-lerpRate which represents how much of the remaining distance you wish to cover per t seconds
	*/
	public static Vector3 SuperSmoothLerp(Vector3 x0, Vector3 y0, Vector3 yt, float t, float k)
	{
		Vector3 f0 = x0 - y0 + (yt - y0) / (k * t);
		return yt - (yt - y0) / (k * t) + f0 * Mathf.Exp(-k * t);
	}
	#endregion
	#region GetDictionaryFromJson
	public static Dictionary<string,object> GetDictionaryFromJson(string json)
	{
		try
		{
			return JsonConvert.DeserializeObject<Dictionary<string,object>>(json);
		}
		catch (Exception ex)
		{
			if (IsUnityEditor())
			{
				Debug.LogError(ex.Message + "\n" + json);
			}
			return null;
		}
	}	
	#endregion
	#region GetListFromJson
	public static List<object> GetListFromJson(string json)
	{
		try
		{
			return JsonConvert.DeserializeObject<List<object>>(json);
		}
		catch (Exception)
		{
			if (IsUnityEditor())
			{
				Debug.LogError(json);
			}
			return null;
		}
	}
	#endregion
	#region GetDictionaryFromJsonObject
	public static Dictionary<string,object> GetDictionaryFromJsonObject(object o)
	{
		if (o == null) { return new Dictionary<string, object>(); }
		try
		{
			JObject _o = (JObject)o;
			return _o.ToObject<Dictionary<string,object>>();
		}
		catch
		{
		}
		return o as Dictionary<string,object>;
	}
	#endregion
	#region GetListFromDict
	public static List<object> GetListFromDict(Dictionary<string,object> dict, string key)
	{
		object o = null;
		if (dict.ContainsKey(key))
		{
			o = dict[key];
		}
		return GetListFromJsonObject(o);
	}
	#endregion
	#region GetListFromJsonObject
	public static List<object> GetListFromJsonObject(object o)
	{
		if (o == null) { return new List<object>(); }
		try
		{
			JArray a = (JArray)o;
			return a.ToObject<List<object>>();
		}
		catch
		{
		}
		return o as List<object>;
	}
	#endregion
	public static string GetString(Dictionary<string,object> dict, string key)
	{
		try
		{
			return (string) dict[key];
		}catch
		{
			return string.Empty;
		}
	}
}
#endregion

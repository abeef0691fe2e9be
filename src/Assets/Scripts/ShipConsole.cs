/*
 * Drives one player's user interface for a ship with several crew seats. The console survives
 * scene loads and is found or created through GetSceneShipConsole. Initialize gathers the scene
 * helpers and wires the sibling Tactical, Helm, Engineering, Science and GM console components
 * back to this object. SetTargetInterface then binds it to a ship's ctgInterface, and most input
 * and drawing paths do nothing until that binding exists. Update and OnGUI return early until
 * isActive is set: Update reads keys, buttons and joystick and runs countdowns that rebuild the
 * tagged object lists every 5 seconds and re-sort them every 2, while FixedUpdate sends helm and
 * turret requests through targetInterface.SendData. OnGUI picks the panels for the current drawing
 * console and pushes their HTML through uiBuilder, sending only text that ctgGlobal.NeedsUpdate
 * reports as changed, and the public Handle methods take clicks back from that HTML.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;
using System.Xml.Serialization;
using System.Xml.XPath;

public class ShipConsole : MonoBehaviour
{
	/// <summary>
	/// Keeping the GameObject alive across scene loads is why GetSceneShipConsole also searches for
	/// the "(Clone)" name that Unity gives an instantiated prefab.
	/// </summary>
	private void Awake ()
	{
		DontDestroyOnLoad(this.gameObject);
	}

	/// <summary>
	/// Looks up the console in three steps: by its plain name, then by the clone name, and finally
	/// by instantiating the resource prefab. A scene with neither object therefore gets a new
	/// console on the first call. The prefab must carry a ShipConsole component, or the
	/// GetComponent call returns null.
	/// </summary>
	public static ShipConsole GetSceneShipConsole()
	{
		GameObject go = GameObject.Find("ShipConsoleController");
		if (go == null)
			go = GameObject.Find("ShipConsoleController(Clone)");
		if (go == null)
			go =(GameObject)UnityEngine.Object.Instantiate(Resources.Load(ctgGlobalVariables.resourceShipConsoleController));
		return go.GetComponent<ShipConsole>();
	}

	/// <summary>
	/// Initializes lazily if needed and only then sets isActive. Update, OnGUI and the helm input
	/// path all stay idle until this has run.
	/// </summary>
	private void Startup()
	{
		if (initialized == false)
			Initialize();
		isActive = true; // if everything goes well, this makes the console start working.
    }

	/// <summary>
	/// Both scale factors are overwritten at the start of every OnGUI pass by ctgUIHelper.GetScale.
	/// Every pixel constant in the drawing code is multiplied by one of them.
	/// </summary>
	private float xScale = 1f;
	private float yScale = 1f;
	/// <summary>
	/// Recomputed in OnGUI from the base widths below. At an xScale of 0.5, the left side is 280
	/// pixels and the right side 305.
	/// </summary>
	private float leftSideWidth;
	private float rightSideWidth;
	
	private float baseLeftSideWidth = 560f;
	private float baseRightSideWidth = 610f;

	public bool showMobileAds;
	/// <summary>
	/// When true, OnGUI draws only DrawWarpMode and returns before any other panel or input
	/// handling.
	/// </summary>
	public bool warpMode;

	public void SetDisplayAds(bool b)
	{
		showMobileAds = b;
	}

	/// <summary>
	/// Each array holds the objects carrying one tag, sorted by GameObject name, and UpdateLists
	/// refills all of them.
	/// </summary>
	private GameObject[] aiList;
	private GameObject[] aiAllyList;
	private GameObject[] enemyPlayerList;
	private GameObject[] pvpPlayerList;
	private GameObject[] nopvpPlayerList;
	private GameObject[] stationList;
	private GameObject[] baseList;
	private GameObject[] collectibleList;
	private GameObject[] allyPlayerList;
	/// <summary>
	/// Concatenation of the tag arrays in the fixed order UpdateLists uses. That order is what the
	/// "default" sort shows.
	/// </summary>
	public List<GameObject> fullObjectList;
	/// <summary>
	/// ObjectListItem wrappers of fullObjectList, rebuilt by UpdateSortedList and read by
	/// DisplayList and HandleSelection.
	/// </summary>
	private List<ObjectListItem> sortedObjectList;

	/// <summary>
	/// True only while DrawObjectList is running. Update skips both list refreshes while it is set,
	/// so the lists are not replaced mid-draw.
	/// </summary>
	private bool drawing = false;
	
	private ctgOptions options;
	private UIHelper ctgUIHelper;
	private ctgAudioController ctgAudio;
	private ctgNetworkController ctgNet;
	private ctgNetworkProperties ctgNetProp;
	private ctgGlobalVariables ctgGlobal;
	private ctgGameService gs;
	private ctgUIBuilder uiBuilder;
	
	public AudioClip buttonPress;
	public AudioClip buttonClick;
	public AudioClip buttonBeep;
	
    public bool isActive = false;
	public bool initialized = false;

	/// <summary>
	/// The ship this console controls. Nearly every draw and Handle method returns early or is
	/// skipped while this is null.
	/// </summary>
	private ctgInterface targetInterface;
	/// <summary>
	/// currentPlayerConsole is the seat the player actually holds, and currentDrawingConsole is the
	/// one shown on screen. A captain can change only the drawing console locally, while other
	/// players must ask the network to switch (see SwitchConsole).
	/// </summary>
	public ConsoleType currentPlayerConsole;
	public ConsoleType currentDrawingConsole;
	public CurrentView currentView = CurrentView.Outside;

	private Transform currentCamera;
	
	/// <summary>
	/// Copied from the ship's object name in SetTargetInterface. It is compared with createdByTeam
	/// to tell this ship's own objects (cloaks, mines, DAT colors) from others'.
	/// </summary>
	private string shipName = string.Empty;
	
	/// <summary>
	/// Per-slot click-sound counters used by PlayButtonClick(int) and UpdateClickFlag. A slot index
	/// must be below clickFlagCount, or array indexing throws.
	/// </summary>
	private int clickFlagCount = 10;
	private int[] clickFlags;

	public Color currentConsoleColor = Color.white;
	
	private GameObject sun;

	public ShipConsoleTactical shipConsoleTactical;
	public ShipConsoleHelm shipConsoleHelm;
	public ShipConsoleEngineering shipConsoleEngineering;
	public ShipConsoleScience shipConsoleScience;
	public ShipConsoleGM shipConsoleGM;

	/// <summary>
	/// Each bar texture is a single pixel of one color, built by SimpleTexture.
	/// </summary>
	private Texture2D healthBG;
	private Texture2D healthFG;
	private Texture2D shieldBG;
	private Texture2D shieldFG;
	private Texture2D energyBG;
	private Texture2D energyFG;

	private ctgJoystick joystick;
	private ctgChat chat;
	private ctgSceneController sceneController;
	private ctgRadarController radarController;

	/// <summary>
	/// White at 40% alpha, used to dim the disabled eject button.
	/// </summary>
	private Color fade = new Color(1f, 1f, 1f, 0.4f);

	public string sizeStringTest = "\n";
	public string test2 = string.Empty;
	public string test = string.Empty;

	/// <summary>
	/// Can be called more than once; Update, FixedUpdate and OnGUI each call it while initialized
	/// is false. The flag is set only at the end, so an exception partway through causes a retry on
	/// the next call.
	/// </summary>
	public void Initialize()
	{
		objectListScrollbar = new ctgScrollBar(false);
		fullObjectList = new List<GameObject>();
		sortedObjectList = new List<ObjectListItem>();

		ctgGlobal = ctgGlobalVariables.GetSceneGlobalVariables();
		options = ctgOptions.GetSceneOptions();
		ctgAudio = ctgAudioController.GetSceneAudioController();
		ctgUIHelper = UIHelper.GetSceneUIHelper();
		ctgNet = ctgNetworkController.GetSceneNetworkController();
		ctgNetProp = ctgNetworkProperties.GetSceneNetworkProperties();
		joystick = ctgJoystick.GetSceneJoyStick();
		uiBuilder = ctgUIBuilder.GetSceneUIBuilder();
		// Gives the UI builder a reference back to this console so that its HTML events can reach
		// the public Handle methods.
		uiBuilder.SetShipConsole(this);
		sceneController = ctgSceneController.GetSceneController();

		// A GameObject named "_radar" must exist in the scene. Otherwise radar is null and the
		// GetComponent call throws a NullReferenceException.
		GameObject radar = GameObject.Find("_radar");
		radarController = radar.GetComponent<ctgRadarController>();

		gs = ctgGameService.GetSceneGameService();
		chat = ctgChat.GetSceneChat();

		currentConsoleColor = ctgUIHelper.colorBlue;
		showMobileAds = ctgGlobal.DisplayAds();

		// The sub-consoles are components on this same GameObject. Each one gets a back reference
		// to this console and the shared UIHelper, and Helm and GM are the two that receive no
		// uiBuilder.
		shipConsoleTactical = GetComponent<ShipConsoleTactical>();
		shipConsoleTactical.parentConsole = this;
		shipConsoleTactical.ctgUIHelper = ctgUIHelper;
		shipConsoleTactical.uiBuilder = uiBuilder;

		shipConsoleHelm = GetComponent<ShipConsoleHelm>();
		shipConsoleHelm.parentConsole = this;
		shipConsoleHelm.ctgUIHelper = ctgUIHelper;

		shipConsoleEngineering = GetComponent<ShipConsoleEngineering>();
		shipConsoleEngineering.parentConsole = this;
		shipConsoleEngineering.ctgUIHelper = ctgUIHelper;
		shipConsoleEngineering.uiBuilder = uiBuilder;

		shipConsoleScience = GetComponent<ShipConsoleScience>();
		shipConsoleScience.parentConsole = this;
		shipConsoleScience.ctgUIHelper = ctgUIHelper;
		shipConsoleScience.uiBuilder = uiBuilder;

		shipConsoleGM = GetComponent<ShipConsoleGM>();
		shipConsoleGM.parentConsole = this;
		shipConsoleGM.ctgUIHelper = ctgUIHelper;

		// Every counter starts at zero, so the first click on any slot plays its sound.
		clickFlags = new int[clickFlagCount];
		for(int i = 0; i < clickFlagCount; i++)
			clickFlags[i] = 0;

		healthBG = SimpleTexture(0f, 0f, 0f, 0.6f);
		healthFG = SimpleTexture(1f, 0f, 0f, 0.5f);
		shieldBG = SimpleTexture(0f, 0f, 0f, 0.6f);
		shieldFG = SimpleTexture(0f, 0.78f, 1f, 0.5f);
		energyBG = SimpleTexture(0f, 0f, 0f, 0.6f);
		energyFG = SimpleTexture(0f, 1f, 0f, 0.5f);

		// Any nonzero stored value counts as having seen the controls. HandleClickedControls
		// stores 1.
		int seenControls = PlayerPrefs.GetInt("hasEverSeenControls", 0);
		if(seenControls == 0)
			hasEverSeenControls = false;
		else
			hasEverSeenControls = true;

		hasOpenedCaptainsConsole = PlayerPrefs.GetInt("hasOpenedCaptainsConsole", 0);
		// The sort key persisted by HandleSort. "default", "distance" and "name" are the values
		// that UpdateSortedList sorts on and DrawSort highlights. Any other string leaves the list
		// in default order with no sort button marked.
		sort = PlayerPrefs.GetString("shipConsole_sort", "default");

		initialized = true;
	}

	public string GetShipName()
	{
		return shipName;
	}

	/// <summary>
	/// Case-insensitive suffix test on the resource name. "Fighter-Solo" lowers to "fighter-solo",
	/// ends in "-solo" and returns false, while a name with none of the three suffixes returns
	/// true. A null name throws on ToLower.
	/// </summary>
	public static bool ShipTypeHasViewScreen(string shipType)
	{
		string strippedName = shipType.ToLower();

		if(strippedName.EndsWith("-escapepod"))
			return false;
		if(strippedName.EndsWith("-solo"))
			return false;
		if(strippedName.EndsWith("-duet"))
			return false;

		return true;
	}

	/// <summary>
	/// Binds the console to a ship and registers it with both the ship and the options panel. It
	/// then clears per-console state: Reset covers Engineering, Science and the popups, and Helm
	/// and Tactical are reset here after it. A null argument throws on GetObjectName before
	/// anything is stored.
	/// </summary>
	public void SetTargetInterface(ctgInterface targetInterface)
	{
		this.targetInterface = targetInterface;
		
		shipName = targetInterface.GetObjectName();
		
		this.targetInterface.console = this;
		
		if(options == null)
			options = ctgOptions.GetSceneOptions();
			
		options.currentInterface = targetInterface;

		Reset();

		if(shipConsoleHelm != null)
			shipConsoleHelm.Reset();

		if(shipConsoleTactical != null)
			shipConsoleTactical.Reset();
	}

	/// <summary>
	/// Clears the deferred clickedHideUI and clickedView requests so that input queued for the
	/// previous ship is not applied to the new one.
	/// </summary>
	private void Reset()
	{
		if(shipConsoleEngineering != null)
			shipConsoleEngineering.Reset();

		if(shipConsoleScience != null)
			shipConsoleScience.Reset();

		clickedHideUI = false;
		clickedView = false;
		
		if(ctgUIHelper != null)
		{
			ctgUIHelper.displayConsolePopup = false;
			ctgUIHelper.displayConfigAbilitiesPopup = false;
		}
	}

	private bool hasEverSeenControls = false;

	/// <summary>
	/// True only while Tactical is being drawn on a ship with turret controls. SetCurrentView then
	/// uses the turret camera for the Front view.
	/// </summary>
	private bool ConsoleUsesTurret()
	{
		if(targetInterface == null)
			return false;
		
		if(targetInterface.turretControls == true && currentDrawingConsole == ConsoleType.Tactical)
			return true;
		
		return false;
	}
	
	/// <summary>
	/// Picks the camera transform for the requested view and hands it to the main ctgCamera.
	/// Interior views (Back, Left, Right and non-turret Front) hide the ship model, while Outside
	/// and turret views show it.
	/// </summary>
	public void SetCurrentView(CurrentView currentView)
	{
		// The view is stored before the null check, so a view chosen with no ship bound is applied
		// by a later UpdateView.
		this.currentView = currentView;

		// Stays true unless a turret controller overrides it through
		// useLocalCoordinatesForTurretView.
		bool lookForwards = true;

		if(targetInterface == null)
			return;
		
		// The follow target defaults to the ship itself. Only the Duet and Quartet tactical
		// Outside view replaces it with the turret target that GetTurretFollowCamera returns.
		Transform followTarget = targetInterface.transform;
		
		// The None view stops the main camera from rendering any layer, and it still passes a null
		// camera transform to SetObservingTransform below.
		if(currentView == CurrentView.None)
		{
			TurnOffCameras();
			currentCamera = null;
		}
		else if(currentView == CurrentView.Front)
		{
			TurnOnCameras();
			if(targetInterface != null)
			{
				// Tactical on a turret ship keeps the ship model visible and looks through the
				// turret camera.
				if(ConsoleUsesTurret())
				{
					targetInterface.ToggleVisibile(true);
					ctgTurretController turretController = null;
					currentCamera = targetInterface.GetTurretCamera(out turretController);
					
					if(turretController != null)
						lookForwards = turretController.useLocalCoordinatesForTurretView;
				}
				else
				{
					targetInterface.ToggleVisibile(false);
					currentCamera = targetInterface.GetFrontCamera();
				}
			}
		}
		else if(currentView == CurrentView.Back)
		{
			TurnOnCameras();
			if(targetInterface != null)
			{
				targetInterface.ToggleVisibile(false);
				currentCamera = targetInterface.GetBackCamera();
			}
		}
		else if(currentView == CurrentView.Left)
		{
			TurnOnCameras();
			if(targetInterface != null)
			{
				targetInterface.ToggleVisibile(false);
				currentCamera = targetInterface.GetLeftCamera();
			}
		}
		else if(currentView == CurrentView.Right)
		{
			TurnOnCameras();
			if(targetInterface != null)
			{
				targetInterface.ToggleVisibile(false);
				currentCamera = targetInterface.GetRightCamera();
			}
		}
		else if(currentView == CurrentView.Outside)
		{
			TurnOnCameras();
			if(targetInterface != null)
			{
				if(currentDrawingConsole == ConsoleType.Tactical)
				{
					// Duet and Quartet gunners follow their turret when outside; every other ship
					// type follows the hull camera.
					if(targetInterface.interfaceType == ctgInterface.InterfaceType.Duet ||
					   targetInterface.interfaceType == ctgInterface.InterfaceType.Quartet)
					{
						targetInterface.ToggleVisibile(true);
						currentCamera = targetInterface.GetTurretFollowCamera(out followTarget);
					}
					else
					{
						targetInterface.ToggleVisibile(true);
						currentCamera = targetInterface.GetFollowCamera();
					}
				}
				else
				{
					targetInterface.ToggleVisibile(true);
					currentCamera = targetInterface.GetFollowCamera();
				}
			}
		}
		
		// SET THE CAMERA TARGET
		
		Camera cam = ctgGlobalVariables.FindMainCamera();
		// With no ctgCamera on the main camera, the view and model visibility still change, but no
		// observing transform is set.
		ctgCamera ctgCam = cam.GetComponent<ctgCamera>();
		if(ctgCam != null)
		{
			bool lookAtTarget = false;
			// lookAtTarget is true only for the Outside view, and never for the Duet tactical
			// seat, which leaves it false.
			if(targetInterface.interfaceType == ctgInterface.InterfaceType.Duet && currentDrawingConsole == ConsoleType.Tactical)
			{
				// leave this section blank for now.
			}
			else if(currentView == CurrentView.Outside)
			{
				lookAtTarget = true;
			}
			
			ctgCam.SetObservingTransform(followTarget, currentCamera, lookAtTarget, lookForwards);
		}
	}

	/// <summary>
	/// Re-applies the stored view, for example after the drawing console changes and turret or
	/// follow cameras must be chosen again.
	/// </summary>
	public void UpdateView()
	{
		SetCurrentView(currentView);
	}

	/// <summary>
	/// Viewscreen seats start looking forward and back seats start looking backward, both with the
	/// cursor hidden; every other console starts outside.
	/// </summary>
	public void SetFirstView()
	{
		if(currentDrawingConsole == ConsoleType.Viewscreen)
		{
			SetCurrentView(ShipConsole.CurrentView.Front);
			// Setting 0 starts with the UI hidden and 1 or more starts with it shown. A negative
			// setting leaves hideUI as it was.
			if(options.currentViewScreenSetting == 0)
				hideUI = true;
			else if(options.currentViewScreenSetting >= 1)
				hideUI = false;
			Screen.showCursor = false;
		}
		else if(currentDrawingConsole == ConsoleType.BackViewscreen)
		{
			SetCurrentView(ShipConsole.CurrentView.Back);
			if(options.currentViewScreenSetting == 0)
				hideUI = true;
			else if(options.currentViewScreenSetting >= 1)
				hideUI = false;
			Screen.showCursor = false;
		}
		else
		{
			SetCurrentView(ShipConsole.CurrentView.Outside);
		}
	}

	/// <summary>
	/// A culling mask of 0 makes the main camera render no layers. TurnOnCameras restores the mask.
	/// </summary>
	private void TurnOffCameras()
	{
		// disable rendering the main scene.
		GameObject go = GameObject.Find("Main Camera");
		Camera cam = go.GetComponent<Camera>();
		
		// Looks the camera up by the literal name "Main Camera", so it throws if no object carries
		// that name.
		cam.cullingMask = 0;
	}

	/// <summary>
	/// Restores the layer set stored in ctgGlobalVariables.layersForMainCamera.
	/// </summary>
	private void TurnOnCameras()
	{
		Camera cam = ctgGlobalVariables.FindMainCamera();
		cam.cullingMask = ctgGlobalVariables.layersForMainCamera;
	}
	
	/// <summary>
	/// Zeroing the countdown makes the next Update rebuild the object lists, provided
	/// DrawObjectList is not running. If no console exists yet, the lookup creates one.
	/// </summary>
	public static void ForceNextUpdate()
	{
		ShipConsole consoleScript = GetSceneShipConsole();
		consoleScript.timeTillNextUpdateLeft = 0;
	}
	
	/// <summary>
	/// Each "Left" field counts down in Update, clamped to the range from 0 to its period. The
	/// action fires when the count reaches 0 and the count is then reset to the full period.
	/// </summary>
	private float timeTillNextUpdate = 5f;
	private float timeTillNextUpdateLeft = 0f;
	private float every2Seconds = 2f;
	private float every2SecondsLeft = 0f;
	private float timeTillHideUI = 20f;
	/// <summary>
	/// Reset to the full 20 seconds by mouse movement, any key and clicks in OnGUI. While a
	/// viewscreen is drawn, Update does not count it down.
	/// </summary>
	public float timeTillHideUILeft = 20f;
	private bool clickedHideUI = false;
	private bool clickedView = false;

	/// <summary>
	/// A half-second debounce. Clicks, view changes, switches and highlight toggles set
	/// quickTickLeft, and some inputs are ignored until it runs out.
	/// </summary>
	private float quickTick = 0.5f;
	private float quickTickLeft = 0.0f;
	
	/// <summary>
	/// Limits how often DisplayList pushes the distance column: at most every 0.05 seconds unless
	/// the names or buttons changed.
	/// </summary>
	private float displayTick = 0.05f;
	private float displayTickLeft = 0.0f;

	/// <summary>
	/// Screen position of the mouse in the previous frame of a right-button drag, used to turn
	/// mouse movement into a rotation.
	/// </summary>
	public Vector2 camMousePos = Vector2.zero;

	private ctgCamera cam;
	
	private float lastMouseX = 0f;
	private float lastMouseY = 0f;

	private Rect objectListSliderRect = new Rect(0, 0, 1, 1);
	private Rect objectListSliderRectFudge = new Rect(0, 0, 1, 1);
	/// <summary>
	/// A pending step through the target list: -1 for previous, 1 for next and 0 for none.
	/// HandleSelection or DisplayList consumes it and sets it back to 0.
	/// </summary>
	private int pickNextObject = 0;

	/// <summary>
	/// On desktop, dragging with the right mouse button rotates the free camera. Mobile devices
	/// return at once.
	/// </summary>
	private void CheckFreeCamera()
	{
		if(ctgGlobalVariables.IsMobileDevice())
			return;

		// The press records the starting point, so the first drag frame rotates from there and not
		// from a stale position.
		if(Input.GetMouseButtonDown(1))
		{
			if(cam == null)
				cam = ctgGlobalVariables.FindMainCamera().GetComponent<ctgCamera>();
			if(cam == null)
				return;

			camMousePos = Input.mousePosition;
		}

		if(Input.GetMouseButton(1))
		{
			if(cam == null)
				cam = ctgGlobalVariables.FindMainCamera().GetComponent<ctgCamera>();
			if(cam == null)
				return;

			Vector2 mousePos = Input.mousePosition;
			// The turn is proportional to mouse movement and frame time. A 10-pixel horizontal
			// move in a 0.02-second frame gives a yaw of 5 × 0.02 × 10 = 1.
			float yaw = 5.0f * Time.deltaTime * (mousePos.x - camMousePos.x);
			float pitch = 5.0f * Time.deltaTime * (mousePos.y - camMousePos.y);

			cam.FreeRotate(yaw, pitch);

			camMousePos = mousePos;
		}
	}

	private float every5Minutes = 300f;
	private float every5MinutesLeft = 300f;

	/// <summary>
	/// Runs only on the captain's seat. If the ship has no Science console, it triggers the
	/// engineering shield frequency change with false, which HandleFrequencyChange passes as true
	/// when done by hand.
	/// </summary>
	private void Every5Minutes()
	{
		every5MinutesLeft = every5Minutes;
		
		if(targetInterface == null)
			return;
		
		if(currentPlayerConsole != ConsoleType.Captain)
			return; // only capt should be doing this..

		bool hasScience = HasConsole(targetInterface, ShipConsole.ConsoleType.Science);
		
		if(hasScience == false)
			shipConsoleEngineering.ConsoleShieldFreqChange(targetInterface, false);
	}	
	
	/// <summary>
	/// hideUI hides most panels (see DrawConsoles). largeArrowAlpha fades the off-screen target
	/// arrow at a rate of 2 per second in the direction of largeArrowAlphaDir, so a full fade takes
	/// half a second.
	/// </summary>
	private bool hideUI = false;
	private bool hasMap = false;
	private float largeArrowAlpha = 0f;
	private int largeArrowAlphaDir = 0;

	/// <summary>
	/// Set by the matching Draw method on each pass and checked again in the Handle method. An HTML
	/// click therefore acts only if the last draw showed the function as available.
	/// </summary>
	private bool selfDestructAvailable = false;
	private bool highlightAvailable = false;
	private bool remoteDetonateAvailable = false;

	public Texture2D statsTexture;

	public bool hideViewSwitches = false;

	private bool drawGM = false;
	private bool hasHelmPerson = false;

	public bool hideConsoleButtons;
	public bool useSkipDrawing;

	public bool hideTargetButtons;
	public bool hideEngineBoost;

	private bool canUseWarp;
	private bool canUseCustomAction;
	public bool iHaveReinforcements;
	private bool escapePodBoostAvailable;

	/// <summary>
	/// Filled from ctgGlobal in Update when null. DrawConsoles reads its useMap without a null
	/// check.
	/// </summary>
	public ctgGameType currentGameType;

	/// <summary>
	/// Handles per-frame input and the refresh timers. Actions that must happen inside OnGUI, such
	/// as hiding the UI and changing the view, are only flagged here.
	/// </summary>
	private void Update()
	{
        if (!isActive)
            return;

		if (initialized == false)
			Initialize();

		// update current game type if not already set. (IE: in the lobby room)
		if(currentGameType == null)
			currentGameType = ctgGlobal.GetGameType();

		// Both ticks count down every frame and are clamped to 0. Code elsewhere treats 0 as
		// "ready" and sets them back to their full period after acting.
		quickTickLeft = Mathf.Clamp(quickTickLeft - Time.deltaTime, 0, quickTick);
		displayTickLeft = Mathf.Clamp(displayTickLeft - Time.deltaTime, 0, displayTick);
		
		// Helm input and the free camera are read only when a ship is bound and no overlay covers
		// the screen.
		if(targetInterface != null && ctgUIHelper.Overlay() == false)
		{
			bool ImFlyingThisCrazyThing = targetInterface.ImFlyingThisCrazyThing();
			
			CheckHelmInput(ImFlyingThisCrazyThing);
			CheckFreeCamera();
		}
		
		// Next and previous targets only set a request. The list code applies it on the next GUI
		// pass, after the list has been rebuilt.
		if(uiBuilder.GetButton("NextTarget", 0.4f))
		{
			// handle this somewhere else
			pickNextObject = 1;
		}
		if(uiBuilder.GetButton("PreviousTarget", 0.4f))
		{
			// handle this somewhere else
			pickNextObject = -1;
		}
		// Plays the click sound when no enemy qualifies, or the press sound and selects the enemy
		// when one does.
		if(uiBuilder.GetButton("ClosestEnemyTarget", 0.4f))
		{
			GameObject go = FindClosestEnemy();
			if(go == null)
			{
				PlayButtonClick();
			}
			else
			{
				PlayButtonPress();
				SetCurrentSelectedObject(go);
			}
		}
		
		// The joystick menu button opens options only if they are not already showing.
		if(joystick.used && ctgUIHelper.Overlay() == false)
		{
			if(joystick.MenuButtonPressed() && options.drawOptions == false)
			{
				PlayButtonPress();
				options.HideAll();
				options.drawOptions = true;
			}
		}

		// The U key cycles three states together with HandleHideUI. With the UI hidden, it shows
		// the UI with the radar off. With the UI shown and the radar off, it turns the radar on.
		// With both showing, it hides the UI and the radar.
		if(uiBuilder.GetKeyDown(KeyCode.U))
		{
			if(hideUI == true)
			{
				PlayButtonPress();
				hideUI = false;

				timeTillHideUILeft = timeTillHideUI;

				radarController.display = false;
			}
			else
			{
				// The hide itself runs in OnGUI through HandleHideUI, which calls
				// ctgUIBuilder.SetVisible.
				clickedHideUI = true;
			}
		}

		// Control+V is left to other handlers; plain V queues a view cycle for OnGUI.
		if(uiBuilder.GetKeyDown(KeyCode.V) && !Input.GetKey(KeyCode.LeftControl))
		{
			clickedView = true;
		}

		// Escape on desktop toggles options after closing every other options panel, and it takes
		// focus away from chat.
		if(ctgGlobalVariables.IsDesktop() && Input.GetKeyDown(KeyCode.Escape))
		{
			PlayButtonPress();

			bool drawingOptions = options.drawOptions;

			options.HideAll();
			options.drawOptions = !drawingOptions;

			chat.Defocus();
		}

		// With isOuya set, the Android back-key handling below is skipped.
		if(ctgGlobal.isOuya)
		{
		}
		else if(ctgGlobalVariables.IsAndroid() && Input.GetKeyDown(KeyCode.Escape))
		{
			PlayButtonPress();
			
			options.HideAll();
			options.leaveRoom = true;
		}

		// While drawing is true the countdown stays at 0, so the refresh fires on the first later
		// frame when drawing is false.
		timeTillNextUpdateLeft = Mathf.Clamp(timeTillNextUpdateLeft - Time.deltaTime, 0, timeTillNextUpdate);
		if(timeTillNextUpdateLeft == 0 && drawing == false)
		{
			UpdateLists();
			timeTillNextUpdateLeft = timeTillNextUpdate;
		}

		// Re-sorting every 2 seconds keeps distance order current between the 5-second list
		// rebuilds, without searching the scene again.
		every2SecondsLeft = Mathf.Clamp(every2SecondsLeft - Time.deltaTime, 0, every2Seconds);
		if(every2SecondsLeft == 0 && drawing == false)
		{
			UpdateSortedList();
			every2SecondsLeft = every2Seconds;
		}

		// Every5Minutes resets its own countdown before it can return early, so the task is
		// retried 300 seconds later even when it did nothing.
		every5MinutesLeft = Mathf.Clamp(every5MinutesLeft - Time.deltaTime, 0, every5Minutes);
		if(every5MinutesLeft <= 0f)
		{
			Every5Minutes();
			every5MinutesLeft = every5Minutes;
		}

		// make the UI hide after awhile..
		if(currentDrawingConsole == ShipConsole.ConsoleType.Viewscreen || currentDrawingConsole == ShipConsole.ConsoleType.BackViewscreen)
		{
		}
		else
		{
			// Only non-viewscreen consoles count the auto-hide timer down.
			timeTillHideUILeft = Mathf.Clamp(timeTillHideUILeft - Time.deltaTime, 0, timeTillHideUI);
		}

		// Changes how fast the arrow indicators fade in or out..
		largeArrowAlpha = Mathf.Clamp(largeArrowAlpha + Time.deltaTime * largeArrowAlphaDir, 0, 1f);

		// Both blink fades advance here once per frame. DisplayList reads their alpha for the
		// targeting asterisk and the captain highlight.
		infoBlink.UpdateFade();
		captainHighlightBlink.UpdateFade();
	}

	/// <summary>
	/// Runs even before Startup, but returns early until a ship is bound. Movement requests are
	/// sent at the fixed physics rate, not the frame rate.
	/// </summary>
	private void FixedUpdate()
	{
		if (initialized == false)
			Initialize();
		
		// don't continue if we don't have a target interface.
		if(targetInterface == null)
			return;
		
		// Uses the fixed step length so that turret input is scaled per physics step.
		CheckShipMovementRequest(Time.fixedDeltaTime);
	}

	private void LateUpdate()
	{
	}

	public void SetHelmDesiredSpeed(float f)
	{
		shipConsoleHelm.desiredSpeed = f;
	}

	/// <summary>
	/// Zeroes values strictly between -0.1 and 0.1. An input of 0.05 becomes 0, while -0.15 and 0.1
	/// pass unchanged.
	/// </summary>
	private float DeadZone(float x)
	{
		if(x < 0.1f && x > -0.1f)
			return 0;
		return x;
	}

	/// <summary>
	/// Sends the turn vector on every call, even when it is zero, so a released stick also stops
	/// the ship. Speed and turret requests are sent only when there is new input.
	/// </summary>
	private void CheckShipMovementRequest(float deltaTime)
	{
		// propulsion information
		Vector3 finalDesired = new Vector3(DeadZone(shipConsoleHelm.turnDesired.x),
		                                   DeadZone(shipConsoleHelm.turnDesired.y),
		                                   DeadZone(shipConsoleHelm.turnDesired.z));
		
		// The SendData channel strings are protocol tokens of the ship interface.
		if(targetInterface != null)
			targetInterface.SendData("e", "t", finalDesired.x, finalDesired.y, finalDesired.z);
		
		// if we're using "SetSpeed" ...
		if(shipConsoleHelm.useSpeedSet == true)
		{
			// An absolute speed request overrides an incremental change in the same step, is
			// clamped to the range from -0.2 to 1 and is consumed once, after which useSpeedSet
			// and speedSet are cleared.
			shipConsoleHelm.desiredSpeed = Mathf.Clamp(shipConsoleHelm.speedSet, -0.2f, 1);
			if(targetInterface != null)
				targetInterface.SendData("e", "f", shipConsoleHelm.desiredSpeed);
			shipConsoleHelm.useSpeedSet = false;
			shipConsoleHelm.speedSet = 0f;
		}
		else if(shipConsoleHelm.speedChange != 0)
		{
			// Each unit of speedChange moves the desired speed by 0.01 within the same range. A
			// desired speed of 0.5 with a change of 5 becomes 0.55.
			float speedMultiplier = 0.01f;
			float speedAdjust = speedMultiplier * shipConsoleHelm.speedChange;
			shipConsoleHelm.desiredSpeed = Mathf.Clamp(shipConsoleHelm.desiredSpeed + speedAdjust, -0.2f, 1);
			
			if(targetInterface != null)
				targetInterface.SendData("e", "f", shipConsoleHelm.desiredSpeed);
			
			shipConsoleHelm.speedChange = 0f;
		}
		
		// turret information
		Vector3 turretFinal = shipConsoleTactical.turnDesired;
		// Turret input is sent only when nonzero. It is then cleared, so each request reaches the
		// ship once.
		if(turretFinal != Vector3.zero)
		{
			turretFinal *= deltaTime;
			
			if(targetInterface != null)
				targetInterface.SendData("w", "r", 0f, shipConsoleTactical.turnDesired.x, shipConsoleTactical.turnDesired.y, shipConsoleTactical.turnDesired.z);
		
			shipConsoleTactical.turnDesired = Vector3.zero;
		}
	}
	
	private string whichObjectList = "SpaceStation";

	/// <summary>
	/// Left margin of the side panels in unscaled pixels, multiplied by xScale wherever it is used.
	/// </summary>
	private float baseLeftMargin = 14;
	
	private string sort = "default";

	private float sliderValue = 99999;

	/// <summary>
	/// Viewscreen seats with a setting below 3 hide chat. The same threshold hides the console
	/// switches in DrawConsoleSwitches.
	/// </summary>
	public bool HideViewScreenChat()
	{
		if(options == null)
			return false;
		
		if(currentDrawingConsole == ConsoleType.Viewscreen || currentDrawingConsole == ConsoleType.BackViewscreen)
		{
			// Viewscreen settings gate features in steps: 0 starts with the UI hidden, below 2
			// hides the object list and console ID, and below 3 hides chat and switches.
			if(options.currentViewScreenSetting < 3)
				return true;
		}
		return false;
	}
	
	public bool HideUI()
	{
		if(hideUI == true)
			return true;
		return false;
	}

	/// <summary>
	/// Fade helpers advanced each frame in Update. infoBlink gates the targeting asterisk in
	/// DisplayList, and captainHighlightBlink sets the alpha of the captain's highlighted row.
	/// </summary>
	ctgFadeInOut infoBlink = new ctgFadeInOut(2, 0.3f);
	ctgFadeInOut captainHighlightBlink = new ctgFadeInOut(1.5f, 0.3f);
	
	/// <summary>
	/// Toggles between a hidden UI with a hidden cursor and a shown UI with a shown cursor.
	/// </summary>
	private void ViewCycle()
	{
		if(hideUI == false)
		{
			hideUI = true;
			Screen.showCursor = false;
		}
		else
		{
			hideUI = false;
			Screen.showCursor = true;
		}
	}
	
	/// <summary>
	/// The D-pad popups exclude each other: opening one closes the other two and the options
	/// panels. Once a popup is open, the return below ignores the remaining inputs in that pass.
	/// </summary>
	private void CheckJoystick()
	{
		joystick.CheckJoystick();
		
		// D-pad down toggles chat and is checked first, so it works even while another popup is
		// open.
		if(joystick.DPadDownPressed())
		{
			options.HideAll();
			chat.displayPopup = !chat.displayPopup;
			ctgUIHelper.displayConsolePopup = false;

			ctgUIHelper.displayConfigAbilitiesPopup = false;

		}
		
		// While chat is open, the remaining joystick inputs are ignored.
		if(chat.displayPopup == true)
			return;
		
		// D-pad left toggles the console switch popup.
		if(joystick.DPadLeftPressed())
		{
			options.HideAll();
			ctgUIHelper.displayConsolePopup = !ctgUIHelper.displayConsolePopup;
			chat.displayPopup = false;

			ctgUIHelper.displayConfigAbilitiesPopup = false;
		}
		
		if(ctgUIHelper.displayConsolePopup == true)
			return;


		if(joystick.DPadRightPressed())
		{
			options.HideAll();
			ctgUIHelper.displayConfigAbilitiesPopup = !ctgUIHelper.displayConfigAbilitiesPopup;
			ctgUIHelper.displayConsolePopup = false;
			chat.displayPopup = false;

		}

		if(ctgUIHelper.displayConfigAbilitiesPopup == true)
			return;

		// The shoulder buttons step the target list the same way as the NextTarget and
		// PreviousTarget buttons.
		if(joystick.LeftShoulderPressed())
		{
			pickNextObject = -1;
		}
		if(joystick.RightShoulderPressed())
		{
			pickNextObject = 1;
		}

        
		// D-pad up cycles between the Outside and Front views with a hidden-UI step in between.
		// Outside with the UI shown hides the UI, and a further press shows it and moves to Front.
		// Front repeats the pattern back to Outside, and any other view jumps straight to Front.
		if(joystick.DPadUpPressed())
		{
			if(currentView == CurrentView.Outside)
			{
				if(hideUI == false)
				{
					hideUI = true;
					Screen.showCursor = false;
				}
				else
				{
					hideUI = false;
					Screen.showCursor = true; 
					SetCurrentView(CurrentView.Front);
				}
			}
			else if(currentView != CurrentView.Front)
			{
				SetCurrentView(CurrentView.Front);
			}
			else
			{
				// currentView == front
				if(hideUI == false)
				{
					hideUI = true;
					Screen.showCursor = false;
				}
				else
				{
					hideUI = false;
					Screen.showCursor = true; 
					SetCurrentView(CurrentView.Outside);
				}
			}
		}
	}
	
	
	
	/// <summary>
	/// Draws the reduced header shown during warp. Seats without console functions (None, both
	/// viewscreens and the extra seats) get nothing.
	/// </summary>
	private void DrawWarpMode()
	{
		if(hideViewSwitches == true)
			return;
		if(currentDrawingConsole == ConsoleType.None)
			return;
		if(currentDrawingConsole == ConsoleType.Viewscreen)
			return;
		if(currentDrawingConsole == ConsoleType.BackViewscreen)
			return;
		if(currentDrawingConsole == ConsoleType.ExtraSeat1)
			return;
		if(currentDrawingConsole == ConsoleType.ExtraSeat2)
			return;
		if(currentDrawingConsole == ConsoleType.ExtraSeat3)
			return;
		
		float yOffsetBottom = 10 * yScale;
		float xOffsetRight = 10 * xScale;
		
		float yStart = ctgUIHelper.masterTopOffset;
		
		// With isOuya set, a menu hint texture is centered at the top in place of the button.
		if(ctgGlobal.isOuya == true)
		{
			Texture2D texture = ctgUIHelper.ouyaOptionsMenu;
			Rect r = new Rect(0, 0, texture.width * xScale, texture.height * yScale);
			r.x = Screen.width / 2 - r.width / 2;
			r.y += yOffsetBottom + yStart + ctgUIHelper.masterMarginTop;
			GUI.DrawTexture(r, texture);
		}
		else
		{
			GUIStyle smallOff = ctgUIHelper.smallButtonOff;
			float totalHeight = smallOff.fixedHeight;
			
			// The button area is 740 scaled pixels wide, anchored to the right edge; the flexible
			// space pushes the Options button to its right end.
			float totalWidth = 740 * xScale;
			
			Color faded = ctgUIHelper.colorBlue;
			faded.a = 0.8f;
			GUI.color = faded;
			
			GUIStyle smallOn = ctgUIHelper.smallButtonOn;
			smallOff = ctgUIHelper.smallButtonOff;
			
			GUI.color = Color.white;
			Rect mainArea = new Rect(Screen.width - totalWidth, yStart + yOffsetBottom, totalWidth, totalHeight);
			mainArea.y += ctgUIHelper.masterMarginTop;

			GUILayout.BeginArea(mainArea);
			GUILayout.BeginHorizontal();
			GUILayout.FlexibleSpace();
			
			smallOff = ctgUIHelper.smallButtonOff;
			
			// Opens options only if they are closed, closing the other panels first.
			if(ctgUIHelper.BlueButton("Options", smallOff, true, mainArea) && options.drawOptions == false)
			{
				PlayButtonPress();
				
				options.HideAll();
				options.drawOptions = true;
			}
			
			GUILayout.Space(10 * xScale);
			
			GUILayout.EndHorizontal();
			GUILayout.EndArea();
		}
		
		return;
	}
	
	private bool foundWeaponRangeIssue = false;
	private bool foundWeaponTurnIssue = false;
	private bool foundScannerRangeIssue = false;
	private bool foundScannerTurnIssue = false;
	public bool debugTurningArrow = false;
	
	private string captainFeature = "Missions";
	
	private string currentCommand = "Call";
	public GUISkin guiSkin;
	
	private ctgScrollBar objectListScrollbar;
	
	/// <summary>
	/// Draws the whole console each GUI pass. It runs inside OnGUI so that deferred actions such as
	/// HandleHideUI and HandleClickedView execute on the GUI event.
	/// </summary>
	private void OnGUI()
	{
		if(isActive == false)
			return;
		
		if (initialized == false)
			Initialize();
		
		// Nothing is drawn while the scene is tearing down.
		if(sceneController.CurrentSceneIsExiting())
			return; // skip all the interface stuff if the scene is exiting

		// Completes the hide request queued by the U key in Update.
		if(clickedHideUI == true)
			HandleHideUI(true);

		bool ImFlyingThisCrazyThing = false;
		if(targetInterface != null)
		{
			ImFlyingThisCrazyThing = targetInterface.ImFlyingThisCrazyThing();
		}

		// The scales are refreshed first because every width and offset below depends on them.
		ctgUIHelper.GetScale(out xScale, out yScale);

		// Warp mode replaces all other drawing and input handling in this pass.
		if(warpMode == true)
		{
			DrawWarpMode();
			return;
		}
		
		// GUI.depth is set to -1 so the console draws above other GUI, and the saved depth is
		// restored at the end of the method.
		int save = GUI.depth;
		GUI.depth = -1;
		
		// Example: at an xScale of 1.5, the left side is 840 pixels and the right side 915.
		leftSideWidth = baseLeftSideWidth * xScale;
		rightSideWidth = baseRightSideWidth * xScale;
		
		// reset the color just in case.
		GUI.color = Color.white;
		// make sure to render objects at the right position
		{
			LocatorHUD locatorHUD = null;
			// Locate runs on each pass so that the selected object's LocatorHUD arrow tip is
			// current before TargetLargeArrow and UseLocatorHUD read it.
			GameObject go = GetCurrentSelectedObject();
			if(go != null)
			{
				locatorHUD = go.GetComponent<LocatorHUD>();
				if(locatorHUD != null)
				{
					locatorHUD.Locate();
				}
			}
		}
		GUI.color = Color.white;

		// Mouse movement or any key press restarts the auto-hide countdown. The last position is
		// saved after input handling below.
		float newMouseX = Input.mousePosition.x;
		float newMouseY = Input.mousePosition.y;
		
		if(newMouseX != lastMouseX || newMouseY != lastMouseY)
		{
			timeTillHideUILeft = timeTillHideUI;
		}
		if(Input.anyKeyDown)
		{
			timeTillHideUILeft = timeTillHideUI;
		}
		
		// A left or right click reveals the UI, at most once per quickTick.
		if(Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1))
		{
			if(quickTickLeft <= 0)
			{
				hideUI = false;
				timeTillHideUILeft = timeTillHideUI;
				
				quickTickLeft = quickTick;
			}
		}

		// any console can do these..
		CheckJoystick();
		
		// Input uses a bottom-left origin and GUI rectangles use a top-left one, so y is flipped
		// before the scrollbars test the mouse against their rectangles.
		if(Input.GetMouseButton(0))
		{
			Vector2 mousePos = new Vector2(newMouseX, Screen.height - newMouseY);
			
			objectListScrollbar.CheckMouse(mousePos);
			
			if(options.drawMissions)
			{
				options.missionListScrollBar.CheckMouse(mousePos);
			}
		}
		
		// The cursor follows UI visibility; the hide paths turn it off.
		if(hideUI == false)
		{
			Screen.showCursor = true;
		}

		// Completes the view cycle requested with the V key in Update.
		if(clickedView == true)
		{
			clickedView = false;
			HandleClickedView();
		}

		lastMouseX = newMouseX;
		lastMouseY = newMouseY;

		// Even with the UI hidden, target stepping, the off-screen arrow and the consoles'
		// hidden-mode drawing still run, while the HTML ID and switch panels are turned off.
		if(HideUI() == true)
		{
			if(ctgUIHelper.Overlay() == true)
				return;
			
			if(targetInterface != null)
			{
				Vector3 pos = targetInterface.GetPosition();
				
				// Processes any pending next or previous request here, because DisplayList, which
				// also consumes it, is not reached while the UI is hidden.
				HandleSelection(sortedObjectList, pos);
	
				// The big off-screen arrow shows for the pilot: the Helm seat, or the captain on
				// ships of Quartet size or smaller, where the captain can fly.
				bool followMouse = false;
				if(currentDrawingConsole == ConsoleType.Helm)
					followMouse = true;
				if(targetInterface.interfaceType == ctgInterface.InterfaceType.Solo ||
				   targetInterface.interfaceType == ctgInterface.InterfaceType.Duet ||
				   targetInterface.interfaceType == ctgInterface.InterfaceType.Trio ||
				   targetInterface.interfaceType == ctgInterface.InterfaceType.Quartet)
				{
					if(currentDrawingConsole == ConsoleType.Captain)
						followMouse = true;
				}
				
				if(followMouse == true)
				{
					// The arrow sits 200 scaled pixels in from the bottom-right corner. On a 1920
					// by 1080 screen at scale 1 with zero margins, that is the point (1720, 880).
					Vector2 arrowPos = new Vector2(Screen.width - 200 * xScale - ctgUIHelper.masterMarginRight, Screen.height - 200 * yScale - ctgUIHelper.masterMarginBottom);
					bool onScreen = false;
					
					string objectCloaked = string.Empty;
					TargetLargeArrow(GetCurrentSelectedObject(), arrowPos, 0.5f, true, out onScreen, out objectCloaked);
				}
				
				// Still called so that each console can run its hidden-UI behaviour; DrawConsoles
				// clears most panel flags itself while the UI is hidden.
				DrawConsoles();
			}

			ctgUIBuilder.SetDisplay(uiBuilder.consoleIDContainer, "none");
			ctgUIBuilder.SetDisplay(uiBuilder.consoleSwitchContainer, "none");

			return;
		}

		// The console ID and view switches are drawn even before a ship is bound; everything after
		// the check below needs one.
		DrawConsoleID();
		DrawViewSwitches();
		
		if(targetInterface == null)
			return;
		
		DrawConsoleSwitches();

		DrawDPad();
		
		// The switch popup is drawn before the overlay check, so it still appears when an overlay
		// is up.
		if(ctgUIHelper.displayConsolePopup == true)
		{
			DisplayConsoleSwitchesPopup();
		}
		
		if(ctgUIHelper.displayConfigAbilitiesPopup == true)
		{
		}
		
		// An overlay such as options or a message blocks the console panels.
		if(ctgUIHelper.Overlay() == true)
			return;
		
		DrawConsoles();

		// The && operators bind before ||, so this reads as a captain on either a Quartet or a
		// Quintet ship.
		if(targetInterface.interfaceType == ctgInterface.InterfaceType.Quartet && currentPlayerConsole == ConsoleType.Captain ||
		   targetInterface.interfaceType == ctgInterface.InterfaceType.Quintet && currentPlayerConsole == ConsoleType.Captain)
		{
			if(currentDrawingConsole == ConsoleType.Helm && ImFlyingThisCrazyThing == false)
			{
				ctgUIHelper.CenteredMessage("Helm is being controlled by someone else.");
			}
		}
		
		// A positive time left means self-destruct is counting down. The captain gets a Stop
		// button that sends the disarm command, and other seats see a red countdown.
		float selfDestructTimeLeft = targetInterface.GetSelfDestructTimeLeft();
		if(selfDestructTimeLeft > 0)
		{
			if(currentPlayerConsole == ConsoleType.Captain)
			{
				if(ctgUIHelper.Message("You Activated Self Destruct: " + selfDestructTimeLeft.ToString("0.0") + "s", true, string.Empty, "Stop!") == UIHelper.MessageResults.Cancel)
				{
					// disarm
					targetInterface.SendData("a|a|e");
					
					PlayButtonPress();
				}
			}
			else
			{
				ctgUIHelper.Message("<color=#ff0000>Captain Activated Self Destruct: " + selfDestructTimeLeft.ToString("0") + "s</color>", true);
			}
		}

		GUI.color = Color.white;

		// Restores the saved depth.
		GUI.depth = save;
	}

	/// <summary>
	/// Non-debug entry point used by OnGUI.
	/// </summary>
	public void DrawConsoles()
	{
		DrawConsoles(false);
	}

	/// <summary>
	/// Chooses the panels in three stages: per-console flags, then overrides for GM, viewscreens
	/// and a hidden UI, and finally a draw-or-hide call for every panel. Every panel is shown or
	/// hidden on each call, so switching consoles cannot leave another console's panel behind.
	/// </summary>
	public void DrawConsoles(bool debug)
	{
		if(targetInterface == null)
			return;
		
		// This local copy of HideUI() shadows the field for the rest of the method.
		bool hideUI = HideUI();
		bool drawStats = false;
		
		bool hasHelm = HasConsole(targetInterface, ConsoleType.Helm);
		bool hasTactical = HasConsole(targetInterface, ConsoleType.Tactical);
		
		// hasMap is stored in the field because DrawViewSwitches reads it to show or hide the Map
		// menu entry.
		hasMap = false;
		ctgLocation currentLocation = null;
		if(currentGameType.useMap)
		{
			hasMap = true;
			if(currentGameType.map != null)
				currentLocation = currentGameType.map.FindLocation(ctgGlobal.currentCoords);
		}
		
		// Warp needs three things: a warp drive, a ship that is not an escape pod, and a game type
		// with a map.
		bool hasWarpAbility = false;
		
		if(targetInterface.HasWarp())
			hasWarpAbility = true;

		// escape pods can't warp..
		if(targetInterface.IsEscapePod())
			hasWarpAbility = false;
		
		if(hasMap == false)
			hasWarpAbility = false;

		bool drawLog = false;
		bool drawMap = false;
		bool drawWarp = false;
		bool drawConsoleTargets = false;
		bool drawHelm = false;
		bool drawEngineer = false;
		bool drawBoost = false;
		bool drawScience = false;
		bool drawCustom = false;
		// The object list is the one panel on by default; the viewscreen and hidden-UI overrides
		// turn it off.
		bool drawObjectList = true;
		float offsetLeft = 0;

		// True when the ship has an Engineering console and its healing stat is exactly 0.
		bool hasEngineeringCaptainCommand = false;
		bool hideConfigurableBackground = false;

		bool hostGame = ctgNetworkController.IsMaster();

		if(debug)
			ctgServer.Logger.Log(this.GetType().ToString(), "Past Variables");
		
		if(HasConsole(targetInterface, ConsoleType.Engineering) && targetInterface.GetStats().healing == 0)
		{
			hasEngineeringCaptainCommand = true;
		}

		// add stuff for each console
		if(currentDrawingConsole == ConsoleType.Science)
		{
			drawLog = true;
			drawScience = true;
		}
		
		// On ships without Tactical, and always on Duet ships, the captain sees the stats bar.
		// Without a Helm seat the captain also flies and warps. With one, the captain sees
		// everyone's targets instead.
		if(currentDrawingConsole == ConsoleType.Captain)
		{
			if(hasTactical == false)
			{
				drawStats = true;
			}
			
			if(targetInterface.interfaceType == ctgInterface.InterfaceType.Duet)
				drawStats = true;
			
			// Helm and captain share the map in opposite modes: with a Helm seat, the captain's
			// map is off in coordinates mode, and the Helm seat shows it only in that mode.
			if(hasMap == true)
			{
				if(hasHelm == true)
				{
					if(options.useCordsMode == true)
						drawMap = false;
					else
						drawMap = true;
				}
				else
				{
					drawMap = true;
				}
			}
			
			if(hasHelm == false)
			{
				if(hasWarpAbility == true)
					drawWarp = true;

				drawHelm = true;
			}
			
			// hideCaptainsConsole removes the captain's map only when a Helm seat exists.
			if(hasHelm == true)
			{
				drawConsoleTargets = true;
				
				if(currentGameType.hideCaptainsConsole)
					drawMap = false;
			}
			
			// Only the master client gets the custom action function.
			if(hostGame == true)
			{
				drawCustom = true;
			}
		}
		
		if(debug)
			ctgServer.Logger.Log(this.GetType().ToString(), "Past Captain");

		// The Helm seat always gets helm controls, and warp when the ship is able to warp.
		if(currentDrawingConsole == ConsoleType.Helm)
		{
			if(hasWarpAbility == true)
				drawWarp = true;
			
			drawHelm = true;
			
			if(hasMap == true)
			{
				if(options.useCordsMode == true)
					drawMap = true;
				else
					drawMap = false;
			}
		}
		
		if(currentDrawingConsole == ConsoleType.Tactical)
		{
			drawStats = true;
		}
		
		if(currentDrawingConsole == ConsoleType.Engineering)
		{
			drawEngineer = true;
			drawBoost = true;
		}

		// GM mode removes stats, map, warp and custom action whatever the console.
		if(drawGM == true)
		{
			drawStats = false;
			drawMap = false;
			drawWarp = false;
			drawCustom = false;
		}

		// Viewscreen settings 0 and 1 hide the object list.
		if(currentDrawingConsole == ConsoleType.Viewscreen || currentDrawingConsole == ConsoleType.BackViewscreen)
		{
			if(options.currentViewScreenSetting < 2)
				drawObjectList = false;
		}

		// A hidden UI clears every panel flag except boost and science. Boost and science
		// containers are then set by drawBoost and drawScience alone.
		if(hideUI == true)
		{
			drawLog = false;
			drawStats = false;
			drawMap = false;
			drawWarp = false;
			drawConsoleTargets = false;
			drawObjectList = false;
			drawHelm = false;
			drawEngineer = false;
			drawCustom = false;
		}

		if(debug)
			ctgServer.Logger.Log(this.GetType().ToString(), "Ready To Draw");

		// Each panel pair below either fills its HTML element or sets its display to "none".
		if(drawStats == true)
		{
			DrawStats();
		}
		else
		{
			HideStats();
		}
		
		if(drawLog == true)
		{
			DrawLog();
		}
		else
		{
			HideLog();
		}
		
		if(drawConsoleTargets == true)
		{
			// DrawConsoleTargets returns a height offset. It is stored in offsetLeft, which
			// nothing later in this method reads.
			offsetLeft = DrawConsoleTargets();
		}
		else
		{
			HideConsoleTargets();
		}

		if(debug)
			ctgServer.Logger.Log(this.GetType().ToString(), "Drew some stuff");
		
		if(drawMap == true)
		{
			DrawMap();
		}
		else
		{
			uiBuilder.HideFunction("map");
		}

		if(drawWarp == true)
		{
			DrawWarp();
		}
		else
		{
			uiBuilder.HideFunction("warp");
		}

		
		if(drawCustom == true)
		{
			DrawCustom(currentGameType, currentLocation);
		}
		else
		{
			uiBuilder.HideFunction("customaction");
		}
		
		if(drawHelm == true)
		{
			if(debug)
				ctgServer.Logger.Log(this.GetType().ToString(), "About to draw helm");

			shipConsoleHelm.DrawHelmControls(hideUI, targetInterface, currentConsoleColor, xScale, yScale);

			if(debug)
				ctgServer.Logger.Log(this.GetType().ToString(), "Done Drawing Helm");
		}
		else
		{
			ctgUIBuilder.SetDisplay(uiBuilder.helmControls, "none");
		}
		
		// hideConfigurableBackground stays false in this method, so the repair container shows
		// whenever drawEngineer is true. The boost condition below reduces to drawBoost the same
		// way.
		if((drawEngineer == true && hasEngineeringCaptainCommand == false) ||
		   (drawEngineer == true && hideConfigurableBackground == false))
		{
			ctgUIBuilder.SetDisplay(uiBuilder.repairContainer, "block");
		}
		else
		{
			ctgUIBuilder.SetDisplay(uiBuilder.repairContainer, "none");
		}

		if((drawBoost == true && hasEngineeringCaptainCommand == false) ||
		   (drawBoost == true && hideConfigurableBackground == false))
		{
			ctgUIBuilder.SetDisplay(uiBuilder.boostContainer, "block");
		}
		else
		{
			ctgUIBuilder.SetDisplay(uiBuilder.boostContainer, "none");
		}

		if(drawScience == true)
		{
			ctgUIBuilder.SetDisplay(uiBuilder.focusContainer, "block");
		}
		else
		{
			ctgUIBuilder.SetDisplay(uiBuilder.focusContainer, "none");
		}

		if(drawObjectList == true)
		{
			DrawObjectList();
		}
		else
		{
			ctgUIBuilder.SetDisplay(uiBuilder.targetContainer, "none");
			ctgUIBuilder.SetDisplay(uiBuilder.targetInfoContainer, "none");
		}
		
		// Viewscreens end here, after the shared panels; they have no console-specific drawing.
		if(currentDrawingConsole == ConsoleType.Viewscreen || currentDrawingConsole == ConsoleType.BackViewscreen)
			return;
		
		// Exactly one console-specific draw runs. GM mode takes precedence over the seat.
		if(drawGM == true)
		{
			shipConsoleGM.Draw(currentConsoleColor, leftSideWidth, rightSideWidth, targetInterface, xScale, yScale);
		}
		else if(currentDrawingConsole == ConsoleType.Captain)
		{
			DrawCaptainAbilities(hideUI);
		}
		else if(currentDrawingConsole == ConsoleType.Helm)
		{
			shipConsoleHelm.Draw(hideUI, targetInterface, rightSideWidth, xScale, yScale);
		}
		else if(currentDrawingConsole == ConsoleType.Tactical)
		{
			shipConsoleTactical.Draw(hideUI, targetInterface, rightSideWidth, xScale, yScale);
		}
		else if(currentDrawingConsole == ConsoleType.Engineering)
		{
			shipConsoleEngineering.Draw(hideUI, leftSideWidth, rightSideWidth, targetInterface, xScale, yScale);
		}
		else if(currentDrawingConsole == ConsoleType.Science)
		{
			shipConsoleScience.Draw(hideUI, targetInterface, rightSideWidth, xScale, yScale);
		}
	}

	/// <summary>
	/// Shown only when isOuya is set: a help texture centered in the left column, 20 scaled pixels
	/// above the bottom margin.
	/// </summary>
	private void DrawDPad()
	{
		if(ctgGlobal.isOuya == false)
			return;
		
		GUI.color = Color.white;
		Texture2D texture = ctgUIHelper.ouyaInfo;
		Rect r = new Rect(0, 0, texture.width * xScale, texture.height * yScale);
		r.x = leftSideWidth / 2f - r.width / 2f + ctgUIHelper.masterMarginLeft;
		r.y = Screen.height - r.height - ctgUIHelper.masterMarginBottom;
		r.y -= 20 * yScale;
		GUI.DrawTexture(r, texture);
	}
	
	/// <summary>
	/// Returns None when no ship is bound, so callers need no null check.
	/// </summary>
	public ctgInterface.InterfaceType GetInterfaceType()
	{
		if(targetInterface == null)
			return ctgInterface.InterfaceType.None;
		
		return targetInterface.interfaceType;
	}
	
	/// <summary>
	/// The captain takes helm input only on ships without a Helm seat. The Helm seat takes it only
	/// when this client is the one flying.
	/// </summary>
	private void CheckHelmInput(bool ImFlying)
	{
		bool helmInputEnabled = false;
		if(currentDrawingConsole == ConsoleType.Captain)
		{
			if(HasConsole(targetInterface, ConsoleType.Helm) == false)
				helmInputEnabled = true;
		}
		else if(currentDrawingConsole == ConsoleType.Helm && ImFlying == true)
		{
			helmInputEnabled = true;
		}
		
		if(helmInputEnabled == true)
		{
			shipConsoleHelm.CheckHelmInput();
		}
		else
		{
			// Zeroing the turn vector matters because FixedUpdate sends it on every step; stale
			// input would keep turning the ship.
			shipConsoleHelm.turnDesired = Vector3.zero;
		}
	}

	/// <summary>
	/// Draws a rotating arrow toward an object and returns the angle in degrees from UseLocatorHUD.
	/// It returns 0 for a null object, and for an object cloaked from this ship, in which case
	/// objectCloaked receives the cloak text, or "Cloaked" if that text is empty.
	/// </summary>
	private float TargetLargeArrow(GameObject go, Vector2 arrowScreenPos, float scaleFactor, bool drawCircle, out bool onScreen,
	                               out string objectCloaked)
	{
		onScreen = false;
		objectCloaked = string.Empty;
		
		if(go == null)
			return 0;
		
		// DoubleCheckCloak never treats this ship's own creations as cloaked, so the player always
		// gets arrows to them.
		bool approvedCloaked = false;
		ctgInterface iface = go.GetComponent<ctgInterface>();
		if(iface != null)
			approvedCloaked = DoubleCheckCloak(shipName, iface.IsCloaked(), iface);
			
		// The fade is reset to 0 so the arrow does not linger when the object cloaks.
		if(approvedCloaked)
		{
			// don't show them an arrow
			objectCloaked = iface.cloakText;
			
			if(objectCloaked == string.Empty)
				objectCloaked = "Cloaked";
				
			largeArrowAlpha = 0;
			largeArrowAlphaDir = 0;
			
			return 0;
		}
		
		
		Camera cam = ctgGlobalVariables.FindMainCamera();

		float distance = 0;
		float angle = 0;

		// onScreen sets the fade direction: the arrow fades out while the target is visible and
		// fades in while it is off screen.
		UseLocatorHUD(cam, go, out angle, out onScreen);
		
		if(onScreen)
		{
			largeArrowAlphaDir = -2;
		}
		else
		{
			largeArrowAlphaDir = 2;
		}
		
		Texture2D arrow = ctgUIHelper.arrow;

		// The arrow rectangle is the texture size times the UI scales and scaleFactor, centered on
		// arrowScreenPos. A 128-pixel texture at scale 1 and a factor of 0.5 gives a 64 by 64
		// rectangle.
		Vector2 wh = new Vector2(arrow.width * xScale * scaleFactor, arrow.height * yScale * scaleFactor);
		Vector2 offset = arrowScreenPos + Vector2.zero;
		
		Rect arrowRect = new Rect(offset.x - wh.x * 0.5f, offset.y - wh.y * 0.5f, wh.x, wh.y);
		Vector3 pos = new Vector2(arrowRect.xMin + arrowRect.width * 0.5f, arrowRect.yMin + arrowRect.height * 0.5f);
		
		// The circle extends 40 scaled pixels beyond the arrow on each side, so that 64-pixel
		// arrow sits in a 144-pixel circle drawn at a quarter of the arrow's alpha.
		float indDist = 40f;
		Rect circleRect = new Rect(arrowRect);
		circleRect.x -= indDist * xScale;
		circleRect.y -= indDist * yScale;
		circleRect.width += indDist * 2f * xScale;
		circleRect.height += indDist * 2f * yScale;
        
		Color arrowColor = Color.white;
		arrowColor.a = largeArrowAlpha;
		
		if(drawCircle == true)
		{
			Color circleColor = ctgUIHelper.colorBlue;
			circleColor.a = 0.25f * arrowColor.a;
			GUI.color = circleColor;
			GUI.DrawTexture(circleRect, ctgUIHelper.circleOn, ScaleMode.ScaleToFit);
		}
		
		GUI.color = arrowColor;
		
		// The IMGUI arrow is drawn only when the HTML builder is off or the UI is hidden.
		if(ctgUIHelper.useBuilder == true && hideUI == false)
		{
		}
		else
		{
			// draw the arrow always..
			Matrix4x4 save = GUI.matrix;
			// An angle of 0 means the target lies to the right, and the texture is rotated by 90 -
			// angle around the arrow's center.
			GUIUtility.RotateAroundPivot(90 - angle, pos);
			GUI.DrawTexture(arrowRect, arrow, ScaleMode.ScaleToFit);
			GUI.matrix = save;
		}
		
		GUI.color = Color.white;
		
		return angle;
	}
	
	/// <summary>
	/// Fills the self-destruct function slot. A time left below 0 means not armed, and 0 or more
	/// shows a Stop button with the seconds remaining.
	/// </summary>
	private void DrawSelfDestructButton(int buttonID)
	{
		string label = "Self Destruct";
		string button = "Start";
		Color color = ctgUIHelper.colorBlue;
		Color color2 = ctgUIHelper.colorGreen;
		
		string helpText = "Damages nearby ships.";

		selfDestructAvailable = true;
		float timeLeft = targetInterface.GetSelfDestructTimeLeft();
		if(timeLeft < 0)
		{
		}
		else
		{
			button = "Stop";
			color2 = ctgUIHelper.colorRed;

			label = ctgUIHelper.LanguageFilter("Self Destruct") + ": " + timeLeft.ToString("0") + "s";
		}
		
		// In the lobby the function shows as Disabled and the button is ignored.
		if(currentGameType != null && currentGameType.InLobby() == true)
		{
			selfDestructAvailable = false;
			button = "Disabled";
		}
		
		if(hideUI == false)
			uiBuilder.DisplayFunction(0, ctgUIBuilder.FunctionType.Default, selfDestructAvailable, "selfdestruct", label, button, helpText, string.Empty, null, string.Empty, null);

		// The button ID comes from DrawCaptainAbilities, which passes -1 for this one.
		if(selfDestructAvailable == true && ctgUIHelper.ButtonIDPressed(buttonID, string.Empty))
		{
			HandleSelfDestruct();
		}
	}

	/// <summary>
	/// Arms when the time left is below 0 and disarms otherwise, using the same test as the button
	/// label.
	/// </summary>
	private void HandleSelfDestruct()
	{
		if(selfDestructAvailable == false)
			return;

		PlayButtonPress();

		float timeLeft = targetInterface.GetSelfDestructTimeLeft();
		if(timeLeft < 0)
		{
			// arm
			targetInterface.SendData("a|a|b");
		}
		else
		{
			// disarm
			targetInterface.SendData("a|a|e");
		}
	}
	
	/// <summary>
	/// The captain can highlight the target they have selected; the button reads Turn Off when that
	/// target is already highlighted.
	/// </summary>
	private void DrawHighlightTargetButton(int buttonID)
	{
		string label = "Highlight Target";
		string button = "Turn On";
		Color color = ctgUIHelper.colorBlue;
		Color color2 = ctgUIHelper.colorGreen;
		
		highlightAvailable = false;
		
		if(ctgGlobalVariables.IsOUYA())
		{
			label = "Highlight Trgt";
		}
		
		// With nothing selected, the function is unavailable and shows N/A.
		GameObject go = targetInterface.captainSelectedObject;
		
		if(go == null)
		{
			color2 = new Color(0.3f, 0.3f, 0.3f, 1f);
			button = "N/A";
		}
		else
		{
			highlightAvailable = true;
			if(go == targetInterface.captainHighlightedTarget)
			{
				button = "Turn Off";
			}
			else
			{
				button = "Turn On";
			}
		}

		if(hideUI == false)
			uiBuilder.DisplayFunction(0, highlightAvailable, "highlight", label, button);
		
		// The press is also debounced by quickTick, so a held button toggles the highlight at most
		// twice per second.
		if(highlightAvailable == true && ctgUIHelper.ButtonIDPressed(buttonID, string.Empty) && quickTickLeft <= 0)
		{
			HandleHighlightTarget();
			quickTickLeft = quickTick;
		}
	}
		
	/// <summary>
	/// Sends either "(none)" to clear the captain's highlight or the selected object's name to set
	/// it.
	/// </summary>
	private void HandleHighlightTarget()
	{
		if(highlightAvailable == false)
			return;
		
		GameObject go = targetInterface.captainSelectedObject;
		if(go == null)
			return;

		PlayButtonPress();

		if(go == targetInterface.captainHighlightedTarget)
		{
			// send turn off signal
			targetInterface.SendData("l|Captain|h|(none)");
		}
		else
		{
			ctgStats stats = go.GetComponent<ctgStats>();
			targetInterface.SendData("l|Captain|h|" + stats.objectName);
		}
	}

	/// <summary>
	/// Enabled only when the captain's selected object has both a ctgInterface and a ctgAIMine and
	/// was created by this ship, matched by shipName.
	/// </summary>
	private void DrawRemoteDetonate(int buttonID)
	{
		string label = "Remote Detonate";
		string button = "Boom";
		string helpText = "Select a mine to detonate.";
		Color color = ctgUIHelper.colorBlue;
		Color color2 = ctgUIHelper.colorGreen;

		remoteDetonateAvailable = false;

		if(ctgGlobalVariables.IsOUYA())
		{
			label = "Mine Detonate";
		}
		
		GameObject go = targetInterface.captainSelectedObject;
		
		if(go == null)
		{
			color2 = new Color(0.3f, 0.3f, 0.3f, 1f);
			button = "N/A";
			helpText = "Select one of your mines.";
		}
		else
		{
			ctgInterface myInterface = go.GetComponent<ctgInterface>();
			ctgAIMine mine = go.GetComponent<ctgAIMine>();

			if(myInterface == null || mine == null)
			{
				color2 = new Color(0.3f, 0.3f, 0.3f, 1f);
				button = "N/A";
				helpText = "Select one of your mines.";
			}
			else
			{
				if(myInterface.createdByTeam != shipName)
				{
					color2 = new Color(0.3f, 0.3f, 0.3f, 1f);
					button = "N/A";
					helpText = "Select one of your mines.";
				}
				else
				{
					helpText = "Ready to detonate!";
					remoteDetonateAvailable = true;
				}
			}
		}

		if(hideUI == false)
			uiBuilder.DisplayFunction(0, ctgUIBuilder.FunctionType.Weapon, remoteDetonateAvailable, "remotedetonate", label, button, helpText, string.Empty, null, string.Empty, null);
		
		if(remoteDetonateAvailable == true && ctgUIHelper.ButtonIDPressed(buttonID, string.Empty))
		{
			HandleRemoteDetonate();
		}
	}

	/// <summary>
	/// Acts only if the last DrawRemoteDetonate enabled the function. It checks again that the
	/// selected object is a mine with an interface, then sends the detonation request to that mine
	/// under this ship's name.
	/// </summary>
	public void HandleRemoteDetonate()
	{
		if(remoteDetonateAvailable == false)
			return;

		GameObject go = targetInterface.captainSelectedObject;
		ctgInterface myInterface = go.GetComponent<ctgInterface>();
		ctgAIMine mine = go.GetComponent<ctgAIMine>();
		
		if(myInterface == null || mine == null)
		{
			return;
		}

		PlayButtonPress();
		myInterface.RemoteSendData(shipName, "a", "a", "a", 0f, string.Empty);
	}
	
	private void HideConsoleTargets()
	{
		ctgUIBuilder.SetDisplay(uiBuilder.consoleTargets, "none");
	}

	private void HideLog()
	{		
		ctgUIBuilder.SetDisplay(uiBuilder.divLogContainer, "none");
	}

	/// <summary>
	/// Shows the log of the current drawing console. The log key is the lowercase console name,
	/// matching AddToConsoleLog.
	/// </summary>
	private void DrawLog()
	{
		bool hideUI = HideUI();
		
		string color = ctgUIHelper.GetConsoleColor(currentDrawingConsole);
		string consoleName = ConsoleName(currentDrawingConsole);
		
		string log = GetConsoleLog(consoleName);
		
		string consoleRaw = "<span style=\"color:" + color + ";\">" + ctgUIHelper.LanguageFilter(consoleName) + "</span>";
		
		uiBuilder.SetElement(uiBuilder.logName, ctgUIHelper.LanguageFilter("Log"));
		uiBuilder.SetElement(uiBuilder.logConsole, consoleRaw);
		
		ctgUIBuilder.SetDisplay(uiBuilder.divLogContainer, "block");
		
		string key = "logScroller";
		string logScrollerRaw = log;
		
		// The scroller HTML is replaced, and scrolled, only when the log text has changed since
		// the last push.
		if(ctgGlobal.NeedsUpdate(key, logScrollerRaw) == true)
		{
			uiBuilder.SetElement(uiBuilder.logScroller, logScrollerRaw);

			uiBuilder.UpdateLogScroller(false);
		}
	}
	
	private void HideStats()
	{
		ctgUIBuilder.SetDisplay(uiBuilder.divStatsContainer, "none");
		ctgUIBuilder.SetDisplay(uiBuilder.divStats, "none");
	}
	
	/// <summary>
	/// Builds the one-line hull and shield readout as percentages and pushes it into the stats
	/// element.
	/// </summary>
	private void DrawStats()
	{
		bool hideUI = HideUI();

		float yOffset = ctgUIHelper.masterMarginTop;
		float xOffset = ctgUIHelper.masterMarginLeft;
		
		float labelHeight = 84 * yScale;
		float leftSide = 80 * xScale;
		
		float lowerOffset = 15f * yScale;
		
		string consoleName = ConsoleName(currentDrawingConsole);
		int fontSize = (int)(48 * yScale);
		
		Texture2D roundRect = ctgUIHelper.roundedRectOn;
		Color circleColor = currentConsoleColor;
		circleColor.a = 0.7f;
		
		string color = ctgUIHelper.GetConsoleColor(currentDrawingConsole);
		string barColor = "#888888";
		
		// draw the hull..
		float health = 0f;
		float originalHealth = 0f;
		int foundHealth = -1;
		targetInterface.GetHealth(out health, out originalHealth, out foundHealth);
		string myHealth = health.ToString("0") + "/" + originalHealth.ToString("0");
		
		// Hull is shown as a whole percentage: 45 of 60 health gives 75.
		float normalized = (health / originalHealth) * 100f;
		
		myHealth = normalized.ToString("0");
		
		string myHealthLabel = ctgUIHelper.LanguageFilter("Hull") + ":" + "<span style=\"color:" + ctgUIHelper.colorRedHex + ";\">" + myHealth + "</span>";
		
		// Only the first shield is reported, with one percentage per segment measured against
		// shieldMax.
		ctgShield[] shields = targetInterface.GetShields();
		bool foundShields = false;
		if(shields != null && shields.Length > 0)
			foundShields = true;
		
		GUIStyle style = ctgUIHelper.normalHeading;
		int segmentCount = 1;
		
		if(foundShields == false)
			myHealthLabel += "   " + ctgUIHelper.LanguageFilter("Shield") + ":" + "<span style=\"color:#444444;\">" + "(none)" + "</span>";
		else
		{
			string myShield = string.Empty;
			float[] health2 = shields[0].GetSegmentHealth();
			string[] segmentNames = shields[0].GetSegmentNames();
			float originalShield = shields[0].shieldMax;
			string shieldText = "Shield";
			string divider = "&nbsp;&nbsp;&nbsp;";
			string separator = ":";
			if(health2 != null)
			{
				segmentCount = health2.Length;

				// Several segments drop the word "Shield". More than 2 switch to the smaller text
				// style, and more than 4 also drop the colon separators and shorten the hull
				// label.
				if(health2.Length > 1)
					shieldText = string.Empty;
				
				if(health2.Length > 2)
				{
					style = ctgUIHelper.medText;
					
					leftSide = 40 * xScale;
					
					if(health2.Length > 4)
					{
						separator = string.Empty;
						
						leftSide = 20 * xScale;
						shieldText = string.Empty;
						divider = " ";
						// The replacement matches only when the filtered word is exactly "Hull".
						myHealthLabel = myHealthLabel.Replace("Hull:", "H");
					}
				}
			
				// Each segment is prefixed by the lowercase first letter of its name. Segments
				// Front, Rear and Left at 50, 100 and 25 of a 100 maximum give "f:50 r:100 l:25".
				for(int i = 0; i < health2.Length; i++)
				{
					if(myShield != string.Empty)
						myShield += " ";
					
					if(health2.Length > 1)
						myShield += "<span style=\"color:#ffffff;\">" + segmentNames[i].Substring(0, 1).ToLower() + separator + "</span>";
						
					normalized = (health2[i] / originalShield) * 100f;
					myShield += normalized.ToString("0");
				}
				
				myHealthLabel += divider;
				if(shieldText != string.Empty)
					myHealthLabel += ctgUIHelper.LanguageFilter(shieldText) + ":";
				myHealthLabel += "<span style=\"color:" + ctgUIHelper.colorBlueHex + ";\">" + myShield + "</span>";
			}
		}
		
		Rect roundRectInsideRect = new Rect(Screen.width - ctgUIHelper.masterMarginRight - leftSideWidth, ctgUIHelper.masterMarginTop - (roundRect.height * yScale - labelHeight), roundRect.width * xScale, roundRect.height * yScale);
		
		Rect labelInsideRect = new Rect(roundRectInsideRect.x + leftSide, 20 * yScale + yOffset, leftSideWidth - leftSide, labelHeight - lowerOffset);
		ctgUIBuilder.SetDisplay(uiBuilder.divStatsContainer, "block");
		ctgUIBuilder.SetDisplay(uiBuilder.divStats, "block");
		uiBuilder.SetElement(uiBuilder.divStats, myHealthLabel);
		return;
	}
	
	/// <summary>
	/// Sets the labels of the top menu and shows or hides its Map and GM entries.
	/// </summary>
	private void DrawViewSwitches()
	{
		
		if(hideViewSwitches == true)
			return;
		
		float yOffsetBottom = 10 * yScale;
		float xOffsetRight = 10 * xScale;
		
		float yStart = ctgUIHelper.masterTopOffset;
		
		GUIStyle smallOff = ctgUIHelper.superSmallButtonOff;
		float totalHeight = smallOff.fixedHeight;
		
		bool upperFit = UIHelper.TightFit();
		bool middleFit = UIHelper.SlightlyTight();
		
		bool isMobile = ctgGlobalVariables.IsMobileDevice();
		
		bool hasKeyboard = ctgGlobalVariables.HasKeyboard();
		
		GUIStyle smallOn = ctgUIHelper.superSmallButtonOn;
		smallOff = ctgUIHelper.superSmallButtonOff;

		float totalWidth = smallOff.fixedWidth * 3 + xOffsetRight * 2;
		if(hasKeyboard == true)
		{
			totalWidth += smallOff.fixedWidth * 1 + xOffsetRight * 1;
		}
		
		if(gs.isSYSOP == true)
			totalWidth += smallOff.fixedWidth * 1 + xOffsetRight * 1;
		
		Color faded = ctgUIHelper.colorBlue;
		faded.a = 0.8f;
		
		Rect mainArea = new Rect(Screen.width / 2 - totalWidth/2, yStart + yOffsetBottom, totalWidth, totalHeight);
		mainArea.y += ctgUIHelper.masterMarginTop;
		

		uiBuilder.SetElement(uiBuilder.menuView, ctgUIHelper.LanguageFilter("View"));
		uiBuilder.SetElement(uiBuilder.menuToggleUI, ctgUIHelper.LanguageFilter("Toggle UI"));

		uiBuilder.SetElement(uiBuilder.menuOptions, ctgUIHelper.LanguageFilter("Options"));
		uiBuilder.SetElement(uiBuilder.menuControls, ctgUIHelper.LanguageFilter("Controls"));

		uiBuilder.SetElement(uiBuilder.menuMap, ctgUIHelper.LanguageFilter("Map"));
		uiBuilder.SetElement(uiBuilder.menuGM, ctgUIHelper.LanguageFilter("GM"));

		// Map is hidden without a map or in coordinates mode, where the Helm seat shows warp
		// coordinates in its place.
		if(hasMap == false || options.useCordsMode == true)
		{
			ctgUIBuilder.SetDisplay(uiBuilder.menuMap, "none");
			ctgUIBuilder.SetDisplay(uiBuilder.menuMap, "none");
		}
		else
		{
			ctgUIBuilder.SetDisplay(uiBuilder.menuMap, "inline");
			ctgUIBuilder.SetDisplay(uiBuilder.menuMap, "inline");
		}

		// The GM entry and its button show only when gs.isSYSOP is true.
		if(gs.isSYSOP == false)
		{
			ctgUIBuilder.SetDisplay(uiBuilder.menuGM, "none");
			ctgUIBuilder.SetDisplay(uiBuilder.menuButtonGM, "none");
		}
		else
		{
			ctgUIBuilder.SetDisplay(uiBuilder.menuGM, "inline");
			ctgUIBuilder.SetDisplay(uiBuilder.menuButtonGM, "inline");
		}
	}
	
	/// <summary>
	/// Toggling drawGM switches target selection to gmSelectedObject, replaces the console draw
	/// with ShipConsoleGM, and puts this ship first in the object list on the next UpdateLists.
	/// </summary>
	public void HandleClickedGM()
	{
		if(gs.isSYSOP == false)
			return;
		
		drawGM = !drawGM;
		
		PlayButtonPress();
	}
	
	public void HandleClickedMap()
	{
		HandleMapClick();
	}

	public void HandleClickedControls()
	{
		if(options == null)
			options = ctgOptions.GetSceneOptions();
		
		if(options.drawControls == false)
		{
			PlayButtonPress();
			options.drawControls = true;

			// Persists the flag that Initialize reads back.
			PlayerPrefs.SetInt("hasEverSeenControls", 1);

			hasEverSeenControls = true;
		}
	}

	public void HandleClickedOptions()
	{
		if(options == null)
			options = ctgOptions.GetSceneOptions();
		
		if(options.drawOptions == false)
		{
			PlayButtonPress();
			options.HideAll();
			options.drawOptions = true;
		}
	}

	/// <summary>
	/// With the radar hidden, the first call only turns the radar on. A call with the radar already
	/// showing hides the UI, radar and cursor. The U key handler in Update shows them again.
	/// </summary>
	public void HandleHideUI(bool playSound)
	{
		quickTickLeft = quickTick;
		clickedHideUI = false;
		if(playSound == true)
			PlayButtonPress();

		// A None view would leave nothing rendered, so the view returns to Outside first.
		if(currentView == ShipConsole.CurrentView.None)
		{
			SetCurrentView(ShipConsole.CurrentView.Outside);
		}

		if(radarController.display == false)
		{
			radarController.display = true;
		}
		else
		{
			hideUI = true;
			radarController.display = false;
			Screen.showCursor = false;
			ctgUIBuilder.SetVisible(false);
		}
	}

	/// <summary>
	/// A rotated free camera is first reset to its default orientation. Otherwise the view cycles
	/// Outside, Front, Back and back to Outside; Left, Right and None are left unchanged.
	/// </summary>
	public void HandleClickedView()
	{
		clickedView = false;

		PlayButtonPress();
		
		quickTickLeft = quickTick;
		
		if(cam == null)
			cam = ctgGlobalVariables.FindMainCamera().GetComponent<ctgCamera>();
			
		if(cam != null && cam.FreeCameraQuaternion() != Quaternion.identity)
		{
			// this cam is free, reset it
			cam.ResetFreeCamera();
		}
		else
		{
			if(currentView == CurrentView.Outside)
			{
				SetCurrentView(CurrentView.Front);
			}
			else if(currentView == CurrentView.Front)
			{
				SetCurrentView(CurrentView.Back);
			}
			else if(currentView == CurrentView.Back)
			{
				SetCurrentView(CurrentView.Outside);
			}
		}
	}
	
	/// <summary>
	/// Applies a console assignment from the master. Both the seat and the drawn console change,
	/// and the name is saved in the globals.
	/// </summary>
	public void SwitchConsoleFromMaster(string consoleName)
	{
		ctgServer.Logger.Log(this.GetType().ToString(), "SwitchConsoleFromMaster: " + consoleName);

		ctgGlobal.Set("consoleName", consoleName);

		// An unrecognized name maps to Viewscreen through GetConsoleByName.
		ConsoleType newConsole = GetConsoleByName(consoleName);
		
		currentPlayerConsole = newConsole;
		currentDrawingConsole = newConsole;
		
		uiBuilder.SwitchConsole();
		
		SetCurrentView(currentView);
	}
	
	/// <summary>
	/// The color changes at once either way. Only the captain switches the drawn console locally;
	/// other seats send a request and wait for the master's answer.
	/// </summary>
	private void SwitchConsole(ConsoleType newConsole)
	{
		currentConsoleColor = GetConsoleColor(newConsole);

		if(currentPlayerConsole == ConsoleType.Captain)
		{
			currentDrawingConsole = newConsole;
			
			uiBuilder.SwitchConsole();
			
			SetCurrentView(currentView);
		}
		else
		{
			// Captain and None have no request name here, so such a request carries an empty
			// string.
			string consoleString = string.Empty;
			
			if(newConsole == ConsoleType.Helm)
				consoleString = "helm";
			if(newConsole == ConsoleType.Tactical)
				consoleString = "tactical";
			if(newConsole == ConsoleType.Engineering)
				consoleString = "engineering";
			if(newConsole == ConsoleType.Science)
				consoleString = "science";
			if(newConsole == ConsoleType.Viewscreen)
				consoleString = "viewscreen";
			if(newConsole == ConsoleType.BackViewscreen)
				consoleString = "backviewscreen";
			if(newConsole == ConsoleType.ExtraSeat1) 
				consoleString = "extraseat1";
			if(newConsole == ConsoleType.ExtraSeat2) 
				consoleString = "extraseat2";
			if(newConsole == ConsoleType.ExtraSeat3) 
				consoleString = "extraseat3";
			
			ctgNet.RequestConsoleSwitch(shipName, consoleString);
		}
	}
	
	/// <summary>
	/// Case-insensitive name lookup. "Helm" gives Helm, and any unknown name, "pilot" for example,
	/// falls back to Viewscreen.
	/// </summary>
	private ConsoleType GetConsoleByName(string consoleName)
	{
		string strippedName = consoleName.ToLower();
		
		if(strippedName == "captain")
			return ConsoleType.Captain;
		if(strippedName == "helm")
			return ConsoleType.Helm;
		if(strippedName == "tactical")
			return ConsoleType.Tactical;
		if(strippedName == "engineering")
			return ConsoleType.Engineering;
		if(strippedName == "science")
			return ConsoleType.Science;
        if (strippedName == "viewscreen")
            return ConsoleType.Viewscreen;
        if (strippedName == "backviewscreen")
            return ConsoleType.BackViewscreen;

		if (strippedName == "extraseat1")
			return ConsoleType.ExtraSeat1;
		if (strippedName == "extraseat2")
			return ConsoleType.ExtraSeat2;
		if (strippedName == "extraseat3")
			return ConsoleType.ExtraSeat3;

		return ConsoleType.Viewscreen;
	}
	
	/// <summary>
	/// Both viewscreens and all extra seats share the viewscreen color; None falls back to blue.
	/// </summary>
	private Color GetConsoleColor(ConsoleType c)
	{
		if(c == ConsoleType.Captain)
			return ctgUIHelper.colorCaptain;
		if(c == ConsoleType.Helm)
			return ctgUIHelper.colorHelm;
		if(c == ConsoleType.Tactical)
			return ctgUIHelper.colorTactical;
		if(c == ConsoleType.Engineering)
			return ctgUIHelper.colorEngineering;
		if(c == ConsoleType.Science)
			return ctgUIHelper.colorScience;
		if(c == ConsoleType.Viewscreen)
			return ctgUIHelper.colorViewScreen;
		if(c == ConsoleType.BackViewscreen)
			return ctgUIHelper.colorViewScreen;
		if(c == ConsoleType.ExtraSeat1)
			return ctgUIHelper.colorViewScreen;
		if(c == ConsoleType.ExtraSeat2)
			return ctgUIHelper.colorViewScreen;
		if(c == ConsoleType.ExtraSeat3)
			return ctgUIHelper.colorViewScreen;
		
		return ctgUIHelper.colorBlue;
	}

	public enum ConsoleType { None, Captain, Helm, Tactical, Engineering, Science, Viewscreen, BackViewscreen, ExtraSeat1, ExtraSeat2, ExtraSeat3};

	public enum CurrentView { None, Outside, Front, Back, Left, Right };

	/// <summary>
	/// IMGUI version of the eject control. It returns the text for a parallel label column, "Eject"
	/// plus a newline, greyed when the seat is empty.
	/// </summary>
	private string DrawEjectButton(string playerName, ConsoleType c, Rect containerRect)
	{
		string backup = "\n";
		
		GUILayout.Space(4 * xScale);
		
		// "(none)" and "(locked)" are treated as an empty seat.
		if(playerName == "(none)" || playerName == "(locked)")
			playerName = string.Empty;
		
		GUIStyle ejectButtonStyle = ctgUIHelper.superSmallButtonOff;
		string textWhenDisabled = string.Empty;
		
		// The captain can eject anyone seated. The button is dimmed and its press ignored when the
		// seat is empty.
		if(currentPlayerConsole == ConsoleType.Captain)
		{
			if(playerName == string.Empty)
			{
				backup = "<color=#666666>" + ctgUIHelper.LanguageFilter("Eject") + "</color>\n";
				GUI.color = fade;
				ctgUIHelper.RedButton(textWhenDisabled, ejectButtonStyle, false, containerRect);
			}
			else
			{
				backup = ctgUIHelper.LanguageFilter("Eject") + "\n";

				if(ctgUIHelper.RedButton(textWhenDisabled, ejectButtonStyle, false, containerRect))
				{
					PlayButtonPress();
					ctgNet.EjectPlayer(playerName);
				}
			}
		}
		else if(currentPlayerConsole == c)
		{
			// A non-captain gets a live button only on their own console.
			backup = "Eject\n";

			if(ctgUIHelper.RedButton(textWhenDisabled, ejectButtonStyle, false, containerRect))
			{
				PlayButtonPress();
				
				ctgNet.EjectPlayer(playerName);
			}
		}
		
		GUI.color = Color.white;
		
		return backup;
	}

	/// <summary>
	/// Shows the seat list with its switch and eject buttons. The game type can hide the switches
	/// unless GM mode is on, and low viewscreen settings hide them too.
	/// </summary>
	private void DrawConsoleSwitches()
	{
		bool hideSwitches = false;
		
		if(!drawGM && currentGameType != null && currentGameType.hideSwitches)
		{
			hideSwitches = true;
		}
		
		if(currentDrawingConsole == ConsoleType.Viewscreen || currentDrawingConsole == ConsoleType.BackViewscreen)
		{
			if(options.currentViewScreenSetting < 3)
				hideSwitches = true;
		}
		
		ctgUIBuilder.SetDisplay(uiBuilder.consoleSwitchContainer, "block");
		
		float xOffset = baseLeftMargin * xScale;
		float yOffset = 194 * yScale;
		float totalHeight = 400 * yScale;
		
		bool upperFit = UIHelper.TightFit();
		bool middleFit = UIHelper.SlightlyTight();
		
		// upperFit is forced true, so the container always sits 80 scaled pixels down.
		upperFit = true;
		
		if(targetInterface.interfaceType == ctgInterface.InterfaceType.Quintet && Screen.height < 740)
			middleFit = true;
		
		if(upperFit || middleFit)
		{
			yOffset = 80 * yScale;
		}
		
		// The team record is looked up in the room's teamList property by the local team name.
		string teamName = ctgGlobal.Get("teamName");
		string teamListString = ctgNetProp.GetRoomProperty("teamList");
		
		ctgTeam team = ctgTeam.FindTeam(teamListString, teamName);
		
		int sizeAdjust = (int)(66 * yScale);
		Rect containerRect = new Rect(xOffset + ctgUIHelper.masterMarginLeft, yOffset + ctgUIHelper.masterMarginTop, leftSideWidth, totalHeight);
		
		DrawConsoleSwitchText(hideSwitches, ref containerRect, team, sizeAdjust, ctgUIHelper.superSmallText);
		
		DrawConsoleSwitchUI(team, hideSwitches);
	}
	
	private void DisplayConsoleSwitchesPopup()
	{
		string teamName = ctgGlobal.Get("teamName");
		string teamListString = ctgNetProp.GetRoomProperty("teamList");
		
		ctgTeam team = ctgTeam.FindTeam(teamListString, teamName);
		
		ctgUIHelper.DisplayConsoleSwitchesPopup(targetInterface.interfaceType, DrawPopupButton, null, team, false, false);
	}
	
	
	/// <summary>
	/// Callback used by the switch popup for one seat. The joystick A button counts as a click
	/// while this control is the focused popup entry.
	/// </summary>
	private void DrawPopupButton(string controlName, ConsoleType consoleType, string playerName)
	{
		if(HasConsole(targetInterface, consoleType) == false)
			return;
		
		bool buttonEvent = false;
	
		if(ctgUIHelper.consolePopupList[ctgUIHelper.consolePopupListIndex] == controlName && joystick.AButtonPressed())
			buttonEvent = true;
	
		GUI.SetNextControlName(controlName);

		// Occupied seats are drawn faded. Only the captain can switch into them.
		if(playerName != string.Empty)
		{
			GUI.color = new Color(1, 1, 1, 0.3f);
		}

		if(ctgUIHelper.BlueSmallButtonOff("Switch") || buttonEvent)
		{
			if(currentPlayerConsole == ConsoleType.Captain || playerName == string.Empty)
			{
				PlayButtonPress();
			
				SwitchConsole(consoleType);
				
				ctgUIHelper.displayConsolePopup = false;
			}
		}
		
		GUI.color = Color.white;
	}
	
	/// <summary>
	/// A one-space line at the given font size, used as a spacer. For 66 it returns
	/// "&lt;size=66&gt; &lt;/size&gt;" followed by a newline.
	/// </summary>
	private string SizeString(int sizeAdjust)
	{
		string target = "<size=" + sizeAdjust + "> </size>\n";
		
		return target;
	}

	/// <summary>
	/// Counts a slot down toward 0, never below. Combined with PlayButtonClick(int), which sets the
	/// slot to 10, a repeated click sounds again only after ten calls.
	/// </summary>
	public void UpdateClickFlag(int clickFlag)
	{
		clickFlags[clickFlag] -= 1;
		
		if(clickFlags[clickFlag] < 0)
			clickFlags[clickFlag] = 0;
	}
	
	/// <summary>
	/// Builds the seat-name and player-name columns in matching order, captain first and then each
	/// seat the ship has. The two columns must stay the same length, because the HTML shows them
	/// side by side.
	/// </summary>
	private void DrawConsoleSwitchText(bool hideSwitches, ref Rect r, ctgTeam team, int sizeAdjust, GUIStyle style)
	{
		if(ctgNetworkController.IsConnected() == false && team == null)
		{
			team = new ctgTeam();
		}

		if(team == null)
		{
			team = new ctgTeam();
		}

		// An empty captain slot shows the local user, as for a game started without a team record.
		if(team.captain == string.Empty)
		{
			team.captain = gs.userName;
		}
		
		string consoleSwitchNames = string.Empty;
		
		string consoleSwitchPlayers = string.Empty;
		
		string returnLine = "\n";
		
		// The captain line ends with a sized spacer in place of a plain newline, which sets the
		// height of the first row.
		consoleSwitchNames = ctgUIHelper.LanguageFilter("Captain") + SizeString(sizeAdjust);
		consoleSwitchPlayers += ShowPlayer("Captain", team.captain, team.consoleLock);
		
		if(HasConsole(targetInterface, "helm"))
		{
			consoleSwitchNames += "<span style=\"color:#aaaa00;\">" + ctgUIHelper.LanguageFilter("Helm") + "</span>" + returnLine;
			consoleSwitchPlayers += ShowPlayer("Helm", team.helm, team.consoleLock);
		}
		
		if(HasConsole(targetInterface, "tactical"))
		{
			consoleSwitchNames += "<span style=\"color:#aa0000;\">" + ctgUIHelper.LanguageFilter("Tactical") + "</span>" + returnLine;
			consoleSwitchPlayers += ShowPlayer("Tactical", team.tactical, team.consoleLock);
		}
		
		if(HasConsole(targetInterface, "engineering"))
		{
			consoleSwitchNames += "<span style=\"color:#00aa00;\">" + ctgUIHelper.LanguageFilter("Engineering") + "</span>" + returnLine;
			consoleSwitchPlayers += ShowPlayer("Engineering", team.engineering, team.consoleLock);
		}
		
		if(HasConsole(targetInterface, "science"))
		{
			consoleSwitchNames += "<span style=\"color:#00c6ff;\">" + ctgUIHelper.LanguageFilter("Science") + "</span>" + returnLine;
			consoleSwitchPlayers += ShowPlayer("Science", team.science, team.consoleLock);
		}

		if(ShipTypeHasViewScreen(targetInterface.originalResourceName))
		{
			consoleSwitchNames += "<span style=\"color:#aa00aa;\">" + ctgUIHelper.LanguageFilter("Viewscreen") + "</span>" + returnLine;
			consoleSwitchPlayers += ShowPlayer("Viewscreen", team.viewscreen, team.consoleLock);
		}

		// Trimming removes the final newline before newlines become <br /> tags, so no empty row
		// is left at the end.
		consoleSwitchNames = consoleSwitchNames.Trim();
		consoleSwitchNames = consoleSwitchNames.Replace("\n", "<br />");

		consoleSwitchPlayers = consoleSwitchPlayers.Trim();
		consoleSwitchPlayers = consoleSwitchPlayers.Replace("\n", "<br />");

		string key = "consoleSwitchNames";
		string value = consoleSwitchNames;
		
		// The HTML is replaced only when the text differs from what was last pushed under this
		// key.
		if(ctgGlobal.NeedsUpdate(key, value) == true)
		{
			uiBuilder.SetElement(uiBuilder.consoleSwitchNames, value);
		}
		
		key = "consoleSwitchPlayers";
		value = consoleSwitchPlayers;
		
		if(ctgGlobal.NeedsUpdate(key, value) == true)
		{
			uiBuilder.SetElement(uiBuilder.consoleSwitchPlayers, value);
		}
	}

	/// <summary>
	/// Returns the HTML for one switch button. The current console is highlighted, and for another
	/// player's seat the button is disabled when that seat is taken or locked. The captain and the
	/// seat's own holder always get a live button.
	/// </summary>
	private string SwitchHelper(ctgTeam team, string playerName, ConsoleType c, string console, string text, bool hideSwitch)
	{
		if(hideSwitch == true)
			return string.Empty;

		bool switchEnabled = true;
		bool isCurrent = false;
		if(currentDrawingConsole == c)
		{
			isCurrent = true;
		}

		string divClass = "consoleSwitchButton";

		if(isCurrent == true)
		{
			divClass += " consoleSwitchButtonCurrent";
		}

		string divValue = "switch_" + console;
		string divOnMouse = "ctgUIBuilder.UIHandler";

		if(currentPlayerConsole == ConsoleType.Captain)
		{
		}
		else if(currentPlayerConsole == c)
		{
		}
		else
		{
			// check and see if taken
			if(team.IsConsoleTaken(console) == true)
			{
				switchEnabled = false;
			}
			else if(team.IsConsoleLocked(console) == true)
			{
				switchEnabled = false;
			}
		}
		
		// A disabled button loses its value and mouse handler, so clicking it sends nothing.
		if(switchEnabled == false)
		{
			divValue = string.Empty;
			divOnMouse = string.Empty;
			divClass += " consoleSwitchButtonNA";
		}

		string returnString = "<div class=\"" + divClass + "\" value=\"" + divValue + "\" onmousedown=\"" + divOnMouse + "\">" + text + "</div>";

		return returnString;
	}

	/// <summary>
	/// Returns the HTML for one eject-column button. For the captain it shows Unlock on a locked
	/// seat, Lock on an empty one and Eject on an occupied one, with its own captain row disabled.
	/// Other players get a live button only on their own seat.
	/// </summary>
	private string EjectHelper(ctgTeam team, string playerName, ConsoleType c, string console, string text, bool hideSwitch)
	{
		if(hideSwitch == true)
			return string.Empty;
		
		bool switchEnabled = true;
		bool locked = false;

		string divClass = "consoleSwitchButtonEject";
		
		string divValue = "eject_" + console;
		string divOnMouse = "ctgUIBuilder.UIHandler";

		if(currentPlayerConsole == ConsoleType.Captain)
		{
			// attempting to eject the captain
			if(c == ConsoleType.Captain)
			{
				switchEnabled = false;
			}
			else
			{
				if(team.IsConsoleLocked(console) == true)
				{
					switchEnabled = true;
					
					locked = true;
					divValue = "unlock_" + console;
					text = ctgUIHelper.LanguageFilter("Unlock");
				}
				else if(team.IsConsoleTaken(console) == false)
				{
					// empty console version that lets you lock
					switchEnabled = true;
					
					// The value prefix selects the handler: "eject_", "lock_" and "unlock_" lead
					// to HandleEject, HandleLock and HandleUnlock.
					divValue = "lock_" + console;
					text = ctgUIHelper.LanguageFilter("Lock");
				}
			}
		}
		else
		{
			if(currentPlayerConsole != c)
				switchEnabled = false;
		}


		if(switchEnabled == false)
		{
			divValue = string.Empty;
			divOnMouse = string.Empty;
			divClass += " consoleSwitchButtonEjectNA";
		}

		string returnString = "<div class=\"" + divClass + "\" value=\"" + divValue + "\" onmousedown=\"" + divOnMouse + "\">" + text + "</div>";

		return returnString;
	}

	/// <summary>
	/// Returns the HTML for one target button with the value "target_" plus the object's id.
	/// Cloaked rows are disabled and never marked as current.
	/// </summary>
	private string TargetButtonHelper(string text, bool isCloaked, bool isCurrent, string id)
	{
		string divClass = "targetButton";
		string divValue = "target_" + id;
		string divOnMouse = "ctgUIBuilder.UIHandler";

		if(isCloaked == true)
		{
			divValue = string.Empty;
			divOnMouse = string.Empty;
			divClass += " targetButtonNA";
			isCurrent = false;
		}

		if(isCurrent == true)
		{
			divClass += " targetButtonCurrent";
		}

		string returnString = "<div class=\"" + divClass + "\" value=\"" + divValue + "\" onmousedown=\"" + divOnMouse + "\">" + text + "</div>";

		return returnString;
	}

	/// <summary>
	/// Accepted only while Engineering is drawn on a ship that has it; the repair request names the
	/// component by id.
	/// </summary>
	public void HandleRepair(string id)
	{
		if(HasConsole(targetInterface, ConsoleType.Engineering) == false)
			return;

		if(currentDrawingConsole != ConsoleType.Engineering)
			return;

		PlayButtonPress();
		targetInterface.SendData("n", "r", "c", id);
	}

	/// <summary>
	/// The manual frequency change passes true, where the automatic captain task in Every5Minutes
	/// passes false.
	/// </summary>
	public void HandleFrequencyChange()
	{
		if(HasConsole(targetInterface, ConsoleType.Science) == false)
			return;

		if(currentDrawingConsole != ConsoleType.Science)
			return;

		shipConsoleEngineering.ConsoleShieldFreqChange(targetInterface, true);
		return;
	}

	public void HandleFocus(string id)
	{
		if(HasConsole(targetInterface, ConsoleType.Science) == false)
			return;
		
		if(currentDrawingConsole != ConsoleType.Science)
			return;

		// Focus targets the ship's active shield; without one the click does nothing.
		ctgShield activeShield = targetInterface.GetTheShield();
		if(activeShield == null)
			return;

		PlayButtonPress();
		targetInterface.SendData("s", "r", activeShield.componentName, id);
	}
	
	private int hasOpenedCaptainsConsole = 0;
	
	public void HandleBoost(string id)
	{
		if(HasConsole(targetInterface, ConsoleType.Engineering) == false)
			return;

		if(currentDrawingConsole != ConsoleType.Engineering)
			return;

		PlayButtonPress();
		targetInterface.SendData("n|" + id);
		return;
	}

	/// <summary>
	/// Builds the switch and eject HTML columns in the same seat order as DrawConsoleSwitchText, so
	/// the rows line up.
	/// </summary>
	private void DrawConsoleSwitchUI(ctgTeam team, bool hideSwitches)
	{
		if(targetInterface == null)
			return;
					
		if(team == null)
			team = new ctgTeam();
		
		if(team.captain == string.Empty)
		{
			team.captain = gs.userName;
		}
		
		string consoleSwitchSwitches = string.Empty;
		string consoleSwitchEjects = string.Empty;
		
		string checkUser = gs.userName;
		
		// With hideConsoleButtons set, both columns are pushed as empty strings.
		if(hideConsoleButtons)
		{
		}
		else
		{
			string color = string.Empty;

			string switchText = ctgUIHelper.LanguageFilter("Switch");
			string ejectText = ctgUIHelper.LanguageFilter("Eject");
			
			bool drawCaptain = false;
			bool drawButtons = true;
			
			if(currentPlayerConsole == ConsoleType.Captain)
			{
				drawCaptain = true;
			}
			
			bool hideSwitch = hideSwitches;
			
			// The captain always sees the buttons, even when the game type or viewscreen setting
			// hides switches.
			if(drawCaptain == true)
			{
				hideSwitch = false;
			}
			
			if(HasConsole(targetInterface, ConsoleType.Captain))
			{
				consoleSwitchSwitches += SwitchHelper(team, checkUser, ConsoleType.Captain, "captain", switchText, hideSwitch);
				consoleSwitchEjects += EjectHelper(team, checkUser, ConsoleType.Captain, "captain", ejectText, hideSwitch);
			}
			
			if(HasConsole(targetInterface, ConsoleType.Helm))
			{
				consoleSwitchSwitches += SwitchHelper(team, checkUser, ConsoleType.Helm, "helm", switchText, hideSwitch);
				consoleSwitchEjects += EjectHelper(team, checkUser, ConsoleType.Helm, "helm", ejectText, hideSwitch);
			}
			
			if(HasConsole(targetInterface, ConsoleType.Tactical))
			{
				consoleSwitchSwitches += SwitchHelper(team, checkUser, ConsoleType.Tactical, "tactical", switchText, hideSwitch);
				consoleSwitchEjects += EjectHelper(team, checkUser, ConsoleType.Tactical, "tactical", ejectText, hideSwitch);
			}
			
			if(HasConsole(targetInterface, ConsoleType.Engineering))
			{
				consoleSwitchSwitches += SwitchHelper(team, checkUser, ConsoleType.Engineering, "engineering", switchText, hideSwitch);
				consoleSwitchEjects += EjectHelper(team, checkUser, ConsoleType.Engineering, "engineering", ejectText, hideSwitch);
			}
			
			if(HasConsole(targetInterface, ConsoleType.Science))
			{
				consoleSwitchSwitches += SwitchHelper(team, checkUser, ConsoleType.Science, "science", switchText, hideSwitch);
				consoleSwitchEjects += EjectHelper(team, checkUser, ConsoleType.Science, "science", ejectText, hideSwitch);
			}
			
			if(ShipTypeHasViewScreen(targetInterface.originalResourceName))
			{
				consoleSwitchSwitches += SwitchHelper(team, checkUser, ConsoleType.Viewscreen, "viewscreen", switchText, hideSwitch);
				consoleSwitchEjects += EjectHelper(team, checkUser, ConsoleType.Viewscreen, "viewscreen", ejectText, hideSwitch);
			}
		}
		
		string key = "consoleSwitchSwitches";
		string value = consoleSwitchSwitches;
		
		if(ctgGlobal.NeedsUpdate(key, value) == true)
		{
			uiBuilder.SetElement(uiBuilder.consoleSwitchSwitches, value);
		}
		
		
		key = "consoleSwitchEjects";
		value = consoleSwitchEjects;

		// The last eject HTML is also copied into the public test field.
		test = value;
		
		if(ctgGlobal.NeedsUpdate(key, value) == true)
		{
			uiBuilder.SetElement(uiBuilder.consoleSwitchEjects, value);
		}
	}
	
	private string ShowPlayer(string station, string playerName, string consoleLock)
	{
		return ctgUIHelper.ShowPlayer(station, playerName, consoleLock);
	}

	/// <summary>
	/// When enabled, non-repaint GUI events report true, so callers can skip layout-only passes.
	/// </summary>
	private bool SkipDrawing()
	{
		if(useSkipDrawing == false)
			return false;

		if(Event.current.type == EventType.Repaint)
			return false;

		return true;
	}

	/// <summary>
	/// Fills the ship name and colored console name. Viewscreen settings below 2 hide this
	/// container.
	/// </summary>
	private void DrawConsoleID()
	{
		if(currentDrawingConsole == ConsoleType.Viewscreen || currentDrawingConsole == ConsoleType.BackViewscreen)
		{
			if(options.currentViewScreenSetting < 2)
			{
				ctgUIBuilder.SetDisplay(uiBuilder.consoleIDContainer, "none");
				return;
			}
		}
		ctgUIBuilder.SetDisplay(uiBuilder.consoleIDContainer, "block");

		bool upperFit = UIHelper.TightFit();
		bool middleFit = UIHelper.SlightlyTight();
		
		if(targetInterface == null)
			return;
		
		if(targetInterface.interfaceType == ctgInterface.InterfaceType.Quintet && Screen.height < 740)
			middleFit = true;
		
		upperFit = true;
		
		float yOffset = ctgUIHelper.masterMarginTop;
		float xOffset = ctgUIHelper.masterMarginLeft;
		
		float height = 200 * yScale;
		float mainOffset = 20 * xScale;
		float bottomOffset = 15 * yScale;
		
		string consoleName = ConsoleName(currentDrawingConsole);
		int fontSize = (int)(48 * yScale);

		Texture2D roundRect = ctgUIHelper.roundedRectOn;
		
		if(upperFit || middleFit)
		{
			height = 84 * yScale;
		}
		
		string color = ctgUIHelper.GetConsoleColor(currentDrawingConsole);
		string barColor = "#888888";

		string shipNameLabelText = shipName;
		
		// GM mode labels the panel "GameMaster" in place of the seat name.
		if(drawGM == true)
		{
			consoleName = "GameMaster";
		}
		
		Rect roundRectInsideRect = new Rect(ctgUIHelper.masterMarginLeft - (roundRect.width * xScale - leftSideWidth), ctgUIHelper.masterMarginTop - (roundRect.height * yScale - height), roundRect.width * xScale, roundRect.height * yScale);

		Rect labelInsideRect = new Rect(mainOffset + xOffset, 20 * yScale + yOffset, leftSideWidth - mainOffset, height - bottomOffset);
		Color circleColor = currentConsoleColor;
		circleColor.a = 0.7f;
		
		uiBuilder.SetElement(uiBuilder.divShipName, shipNameLabelText);
		uiBuilder.SetElement(uiBuilder.divConsoleName, "<span style=\"color:" + color + ";\">" + ctgUIHelper.LanguageFilter(consoleName) + "</span>");
	}

	/// <summary>
	/// Shows each seat's current target in two HTML columns. It returns the distance from the
	/// screen bottom to the panel top: at scale 1 with zero margins, 280 + 40 = 320.
	/// </summary>
	private float DrawConsoleTargets()
	{
		bool hideUI = HideUI();
		if(hideUI == true)
			return 0;
		
		string consoleTargetsHeading = ctgUIHelper.LanguageFilter("Current Targets");
		
		int fontSize = (int)(50 * yScale);
		
		string test = "<br />";
		string consoleTargetsCommands = string.Empty;
		
		// Helm is always listed; the other seats only when the ship has them. The targets column
		// below follows the same order.
		consoleTargetsCommands += ctgUIHelper.LanguageFilter("Helm") + ":" + test + "\n";
		if(HasConsole(targetInterface, ConsoleType.Tactical))
			consoleTargetsCommands += ctgUIHelper.LanguageFilter("Tactical") + ":" + test + "\n";
		
		if(HasConsole(targetInterface, ConsoleType.Engineering))
			consoleTargetsCommands += ctgUIHelper.LanguageFilter("Engineering") + ":" + test + "\n";
		if(HasConsole(targetInterface, ConsoleType.Science))
			consoleTargetsCommands += ctgUIHelper.LanguageFilter("Science") + ":" + test + "\n";
		
		consoleTargetsCommands = consoleTargetsCommands.Trim();
		
		string consoleTargetsNames = string.Empty;
		
		string teamColor = ctgGlobal.Get("teamName");
		
		ctgTeam team = ctgTeam.FindTeam(ctgNetProp, teamColor);
		
		if(team == null)
			team = new ctgTeam();
		
		
		// Each target cell reads "no one at this console" for an empty seat, or "no target
		// selected" when the seat has no target, or has one without ctgStats.
		consoleTargetsNames += GetTargetString(team.helm, targetInterface.helmSelectedObject) + test + "\n";
			
		if(HasConsole(targetInterface, ConsoleType.Tactical))
			consoleTargetsNames += GetTargetString(team.tactical, targetInterface.tacticalSelectedObject) + test + "\n";
		
		if(HasConsole(targetInterface, ConsoleType.Engineering))
			consoleTargetsNames += GetTargetString(team.engineering, targetInterface.engineerSelectedObject) + test + "\n";
		if(HasConsole(targetInterface, ConsoleType.Science))
			consoleTargetsNames += GetTargetString(team.science, targetInterface.scienceSelectedObject) + test + "\n";
		
		consoleTargetsNames = consoleTargetsNames.Trim();
		
		float x = leftSideWidth;
		float y = 280 * yScale;
		float xOffset = 10 * xScale;
		float yOffset = 10 * yScale;
		
		Color faded = ctgUIHelper.colorBlue;
		faded.a = 0.5f;
		GUI.color = faded;
		
		Texture2D roundRect = ctgUIHelper.roundedRectBlackOn;
		Rect borderRect = new Rect(0 - roundRect.width * xScale + x, Screen.height - y, roundRect.width * xScale, roundRect.height * yScale);
		Rect fitRect = new Rect(0 + xOffset, Screen.height - y + yOffset, x - xOffset, y - yOffset);
		
		x = 550 * xScale;
		yOffset = 40 * yScale;
		xOffset = 20 * xScale;
		
		borderRect = new Rect(Screen.width - x, Screen.height - y - yOffset, roundRect.width * xScale, roundRect.height * yScale);
		fitRect = new Rect(borderRect.x + xOffset, borderRect.y + yOffset, x - xOffset, y + yOffset);
		
		borderRect.x -= ctgUIHelper.masterMarginRight;
		borderRect.y -= ctgUIHelper.masterMarginBottom;
		
		fitRect.x -= ctgUIHelper.masterMarginRight;
		fitRect.y -= ctgUIHelper.masterMarginBottom;

		ctgUIBuilder.SetDisplay(uiBuilder.consoleTargets, "block");

		string key = "consoleTargetsHeading";
		string value = consoleTargetsHeading;
		
		if(ctgGlobal.NeedsUpdate(key, value) == true)
		{
			uiBuilder.SetElement(uiBuilder.consoleTargetsHeading, value);
		}
		
		key = "consoleTargetsConsoles";
		value = consoleTargetsCommands;
		
		if(ctgGlobal.NeedsUpdate(key, value) == true)
		{
			uiBuilder.SetElement(uiBuilder.consoleTargetsConsoles, value);
		}
		
		key = "consoleTargetsTargets";
		value = consoleTargetsNames;
		
		if(ctgGlobal.NeedsUpdate(key, value) == true)
		{
			uiBuilder.SetElement(uiBuilder.consoleTargetsTargets, value);
		}
		
		return Screen.height - borderRect.y;
	}

	/// <summary>
	/// Returns the target's name colored by its tag.
	/// </summary>
	private string GetTargetString(string playerName, GameObject go)
	{
		string noTarget = "<span style=\"color:#666666;\">no target selected</span>";
		if(playerName == string.Empty)
			return "<span style=\"color:#666666;\">no one at this console</span>";
		if(go == null)
			return noTarget;
		
		ctgStats stats = go.GetComponent<ctgStats>();
		if(stats == null)
			return noTarget;
		
		Color color = UIHelper.TagColor(go.tag);
		
		return "<span style=\"color:" + UIHelper.ColorToHex(color) + ";\">" + stats.objectName + "</span>";
	}

	/// <summary>
	/// IMGUI panel that shows "Target:" with a faded "(none)", centered near the bottom and shifted
	/// 40 scaled pixels left.
	/// </summary>
	private void DrawTarget()
	{
		float y = 600 * yScale;
		float x = 700 * xScale;
		float xOffset = 40 * xScale;
		float yOffset = 40 * yScale;
		
		Texture2D roundRect = ctgUIHelper.roundRectGrid;
		GUI.color = currentConsoleColor;
		
		Rect borderRect = new Rect(Screen.width / 2 - x / 2f, Screen.height - y, x, y + 110 * yScale);
		borderRect.x -= 40 * xScale;
		GUI.DrawTexture(borderRect, roundRect, ScaleMode.ScaleToFit);
		GUI.color = Color.white;
		
		Rect fitRect = new Rect(borderRect);
		fitRect.x += xOffset;
		fitRect.y += yOffset;
		
		GUILayout.BeginArea(fitRect);
		GUILayout.BeginHorizontal();
		ctgUIHelper.GUILayoutLabel("Target: ", ctgUIHelper.mediumHeading);
		
		GUI.color = new Color(1, 1, 1, 0.3f);
		GUILayout.Space(10 * xScale);
		ctgUIHelper.GUILayoutLabel("(none)", ctgUIHelper.mediumHeading);
		
		GUILayout.FlexibleSpace();
		GUI.color = Color.white;
		GUILayout.EndHorizontal();
		GUILayout.EndArea();
	}
	
	/// <summary>
	/// Pushes the sort labels, then marks the active sort button through CSS class names.
	/// </summary>
	private void DrawSort()
	{
		string key = "sortLabel";
		string value = ctgUIHelper.LanguageFilter("Sort");
		if(ctgGlobal.NeedsUpdate(key, value) == true)
		{
			uiBuilder.SetElement(uiBuilder.sortLabel, value);
		}

		key = "sortName";
		value = ctgUIHelper.LanguageFilter("name");
		if(ctgGlobal.NeedsUpdate(key, value) == true)
		{
			uiBuilder.SetElement(uiBuilder.sortName, value);
		}

		key = "sortDistance";
		value = ctgUIHelper.LanguageFilter("distance");
		if(ctgGlobal.NeedsUpdate(key, value) == true)
		{
			uiBuilder.SetElement(uiBuilder.sortDistance, value);
		}

		key = "sortDefault";
		value = ctgUIHelper.LanguageFilter("default");
		if(ctgGlobal.NeedsUpdate(key, value) == true)
		{
			uiBuilder.SetElement(uiBuilder.sortDefault, value);
		}

		if(sort == "default")
		{
			uiBuilder.SetClassName(uiBuilder.sortDefault, "sortSelected");
			uiBuilder.SetClassName(uiBuilder.sortDistance, "sortNotSelected");
			uiBuilder.SetClassName(uiBuilder.sortName, "sortNotSelected");
		}
		else if(sort == "distance")
		{
			uiBuilder.SetClassName(uiBuilder.sortDefault, "sortNotSelected");
			uiBuilder.SetClassName(uiBuilder.sortDistance, "sortSelected");
			uiBuilder.SetClassName(uiBuilder.sortName, "sortNotSelected");
		}
		else if(sort == "name")
		{
			uiBuilder.SetClassName(uiBuilder.sortDefault, "sortNotSelected");
			uiBuilder.SetClassName(uiBuilder.sortDistance, "sortNotSelected");
			uiBuilder.SetClassName(uiBuilder.sortName, "sortSelected");
		}
	}

	/// <summary>
	/// Shows the object list and the selected-target panel. The containers are set visible before
	/// the hidden-UI check, and drawing is held true for the duration so Update does not rebuild
	/// the lists meanwhile.
	/// </summary>
	private void DrawObjectList()
	{
		ctgUIBuilder.SetDisplay(uiBuilder.targetContainer, "block");
		ctgUIBuilder.SetDisplay(uiBuilder.targetInfoContainer, "block");
		
		if(HideUI())
		{
			return;
		}
		
		if(targetInterface == null)
		{
			drawing = false;
			return;
		}
		
		DrawSort();
		
		bool upperFit = UIHelper.TightFit();
		bool middleFit = UIHelper.SlightlyTight();
		
		upperFit = true;

		Vector3 pos = targetInterface.GetPosition();
		
		drawing = true;
		Texture2D sideObjectList = ctgUIHelper.sideObjectList;
		// The list height comes from the sideObjectList texture height minus 40, both scaled.
		float totalHeight = sideObjectList.height * yScale - 40 * yScale;
		float offset = 80 * yScale;
		
		if(targetInterface.interfaceType == ctgInterface.InterfaceType.Duet)
		{
			offset = 60 * yScale;
		}
		
		// Screen.height / 2 is integer division, so an odd height of 1081 uses 540. With a
		// 1080-pixel screen, an 800-pixel texture and scale 1, Solo and Duet ships get 540 - 380 -
		// 20 = 140 before the top margin.
		float offset2 = Screen.height / 2 - totalHeight / 2f + offset;
		if(upperFit)
		{
		    if (targetInterface.interfaceType == ctgInterface.InterfaceType.Solo)
		    {
                offset2 = Screen.height / 2 - totalHeight / 2f - 20 * yScale;
            }		    
			else if(targetInterface.interfaceType == ctgInterface.InterfaceType.Duet)
			{
				offset2 = Screen.height / 2 - totalHeight / 2f - 20 * yScale;
			}
			else if(targetInterface.interfaceType == ctgInterface.InterfaceType.Trio)
			{
				offset2 = Screen.height / 2 - totalHeight / 2f - 0 * yScale;
			}
		}
		// Quintet ships place the list at a fixed 490 scaled pixels, because upperFit is always
		// true here.
		if(targetInterface.interfaceType == ctgInterface.InterfaceType.Quintet)
		{
			offset2 = 598 * yScale;
			if(upperFit)
			{
				offset2 = 490 * yScale;
			}
		}
		
		float botHeight = 260 * yScale;
		float topHeight = totalHeight - botHeight;
		
		float width = leftSideWidth;
		
		float xOffset = baseLeftMargin * xScale;
		float yOffset = 10 * yScale;

		offset2 += ctgUIHelper.masterMarginTop;
		Rect borderRect = new Rect(ctgUIHelper.masterMarginLeft, offset2, width, totalHeight);
		Rect fitRect = new Rect(ctgUIHelper.masterMarginLeft + xOffset, offset2 + yOffset, width - xOffset, topHeight);
		
		Color faded = currentConsoleColor;
		faded.a = 0.7f;
		GUI.color = faded;
		GUI.color = Color.white;

		int stationLength = 0;
		if(stationList != null)
			stationLength = stationList.Length;
		
		int baseLength = 0;
		if(baseList != null)
			baseLength = baseList.Length;
		
		int collectibleLength = 0;
		if(collectibleList != null)
			collectibleLength = collectibleList.Length;

		int aiLength = 0;
		if(aiList != null)
			aiLength = aiList.Length;

		int enemyPlayerLength = 0;
		if(enemyPlayerList != null)
			enemyPlayerLength += enemyPlayerList.Length;
		if(pvpPlayerList != null)
			enemyPlayerLength += pvpPlayerList.Length;

		int allyPlayerLength = 0;
		if(allyPlayerList != null)
			allyPlayerLength += allyPlayerList.Length;
		if(nopvpPlayerList != null)
			allyPlayerLength += nopvpPlayerList.Length;

		foundWeaponRangeIssue = false;
		foundWeaponTurnIssue = false;
		
		float listRightSideWidth = fitRect.width - 60 * xScale;
		float scrollHeight = fitRect.height - 30 * yScale;
		
		int totalRowsDisplayed = 0;
		
		// An exception while building the rows is caught, so the scrollbar and target panel below
		// still update and drawing is still cleared.
		try
		{
			DisplayList(sortedObjectList, pos, out totalRowsDisplayed, fitRect);
		}
		catch
		{
		}

		float scrollbarWidth = 40 * xScale;
		
		// The scrollbar sits 50 scaled pixels in from the right of the list. Its fudge rectangle
		// is 20 pixels wider, a larger area for mouse hits.
		objectListScrollbar.scrollRect = new Rect(fitRect.x + fitRect.width - 50 * xScale, fitRect.y + 28 * yScale, scrollbarWidth, scrollHeight);
		
		objectListScrollbar.scrollRectFudge = new Rect(objectListScrollbar.scrollRect);
		objectListScrollbar.scrollRectFudge.width += 20 * xScale;
		
		Rect bottomFitRect = new Rect(fitRect);
		bottomFitRect.y = bottomFitRect.y + bottomFitRect.height + 16 * yScale;
		bottomFitRect.height = botHeight;
		bottomFitRect.width -= 20 * xScale;
		
		try
		{
			bool drawGenericPanel = true;
			ctgShipComponent.ConsoleType consoleType = GetShipComponentConsoleFromConsole(currentDrawingConsole);
			DrawGenericPanel(pos, consoleType, drawGenericPanel);
		}
		catch
		{
		}
		
		drawing = false;
	}
	
	/// <summary>
	/// Maps a seat to the ship-component console type. Viewscreens, extra seats and None map to
	/// None.
	/// </summary>
	public static ctgShipComponent.ConsoleType GetShipComponentConsoleFromConsole(ConsoleType c)
	{
		if(c == ConsoleType.Captain)
			return ctgShipComponent.ConsoleType.Captain;
		if(c == ConsoleType.Helm)
			return ctgShipComponent.ConsoleType.Helm;
		if(c == ConsoleType.Tactical)
			return ctgShipComponent.ConsoleType.Tactical;
		if(c == ConsoleType.Engineering)
			return ctgShipComponent.ConsoleType.Engineering;
		if(c == ConsoleType.Science)
			return ctgShipComponent.ConsoleType.Science;
		
		return ctgShipComponent.ConsoleType.None;
	}

	/// <summary>
	/// Returns the object's stats and gives objectName as a colored HTML span. The color is chosen
	/// in rising priority: tag color, then faction team color for stations and AIEnemy objects with
	/// a faction of 0 or more, then a non-white stats override. If a lookup throws, the color
	/// reached so far is kept.
	/// </summary>
	private ctgStats GetTargetNameHTML(GameObject go, out string objectName)
	{
		ctgStats stats = go.GetComponent<ctgStats>();
		objectName = string.Empty;
		string output = "#ffffff";
		
		ctgInterface thisInterface = go.GetComponent<ctgInterface>();
		if(stats != null)
			objectName = stats.objectName;
		try
		{
			output = UIHelper.ColorToHex(UIHelper.TagColor(go.tag));
			if(go.tag == "SpaceStation" && thisInterface != null)
			{
				if(thisInterface.currentFaction >= 0)
				{
					output = currentGameType.teamColorList[thisInterface.currentFaction];
				}
			}
			else if(go.tag.StartsWith("AIEnemy") && thisInterface != null && thisInterface.currentFaction >= 0)
			{
				output = currentGameType.teamColorList[thisInterface.currentFaction];
			}
			
			if(stats != null && stats.tagColorOverride != Color.white)
			{
				output = UIHelper.ColorToHex(stats.tagColorOverride);
			}
		}
		catch {}
		
		objectName = "<span style=\"color:" + output + ";\">" + objectName + "</span>";
		
		return stats;
	}

	/// <summary>
	/// IMGUI counterpart of GetTargetNameHTML: it draws the colored name as a label, with the same
	/// tag, station-faction and override rules.
	/// </summary>
	private ctgStats DrawTargetName(GameObject go)
	{
		ctgStats stats = go.GetComponent<ctgStats>();
		string objectName = stats.objectName;
		
		ctgInterface thisInterface = go.GetComponent<ctgInterface>();
		if(stats != null)
			objectName = stats.objectName;
		try
		{
			GUI.color = UIHelper.TagColor(go.tag);
			if(go.tag == "SpaceStation" && thisInterface != null)
			{
				if(thisInterface.currentFaction >= 0)
				{
					string color = currentGameType.teamColorList[thisInterface.currentFaction];
					Color factionColor = UIHelper.HexToColor(color);
					GUI.color = factionColor;
				}
			}
			
			if(stats != null && stats.tagColorOverride != Color.white)
			{
				GUI.color = stats.tagColorOverride;
			}
			
			ctgUIHelper.GUILayoutLabel(objectName, ctgUIHelper.normalText);
			
			GUI.color = Color.white;
		}
		catch {}
		
		return stats;
	}

	/// <summary>
	/// Placeholder text shown when the seat has no target; with isOuya set it names the shoulder
	/// buttons.
	/// </summary>
	private void DisplaySelectATarget()
	{
		string selectTargetAbove = ctgUIHelper.LanguageFilter("Select a target above.");
		if(ctgGlobal.isOuya)
		{
			selectTargetAbove = "Use L1/R1 to select target.";
		}

		string key = "targetInfo";
		string value = selectTargetAbove;
		
		if(ctgGlobal.NeedsUpdate(key, value) == true)
		{
			uiBuilder.SetElement(uiBuilder.targetInfo, value);
		}

		key = "targetInfoArrow";
		value = string.Empty;
	
		if(ctgGlobal.NeedsUpdate(key, value) == true)
		{
			uiBuilder.SetElement(uiBuilder.targetInfoArrow, value);
		}
	}

	/// <summary>
	/// Places the mini arrow at 400 scaled pixels across, at a height proportional to sizeFactor.
	/// </summary>
	public void DrawMiniTargetArrow(GameObject go, float sizeFactor)
	{
		Vector2 arrowScreenPos = new Vector2(400 * xScale, 250 * sizeFactor * yScale);
		
		DrawMiniTargetArrow(go, arrowScreenPos, sizeFactor);
	}

	/// <summary>
	/// Writes the arrow cell of the target panel: "On Screen", the cloak text, or a rotated arrow
	/// div. TargetLargeArrow also runs here, which updates the shared arrow fade.
	/// </summary>
	public void DrawMiniTargetArrow(GameObject go, Vector2 arrowScreenPos, float sizeFactor)
	{
		bool onScreen = false;
		Vector2 drawPos = Vector2.zero;

		if(uiBuilder.targetInfoArrow != null)
		{
			string objectCloaked = string.Empty;
			
			float angle = TargetLargeArrow(go, drawPos, sizeFactor, false, out onScreen, out objectCloaked);

			string key = "targetInfoArrow";
			string value = ctgUIHelper.LanguageFilter("On Screen");

			if(go == null)
			{
				value = string.Empty;
			}
			else if(objectCloaked != string.Empty)
			{
				value = ctgUIHelper.LanguageFilter(objectCloaked);
			}
			else if(onScreen == false)
			{
				string rotate = string.Empty;
				// The HTML arrow is rotated by angle - 90 degrees. A target up and to the right at
				// 45 degrees gives -45deg.
				int angle2 = (int)(-90 + angle);
				rotate = " style=\"rotate-z:" + angle2.ToString("0") + "deg;\"";

				string rowsSafety = "<div id=\"targetInfoArrowGraphic\"" + rotate + "></div>";
				value = rowsSafety;
			}
			
			if(ctgGlobal.NeedsUpdate(key, value) == true)
			{
				uiBuilder.SetElement(uiBuilder.targetInfoArrow, value);
			}
		}
	}

	/// <summary>
	/// An object created by the given ship is never treated as cloaked, whatever its cloak state.
	/// </summary>
	public static bool DoubleCheckCloak(string currentShipName, bool objectCloaked, ctgInterface objectInterface)
	{
		if(objectInterface.createdByTeam == currentShipName)
		{
			return false;
		}
		
		return objectCloaked;
	}

	/// <summary>
	/// Fills the selected-target panel with the colored name, plus the cloak text or the mini
	/// arrow.
	/// </summary>
	private void DrawGenericPanel(Vector3 pos, ctgShipComponent.ConsoleType consoleType, bool drawMiniArrow)
	{
		GameObject go = GetCurrentSelectedObject();
		
		float yOffset1 = 8 * yScale;
		
		if(go == null)
		{
			DisplaySelectATarget();
			
			return;
		}
		
		// Checks to see if this is the cloaking object.
		bool showCloakAlert = false;
		ctgInterface thisInterface2 = go.GetComponent<ctgInterface>();
		if(thisInterface2 != null)
			showCloakAlert = DoubleCheckCloak(shipName, thisInterface2.IsCloaked(), thisInterface2);
		
		Vector3 dir = Vector3.zero;
		// The distance string is built first and replaced by the cloak text when the object is
		// cloaked.
		float distance = ctgStats.GetDistanceFromStats(go, pos, out dir);
		
		string name = distance.ToString("0");
		
		if(showCloakAlert == true)
		{
			name = thisInterface2.cloakText;

			string key = "targetInfoArrow";
			string value = ctgUIHelper.LanguageFilter(thisInterface2.cloakText);
			
			if(ctgGlobal.NeedsUpdate(key, value) == true)
			{
				uiBuilder.SetElement(uiBuilder.targetInfoArrow, value);
			}
		}

		string key2 = "targetInfo";
		string sizeShortS2 = string.Empty;
		ctgStats myStats = GetTargetNameHTML(go, out sizeShortS2);

		string rows = sizeShortS2;

		if(ctgGlobal.NeedsUpdate(key2, rows))
		{
			uiBuilder.SetElement(uiBuilder.targetInfo, rows);
		}

		if(drawMiniArrow == true && showCloakAlert == false)
		{
			DrawMiniTargetArrow(go, 0.18f);
		}
	}
	
	/// <summary>
	/// Linear search by reference; returns -1 for a null list, a null object or no match.
	/// </summary>
	private int FindInList(List<ObjectListItem> list, GameObject go)
	{
		if(list == null)
			return -1;
		
		if(go == null)
			return -1;
		
		for(int i = 0; i < list.Count; i++)
		{
			if(list[i].gameObject == go)
			{
				return i;
			}
		}
		
		return -1;
	}
	
	/// <summary>
	/// Announces a new target in ship chat only while the UI is hidden and the list cannot show it.
	/// </summary>
	private void DisplayTargetingMessage(ctgStats stats)
	{
		if(stats == null)
			return;
		
		if(!HideUI())
			return;

		chat.AddMessage(ctgChat.ChannelType.Ship, new ctgChatMessage("Now targeting %1.", Color.white, stats));
	}
	
	/// <summary>
	/// Each seat keeps its own selected object on the ship. GM mode overrides the seat, and None or
	/// extra seats fall back to the helm's selection.
	/// </summary>
	public GameObject GetCurrentSelectedObject()
	{
		if(targetInterface == null)
			return null;
		
		if(drawGM == true)
		{
			return targetInterface.gmSelectedObject;
		}
		else if(currentDrawingConsole == ConsoleType.Helm)
		{
			return targetInterface.helmSelectedObject;
		}
		else if(currentDrawingConsole == ConsoleType.Tactical)
		{
			return targetInterface.tacticalSelectedObject;
		}
		else if(currentDrawingConsole == ConsoleType.Engineering)
		{
			return targetInterface.engineerSelectedObject;
		}
		else if(currentDrawingConsole == ConsoleType.Science)
		{
			return targetInterface.scienceSelectedObject;
		}
		else if(currentDrawingConsole == ConsoleType.Viewscreen)
		{
			return targetInterface.viewscreenSelectedObject;
		}
		else if(currentDrawingConsole == ConsoleType.BackViewscreen)
		{
			return targetInterface.backviewscreenSelectedObject;
		}
		else if(currentDrawingConsole == ConsoleType.Captain)
		{
			return targetInterface.captainSelectedObject;
		}
		
		return targetInterface.helmSelectedObject;
	}

	// set target by console name..
	public void SetTargetByConsoleName(string consoleName, GameObject go)
	{
		// Sets the selection only locally, without any network message. Names are
		// case-insensitive, GM mode overrides the name, and an unknown name sets the captain's
		// slot.
		string name = consoleName.ToLower();

		if(drawGM == true)
		{
			targetInterface.gmSelectedObject = go;
			return;
		}
		else if(name == "captain")
		{
			targetInterface.captainSelectedObject = go;
			return;
		}
		else if(name == "helm")
		{
			targetInterface.helmSelectedObject = go;
			return;
		}
		else if(name == "tactical")
		{
			targetInterface.tacticalSelectedObject = go;
			return;
		}
		else if(name == "engineering")
		{
			targetInterface.engineerSelectedObject = go;
			return;
		}
		else if(name == "science")
		{
			targetInterface.scienceSelectedObject = go;
			return;
		}
		else if(name == "viewscreen")
		{
			targetInterface.viewscreenSelectedObject = go;
			return;
		}
		else if(name == "backviewscreen")
		{
			targetInterface.backviewscreenSelectedObject = go;
			return;
		}

		targetInterface.captainSelectedObject = go;
	}
	
	public void SetCurrentSelectedObject(GameObject go)
	{
		string name = string.Empty;
		
		// This lowercase name is both the network seat token and the key matched against component
		// console types below.
		string strippedConsoleName = ConsoleName(currentDrawingConsole).ToLower();
		
		// A null object sends no network message and no chat line, but the loop below still clears
		// the target of every matching component.
		if(go != null)
		{
			ctgStats stats = go.GetComponent<ctgStats>();
			if(stats != null)
			{
				name = stats.objectName;
			}

			targetInterface.SendData("l|" + strippedConsoleName + "|t|" + name);
			
			DisplayTargetingMessage(stats);
		}
		
		// Every component assigned to this seat gets the new target, and a ctgHack component also
		// has its state cleared.
		for(int i = 0; i < targetInterface.allComponents.Length; i++)
		{
			ctgShipComponent component = targetInterface.allComponents[i];
			
			string strippedName = component.consoleType.ToString().ToLower();
			
			if(strippedName != strippedConsoleName)
			{
				continue;
			}

			component.SetTargetObject(go, false);

			if(component.GetType() == typeof(ctgHack))
			{
				((ctgHack)component).Clear();
			}
		}
	}
	
	/// <summary>
	/// Applies a pending next or previous request with wrap-around. With 5 rows and the selection
	/// at index 4, +1 wraps to 0. With no selection (-1), +1 picks 0 and -1 picks the last row.
	/// </summary>
	private GameObject HandleSelection(List<ObjectListItem> list, Vector3 pos)
	{
		if(list == null)
			return null;
		
		if(list.Count == 0)
			return null;
		
		GameObject returnObject = null;
		GameObject go = GetCurrentSelectedObject();
		
		// find the currently selected object in the list
		int foundItem = FindInList(list, go);
		
		int changeTo = -1;
		
		if(pickNextObject != 0)
		{
			changeTo = foundItem + pickNextObject;
			if(changeTo < 0)
				changeTo = list.Count - 1;
			if(changeTo >= list.Count)
				changeTo = 0;

			pickNextObject = 0;
		}
		
		for(int i = 0; i < list.Count; i++)
		{
			GameObject itemGO = list[i].gameObject;
			// A destroyed object at the chosen index stays unselected and the request is consumed
			// anyway.
			if(itemGO == null)
				continue;
			if(changeTo == i)
			{
				PlayButtonPress();

				returnObject = itemGO;
				
				SetCurrentSelectedObject(itemGO);
			}
		}

		return returnObject;
	}

	/// <summary>
	/// The choice is saved to PlayerPrefs, and the lists are rebuilt at once so the new order shows
	/// without waiting for the timer.
	/// </summary>
	public void HandleSort(string id)
	{
		PlayButtonPress();

		PlayerPrefs.SetString("shipConsole_sort", id);
		sort = id;

		UpdateLists();
	}

	/// <summary>
	/// Selects the object whose stats localGUID string equals the button id, skipping objects
	/// cloaked from this ship. Only the first match is taken.
	/// </summary>
	public void HandleTarget(string id)
	{
		for(int i = 0; i < fullObjectList.Count; i++)
		{
			GameObject go = fullObjectList[i];

			if(go == null)
				continue;
			
			ctgStats stats = go.GetComponent<ctgStats>();
			if(stats == null)
				continue;
			
			if(id != stats.localGUID.ToString())
			{
				continue;
			}

			ctgInterface iface = go.GetComponent<ctgInterface>();
			bool approvedCloaked = false;
			if(iface != null)
				approvedCloaked = DoubleCheckCloak(shipName, iface.IsCloaked(), iface);
				
			if(approvedCloaked)
			{
				// don't target them
				continue;
			}

			PlayButtonPress();
			SetCurrentSelectedObject(go);

			return;
		}
	}

	/// <summary>
	/// Builds three parallel HTML columns: colored names, distances and target buttons. Applies any
	/// pending next or previous step and scrolls to it, and throttles pushes of the distance
	/// column.
	/// </summary>
	private void DisplayList(List<ObjectListItem> list, Vector3 pos, out int totalRowsDisplayed, Rect containerRect)
	{
		totalRowsDisplayed = 0;
		if(list == null)
			return;
		
		if(list.Count == 0)
			return;
		
		GUIStyle style = ctgUIHelper.smallTextList;
		
		GameObject currentSelectedObject = GetCurrentSelectedObject();
		
		float distButtonWidth = 220 * xScale;
		float distRightSpaceWidth = 94 * xScale;
		float distTextWidth = 90 * xScale;
		
		// find the currently selected object in the list
		int foundItem = FindInList(list, currentSelectedObject);
		
		int changeTo = -1;
		
		if(pickNextObject != 0)
		{
			changeTo = foundItem + pickNextObject;
			if(changeTo < 0)
				changeTo = list.Count - 1;
			if(changeTo >= list.Count)
				changeTo = 0;

			// The scrollbar jumps to the row index, which counts skipped rows, because it is taken
			// from the full list.
			objectListScrollbar.JumpTo(changeTo);

			pickNextObject = 0;
		}
		
		string rowsRow = string.Empty;
		string rowsDistances = string.Empty;
		string rowsDistanceButtons = string.Empty;
		
		// sizeS and sizeL are 4 scaled points in size.
		string sizeS = "<size=" + (int)(4 * yScale) + "> \n</size>";
		string sizeL = "<size=" + (int)(4 * yScale) + "> \n</size>";
		string returnLine = "<br />";
		
		GameObject captainsTarget = targetInterface.captainHighlightedTarget;
		
		for(int iii = 0; iii < list.Count; iii++)
		{
			GameObject itemGO = list[iii].gameObject;

			if(itemGO == null)
				continue;

			ctgStats stats = list[iii].stats;
			if(stats == null)
				continue;
			
			// Objects with empty names, and radar or "Things" stations, are left out of all three
			// columns and of totalRowsDisplayed.
			if(DontListObject(stats) == true)
				continue;

			ctgInterface thisInterface = list[iii].iface;

			ctgAI ai = list[iii].ai;
			
			if(changeTo == iii)
			{
				PlayButtonPress();
				
				SetCurrentSelectedObject(itemGO);
			}
			
			totalRowsDisplayed++;
			
			Color color = UIHelper.TagColor(itemGO.tag);
			
			string color2 = UIHelper.ColorToHex(color);
			
			// In team games the row color follows the team color list: team tags by team number,
			// AIEnemy and stations by faction, and the reactor with team 1's color.
			if(currentGameType.numberOfTeams > 1)
			{
				if(itemGO.tag.StartsWith("Team"))
				{
					// "Team2Player" strips to "2", so the color is teamColorList[2].
					string strippedName = itemGO.tag.Replace("Team", string.Empty).Replace("Player", string.Empty);
					int teamID = ctgGlobalVariables.CheckInt(strippedName);
					if(currentGameType.teamColorList.Length > 0)
					{
						color2 = currentGameType.teamColorList[teamID];
						color = UIHelper.HexToColor(color2);
					}
				}
				else if(itemGO.tag.StartsWith("AIEnemy") && thisInterface.currentFaction >= 0)
				{
					color2 = currentGameType.teamColorList[thisInterface.currentFaction];
					color = UIHelper.HexToColor(color2);
				}
				
				if(currentGameType.reactorMustDie && stats.objectName == ctgGameType.reactorName)
				{
					color2 = currentGameType.teamColorList[1];
					color = UIHelper.HexToColor(color2);
				}
				
				if(itemGO.tag == "SpaceStation" && thisInterface.currentFaction >= 0)
				{
					color2 = currentGameType.teamColorList[thisInterface.currentFaction];
					color = UIHelper.HexToColor(color2);
				}
			}
			else
			{
				// In single-team games, "(DAT" enemies get their color from DATColor once. It is
				// cached in tagColorOverride, so later passes skip the lookup.
				if(stats.objectName.StartsWith("(DAT") && itemGO.tag == "AIEnemy")
				{
					if(stats.tagColorOverride != Color.white)
					{
					}
					else
					{
						color = DATColor(thisInterface, currentGameType);
						stats.tagColorOverride = color;
					}
					color2 = UIHelper.ColorToHex(color);
				}
			}
			
			// A stats override other than white beats every color rule above.
			if(stats.tagColorOverride != Color.white)
			{
				color = stats.tagColorOverride;
				color2 = UIHelper.ColorToHex(color);
			}
			
			// The captain's highlighted target blinks by taking its alpha from
			// captainHighlightBlink.
			if(itemGO == captainsTarget)
			{
				color2 = UIHelper.ColorToHex(color, captainHighlightBlink.GetAlpha());
			}
			
			rowsRow += "<span style=\"color:" + color2 + ";\">" + stats.objectName + "</span>";
			
			// The asterisk appears for the Tactical seat, or the captain of a Solo or Trio ship,
			// while the blink is above 0.6 and the object is targeting this ship.
			bool renderInfoBlink = false;
			if(targetInterface.interfaceType == ctgInterface.InterfaceType.Solo || targetInterface.interfaceType == ctgInterface.InterfaceType.Trio)
			{
				if(currentDrawingConsole == ConsoleType.Captain)
				{
					renderInfoBlink = true;
				}
			}
			if(currentDrawingConsole == ConsoleType.Tactical)
			{
				renderInfoBlink = true;
			}
			
			if(renderInfoBlink == true && infoBlink.GetAlpha() > 0.6f && stats.IsTargeting(targetInterface.gameObject) == true)
			{
				int attackStatus = -1;
				// stateOverride is checked after state, so it wins when set. Attack gives a red
				// asterisk, Creep a yellow one, and Ignore or no enabled AI gives none.
				if(ai != null && ai.enabled == true)
				{
					if(ai.state == ctgAI.State.Ignore)
						attackStatus = 2;
					if(ai.state == ctgAI.State.Creep)
						attackStatus = 1;
					if(ai.state == ctgAI.State.Attack)
						attackStatus = 0;

					if(ai.stateOverride == ctgAI.State.Ignore)
						attackStatus = 2;
					if(ai.stateOverride == ctgAI.State.Creep)
						attackStatus = 1;
					if(ai.stateOverride == ctgAI.State.Attack)
						attackStatus = 0;
				}
				
				if(attackStatus == 0)
					rowsRow += " <span style=\"color:#ff0000;\">*</span>";
				if(attackStatus == 1)
					rowsRow += " <span style=\"color:#aaaa00;\">*</span>";
			}
			
			rowsRow += returnLine;
			
			bool showCloakAlert = false;
			if(thisInterface != null)
				showCloakAlert = DoubleCheckCloak(shipName, thisInterface.IsCloaked(), thisInterface);
				
			string id = stats.localGUID.ToString();
			
			bool selected = false;
			if(currentSelectedObject == itemGO)
			{
				selected = true;
			}
			
			// Cloaked rows show the cloak text in the distance column and a disabled button.
			if(showCloakAlert == true)
			{
				string cloakText = thisInterface.cloakText;
				
				rowsDistances += cloakText + "<br />";
				rowsDistanceButtons += TargetButtonHelper(cloakText, true, false, id);
			}
			else
			{
				// Ask this guy how far away the object is from his position.
				Vector3 dir = Vector3.zero;
				float distance = stats.GetDistance(pos, out dir);
				
				// The distance is truncated to whole units, so 12.9 shows as 12.
				rowsDistances += ((int)distance).ToString() + "<br />";
				
				rowsDistanceButtons += TargetButtonHelper("Target", false, selected, id);
			}
		}

		float smallButtonHeight = ctgUIHelper.superSmallButtonOffWide.fixedWidth;
		int halfSmallHeight = 0;

		string key = "targetNames";
		string value = rowsRow.Trim();
		
		// A change in names or buttons zeroes the throttle, so the distances are pushed in the
		// same pass and the three columns stay in step.
		if(ctgGlobal.NeedsUpdate(key, value) == true)
		{
			displayTickLeft = 0;
			uiBuilder.SetElement1(uiBuilder.targetNames, value);
		}
		
		key = "targetButtons";
		value = rowsDistanceButtons.Trim();
		
		if(ctgGlobal.NeedsUpdate(key, value) == true)
		{
			displayTickLeft = 0;
			uiBuilder.SetElement2(uiBuilder.targetButtons, value);
		}
		
		key = "targetDistances";
		value = rowsDistances.Trim();
		
		// Otherwise distances are pushed at most once per displayTick, which limits HTML updates
		// for values that change every frame.
		if(displayTickLeft <= 0 && ctgGlobal.NeedsUpdate(key, value) == true)
		{
			uiBuilder.SetElement3(uiBuilder.targetDistances, value);
		}

		if(displayTickLeft <= 0)
		{
			displayTickLeft = displayTick;
		}
	}

	/// <summary>
	/// Chooses a DAT object's color. A null game type gives its tag color, and a team game with a
	/// faction gives the team color. Otherwise the color is LocalPlayer's when this ship created
	/// it, and in any other case that of its creator's tag, or its own tag if the creator is not
	/// found.
	/// </summary>
	public Color DATColor(ctgInterface datInterface, ctgGameType currentGameType)
	{
		if(currentGameType == null)
		{
			return UIHelper.TagColor(datInterface.gameObject.tag);
		}
		
		if(datInterface.currentFaction >= 0 && currentGameType.numberOfTeams > 1)
		{
			return UIHelper.HexToColor(currentGameType.teamColorList[datInterface.currentFaction]);
		}
		
		// FFA?
		if(datInterface.createdByTeam == shipName)
		{
			return UIHelper.TagColor("LocalPlayer");
		}
		
		string otherColor = datInterface.gameObject.tag;
		GameObject localGO = ctgInterface.FindByObjectID(datInterface.createdByTeam);
		if(localGO != null)
		{
			otherColor = localGO.tag;
		}
		
		return UIHelper.TagColor(otherColor);
	}
	
	/// <summary>
	/// Hides nameless objects and stations whose name contains "Radar" or "Things".
	/// </summary>
	private bool DontListObject(ctgStats stats)
	{
		if(stats.objectName == string.Empty)
			return true;

		if(stats.tag == "SpaceStation")
		{
			if(stats.objectName.Contains("Radar") || stats.objectName.Contains("Things"))
			{
				return true;
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Fills function slot 1 with the map or warp-coordinates opener; its label follows coordinates
	/// mode.
	/// </summary>
	private void DrawMap()
	{
		string buttonName = "Captain's Console";
		if(options.useCordsMode == true)
			buttonName = "Warp Coordinates";

	    
		Color color = ctgUIHelper.colorBlue;
		string button = "Open";
		Color color2 = ctgUIHelper.colorGreen;
		int height = -1;
		
		uiBuilder.DisplayFunction(1, true, "map", buttonName, button);
	}

	/// <summary>
	/// The game type's custom action text takes priority over the location's. Without either, the
	/// function is hidden. It is enabled only when the captain's selected object reports that it
	/// can run the action.
	/// </summary>
	private void DrawCustom(ctgGameType currentGameType, ctgLocation currentLocation)
	{
		string label = string.Empty;
		string button = string.Empty;
		
		if(this.currentGameType.customActionInfoText != string.Empty)
		{
			label = currentGameType.customActionInfoText;
			button = currentGameType.customActionButtonText;
		}
		else
		{
			if(currentLocation == null)
			{
				uiBuilder.HideFunction("customaction");
				return;
			}
		
			if(currentLocation.customActionInfoText == string.Empty || currentLocation.customActionButtonText == string.Empty)
			{
				uiBuilder.HideFunction("customaction");
				return;
			}
	
			label = currentLocation.customActionInfoText;
			button = currentLocation.customActionButtonText;
		}

	    
		Color color = ctgUIHelper.colorBlue;
		Color color2 = ctgUIHelper.colorGreen;
		
		int height = -1;
		canUseCustomAction = false;
		string helpText = "Pick a target";
		if (targetInterface != null && targetInterface.captainSelectedObject != null)
		{
			helpText = "Can not interface";
			ctgStats stats = targetInterface.captainSelectedObject.GetComponent<ctgStats>();
			if (stats != null)
			{
				canUseCustomAction = stats.CanRunCustomAction();
				if (canUseCustomAction == true)
				{
					helpText = "Ready";
				}
			}
		}
		
		uiBuilder.DisplayFunction(1, ctgUIBuilder.FunctionType.Default, canUseCustomAction, "customaction", label, button, helpText, string.Empty, null, string.Empty, null);
	}

	public void HandleCustomActionClick()
	{
		if(canUseCustomAction == false)
			return;

		// Only the master client runs the custom action.
		bool amIStartingClient = false;
		if (ctgNetworkController.IsMaster() == true)
			amIStartingClient = true;
		
		if(amIStartingClient == false)
			return;

		GameObject go = targetInterface.captainSelectedObject;
		if(go == null)
			return;

		ctgStats stats = go.GetComponent<ctgStats>();
		if(stats == null)
			return;

		PlayButtonPress();
		
		stats.RunCustomAction();
	}

	/// <summary>
	/// Asks for the custom scenario list and records the first time the captain's console is
	/// opened. It opens missions unless a warp sequence is active or missions already show. Without
	/// a map in the game type, all panels are closed first.
	/// </summary>
	public void HandleMapClick()
	{
		ctgGameType currentGameType = ctgGlobal.GetGameType();
		
		if(currentGameType == null)
			return;

		if(currentGameType.useMap == false)
		{
			PlayButtonPress();
			options.HideAll();
		}

		gs.RequestCustomScenarioList();
		
		if(hasOpenedCaptainsConsole == 0)
		{
			hasOpenedCaptainsConsole = 1;
			PlayerPrefs.SetInt("hasOpenedCaptainsConsole", hasOpenedCaptainsConsole);
		}

		if(ctgGlobal.warpSequenceActivated)
		{
		}
		else if(options.drawMissions == false)
		{
			PlayButtonPress();
			
			options.HideAll();
			options.drawMissions = true;
		}
	}

	/// <summary>
	/// Dispatches HTML function clicks by id. Warp and custom action are checked against their
	/// availability flags here, the other handlers check their own, and unknown ids are logged.
	/// </summary>
	public void HandleFunctionClick(string functionID)
	{
		if(functionID == "map")
		{
			HandleMapClick();
		}
		else if(functionID == "warp")
		{
			if(canUseWarp == true)
			{
				HandleWarpClick();
			}
		}
		else if(functionID == "customaction")
		{
			if(canUseCustomAction == true)
			{
				HandleCustomActionClick();
			}
		}
		else if(functionID == "highlight")
		{
			HandleHighlightTarget();
		}
		else if(functionID == "selfdestruct")
		{
			HandleSelfDestruct();
		}
		else if(functionID == "escapepodboost")
		{
			HandleEscapePodBoost();
		}
		else if(functionID == "remotedetonate")
		{
			HandleRemoteDetonate();
		}
		else
		{
			ctgServer.Logger.Log(base.GetType().ToString(), "Unknown function: " + functionID);
		}
	}

	/// <summary>
	/// Empty and "none" names are ignored.
	/// </summary>
	public void HandleSwitch(string consoleName)
	{
		if(consoleName == string.Empty)
			return;
		
		if(consoleName == "none")
			return;

		quickTickLeft = quickTick;

		PlayButtonPress();

		SwitchConsole(GetConsoleByName(consoleName));
	}
	
	/// <summary>
	/// Ignores the captain's seat. A non-captain may eject only from their own seat. The player is
	/// found through the team list, and nothing happens when the team is missing or the seat is
	/// empty.
	/// </summary>
	public void HandleEject(string consoleName)
	{
		if(consoleName == string.Empty)
			return;
		
		if(consoleName == "none")
			return;

		ConsoleType requestedConsoleType = GetConsoleByName(consoleName);
		
		// don't do if the console we're trying to eject is the captain's
		if(requestedConsoleType == ConsoleType.Captain)
			return;

		// non-captains may only eject themselves
		if(currentPlayerConsole != ConsoleType.Captain && requestedConsoleType != currentPlayerConsole)
			return;

		quickTickLeft = quickTick;

		PlayButtonPress();
		
		string teamName = ctgGlobal.Get("teamName");
		string teamListString = ctgNetProp.GetRoomProperty("teamList");
		
		ctgTeam team = ctgTeam.FindTeam(teamListString, teamName);
		
		if(team == null)
			return;
		
		string atConsole = team.AtConsole(consoleName);
		
		if(atConsole == string.Empty)
			return;

		ctgNet.EjectPlayer(atConsole);
	}
	
	/// <summary>
	/// Only the captain may lock, and never the captain's own seat; the lock is sent for this team
	/// through the network controller.
	/// </summary>
	public void HandleLock(string consoleName)
	{
		if(consoleName == string.Empty)
			return;
		
		if(consoleName == "none")
			return;

		ConsoleType requestedConsoleType = GetConsoleByName(consoleName);
		
		// don't lock the captain's console
		if(requestedConsoleType == ConsoleType.Captain)
			return;
		
		// captains only allowed to do this..
		if(currentPlayerConsole != ConsoleType.Captain)
			return;

		quickTickLeft = quickTick;

		PlayButtonPress();
		
		string teamName = ctgGlobal.Get("teamName");

		ctgNet.LockConsole(teamName, consoleName);
	}
	
	/// <summary>
	/// Mirrors HandleLock for unlocking.
	/// </summary>
	public void HandleUnlock(string consoleName)
	{
		if(consoleName == string.Empty)
			return;
		
		if(consoleName == "none")
			return;

		ConsoleType requestedConsoleType = GetConsoleByName(consoleName);
		
		// don't unlock the captain's console
		if(requestedConsoleType == ConsoleType.Captain)
			return;
		
		// captains only allowed to do this..	
		if(currentPlayerConsole != ConsoleType.Captain)
			return;

		quickTickLeft = quickTick;
		
		PlayButtonPress();
		
		string teamName = ctgGlobal.Get("teamName");
		
		ctgNet.UnlockConsole(teamName, consoleName);
	}

	/// <summary>
	/// True only when the map uses the web API and the desired location is not yet in the map,
	/// meaning the warp must wait for that data.
	/// </summary>
	private bool NeedLocationData()
	{
		if(currentGameType.map == null)
			return false;
		
		if(currentGameType.map.useWebAPI == false)
			return false;
		
		ctgLocation loc = currentGameType.map.FindLocation(ctgGlobal.nextDesiredLocation);
		if(loc != null)
			return false;
		
		return true;
	}

	/// <summary>
	/// True when a custom scenario is chosen but its file data has not arrived. Built-in game types
	/// never need it.
	/// </summary>
	private bool NeedScenarioData()
	{
		if(ctgGlobal.nextDesiredScenario == string.Empty)
			return false;
		
		if(ctgGlobal.IsBuiltInGameType(ctgGlobal.nextDesiredScenario) == true)
			return false;
	
		if(gs.customScenarioFileData.ContainsKey(ctgGlobal.nextDesiredScenario) == true)
			return false;
		
		return true;
	}
	
	/// <summary>
	/// Fills the warp slot. The first failing condition sets the button and only a ship with none
	/// of them may warp, checked in order: hack or engine damage, cooldown, no destination, missing
	/// scenario data, missing location data, scan time, warping in progress.
	/// </summary>
	private void DrawWarp()
	{
		if(targetInterface == null)
			return;

		float height = 170 * yScale;
		float xOffsetRight = 10 * xScale;
		
		int actualCount = 0;

		string type = "Warp Jump";
		Color color = ctgUIHelper.colorBlue;
		string button = "Jump";
		Color color2 = ctgUIHelper.colorGreen;
		string helpText = string.Empty;
		int height2 = -1;
		bool hackWarping = false;
		
		// Uses the first warp drive and the first engine only.
		ctgWarpDrive warpDrive = targetInterface.GetWarpDrives()[0];
		ctgEngine engine = targetInterface.GetEngines()[0];
		bool canUseEngines = false;
		// A damaged factor above 75 disables warp and shows the engine damage help text.
		if(engine.GetDamagedFactor() > 75)
		{
			canUseEngines = true;
		}
		
		float coolDownTimeLeft = warpDrive.coolDownLeft;
		bool hasCurrent = true;

		// canUseWarp is cleared on each draw and set only in the final branch, so
		// HandleFunctionClick refuses warp clicks in any other state.
		canUseWarp = false;

		if(warpDrive.hackLengthLeft > 0 || canUseEngines == true)
		{
			color2 = new Color(0.3f, 0.3f, 0.3f, 1);
			button = "Disabled";
		}
		else if(coolDownTimeLeft > 0)
		{
			// During cooldown the button shows the drive's remaining cooldown text.
			color2 = new Color(0.3f, 0.3f, 0.3f, 1);
			type = "Warp Recharge";
			button = warpDrive.CoolDownLeft();
		}
		else if(ctgGlobal.nextDesiredLocation == string.Empty && ctgGlobal.nextDesiredScenario == string.Empty)
		{
			color2 = new Color(0.3f, 0.3f, 0.3f, 1);
			button = "--";
		}
		else if(NeedScenarioData() == true)
		{
			color2 = new Color(0.3f, 0.3f, 0.3f, 1);
			button = "--";
		}
		else if(NeedLocationData() == true)
		{
			// hasCurrent is false only when location data is missing; it changes the help text to
			// "Waiting for location data.".
			hasCurrent = false;
			color2 = new Color(0.3f, 0.3f, 0.3f, 1);
			button = "--";
		}
		else if(warpDrive.timeForScanLeft > 0)
		{
			color2 = new Color(0.3f, 0.3f, 0.3f, 1);
			type = "Preparing";
			
			button = warpDrive.timeForScanLeft.ToString("0.0") + "s";
		}
		else if(warpDrive.warpDriveState == ctgWarpDrive.WarpDriveState.Warping)
		{
			color2 = new Color(0.3f, 0.3f, 0.3f, 1);
			type = "Warping";
			
			button = "--";
		}
		else
		{
			canUseWarp = true;
		}
		
		// Help text priority: engine damage, then scenario destination, then missing coordinates
		// (unless the captain's console is hidden), then the chosen location.
		if(canUseEngines == true)
		{
			helpText = "Engines are too damaged to warp!";
		}
		else if(ctgGlobal.nextDesiredScenario != string.Empty)
		{
			string scenarioName = ctgGlobal.nextDesiredScenarioName;
			helpText = "Warp destination set to: " + scenarioName;

			if(ctgGlobal.IsBuiltInGameType(ctgGlobal.nextDesiredScenario) == false)
			{
				if(gs.customScenarioFileData.ContainsKey(ctgGlobal.nextDesiredScenario) == false)
				{
					helpText = "Waiting for scenario data.";
				}
				if(hasCurrent == false)
				{
					helpText = "Waiting for location data.";
				}
			}
			else
			{
				hasCurrent = true;
			}
		}
		else if(ctgGlobal.nextDesiredLocation == string.Empty)
		{
			if(!currentGameType.hideCaptainsConsole)
			{
				helpText = "Need coordinates from Captain's console.";
			}
		}
		else
		{
			helpText = "Warp destination set to: " + ctgGameType.CoordsName(ctgGlobal.nextDesiredLocation);
			// Web API coordinates are shown with commas replaced, so "3,4" reads "3 - 4".
			if(currentGameType.map.useWebAPI == true)
			{
				helpText = "Warp destination set to: " + ctgGlobal.nextDesiredLocation.Replace(",", " - ");
			}

			if(hasCurrent == false)
			{
				helpText = "Waiting for location data.";
			}
			
			ctgLocation foundLocation = currentGameType.map.FindLocation(ctgGlobal.nextDesiredLocation);
			if(foundLocation != null)
			{
				if(foundLocation.title != string.Empty)
				{
					helpText += " - " + foundLocation.title;
				}
			}
		}

		uiBuilder.DisplayFunction(1, ctgUIBuilder.FunctionType.Default, canUseWarp, "warp", type, button, string.Empty, helpText, null, string.Empty, null);
	}

	/// <summary>
	/// Sends the chosen destination to the network first and then the jump command to the ship, so
	/// the destination is sent before the jump.
	/// </summary>
	public void HandleWarpClick()
	{
		string teamName = ctgGlobal.Get("teamName");
		ctgNet.SetDesiredLocation(ctgGlobal.nextDesiredLocation, ctgGlobal.nextDesiredScenario, ctgGlobal.nextDesiredScenarioName, teamName, ctgGlobal.nextDesiredFaction);

		PlayButtonPress();

		targetInterface.SendData("b|s");
	}
	
	/// <summary>
	/// Draws the captain's component abilities, then the extra buttons in a fixed order: escape pod
	/// boost, remote detonate, highlight and self-destruct. The button slot numbers depend on that
	/// order.
	/// </summary>
	private void DrawCaptainAbilities(bool hideUI)
	{
		if(hideEngineBoost)
			return;
		if(targetInterface == null)
			return;

		bool drawEscapePodBoostAbility = false;
		bool drawRemoteDetonatMines = false;

		bool isEscapePod = targetInterface.IsEscapePod();
		if(isEscapePod == true)
			drawEscapePodBoostAbility = true;
		if(targetInterface.HasMines() == true)
			drawRemoteDetonatMines = true;

		bool drawHighlightCaptainCommand = false;
		bool drawSelfDestruct = false;

		// Quartet and Quintet captains also get highlight and self-destruct.
		if(targetInterface.interfaceType == ctgInterface.InterfaceType.Quartet || targetInterface.interfaceType == ctgInterface.InterfaceType.Quintet)
		{
			drawHighlightCaptainCommand = true;
			drawSelfDestruct = true;
		}

		int totalItems = 0;
		bool foundBeam = false;
		bool foundScanner = false;
		
		float scannerAbilitiesAdjustment = 0;

		// The first pass counts captain abilities and notes a beam weapon alongside a scanner,
		// which sets the column height.
		for(int i = 0; i < targetInterface.allComponents.Length; i++)
		{
			ctgShipComponent component = targetInterface.allComponents[i];
			string componentName = component.GetType().ToString();
			if(componentName == "ctgScanner")
				foundScanner = true;
			if(component.consoleType != ctgShipComponent.ConsoleType.Captain)
				continue;
			if(componentName == "ctgEngine" || componentName == "ctgShield" || componentName == "ctgWarpDrive")
			{
				continue;
			}
			if(componentName == "ctgWeapon")
			{
				ctgWeapon myWeapon = (ctgWeapon)component;
				if(myWeapon.weaponType == ctgWeapon.WeaponType.Beam)
					foundBeam = true;
			}
			totalItems++;
		}
		
		if(foundBeam == true && foundScanner == true)
		{
			scannerAbilitiesAdjustment += 80f;
		}

		if(drawEscapePodBoostAbility == true)
			totalItems++;
		if(drawRemoteDetonatMines == true)
			totalItems++;
		if(drawHighlightCaptainCommand == true)
			totalItems++;
		if(drawSelfDestruct == true)
			totalItems++;
		
		float actualColumnHeight = (220 * totalItems) * yScale;
		actualColumnHeight += scannerAbilitiesAdjustment * yScale;
		
		float xOffset = 10 * xScale;
		float totalWidthOffset = 30 * xScale;
		float yOffset = 30 * yScale;
		float fitRectWidth = rightSideWidth;
		
		// command type stuff
		int rows2 = 0;
		string abilitiesType = string.Empty;
		
		int rows = 0;

		// A ship with no components draws no abilities at all, including the extra buttons.
		int count = targetInterface.allComponents.Length;
		if(count <= 0)
			return;
		
		// rows is the index within a run of same-type components and is counted before the captain
		// filter. rows2 counts only drawn captain buttons. For captain weapon, tactical weapon,
		// captain weapon and captain scanner, rows is 0, 1, 2, 0 and rows2 is 0, 1, 2.
		for(int i = 0; i < count; i++)
		{
			ctgShipComponent component = targetInterface.allComponents[i];
			
			string componentName = component.GetType().ToString();
			
			if(componentName == "ctgEngine" || componentName == "ctgShield" || componentName == "ctgWarpDrive")
			{
				continue;
			}

			if(componentName == abilitiesType)
			{
				rows++;
			}
			else
			{
				rows = 0;
				abilitiesType = componentName;
			}
			
			if(component.consoleType != ctgShipComponent.ConsoleType.Captain)
			{
				continue;
			}
			
			string helpText = string.Empty;
			if(componentName == "ctgWeapon")
			{
				helpText = "FireAll";
			}
			
			// Activation goes through the button ID press, and the component must also allow it;
			// weapons use the "FireAll" help text.
			if(ctgUIHelper.ButtonIDPressed(rows2, helpText) && component.CanActivate())
			{
				component.ConsoleActivate(targetInterface, rows);
			}
			
			if(hideUI == false)
			{		
				// With the UI hidden, abilities can still be activated by button ID but are not
				// drawn.
				component.Draw(targetInterface, rows, xScale, yScale, rows2);
			}
			
			rows2++;
		}
		
		if(drawEscapePodBoostAbility == true)
		{
			DrawEscapePodBoost(rows2);
			rows2++;
		}

		if(drawRemoteDetonatMines == true)
		{
			DrawRemoteDetonate(rows2);
			rows2++;
		}

		if(drawHighlightCaptainCommand == true)
		{
			DrawHighlightTargetButton(rows2);
			rows2++;
		}

		if(drawSelfDestruct == true)
		{
			// Self-destruct uses -1 in place of a slot number.
			DrawSelfDestructButton(-1);
		}
	}

	/// <summary>
	/// Acts only if the last DrawEscapePodBoost showed the boost ready.
	/// </summary>
	private void HandleEscapePodBoost()
	{
		if(escapePodBoostAvailable == false)
			return;

		PlayButtonPress();

		targetInterface.SendData("n|tb|e");
	}

	/// <summary>
	/// The boost is ready when the first engine's cooldown is 0 or less. Otherwise the label shows
	/// the recharge time to one decimal.
	/// </summary>
	private void DrawEscapePodBoost(int buttonID)
	{
		string label = "Speed Burst";
		string button = "Punch It";
		Color color = ctgUIHelper.colorBlue;
		Color color2 = ctgUIHelper.colorGreen;
		
		ctgEngine engines = targetInterface.GetEngines()[0];
		float coolDownTimeLeft = engines.coolDownLeft;
		
		escapePodBoostAvailable = false;
		
		if(coolDownTimeLeft > 0)
		{
			color2 = new Color(0.3f, 0.3f, 0.3f, 1);
			label = "Burst Recharge";
			button = coolDownTimeLeft.ToString("0.0") + "s";
		}
		else
		{
			escapePodBoostAvailable = true;
		}

		if(hideUI == false)
			uiBuilder.DisplayFunction(0, ctgUIBuilder.FunctionType.Default, escapePodBoostAvailable, "escapepodboost", label, button, string.Empty, string.Empty, null, string.Empty, null);

		if(escapePodBoostAvailable == true && ctgUIHelper.ButtonIDPressed(buttonID, string.Empty))
		{
			HandleEscapePodBoost();
		}
	}
	
	/// <summary>
	/// Rebuilds every tagged array sorted by GameObject name, then the full list in fixed tag
	/// order, then the reinforcement flag and the sorted list.
	/// </summary>
	public void UpdateLists()
	{
		aiList = GameObject.FindGameObjectsWithTag("AIEnemy").OrderBy(go => go.name).ToArray();
		aiAllyList = GameObject.FindGameObjectsWithTag("AIAlly").OrderBy(go => go.name).ToArray();
		stationList = GameObject.FindGameObjectsWithTag("SpaceStation").OrderBy(go => go.name).ToArray();
		baseList = GameObject.FindGameObjectsWithTag("Base").OrderBy(go => go.name).ToArray();
		collectibleList = GameObject.FindGameObjectsWithTag("Collectible").OrderBy(go => go.name).ToArray();
		enemyPlayerList = GameObject.FindGameObjectsWithTag("EnemyPlayer").OrderBy(go => go.name).ToArray();
		allyPlayerList = GameObject.FindGameObjectsWithTag("AllyPlayer").OrderBy(go => go.name).ToArray();
		pvpPlayerList = GameObject.FindGameObjectsWithTag("PVPPlayer").OrderBy(go => go.name).ToArray();
		nopvpPlayerList = GameObject.FindGameObjectsWithTag("NOPVPPlayer").OrderBy(go => go.name).ToArray();

		fullObjectList = new List<GameObject>();
		
		// In GM mode the player's own ship is listed first, so it can be selected.
		if(drawGM == true && targetInterface != null)
		{
			GameObject interfaceGo = targetInterface.gameObject;
			if(interfaceGo != null)
			{
				fullObjectList.Add(interfaceGo);
			}
		}
		
		fullObjectList.AddRange(stationList);
		fullObjectList.AddRange(baseList);
		fullObjectList.AddRange(collectibleList);
		fullObjectList.AddRange(aiAllyList);
		fullObjectList.AddRange(aiList);
		fullObjectList.AddRange(enemyPlayerList);
		fullObjectList.AddRange(pvpPlayerList);
		fullObjectList.AddRange(allyPlayerList);
		fullObjectList.AddRange(nopvpPlayerList);

		// Team tags are built per team: two teams give "Team0Player" and "Team1Player".
		if(currentGameType != null)
		{
			for(int i = 0; i < currentGameType.numberOfTeams; i++)
			{
				string findTag = "Team" + i + "Player";
				GameObject[] foundObjects = GameObject.FindGameObjectsWithTag(findTag).OrderBy(go => go.name).ToArray();
				fullObjectList.AddRange(foundObjects);
			}

			// Reinforcements are checked only when a game type is known, because the check reads
			// it.
			UpdateReinforcements();
		}
		
		// Use the global list to generate a new working list..
		UpdateSortedList();
	}

	public int ObjectCount()
	{
		if(fullObjectList == null)
			return 0;
		
		return fullObjectList.Count;
	}

	/// <summary>
	/// Wraps each live object with this ship's name and position, then sorts by distance or name.
	/// "default" keeps the UpdateLists order.
	/// </summary>
	private void UpdateSortedList()
	{
		sortedObjectList = new List<ObjectListItem>();

		// With no ship bound, distances are measured from the world origin.
		Vector3 pos = Vector3.zero;
		if(targetInterface != null)
			pos = targetInterface.transform.position;
		
		foreach(GameObject go in fullObjectList)
		{
			if(go == null)
				continue;
			
			ObjectListItem item = new ObjectListItem(shipName, pos, go);
			
			sortedObjectList.Add(item);
		}
		
		if(sort == "default")
		{
			// nothing
		}
		else if(sort == "distance")
		{
			// List.Sort is not stable, so objects at equal distances may swap places between
			// refreshes.
			sortedObjectList.Sort(delegate(ObjectListItem x, ObjectListItem y) {
				return x.distance.CompareTo(y.distance);
			});
		}
		else if(sort == "name")
		{
			sortedObjectList.Sort(delegate(ObjectListItem x, ObjectListItem y) {
				return x.objectName.CompareTo(y.objectName);
			});
		}
	}

	/// <summary>
	/// True when distress calls are on and some AIEnemy of this ship's race has isBackupFor equal
	/// to this ship's ObjectID.
	/// </summary>
	private void UpdateReinforcements()
	{
		if(currentGameType.useDistressCall == false)
		{
			iHaveReinforcements = false;
			return;
		}
		
		if(targetInterface == null)
		{
			iHaveReinforcements = false;
			return;
		}

		string myRace = ctgAI.GetRace(targetInterface.gameObject);

		// find the AI        
		foreach(GameObject go in aiList)
		{
			if(go == null)
				continue;

			string thatRace = ctgAI.GetRace(go);

			if(myRace != thatRace)
				continue;

			ctgInterface myInterface = go.GetComponent<ctgInterface>();
			if(myInterface == null)
				continue;

			if(myInterface.isBackupFor == targetInterface.ObjectID())
			{
				iHaveReinforcements = true;
				return;
			}
		}

		// cleanup
		iHaveReinforcements = false;
		return;
	}

	/// <summary>
	/// Sends the command to every AIEnemy backing this ship, found through isBackupFor as in
	/// UpdateReinforcements.
	/// </summary>
	private void SendReinforcementsCommand(string command)
	{
		if(currentGameType.useDistressCall == false)
			return; // nothing here..
		
		if(iHaveReinforcements == false)
			return;

		foreach(GameObject go in aiList)
		{
			if(go == null)
				continue;
			
			ctgInterface myInterface = go.GetComponent<ctgInterface>();
			if(myInterface == null)
				continue;

			if(myInterface.isBackupFor == targetInterface.ObjectID())
			{
				myInterface.RemoteSendData(command);
			}
		}
	}
	
	/// <summary>
	/// The audio controller is fetched again if missing, and the sound is skipped if there is still
	/// none. The press sound is given this transform, while the other sounds are played without
	/// one.
	/// </summary>
	public void PlayButtonPress()
	{
		if (ctgAudio == null)
	       ctgAudio = ctgAudioController.GetSceneAudioController();
		if(ctgAudio == null)
			return;
		ctgAudio.PlaySoundEffect(buttonPress, transform);
	}

	public void PlayButtonClick()
	{
		if (ctgAudio == null)
            ctgAudio = ctgAudioController.GetSceneAudioController();
		if(ctgAudio == null)
			return;
		ctgAudio.PlaySoundEffect(buttonClick);
	}

	/// <summary>
	/// Plays only when the slot's counter is 0, then sets it to 10. The counter must be counted
	/// down through UpdateClickFlag before this slot sounds again.
	/// </summary>
	public void PlayButtonClick(int clickFlag)
	{
		if (ctgAudio == null)
            ctgAudio = ctgAudioController.GetSceneAudioController();
		if(ctgAudio == null)
			return;
		
		if(clickFlags[clickFlag] == 0)
			ctgAudio.PlaySoundEffect(buttonClick);
			
		clickFlags[clickFlag] = 10;
	}

	public void PlaySoundEffect(AudioClip ac)
	{
		if (ctgAudio == null)
            ctgAudio = ctgAudioController.GetSceneAudioController();
		if(ctgAudio == null)
			return;
		
		ctgAudio.PlaySoundEffect(ac);
	}

	public void PlayButtonBeep()
	{
		if (ctgAudio == null)
            ctgAudio = ctgAudioController.GetSceneAudioController();
		if(ctgAudio == null)
			return;
		
		ctgAudio.PlaySoundEffect(buttonBeep);
	}

	
	/// <summary>
	/// All chat is hidden only when the UI is hidden and no console is drawn.
	/// </summary>
	public bool HideAllChat()
	{
		if(HideUI() == false)
			return false;
		
		if(currentDrawingConsole == ConsoleType.None)
			return true;
		
		return false;
	}

	/// <summary>
	/// The name is chosen from currentDrawingConsole. The back viewscreen gives "BackView" and None
	/// gives an empty string, and these names also serve as log keys and network seat tokens.
	/// </summary>
	private string ConsoleName(ConsoleType c)
	{
		if(currentDrawingConsole == ConsoleType.Captain)
			return "Captain";
		if(currentDrawingConsole == ConsoleType.Helm)
			return "Helm";
		if(currentDrawingConsole == ConsoleType.Tactical)
			return "Tactical";
		if(currentDrawingConsole == ConsoleType.Engineering)
			return "Engineering";
		if(currentDrawingConsole == ConsoleType.Science)
			return "Science";
		if(currentDrawingConsole == ConsoleType.Viewscreen)
			return "Viewscreen";
		if(currentDrawingConsole == ConsoleType.BackViewscreen)
			return "BackView";
		if(currentDrawingConsole == ConsoleType.ExtraSeat1)
			return "ExtraSeat1";
		if(currentDrawingConsole == ConsoleType.ExtraSeat2)
			return "ExtraSeat2";
		if(currentDrawingConsole == ConsoleType.ExtraSeat3)
			return "ExtraSeat3";
		
		return string.Empty;
	}
	
	/// <summary>
	/// Builds a 1 by 1 ARGB texture of one color. Apply uploads the pixel so it can be drawn.
	/// </summary>
	private Texture2D SimpleTexture(float r, float g, float b, float a)
	{
		Texture2D texture = new Texture2D(1,1,TextureFormat.ARGB32,false);
		texture.SetPixel(0, 0, new Color(r, g, b, a));
		texture.Apply();
		return texture;
	}
	
	public ctgInterface GetTargetInterface()
	{
		return this.targetInterface;
	}

	/// <summary>
	/// Quintet ships have every seat, and Captain is always present. Viewscreens, extra seats and
	/// None return false here; the rest go to the string overload.
	/// </summary>
	public static bool HasConsole(ctgInterface targetInterface, ShipConsole.ConsoleType c)
	{
		if(targetInterface.interfaceType == ctgInterface.InterfaceType.Quintet)
			return true;
		
		if(c == ConsoleType.Captain)
			return true;
		if(c == ConsoleType.Helm)
			return HasConsole(targetInterface, "helm");
		if(c == ConsoleType.Tactical)
			return HasConsole(targetInterface, "tactical");
		if(c == ConsoleType.Engineering)
			return HasConsole(targetInterface, "engineering");
		if(c == ConsoleType.Science)
			return HasConsole(targetInterface, "science");


		return false;
	}
	
	/// <summary>
	/// A non-empty consoleList decides alone by substring match, so "helm,tactical" contains
	/// "helm". Otherwise seats follow the interface type: Solo has only the captain, Duet adds
	/// tactical, Trio adds engineering and science, Quartet adds helm, tactical and engineering,
	/// and Quintet has all.
	/// </summary>
	public static bool HasConsole(ctgInterface targetInterface, string console)
	{
		if(targetInterface == null)
			return false;
		
		string strippedName = console.ToLower();
		
		if(targetInterface.consoleList != string.Empty)
		{
			if(targetInterface.consoleList.Contains(strippedName))
				return true;
			return false;
		}
		
		if(strippedName == "captain")
			return true;
		
		if(targetInterface.interfaceType == ctgInterface.InterfaceType.Quintet)
			return true;

		if(targetInterface.interfaceType == ctgInterface.InterfaceType.Duet)
		{
			if(strippedName == "tactical")
				return true;
		}
		else if(targetInterface.interfaceType == ctgInterface.InterfaceType.Trio)
		{
			if(strippedName == "engineering")
				return true;
			if(strippedName == "science")
				return true;
		}
		else if(targetInterface.interfaceType == ctgInterface.InterfaceType.Quartet)
		{
			if(strippedName == "helm")
				return true;
			if(strippedName == "tactical")
				return true;
			if(strippedName == "engineering")
				return true;
		}
		
		return false;
	}

	
	/// <summary>
	/// onScreen requires the point to be in front of the camera and inside the viewport range 0 to
	/// 1 on both axes. The angle points from the screen center to the LocatorHUD arrow tip, and
	/// stays 0 without a LocatorHUD.
	/// </summary>
	public void UseLocatorHUD(Camera cam, GameObject go, out float angle, out bool onScreen)
	{
		angle = 0;
		
		Vector3 p = go.transform.position;
		Vector3 screenPoint = cam.WorldToViewportPoint(p);
		
		onScreen = true;
		if(screenPoint.z < 0)
			onScreen = false;
		else if(screenPoint.x < 0 || screenPoint.y < 0 || screenPoint.x > 1 || screenPoint.y > 1)
		{
			onScreen = false;
		}
		
		LocatorHUD hud = go.GetComponent<LocatorHUD>();
		if(hud != null)
		{
			// y is taken from half the height minus the tip's y, so positive means up. On a 1920
			// by 1080 camera, a tip at (960, 0) gives x = 0 and y = 540, an angle of 90.
			float x = hud.arrowTip.x - cam.pixelWidth / 2f;
			float y = cam.pixelHeight / 2f - (hud.arrowTip.y);
			angle = Mathf.Atan2(y, x);
			angle = angle * Mathf.Rad2Deg;
		}
	}
	
	/// <summary>
	/// Returns a clamped GUI position and an angle for an edge indicator. Points behind the camera,
	/// or more than 0.3 outside the viewport, are blended toward an angle-based position first.
	/// </summary>
	public Vector3 GetGameObjectDirection(Camera cam, GameObject go, float indicatorSize, out float angle, out bool onScreen)
	{
		onScreen = true;

		angle = 0;
		
		if(go == null)
		{
			return Vector3.zero;
		}
		else
		{
			Vector3 p = go.transform.position;
			Vector3 screenPoint = cam.WorldToViewportPoint(p);
			
			onScreen = true;
			if(screenPoint.z < 0)
				onScreen = false;
			else if(screenPoint.x < 0 || screenPoint.y < 0 || screenPoint.x > 1 || screenPoint.y > 1)
			{
				onScreen = false;
			}
			
			if(screenPoint.z < 0)
			{
				screenPoint = GetViewportPosAdvanced(cam, 1f, screenPoint);
			}
			else if(screenPoint.x < -0.3f)
			{
				if (screenPoint.x <= -1) 
				{
					screenPoint = GetViewportPosAdvanced(cam, 1f, screenPoint);
				}
				else 
				{
					// The blend grows from 0 at a viewport x of -0.3 to 1 at -1: x = -0.65 gives 1
					// - 0.35 / 0.7 = 0.5. The other three sides use the same ramp.
					screenPoint = GetViewportPosAdvanced(cam, 1f - (1f - Mathf.Abs(screenPoint.x)) / 0.7f, screenPoint);
				}
			}
			else if(screenPoint.x > 1.3f)
			{
				if (screenPoint.x >= 2) 
				{
					screenPoint = GetViewportPosAdvanced(cam, 1f, screenPoint);
				}
				else {
					screenPoint = GetViewportPosAdvanced(cam, 1f - (1f - (screenPoint.x - 1)) / 0.7f, screenPoint);
				}
			}
			else if(screenPoint.y < -0.3f)
			{
				if (screenPoint.y <= -1) 
				{
					screenPoint = GetViewportPosAdvanced(cam, 1f, screenPoint);
				}
				else {
					screenPoint = GetViewportPosAdvanced(cam, 1f - (1f - Mathf.Abs(screenPoint.y)) / 0.7f, screenPoint);
				}
			}
			else if(screenPoint.y > 1.3f)
			{
				if (screenPoint.y >= 2) 
				{
					screenPoint = GetViewportPosAdvanced(cam, 1f, screenPoint);
				}
				else {
					screenPoint = GetViewportPosAdvanced(cam, 1f - (1f - (screenPoint.y - 1)) / 0.7f, screenPoint);
				}
			}
			
			// The viewport position is converted to pixels after clamping to 0 to 1, keeping z.
			Vector3 screenPos = new Vector3(Mathf.Lerp(0, cam.pixelWidth, Mathf.Clamp(screenPoint.x, 0f, 1f)), 
			                                Mathf.Lerp(0, cam.pixelHeight, Mathf.Clamp(screenPoint.y, 0f, 1f)),
											screenPoint.z);
					
			float maxX = cam.pixelWidth - indicatorSize;
			float maxY = cam.pixelHeight - indicatorSize;

			// The angle is measured from the screen center before y is flipped to GUI coordinates.
			float x = screenPos.x - cam.pixelWidth / 2f;
			float y = screenPos.y - cam.pixelHeight / 2f;
		
			angle = Mathf.Atan2(y, x);
			angle = angle * Mathf.Rad2Deg;
			
			// y is flipped to the top-left GUI origin, and both axes are clamped so a square
			// indicatorSize pixels wide stays on screen.
			screenPos.y = cam.pixelHeight - screenPos.y;	
			screenPos.x = Mathf.Clamp(screenPos.x, 0, maxX);
			screenPos.y = Mathf.Clamp(screenPos.y, 0, maxY);
			
			if(debugTurningArrow == true)
				ctgServer.Logger.Log(base.GetType().ToString(),
					"[Arrow] viewportPos:" + screenPoint.ToString()
						+ " screenPos:" + screenPos.ToString()
							+ " angle: " + angle.ToString("0")
								+ " onScreen:" + onScreen.ToString());
			
			return screenPos;
		}
	}
	
	/// <summary>
	/// Maps the yaw and pitch from the camera's orientation to the direction toward
	/// transform.position into 0 to 1 across the field of view, then blends from the current
	/// viewport position by lerpAmount.
	/// </summary>
	private Vector3 GetViewportPosAdvanced(Camera cam, float lerpAmount, Vector3 currentViewportPos)
	{
		Vector3 dirToObject = (transform.position - cam.transform.position).normalized;
		Quaternion objectLookRot = Quaternion.LookRotation(dirToObject);
		
		float yawToObject = Mathf.DeltaAngle(cam.transform.eulerAngles.y, objectLookRot.eulerAngles.y);
		float pitchToObject = -Mathf.DeltaAngle(cam.transform.eulerAngles.x, objectLookRot.eulerAngles.x);
		
		// The horizontal span is approximated as the vertical field of view times the aspect. At
		// 60 degrees and 16:9 that is about 106.7 degrees, so a yaw of 20 maps to (20 + 53.3) /
		// 106.7, about 0.69.
		float horzFOV = cam.fov * cam.aspect;
		float horzAngleToObject = 0;
		if(yawToObject < -(horzFOV * 0.5f))
		{
			horzAngleToObject = 0;
		}
		else if(yawToObject > horzFOV * 0.5f)
		{
			horzAngleToObject = 1;
		}
		else
		{
			horzAngleToObject = (yawToObject + horzFOV * 0.5f) / horzFOV;
		}
		
		float vertFOV = cam.fov;
		float vertAngleToObject = 0;
		if(pitchToObject < -(vertFOV * 0.5f))
		{
			vertAngleToObject = 0;
		}
		else if(pitchToObject > vertFOV * 0.5f)
		{
			vertAngleToObject = 1;
		}
		else
		{
			vertAngleToObject = (pitchToObject + vertFOV * 0.5f) / vertFOV;
		}
		
		return ctgGlobalVariables.Lerp(currentViewportPos, new Vector3(horzAngleToObject, vertAngleToObject, currentViewportPos.z), lerpAmount);
	}

	/// <summary>
	/// Returns the first engine, or null when no ship is bound or it has no engines.
	/// </summary>
	public ctgEngine GetEngine()
	{
		if(targetInterface == null)
			return null;
		
		ctgEngine[] engines = targetInterface.GetEngines();
		if(engines == null)
			return null;
		if(engines.Length == 0)
			return null;
		
		return engines[0];
	}
	
	/// <summary>
	/// Returns the nearest object in fullObjectList that counts as hostile, or null if none does.
	/// Stations, the local player, AI allies, no-PvP players, anomalies, same-faction team and AI
	/// objects, this ship's own creations and objects cloaked from it are skipped.
	/// </summary>
	public GameObject FindClosestEnemy()
	{		
		if(targetInterface == null)
			return null;

		Vector3 pos = targetInterface.transform.position;
		int shipFaction = targetInterface.currentFaction;

		GameObject goClosest = null;
		float distClosest = float.MaxValue;
		foreach(GameObject go in fullObjectList)
		{
			if(go == null)
				continue;
			
			if(go.tag == "SpaceStation")
				continue;

			if(go.tag == "LocalPlayer")
				continue;

			if(go.tag == "AIAlly")
				continue;
			
			if(go.tag == "NOPVPPlayer")
				continue;

			ctgInterface obj = go.GetComponent<ctgInterface>();
			if(obj == null)
				continue;

			if(obj.iAmNoPVP == true)
				continue; // these are not possible to hit..

			if(obj.originalResourceName.EndsWith("Anomoly") == true)
				continue;
			
			if(go.tag.StartsWith("Team") && shipFaction == obj.currentFaction)
				continue;
			
			if(obj.createdByTeam != string.Empty && obj.createdByTeam == targetInterface.GetObjectName())
				continue;
			
			if(go.tag == "AIEnemy" && shipFaction >= 0 && shipFaction == obj.currentFaction)
				continue;
			
			bool approvedCloaked = DoubleCheckCloak(shipName, obj.IsCloaked(), obj);

			if(approvedCloaked)
				continue;
				
			Vector3 dir = Vector3.zero;
			float distance = ctgStats.GetDistanceFromStats(go, pos, out dir);
			
			// Strict less-than keeps the first of two equally close objects.
			if(distance < distClosest)
			{
				goClosest = go;
				distClosest = distance;
			}
		}
		return goClosest;
	}
	
	// Console logs for each console.
	public Dictionary<string, ConsoleLog> consoleLogs = null;
	
	/// <summary>
	/// Keys are trimmed and lowercased, so " Helm " and "helm" share a log. Each entry is trimmed
	/// and ends with a break tag: "Hit!" becomes "Hit!&lt;br/&gt;".
	/// </summary>
	public void AddToConsoleLog(string consoleName, string s)
	{
		string name = consoleName.Trim().ToLower();

		if(consoleLogs == null)
		{
			consoleLogs = new Dictionary<string, ConsoleLog>();
		}

		s = s.Trim();
		if(!s.EndsWith("<br/>") && !s.EndsWith("<br />"))
			s += "<br/>";

		if(consoleLogs.ContainsKey(name) == false)
		{
			ConsoleLog consoleLog = new ConsoleLog();
			consoleLog.Add(s);
			consoleLogs.Add(name, consoleLog);
		}
		else
		{
			consoleLogs[name].Add(s);
		}
	}
	
	/// <summary>
	/// Only lowercases the name without trimming it, so a padded name misses a key that
	/// AddToConsoleLog stored trimmed. A missing log reads as an empty string.
	/// </summary>
	public string GetConsoleLog(string consoleName)
	{
		if(consoleLogs == null)
			return string.Empty;

		string name = consoleName.ToLower();

		if(consoleLogs.ContainsKey(name) == false)
		{
			return string.Empty;
		}
		else
		{
			return consoleLogs[name].GetLog();
		}
	}
	
	/// <summary>
	/// Replaces the dictionary, so every console's log restarts empty.
	/// </summary>
	public void ClearAllConsoleLogs()
	{
		consoleLogs = new Dictionary<string, ConsoleLog>();
	}
}

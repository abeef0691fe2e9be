/*
 * Tracks one game object's health, timers and on-screen label, and turns its collisions and death
 * into network messages and scene effects. Initialize runs from Start, Update or CheckInitialized;
 * it caches the scene controllers and this object's components. Update then ticks the distress,
 * snapshot, boost, touch and self-destruct timers. On the controlling client, Update either sends
 * a death message through the parent ctgInterface or applies healing. SendDamage works out
 * collision damage for both sides from relative velocity and mass, and sends it by RemoteSendData
 * instead of changing health directly. Die, guarded by toldToDie, disables colliders, plays
 * effects, runs any scripted actions on the master and destroys the object; OnGUI drives DrawLabel
 * every GUI event.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ctgStats : MonoBehaviour
{
	public string objectName;

	/// <summary>
	/// Update refreshes the periodic health snapshot only while this is non-empty and this client
	/// controls the object.
	/// </summary>
	[System.NonSerialized]
	public string instanceObjectID = string.Empty;

	/// <summary>
	/// Blocks UpdateHealth and Damage, skips the self-destruct and death branches of Update, and
	/// makes Die return early when any death effect is requested. Initialize also forces it on for
	/// names starting with "SpaceTurretThings".
	/// </summary>
	public bool indestructible;
	/// <summary>
	/// Overwritten with healthMax in Initialize, so inspector values are not kept; every later
	/// change is clamped to the range 0 to healthMax.
	/// </summary>
	public float healthCurrent;
	public float healthMax = 10;

	public GameObject explosion;
	public AudioClip explosionSound;
	public AudioClip collisionSound;
	private float lastDamageAmount;

	/// <summary>
	/// Passed to ctgNet.ProcessDeath as the killer ID in DestroyThisObject; the self-destruct path
	/// in Update overwrites it with "--AUTODESTRUCT--".
	/// </summary>
	[System.NonSerialized]
	public string lastObjectIDThatAttackedMe = string.Empty;
	[System.NonSerialized]
	public string lastObjectIDThatDamagedMe = string.Empty;
	/// <summary>
	/// Set in SendDamage from the tag of the object hit, and by the self-destruct path; forwarded
	/// to ProcessDeath on death.
	/// </summary>
	[System.NonSerialized]
	public string tagOfWhatDamagedMeLast = string.Empty;

	public int powerUnitsLeft;
	/// <summary>
	/// Upper bound for the boostCoolDownLeft countdown, which Update lowers toward zero.
	/// </summary>
	public float boostCoolDown = 60;
	[System.NonSerialized]
	public float boostCoolDownLeft;
	public GameObject radarBlip;
	public float radarBlipSize = 0.005f;

	/// <summary>
	/// -1 means no countdown. StartSelfDesctruct sets it to selfDestructTime (10 s), and Update
	/// counts it down. The message is sent only on the frame it reaches 0, because after that the
	/// "&gt; 0" test fails.
	/// </summary>
	public float selfDestructTimeLeft = -1;
	private float selfDestructTime = 10;

	/// <summary>
	/// Ticks only when the game type enables distress calls. StartDistressCall sets it to 600 s and
	/// distressAnswerTime to 30 s. CallInTheCalvary fires once, when the answer time drops to zero
	/// or below, because the answer time is then no longer decremented.
	/// </summary>
	public float distressCallTimeLeft = 0;
	private float distressCallTime = 600f;
	public float distressAnswerTime = 0;

	/// <summary>
	/// Hull repair rate while healing == 0. At 0.25 per second, repairing from 6 to 10 takes 16
	/// seconds.
	/// </summary>
	private float healthPerSecond = 0.25f;
	/// <summary>
	/// -1 means no healing is in progress; Initialize resets it, and HandleHealing returns it to -1
	/// when the target is fully repaired.
	/// </summary>
	public int healing = -1;

	private ctgGlobalVariables ctgGlobal;
	private ctgAudioController ctgAudio;
	private ctgNetworkController ctgNet;
	private UIHelper ctgUIHelper;
	private ctgGameService gs;
	private ctgGameType currentGameType;
	private ctgOptions options;
	private ctgAI ai;
	private ctgUIBuilder uiBuilder;

	private ShipConsole localPlayerShipConsole;
	private ctgWeapon[] weapons;
	
	/// <summary>
	/// Filled by ctgUIHelper.GetScale in DrawLabel and used to scale the label size to the screen.
	/// </summary>
	private float xScale = 1f;
	private float yScale = 1f;

	private bool initialized;
	private bool playedExplosion;

	private ctgInterface parentInterface;
	/// <summary>
	/// Recomputed every Update as the distance from the world origin; a value above 500000 triggers
	/// the out-of-bounds message.
	/// </summary>
	public float distanceFromCenter;
	private bool isMobile;
	private bool isOuya;

	public float splashDamage;
	public float splashDistance;

	public int alertStatus;
	
	public bool selfDestructOnDeath;
	/// <summary>
	/// Health per second restored on the controlling client while not healing. For example, 2 at 60
	/// fps adds about 0.033 per frame until healthMax.
	/// </summary>
	public float autoHeal;
	private bool useDistressCall;

	/// <summary>
	/// Regenerated in Initialize, so every initialization gets a new value.
	/// </summary>
	[System.NonSerialized]
	public Guid localGUID;
	
	/// <summary>
	/// Used as the sender ID in both damage messages that SendDamage sends.
	/// </summary>
	public string ObjectID()
	{
		return objectName;
	}

	public ctgInterface GetParentInterface()
	{
		return parentInterface;
	}

	/// <summary>
	/// White means "no override". DrawLabel caches the computed DAT color here, so later frames
	/// skip that lookup and use this color.
	/// </summary>
	public Color tagColorOverride = Color.white;
	/// <summary>
	/// Every 10 s, while this client controls the object and instanceObjectID is set, healthCurrent
	/// is copied into instanceHealthLastUpdate; -1 means no snapshot yet.
	/// </summary>
	private float instanceUpdateTime = 10;
	private float instanceUpdateTimeLeft = 10;
	private float instanceHealthLastUpdate = -1;
	
	ctgUITextLabelController labelController;

	public bool testSomething;
	
	/// <summary>
	/// Order matters here: ctgGlobal must be fetched before GetGameType, and parentInterface before
	/// GetWeapons. The object therefore needs a ctgInterface component. IgnoreMyColliders keeps
	/// this object's own colliders from hitting each other.
	/// </summary>
	private void Initialize()
	{
		healing = -1;
		
		isMobile = ctgGlobalVariables.IsMobileDevice();
		isOuya = ctgGlobalVariables.IsOUYA();
		
		healthCurrent = healthMax;
		
		ctgGlobal = ctgGlobalVariables.GetSceneGlobalVariables();
		ctgAudio = ctgAudioController.GetSceneAudioController();
		ctgNet = ctgNetworkController.GetSceneNetworkController();
		parentInterface = GetComponent<ctgInterface>();
		ctgUIHelper = UIHelper.GetSceneUIHelper();
		options = ctgOptions.GetSceneOptions();
		uiBuilder = ctgUIBuilder.GetSceneUIBuilder();
		gs = ctgGameService.GetSceneGameService();
		
		currentGameType = ctgGlobal.GetGameType();

		ai = GetComponent<ctgAI>();

		localGUID = System.Guid.NewGuid();

		if(currentGameType != null) {
			useDistressCall = currentGameType.useDistressCall;
		}
		
		localPlayerShipConsole = ShipConsole.GetSceneShipConsole();

		instanceUpdateTimeLeft = instanceUpdateTime;
		instanceHealthLastUpdate = -1;
		
		ShipConsole.ForceNextUpdate();

		IgnoreMyColliders();
		
		ctgGlobalVariables.SloMoObject(gameObject);
		
		AdjustGameObjectName();
		
		weapons = parentInterface.GetWeapons();
		
		Sliceable sliceable = GetComponentInChildren<Sliceable>();
		// Turning off collider refresh on the Sliceable component; TurboSliceShatter later uses
		// that component when the object fractures.
		if(sliceable != null) {
			sliceable.refreshColliders = false;
		}
		
		if(objectName.StartsWith("SpaceTurretThings")) {
			indestructible = true;
		}
		
		initialized = true;
	}
	
	/// <summary>
	/// Lets other components force setup before Unity calls Start; calling it again does nothing.
	/// </summary>
	public void CheckInitialized()
	{
		if(!initialized) {
			Initialize();
		}
	}

	private void Start()
	{
		if(!initialized) {
			Initialize();
		}
	}

	/// <summary>
	/// Recomputed every DrawLabel call in GUI coordinates, with the origin at the top left.
	/// </summary>
	public Rect labelRect = new Rect(0,0,150,30);
	public string labelColor = "#ffffff";
	public bool labelIsVisible;
	
	/// <summary>
	/// The label is built only after letSomeTimeGoLeft runs out (0.25 s at start, clamped to 0..1).
	/// After that BuildLabel is called every frame but returns at once, because the label already
	/// exists.
	/// </summary>
	float letSomeTimeGo = 1;
	float letSomeTimeGoLeft = 0.25f;

	/// <summary>
	/// The self-destruct countdown takes priority over the death check, and healing runs only when
	/// neither applies. All state-changing sends happen only on the client for which IControlThis
	/// is true.
	/// </summary>
	private void Update()
	{
		// Inspector toggle that starts a distress call once and then clears itself.
		if(testSomething) {
			testSomething = false;
			StartDistressCall();
		}
		
		letSomeTimeGoLeft = Mathf.Clamp(letSomeTimeGoLeft - Time.deltaTime, 0, letSomeTimeGo);
		if(letSomeTimeGoLeft == 0) {
			BuildLabel();
		}
		
		distanceFromCenter = Vector3.Distance(transform.position, Vector3.zero);

		if(useDistressCall && distressCallTimeLeft > 0) {
			distressCallTimeLeft = Mathf.Clamp(distressCallTimeLeft - Time.deltaTime, 0, distressCallTime);
			if(distressAnswerTime > 0) {
				distressAnswerTime -= Time.deltaTime;
				if(distressAnswerTime <= 0) {
					CallInTheCalvary();
				}
			}
		}
		
		if(parentInterface.IControlThis() && instanceObjectID != string.Empty) {
			instanceUpdateTimeLeft = Mathf.Clamp(instanceUpdateTimeLeft - Time.deltaTime, 0, instanceUpdateTime);
			if(instanceUpdateTimeLeft <= 0) {
				instanceUpdateTimeLeft = instanceUpdateTime;
				instanceHealthLastUpdate = healthCurrent;
			}
		}
		
		// While the object stays beyond 500000 units, this resets toldToDie and resends the
		// message every frame.
		if(distanceFromCenter > 500000) {
			
			toldToDie = false;
			parentInterface.SendData("a|v");

		}

		if(!initialized) {
			Initialize();
		}
		
		touchDelayLeft = Mathf.Clamp(touchDelayLeft - Time.deltaTime, 0, touchDelay);

		if(boostCoolDownLeft > 0) {
			boostCoolDownLeft = Mathf.Clamp(boostCoolDownLeft - Time.deltaTime, 0, boostCoolDown);
		}

		// are we counting down to self destruct?
		if(selfDestructTimeLeft > 0 && !indestructible) {
			selfDestructTimeLeft = Mathf.Clamp(selfDestructTimeLeft - Time.deltaTime, 0, selfDestructTime);
			if(selfDestructTimeLeft == 0) {
				if(parentInterface.IControlThis()) {
					
					// we are authority, take care of self distruction
					lastObjectIDThatDamagedMe = "--AUTODESTRUCT--";
					tagOfWhatDamagedMeLast = "--AUTODESTRUCT--";
					parentInterface.SendData("a|a|a");
				}
			}
		}
		else if((healthCurrent <= 0) && !toldToDie && !indestructible) {
			if(parentInterface.IControlThis()) {
				if(selfDestructOnDeath) {
					parentInterface.SendData("a|a|a");
				}
				else {
					parentInterface.SendData("a|d");
				}
			}
		}
		else if(parentInterface.IControlThis()) {
			if(healing >= 0) {
				HandleHealing();
			} else {
				// are we autohealing?
				if(autoHeal > 0 && healthCurrent < healthMax) {
					UpdateHealth(Time.deltaTime * autoHeal);
				}
			}
		}
	}
	
	/// <summary>
	/// Built once on first use, in the order engines, shields, weapons. With 2 engines and 1
	/// shield, healing = 3 maps to componentList[2], the shield.
	/// </summary>
	private List<ctgShipComponent>componentList;
	
	/// <summary>
	/// Runs every frame on the controlling client while healing &gt;= 0. It repairs the hull or one
	/// component, and sends healing = -1 once that target is fully restored.
	/// </summary>
	private void HandleHealing()
	{
		if(healing < 0) {
			return;
		}
		
		if(componentList == null) {
			componentList = new List<ctgShipComponent>();

			ctgEngine[]engList = parentInterface.GetEngines();
			if(engList != null) {
				componentList.AddRange(engList);
			}
			ctgShield[]shieldList = parentInterface.GetShields();
			if(shieldList != null) {
				componentList.AddRange(shieldList);
			}
			ctgWeapon[]weaponList = parentInterface.GetWeapons();
			if(weaponList != null) {
				componentList.AddRange(weaponList);
			}
		}

		// healing
		// 0 = heal hull
		// 1 = index of 0 (componentList)
		// 2 = index of 1
		// 3 = index of 2
		// 4 = index of 3
		// and so on
		if(healing == 0) {
			UpdateHealth(Time.deltaTime * healthPerSecond);
			// Exact equality works because UpdateHealth clamps to healthMax, so the hull lands on
			// exactly that value.
			if(healthCurrent == healthMax) {
				healing = -1;
				parentInterface.SendData("n", "r", "c", healing.ToString());
			}
			return;
		}
		
		if(componentList == null) {
			return;
		}
		
		// An index past the end returns quietly and leaves healing set, so the same index is
		// checked again every frame.
		int listIndex = healing - 1;
		if(listIndex >= componentList.Count) {
			return;
		}
		
		ctgShipComponent shipComp = componentList[listIndex];
		shipComp.Heal(Time.deltaTime);
		
		// The component is healed by Time.deltaTime each frame until it reports a damaged factor
		// of 0.
		if(shipComp.GetDamagedFactor() == 0) {
			healing = -1;
			parentInterface.SendData("n", "r", "c", healing.ToString());
		}
	}
	
	/// <summary>
	/// Unity can call OnGUI several times per frame for different GUI events, so DrawLabel may run
	/// more than once per frame.
	/// </summary>
	private void OnGUI()
	{
		DrawLabel(transform.position, Camera.main);
	}
	
	/// <summary>
	/// Returns true while warping, and for the tags and names listed below, which never get a
	/// floating label.
	/// </summary>
	private bool HideLabel()
	{
		if(ctgGlobal.warpSequenceActivated) {
			return true;
		}
			
		if(tag == "LocalPlayer") {
			return true;
		}
		if(tag == "SpaceStation") {
			return true;
		}
		if(tag == "Base") {
			return true;
		}
		if(tag == "AITurret") {
			return true;
		}
		if(tag == "Asteroid") {
			return true;
		}
		if(objectName == ctgGameType.reactorName) {
			return true;
		}
		
		if(objectName == "Polyhedron") {
			return true;
		}

		if(objectName.Contains("Radar")) {
			return true;
		}

		if(gameObject.name.Contains("-Nebula")) {
			return true;
		}
		
		if(tag == "Collectible" && objectName == "Artifact") {
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Every path that hides the label sets labelIsVisible false and hides the controller. The
	/// object registers with uiBuilder only after the HideLabel check, so excluded objects are
	/// never registered.
	/// </summary>
	public void DrawLabel(Vector3 pos, Camera cam)
	{
		if(HideLabel()) {
			labelIsVisible = false;
			HideUILabel();
			return;
		}

		uiBuilder.RegisterObjectLabel(this);
		
		if(parentInterface.IsCloaked()) {
			labelIsVisible = false;
			HideUILabel();
			return;
		}
		
		if(localPlayerShipConsole != null && localPlayerShipConsole.HideUI()) {
			// On the front or back viewscreen with the UI hidden, a viewscreen setting below 1
			// hides labels.
			if(localPlayerShipConsole.currentDrawingConsole == ShipConsole.ConsoleType.Viewscreen || localPlayerShipConsole.currentDrawingConsole == ShipConsole.ConsoleType.BackViewscreen) {
				if(options.currentViewScreenSetting < 1) {
					labelIsVisible = false;
					HideUILabel();
					return;
				}
			}
		}
		
		Vector3 position = Vector3.zero;
		if(cam != null) {
			// WorldToScreenPoint returns a negative z for points behind the camera, which the next
			// check uses. With no camera, position stays at zero and the label is not hidden by
			// that check.
			position = cam.WorldToScreenPoint(pos);
			if(cam.cullingMask == 0) {
				labelIsVisible = false;
				HideUILabel();
				return;
			}
		}
		if(position.z < 0) {
			labelIsVisible = false;
			HideUILabel();
			return;
		}
		
		labelIsVisible = true;

		ctgUIHelper.GetScale(out xScale, out yScale);

		position.z = 0;
		float w = 300 * xScale;
		
		// This replaces the fixed 300 width with font size × name length × xScale. For example,
		// font size 10, "Cruiser" (7 characters) and scale 1 give a 70 px wide label centered 35
		// px left of the point.
		w = ((float)ctgUIHelper.superSmallTextCenteredButton.fontSize * (float)objectName.Length) * (float)xScale;
		
		float h = 60 * yScale;
		// Screen y grows upward but GUI y grows downward, hence Screen.height - position.y.
		labelRect = new Rect(position.x - (w / 2), Screen.height - position.y, w, h);

		Color guiColor = UIHelper.TagColor(tag);

		if(tag == "SpaceStation" || tag == "AIEnemy") {
			if(parentInterface != null) {
				// The faction is used as an index into teamColorList, so it must be a valid
				// position in that list.
				if(parentInterface.currentFaction >= 0 && currentGameType != null) {
					string sColor = currentGameType.teamColorList[parentInterface.currentFaction];
					Color c = UIHelper.HexToColor(sColor);
					guiColor = c;
				}
				if(objectName.StartsWith("(DAT") && tag=="AIEnemy") {
					if(tagColorOverride == Color.white) {
						guiColor = localPlayerShipConsole.DATColor(parentInterface, currentGameType);
						tagColorOverride = guiColor;
					}
				}
			}
		}
		
		if(tagColorOverride != Color.white) {
			guiColor = tagColorOverride;
		}

		labelColor = UIHelper.ColorToHex(guiColor);
		
		// Only labels past the right or bottom edge are hidden here; the left and top edges are
		// not checked.
		if(labelRect.x > Screen.width || labelRect.y > Screen.height) {
			labelIsVisible = false;
			HideUILabel();
			return;
		}
		
		// With GUI labels turned off, the controller is hidden but labelIsVisible stays true.
		if(!uiBuilder.UseGUILabels()) {
			HideUILabel();
			return;
		}
		
		bool labelOnMouseDown = false;
		bool labelContainsMouse = false;
		
		// A click inside the label sets both flags. Otherwise the mouse y is flipped into GUI
		// coordinates to test for hovering.
		bool mouseDown = ctgUIHelper.CheckOnMouseDown(labelRect, labelContainsMouse);
		if(mouseDown) {
			labelOnMouseDown = true;
			labelContainsMouse = true;
		} else {
			Vector2 mouseScreenPos = new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
			if(labelRect.Contains(mouseScreenPos)) {
				labelContainsMouse = true;
			}
		}
		
		// Labels that are not hovered are dimmed to 60%; for example (1, 0.5, 0) becomes (0.6,
		// 0.3, 0).
		if(!labelContainsMouse) {
			guiColor.r *= .6f;
			guiColor.g *= .6f;
			guiColor.b *= .6f;
		}

		DisplayUILabel(guiColor, position, labelRect);
		
		if(labelOnMouseDown) {
			TouchTarget();
		}
	}
	
	private float touchDelay = 1f;
	private float touchDelayLeft;
	
	/// <summary>
	/// Debounced by touchDelay (1 s), so repeated GUI events from one click select the target and
	/// play the sound only once.
	/// </summary>
	public void TouchTarget()
	{
		if(touchDelayLeft > 0) {
			return;
		}
		touchDelayLeft = touchDelay;
		
		if(localPlayerShipConsole != null) {
			localPlayerShipConsole.SetCurrentSelectedObject(gameObject);
			localPlayerShipConsole.PlayButtonPress();
		}
	}
	
	bool madeASplash = false;
	
	/// <summary>
	/// Runs at most once per object (madeASplash), and only when both the splash damage and the
	/// distance are non-zero. If the prefab loaded from Resources lacks ctgSplashDamage, the
	/// spawned copy is logged and destroyed.
	/// </summary>
	public void DoSplashDamage()
	{
		if(splashDamage == 0) {
			return;
		}
		if(splashDistance == 0) {
			return;
		}
		
		if(madeASplash) {
			return;
		}
		madeASplash = true;
		
		GameObject splashDamageObject = (GameObject)GameObject.Instantiate(Resources.Load(ctgGlobalVariables.resourceEnvironmentSplashDamage), transform.position, transform.rotation);
		splashDamageObject.transform.position = transform.position;
		splashDamageObject.transform.rotation = transform.rotation;
		ctgSplashDamage splashDamageScript = splashDamageObject.GetComponent<ctgSplashDamage>();
		if(splashDamageScript == null) {
			ctgServer.Logger.Log(GetType().ToString(), "splashDamageObject had no SplashDamage Script");
			Destroy(splashDamageObject);
			return;
		}
		splashDamageScript.SetSplashDamage(parentInterface, splashDistance, splashDamage);
	}
	
	/// <summary>
	/// Positive values heal and negative values hurt; the result is clamped to the range 0 to
	/// healthMax.
	/// </summary>
	public void UpdateHealth(float howMuch)
	{
		if(indestructible) {
			return;
		}
		healthCurrent = Mathf.Clamp(healthCurrent + howMuch, 0, healthMax);
	}
	
	/// <summary>
	/// NaN is rejected because Mathf.Clamp would pass NaN through and corrupt healthCurrent. With
	/// health 10, damage 3 leaves 7, damage 15 leaves 0, and negative damage heals up to healthMax.
	/// </summary>
	public void Damage(float damage)
	{
		if(float.IsNaN(damage)) {
			return;
		}
		
		lastDamageAmount = damage;
		
		if(indestructible) {
			return;
		}
		
		healthCurrent = Mathf.Clamp(healthCurrent - damage, 0, healthMax);
	}
	
	public void SetCustomAction(string s) {
		customAction = s;
	}

	/// <summary>
	/// Script strings, with empty meaning none. On the master, ctgAction.ParseAction runs them
	/// against the current game type and map location.
	/// </summary>
	private string deathAction = string.Empty;
	private string useAction = string.Empty;
	private string groupdeathAction = string.Empty;
	private string despawnaction = string.Empty;
	private string customAction = string.Empty;
	
	public void SetDeathAction(string s)
	{
		deathAction = s;
	}
	
	public void SetUseAction(string s)
	{
		useAction = s;
	}
	
	public string GetUseAction()
	{
		return useAction;
	}
	
	public void SetGroupDeathAction(string s)
	{
		groupdeathAction = s;
	}
	
	public void SetDespawnAction(string s)
	{
		despawnaction = s;
	}
	
	/// <summary>
	/// Returns true only when a custom action is set; both other paths return false.
	/// </summary>
	public bool CanRunCustomAction()
	{
		if(customAction != string.Empty) {
			return true;
		}
		if(ctgNetworkController.IsMaster()) {
			return false; // already being processed server side
		}
		return false;
	}
	
	/// <summary>
	/// Actions starting with "http" open as a URL, in Steam when it is running and otherwise
	/// through Application.OpenURL. If no Steam manager is found, nothing opens. Any other action
	/// is parsed on the master only.
	/// </summary>
	public void RunCustomAction()
	{
		ctgServer.Logger.Log(GetType().ToString(), "RunCustomAction: " + customAction);
		if(customAction == string.Empty) {
			return;
		}
		
		if(customAction.StartsWith("http")) {
			ctgSteamManager steamManager = ctgSteamManager.GetSceneSteamManager();
			if(steamManager == null) {
				return;
			}
			if(steamManager.SteamIsRunning()) {
				steamManager.OpenURL(customAction);
			} else {
				Application.OpenURL(customAction);
			}
		} else {
			if(ctgNetworkController.IsMaster()) {
				ctgLocation loc = null;
				if(currentGameType != null && currentGameType.map != null) {
					loc = currentGameType.map.FindLocation(ctgGlobal.currentCoords);
				}
				ctgAction a = ctgAction.GetSceneActionController();
				if(a != null) {
					
					// ok lets process the obj control commands locally
					a.ParseAction(customAction, currentGameType, loc);
					
				}
				
			}
		}
	}
	
	private Vector3[]waypointList;
	private int currentWaypointIndex;
	
	/// <summary>
	/// Returns Vector3.zero when there is no list or the index is past the end.
	/// </summary>
	public Vector3 GetWaypoint()
	{
		if(waypointList == null) {
			return Vector3.zero;
		}
		if(currentWaypointIndex >= waypointList.Length) {
			return Vector3.zero;
		}
		return waypointList[currentWaypointIndex];
	}
	
	public void SetWaypointIndex(int i)
	{
		currentWaypointIndex = i;
	}
	
	/// <summary>
	/// Highest waypoint index whose action has run. With the value 2, indexes 0–2 are refused and 3
	/// is allowed; the initial -1 allows index 0.
	/// </summary>
	private int hasRunWaypointAction = -1;
	
	public void RunWaypointAction()
	{
		RunWaypointAction(currentWaypointIndex);
	}
	
	public bool CanRunWaypointAction()
	{
		return CanRunWaypointAction(currentWaypointIndex);
	}
	
	public bool CanRunWaypointAction(int i)
	{
		if(hasRunWaypointAction >= i) {
			return false;
		}
		return true;
	}
	
	/// <summary>
	/// The index is recorded before the master and empty-action checks, so it counts as run even
	/// when nothing is parsed.
	/// </summary>
	public void RunWaypointAction(int i)
	{
		hasRunWaypointAction = i;
		
		if(ctgNetworkController.IsMaster()) {
			if(waypointaction == string.Empty) {
				return;
			}
			
			ctgLocation loc = null;
			if(currentGameType != null && currentGameType.map != null) {
				loc = currentGameType.map.FindLocation(ctgGlobal.currentCoords);
			}
			ctgAction a = ctgAction.GetSceneActionController();
			if(a != null) {
				
				// ok lets process the obj control commands locally
				a.ParseAction(waypointaction, currentGameType, loc);
				
			}
		}
	}
	
	/// <summary>
	/// Does not change currentWaypointIndex itself; it only sends the next index through
	/// RemoteSendData. With 3 waypoints, index 1 sends 2 and returns true, while index 2 returns
	/// false.
	/// </summary>
	public bool NextWaypoint()
	{
		if(waypointList == null) {
			return false;
		}
		if(waypointList.Length <= 0) {
			return false;
		}
		if(currentWaypointIndex >= (waypointList.Length - 1)) {
			return false;
		}
		parentInterface.RemoteSendData("a|w|i|" + (currentWaypointIndex + 1));
		return true;
	}
	
	/// <summary>
	/// Entries are separated by '|', and empty ones are dropped. An empty result leaves the old
	/// list in place, and currentWaypointIndex is never reset.
	/// </summary>
	public void SetWaypointList(string s)
	{
		string[]waypointStringList = s.Split(new char[]{'|'}, StringSplitOptions.RemoveEmptyEntries);
		if(waypointStringList.Length <= 0) {
			return;
		}
		waypointList = new Vector3[waypointStringList.Length];
		for(int i=0; i<waypointList.Length; i++) {
			waypointList[i] = ctgGameType.ParsePosition(waypointStringList[i], true);
		}
	}
	
	/// <summary>
	/// Replaces any list with a single point and restarts at index 0.
	/// </summary>
	public void SetWaypoint(Vector3 pos)
	{
		waypointList = new Vector3[1];
		waypointList[0] = pos;
		currentWaypointIndex = 0;
	}
	
	private string waypointaction = string.Empty;
	
	public void SetWaypointAction(string s)
	{
		waypointaction = s;
	}
	
	bool toldToDie = false;
	bool fractureRan = false;
	bool explosionRan = false;
	
	/// <summary>
	/// Indestructible objects ignore Die unless all three flags are false, which removes them
	/// without death effects. toldToDie makes later calls return early.
	/// </summary>
	public void Die(string reason, bool processDeath, bool runExplosion, bool runFracture)
	{
		if(indestructible && (processDeath || runExplosion || runFracture)) {
			return;
		}
		
		if(toldToDie) {
			return;
		}
		toldToDie = true;
		
		if(tag == "LocalPlayer") {
			ctgServer.Logger.Log(GetType().ToString(), "Die: " + reason);
		}
		
		// The state is sent before destruction. If the local console is targeting this object, it
		// is redrawn, and errors from the redraw are logged so the death still completes.
		if(parentInterface != null) {
			parentInterface.SendStateString();
			if(localPlayerShipConsole != null) {
				if(tag == "LocalPlayer" && ctgGlobalVariables.IsUnityEditor()) {
					ctgServer.Logger.Log(GetType().ToString(), "Updating Console");
				}
				if(localPlayerShipConsole.GetTargetInterface() == parentInterface) {
					try {
						localPlayerShipConsole.DrawConsoles(false);
					} catch(Exception e) {
						Debug.LogError(e.StackTrace);
					}
				}
			}
		}
		
		if(tag == "LocalPlayer" && ctgGlobalVariables.IsUnityEditor()) {
			ctgServer.Logger.Log(GetType().ToString(), "Destroying Object");
		}
		
		if(tag == "LocalPlayer") {
			ctgServer.Logger.Log(GetType().ToString(), "Death: " + objectName + " - " + processDeath + " - " + runExplosion + " - " + runFracture);
		}
		
		// Colliders are disabled first so the dying object produces no further collisions or
		// damage while being destroyed.
		Collider[] list = GetComponentsInChildren<Collider>();
		
		if(list != null) {
			foreach(Collider c in list) {
				c.enabled = false;
			}
		}
		
		if(runFracture) {
			if(!fractureRan) {
				fractureRan = true;
				Sliceable s = GetComponentInChildren<Sliceable>();
				if(s != null) {
					int slices = 3;
					TurboSliceShatter(s.gameObject, slices, tag);
				}
			}
		}
		
		if(runExplosion) {
			if(!explosionRan) {
				explosionRan = true;
				PlayEffect(explosion, explosionSound);
			}
		}
		
		// Tells the game type that the team entry named in the global "teamName" value has died.
		if(objectName == ctgGlobal.Get("teamName")) {
			currentGameType.HandleMyTeamDeath(parentInterface.currentFaction);
		}
		
		// Exceptions from scripted actions are logged and swallowed, so DestroyThisObject still
		// runs.
		try {
			
			if(ctgNetworkController.IsMaster()) {
				
				ctgLocation loc = null;
				if(currentGameType != null && currentGameType.map != null) {
					loc = currentGameType.map.FindLocation(ctgGlobal.currentCoords);
				}
				// Any death effect runs the death and group-death actions; when all three flags
				// are false, only the despawn action runs.
				if(processDeath || runExplosion || runFracture) {
					if(deathAction != string.Empty) {
						ctgAction a = ctgAction.GetSceneActionController();
						if(a != null) {
							a.ParseAction(deathAction, currentGameType, loc);
						}
					}
					// Counts the other objects in the console's full list that share this group;
					// the group action fires only when none are left.
					if(groupdeathAction != string.Empty && parentInterface.group != string.Empty) {
						int deadCount = 0;
						localPlayerShipConsole.UpdateLists();
						List<GameObject> goList = localPlayerShipConsole.fullObjectList;
						foreach(GameObject go in goList) {
							if(go == gameObject) {
								continue;
							}
							ctgInterface i = go.GetComponent<ctgInterface>();
							if(i == null) {
								continue;
							}
							if(i.group == string.Empty) {
								continue;
							}
							if(i.group == parentInterface.group) {
								deadCount++;
							}
						}
						if(deadCount == 0) {
							ctgAction a = ctgAction.GetSceneActionController();
							if(a != null) {
								a.ParseAction(groupdeathAction, currentGameType, loc);
							}
						}
					}
				} else {
					if(despawnaction != string.Empty) {
						ctgAction a = ctgAction.GetSceneActionController();
						if(a != null) {
							a.ParseAction(despawnaction, currentGameType, loc);
						}
					}
				}
				
			}
			
		} catch(Exception e) {
			Debug.LogError(e.Message);
		}
		
		DestroyThisObject(processDeath);
	}
	
	/// <summary>
	/// Removes and unregisters the label; exceptions are ignored so that teardown continues.
	/// </summary>
	private void OnDestroy()
	{
		try {
			if(labelController != null) {
				labelController.Remove();
			}
			if(uiBuilder != null) {
				uiBuilder.RemoveObejctLabel(this);
			}
		} catch  {
			// ignore
		}
	}
	
	public void DoSelfDestruct()
	{
		DoSplashDamage();
		Die("DoSelfDestruct", true, true, true);
	}
	
	/// <summary>
	/// Passes this object's own tag as tagOfWhatDestroyedIt. With a ctgInterface present, only the
	/// controlling client reports the death and destroys the object, using a network destroy when
	/// connected.
	/// </summary>
	private void DestroyThisObject(bool processDeath)
	{
		string tagOfWhatDestroyedIt = gameObject.tag;
		string IDOfWhatDestroyedIt = lastObjectIDThatDamagedMe;
		
		if(parentInterface != null) {
			if(parentInterface.IControlThis()) {
				if(processDeath) {
					ctgNet.ProcessDeath(objectName, parentInterface.originalResourceName, IDOfWhatDestroyedIt, tagOfWhatDestroyedIt, tagOfWhatDamagedMeLast);
				}
				if(ctgNetworkController.IsConnected()) {
					ctgNet.NetworkDestroyObject(gameObject, "ctgStats.DestroyThisObject");
				} else {
					Destroy(gameObject);
				}
			}
		} else {
			Destroy(gameObject);
		}
	}
	
	/// <summary>
	/// Plays once per object; with no effect prefab, neither the sound nor the instance is
	/// produced.
	/// </summary>
	private void PlayEffect(GameObject effect, AudioClip effectSound)
	{
		if(playedExplosion) {
			return;
		}
		playedExplosion = true;
		
		if(effect != null) {
			if(ctgAudio != null && explosionSound != null) {
				ctgAudio.PlaySoundEffect(effectSound, transform);
			}
			Instantiate(effect, transform.position, transform.rotation);
		}
	}
	
	public void RemoveLabel()
	{
		if(labelController == null) {
			return;
		}
		labelController.Remove();
	}

	public bool debugCollision;
	public bool ignoreShields = false;
	public bool ignoreDistanceBounds = false;
	
	private void OnCollisionEnter(Collision collision)
	{
		if(debugCollision) {
			ctgServer.Logger.Log(GetType().ToString(), name + " collided with " + collision.gameObject.name);
		}
		Vector3 pos = collision.contacts[0].point;
		SendDamage(collision);
	}
	
	/// <summary>
	/// A contact point may list the colliders in either order. They are swapped so that myCollider
	/// belongs to this object's root transform.
	/// </summary>
	public void OutColliders(ContactPoint cp, out Collider myCollider, out Collider theirCollider)
	{
		myCollider = cp.thisCollider;
		theirCollider = cp.otherCollider;
		
		if(myCollider.transform.root != transform.root) {
			myCollider = cp.otherCollider;
			theirCollider = cp.thisCollider;
		}
		
		if(debugCollision) {
			ctgServer.Logger.Log(GetType().ToString(), name + " myCollider: " + myCollider.name + " - theirCollider: " + theirCollider.name);
		}
	}
	
	/// <summary>
	/// For a "Hull " collider, every sibling "Hull " collider under the same parent ignores
	/// theirCollider, so no other hull piece keeps colliding with it. Exceptions are ignored.
	/// </summary>
	public void AllHullIgnore(Collider myCollider, Collider theirCollider)
	{
		try {
			if(myCollider.name.StartsWith("Hull ")) {
				Transform mainPlayerTransform = myCollider.transform.parent;
				Collider[] mainPlayerColliders = mainPlayerTransform.GetComponentsInChildren<Collider>();
				if(mainPlayerColliders == null) {
					return;
				}
				foreach(Collider c in mainPlayerColliders) {
					if(!c.name.StartsWith("Hull ")) {
						continue;
					}
					Physics.IgnoreCollision(c, theirCollider);
				}
			} else {
				Physics.IgnoreCollision(myCollider, theirCollider);
			}
		} catch  {
		}
	}
	
	/// <summary>
	/// Computes dmg1 for this object (relative speed × 0.025 × their mass × multi) and dmg2 for the
	/// other object (× this object's mass). For example, speed 40, their mass 2 and our mass 1 give
	/// dmg1 2 and dmg2 1.
	/// </summary>
	private void SendDamage(Collision collision)
	{
		float dmg1 = 1;
		float dmg2 = 1;
		
		if(parentInterface == null) {
			return;
		}
		// Only the controlling client computes collision damage, so each collision is counted
		// once.
		if(!parentInterface.IControlThis()) {
			// we will receive damage from the local.. not from anything else
			return;
		}
		
		ContactPoint cp = collision.contacts[0];
		Collider theirCollider = cp.otherCollider;
		Collider myCollider = cp.thisCollider;
		OutColliders(cp, out myCollider, out theirCollider);
		
		string colliderIHit = theirCollider.name;
		string theirTag = theirCollider.tag;
		
		if(debugCollision) {
			Debug.Log("myCollider: " + myCollider.name + ": colliderIHit: " + colliderIHit + " theirTag: " + theirTag);
		}
		
		if(ignoreShields) {
			ctgShieldSegment ss = theirCollider.GetComponent<ctgShieldSegment>();
			if(ss != null) {
				if(debugCollision) {
					Debug.Log("Ignoring shield segment...");
				}
				AllHullIgnore(myCollider, theirCollider);
				return;
			}
		}
		
		// A hit on one of our own shield colliders produces no damage and no message.
		ctgShield myShield = myCollider.GetComponent<ctgShield>();
		if(myShield != null) {
			colliderIHit = "shield-" + myShield.componentName;
			if(debugCollision) {
				Debug.Log("Found shield ignoring...");
			}
			return;
		}
		
		float relativeVelocity = collision.relativeVelocity.magnitude;
		float myVelocity = 0f;
		float massOfThisObject = 1;
		if(rigidbody != null) {
			myVelocity = rigidbody.velocity.magnitude;
			massOfThisObject = rigidbody.mass;
			if(debugCollision) {
				ctgServer.Logger.Log(GetType().ToString(), name + " velocity: " + myVelocity);
				ctgServer.Logger.Log(GetType().ToString(), gameObject.name + " Too Slow:" + myVelocity);
			}
			// Below a speed of 15 no damage or sound happens; objects without a rigidbody skip
			// this gate.
			if(myVelocity < 15) {
				return;
			}
		}
		
		if(theirTag == "Collectible" || tag == "Collectible") {
			return;
		}
		
		if(ctgAudio != null) {
			ctgAudio.PlaySoundEffect(collisionSound, transform);
		}
		
		float theirMassOfThisObject = 1;
		float multi = 1;
		if(theirCollider.attachedRigidbody != null) {
			theirMassOfThisObject = theirCollider.attachedRigidbody.mass;
			string theirRigidBodyTag = theirCollider.attachedRigidbody.gameObject.tag;
			if(theirRigidBodyTag == "SpaceDebris") {
				// Hitting debris or a station halves the multiplier; it stays at 1 otherwise.
				multi = 0.5f;
			}
			if(theirRigidBodyTag == "SpaceStation") {
				multi = 0.5f;
			}
		}
		
		dmg1 = (relativeVelocity * 0.025f) * theirMassOfThisObject * multi;
		// dmg1 has already used the old multi, so a deflector's collisionFudge (or 0 when none is
		// found) only scales dmg2. The lookup checks this collider, then its parent, then its
		// children.
		if(myCollider.name.StartsWith("Deflector-")) {
			dmg1 = 0;
			multi = 0;
			ctgDeflector d = myCollider.GetComponent<ctgDeflector>();
			if(d == null) {
				d = myCollider.transform.parent.GetComponent<ctgDeflector>();
			}
			if(d == null) {
				d = myCollider.GetComponentInChildren<ctgDeflector>();
			}
			if(d != null) {
				multi = d.collisionFudge;
			}
		}
		if(myCollider.name.StartsWith("Ram-")) {
			dmg1 = 0;
			multi = 0;
			ctgRam d = myCollider.GetComponent<ctgRam>();
			if(d == null) {
				d = myCollider.transform.parent.GetComponent<ctgRam>();
			}
			if(d == null) {
				d = myCollider.GetComponentInChildren<ctgRam>();
			}
			if(d != null) {
				multi = d.collisionFudge;
			}
		}
		dmg2 = (relativeVelocity * 0.025f) * massOfThisObject * multi;
		
		if(theirCollider.name.StartsWith("Deflector-")) {
			dmg2 = 0;
		}
		// Their ram takes no damage; if its component name contains "Shield", we take none either.
		if(theirCollider.name.StartsWith("Ram-")) {
			dmg2 = 0;
			ctgRam r = theirCollider.GetComponent<ctgRam>();
			if(r == null) {
				r = theirCollider.transform.parent.GetComponent<ctgRam>();
			}
			if(r == null) {
				r = theirCollider.GetComponentInChildren<ctgRam>();
			}
			if(r != null) {
				if(r.componentName.Contains("Shield")) {
					dmg1 = 0;
				}
			}
		}
		// Ram hits deal at most 10 to the target; for example, speed 100, mass 10 and fudge 1 give
		// 25, which is capped to 10.
		if(myCollider.name.StartsWith("Ram-") && dmg2 > 10) {
			dmg2 = 10f;
		}
		
		// who is experiencing damage too?
		GameObject go = collision.gameObject;
		// Projectile hits return before either message is sent, so neither side takes damage here.
		if(go.name.Contains("Projectile")) {
			// no damage when shooting projectiles
			return;
		}
		string hitObjectTag = GetHitObjectTag(go);
		if(hitObjectTag == "Projectile") {
			// again no damage when projectiles hit each other
			return;
		}
		
		if(hitObjectTag == "Collectible") {
			return;
		}
		
		if(go != null) {
			
			tagOfWhatDamagedMeLast = hitObjectTag;
			
			// and here we'll tell any object that we hit to effect its health
			ctgInterface him = ctgInterface.GetObjectInterface(go);
			if(him != null) {
				
				// Objects created by this team, or sharing its creator team, take no damage; the
				// block below applies the same checks in the other direction.
				if(him.createdByTeam != string.Empty && objectName != string.Empty) {
					if(him.createdByTeam == objectName) {
						// team members shell attack their creator!
						return;
					}
					if(him.createdByTeam == parentInterface.createdByTeam && parentInterface.createdByTeam != string.Empty) {
						// both created by the same team!
						return;
					}
				}
				
				if(parentInterface.createdByTeam != string.Empty && him.GetObjectName() != string.Empty) {
					if(parentInterface.createdByTeam == him.GetObjectName()) {
						// team members shell attack their creator!
						return;
					}
					if(parentInterface.createdByTeam == him.createdByTeam && him.createdByTeam != string.Empty) {
						// both created by the same team!
						return;
					}
				}
				
				// The damage message names their collider and carries our tag as the damage
				// source.
				him.RemoteSendData(ObjectID(), "d", "c", theirCollider.name, dmg2, tag);
			}
			
		}
		
		if(debugCollision) {
			ctgServer.Logger.Log(GetType().ToString(), gameObject.name + " - v:" + myVelocity + " r:" + relativeVelocity + " d:" + dmg1 + " t:" + dmg2 + " theirTag:" + hitObjectTag);
		}
		// Our own damage is sent to ourselves even when the other object has no ctgInterface.
		parentInterface.RemoteSendData(ObjectID(), "d", "c", myCollider.name, dmg1, hitObjectTag);
	}
	
	
	/// <summary>
	/// True when any weapon, or the AI when it is enabled, has go as its target.
	/// </summary>
	public bool IsTargeting(GameObject go)
	{
		if(weapons == null) {
			return false;
		}
		if(weapons.Length <= 0) {
			return false;
		}
		for(int i=0; i<weapons.Length; i++) {
			if(weapons[i] == null) {
				continue;
			}
			if(weapons[i].GetTargetObject() == go) {
				return true;
			}
		}
		
		if(ai != null && ai.enabled) {
			if(ai.targetObject == go) {
				return true;
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Checks go and then up to 6 ancestors (7 levels in total) for a ctgStats component.
	/// </summary>
	public static ctgStats GetObjectStats(GameObject go)
	{
		int levelsToSearch = 7;
		GameObject worker = go;
		
		for(int i=0; i<levelsToSearch; i++) {
			if(worker == null) {
				return null;
			}
			ctgStats oWV = worker.GetComponent<ctgStats>();
			if(oWV != null) {
				return oWV;
			}
			if(worker.transform.parent == null) {
				return null;
			}
			worker = worker.transform.parent.gameObject;
		}
		return null;
	}
	
	/// <summary>
	/// Falls back from the object to its parent, then grandparent, then root while each is
	/// "Untagged". With no parent, the object's own tag is returned even if it is "Untagged".
	/// </summary>
	public static string GetHitObjectTag(GameObject hitObject)
	{
		string retVal = hitObject.tag;
		if(retVal == "Untagged") {
			if(hitObject.transform != null) {
				Transform p = hitObject.transform.parent;
				if(p != null) {
					GameObject go = p.gameObject;
					if(go != null) {
						retVal = p.gameObject.tag;

						if(retVal == "Untagged") {
							if(p.parent != null) {
								p = p.parent;
								go = p.gameObject;
								if(go != null) {
									retVal = p.gameObject.tag;
								}
							}

							if(retVal == "Untagged") {
								Transform t = hitObject.transform.root;
								if(t != null) {
									GameObject root = t.gameObject;
									if(root != null) {
										retVal = hitObject.transform.root.gameObject.tag;
									}
								}
							}
						}
					}
				}
			}
		}
		return retVal;
	}
	
	public void StartSelfDesctruct()
	{
		selfDestructTimeLeft = selfDestructTime;
	}
	
	public void StopSelfDestruct()
	{
		selfDestructTimeLeft = -1;
	}
	
	/// <summary>
	/// Without ctgStats this is the distance between centers; otherwise GetDistance measures to the
	/// rigidbody bounds.
	/// </summary>
	public static float GetDistanceFromStats(GameObject go, Vector3 pos, out Vector3 closestPointOnBounds)
	{
		closestPointOnBounds = go.transform.position;
		
		ctgStats oV = go.GetComponent<ctgStats>();
		if(oV == null) {
			return Vector3.Distance(go.transform.position, pos);
		}
		
		return oV.GetDistance(pos, out closestPointOnBounds);
	}

	public static float GetDistanceFromStats(GameObject targetObject, ctgStats targetStats, Vector3 pos, out Vector3 closestPointOnBounds)
	{
		closestPointOnBounds = targetObject.transform.position;
		
		if(targetStats == null) {
			return Vector3.Distance(targetObject.transform.position, pos);
		}
		
		return targetStats.GetDistance(pos, out closestPointOnBounds);
	}

	/// <summary>
	/// With a rigidbody, and unless ignoreDistanceBounds is set, measures to the closest point on
	/// its bounds. A point inside the bounds therefore gives 0.
	/// </summary>
	public float GetDistance(Vector3 pos, out Vector3 closestPointOnBounds)
	{
		Vector3 theirPos = transform.position;
		
		bool doSubSets = true;
		if(rigidbody != null) {
			doSubSets = true;
		}
		if(ignoreDistanceBounds) {
			doSubSets = false;
		}
		
		if(doSubSets) {
			if(rigidbody != null) {
				theirPos = rigidbody.ClosestPointOnBounds(pos);
			}
		}
		
		closestPointOnBounds = theirPos;
		
		return Vector3.Distance(theirPos, pos);
	}

	/// <summary>
	/// Makes every pair of enabled colliders under this object ignore each other. Each pair is
	/// visited twice, and errors are ignored.
	/// </summary>
	public void IgnoreMyColliders()
	{
		Collider[] list = GetComponentsInChildren<Collider>();
		
		if(list == null) {
			return;
		}
		
		int count = list.Length;
		for(int i=0; i<count; i++) {
			for(int ii=0; ii<count; ii++) {
				
				if(i == ii) {
					continue;
				}
				
				try {
					if(list[i].enabled && list[ii].enabled) {
						Physics.IgnoreCollision(list[i], list[ii]);
					}
				} catch {
				}
			}
		}
	}
	
	/// <summary>
	/// Children are gathered into a list first, so the loop does not depend on the transform's
	/// child list while objects are being destroyed.
	/// </summary>
	public void DestroyChildObjects(GameObject go)
	{
		List<GameObject>childObjectList = new List<GameObject>();
		for(int i=0; i<go.transform.childCount; i++) {
			childObjectList.Add(go.transform.GetChild(i).gameObject);
		}
		foreach(GameObject childObject in childObjectList) {
			Destroy(childObject);
		}
	}
	
	/// <summary>
	/// Detaches the object, strips its children and ConcaveCollider, and gives each material a
	/// Diffuse copy that is also used as the infill material for cut faces. It needs a MeshRenderer
	/// and a Sliceable on the object. Pieces get physics, spin, random velocity and a lifetime by
	/// tag: SpaceStation 20 s at 3000; Collectible 5 s; AIAlly 15 s without spin; others 10 s at
	/// mass 0.5.
	/// </summary>
	public void TurboSliceShatter(GameObject gameObjectToShatter, int slices, string originalTag)
	{
		gameObjectToShatter.transform.parent = null;
		DestroyChildObjects(gameObjectToShatter);
		ConcaveCollider cc = gameObjectToShatter.GetComponent<ConcaveCollider>();
		if(cc != null) {
			Destroy(cc);
		}
		gameObjectToShatter.tag = "SpaceDebris";

		MeshRenderer rend = gameObjectToShatter.GetComponent<MeshRenderer>();
		int numbMaterials = rend.materials.Length;
		Material[] materialList = new Material[numbMaterials];
		
		Sliceable sliceable = gameObjectToShatter.GetComponent<Sliceable>();
		sliceable.infillers = new TurboSlice.InfillConfiguration[numbMaterials]; 
		for(int i=0; i<numbMaterials; i++)
		{
			materialList[i] = new Material(rend.materials[i]);
			materialList[i].shader = Shader.Find("Diffuse");
			rend.materials[i] = materialList[i];
			sliceable.infillers[i] = new TurboSlice.InfillConfiguration();
			sliceable.infillers[i].regionForInfill = new Rect(0, 0, 1f, 1f);
			sliceable.infillers[i].material = materialList[i];
		}
		rend.materials = materialList;
		
		List<GameObject> slicedObjects = TurboSlice.instance.shatter(gameObjectToShatter, slices);
		
		foreach(GameObject g in slicedObjects)
		{
			g.tag = "SpaceDebris";
			
			Vector3 torqueVal = Vector3.zero;
			
			float impulse = 100;
			
			g.AddComponent("Rigidbody");
			DestroyChildObjects(g);
			
			if(originalTag == "SpaceStation") {
				Destroy(g, 20);
				g.rigidbody.mass = 5f;
				torqueVal = UnityEngine.Random.onUnitSphere*UnityEngine.Random.Range(0.2f,1.0f);
				impulse = 3000;
			} else if(originalTag == "Collectible") {
				Destroy(g, 5);
				g.rigidbody.mass = 5f;
				torqueVal = UnityEngine.Random.onUnitSphere*UnityEngine.Random.Range(0.2f,1.0f);
				impulse = 100;
			} else if(originalTag == "AIAlly") {
				Destroy(g, 15);
				g.rigidbody.mass = 5f;
				torqueVal = Vector3.zero;
				impulse = 100;
			} else {
				g.rigidbody.mass = 0.5f;
				torqueVal = UnityEngine.Random.onUnitSphere*UnityEngine.Random.Range(1f,5f);
				Destroy(g, 10);
			}
			g.rigidbody.drag = 0.1f;
			g.rigidbody.AddTorque(torqueVal, ForceMode.Impulse);
			g.rigidbody.velocity = UnityEngine.Random.onUnitSphere * impulse;
			
			g.name = "zzz_" + g.name;
		}
	}
	
	/// <summary>
	/// Renames alien prefabs to numbered names while keeping "(Clone)". For example,
	/// "Alien-Duet(Clone)" becomes "Alien-20-Duet(Clone)"; any text after a matched prefix is
	/// dropped, and names starting with "Alien-SentryII" are left unchanged.
	/// </summary>
	private void AdjustGameObjectName()
	{
		string label = string.Empty;
		if(name.Contains("(Clone)")) {
			label = "(Clone)";
		}
		string newName = name.Replace("(Clone)" , string.Empty);
		if(newName.StartsWith("Alien-Solo")) {
			newName = "Alien-10-Solo";
		}
		if(newName.StartsWith("Alien-Duet")) {
			newName = "Alien-20-Duet";
		}
		if(newName.StartsWith("Alien-Trio")) {
			newName = "Alien-30-Trio";
		}
		if(newName.StartsWith("Alien-Quartet")) {
			newName = "Alien-40-Quartet";
		}
		if(newName.StartsWith("Alien-Quintet")) {
			newName = "Alien-50-Quintet";
		}
		if(newName.StartsWith("Alien-Sentry") && !newName.StartsWith("Alien-SentryII")) {
			newName = "Alien-60-Sentry";
		}
		name = newName + label;
	}
	
	/// <summary>
	/// Strips physics, networking, colliders and the warp drive. The object is placed at the origin
	/// tilted 10° about x, with its name and label cleared, and its engines are then set to run.
	/// </summary>
	public void SetupSamplerMode()
	{
		if(rigidbody != null) {
			Destroy(rigidbody);
		}
		
		PhotonView pv = GetComponent<PhotonView>();
		if(pv != null) {
			Destroy(pv);
		}
		
		ctgNetworkObject no = GetComponent<ctgNetworkObject>();
		if(no != null) {
			Destroy(no);
		}
		
		Collider[] cList = GetComponentsInChildren<Collider>();
		for(int i=0; i<cList.Length; i++) {
			cList[i].enabled = false;
		}
		
		ctgWarpDrive cc = GetComponentInChildren<ctgWarpDrive>();
		if(cc != null) {
			Destroy(cc.gameObject);
		}
		
		transform.position = Vector3.zero;
		transform.rotation = Quaternion.identity;
		transform.Rotate(10, 0, 0);

		objectName = string.Empty;
		
		if(labelController != null) {
			labelController.Remove();
		}
		
		SamplerEngines();
	}
	
	/// <summary>
	/// Sets each engine to full thrust and points its particle velocities backward along this
	/// object's forward axis.
	/// </summary>
	public void SamplerEngines()
	{
		foreach(ctgEngine e in GetComponentsInChildren<ctgEngine>()) {
			e.networkActualThrustPercentage = 100;
			
			ParticleEmitter[] engineParticles = e.transform.GetComponentsInChildren<ParticleEmitter>();
			if(engineParticles != null) {
				foreach(ParticleEmitter pe in engineParticles) {
					pe.worldVelocity = transform.forward * -80;
				}
			}
			EllipsoidParticleEmitter engineOuter = e.transform.GetComponentInChildren<EllipsoidParticleEmitter>();
			if(engineOuter != null) {
				engineOuter.worldVelocity = transform.forward * -1;
			}
			ParticleEmitter[] engineRings = e.transform.GetComponentsInChildren<ParticleEmitter>();
			if(engineRings != null) {
				foreach(ParticleEmitter pe in engineRings) {
					pe.worldVelocity = transform.forward * -40;
				}
			}
		}
	}
	
	/// <summary>
	/// The call ticks for 600 s, and backup is summoned 30 s after the start.
	/// </summary>
	public void StartDistressCall()
	{
		distressCallTimeLeft = distressCallTime;
		distressAnswerTime = 30f;
	}
	
	/// <summary>
	/// Master only. The faction is the object name before the first '-', so "Pirate-Frigate" gives
	/// "Pirate" and "Ship" becomes "White"; names without '-' summon nothing.
	/// </summary>
	private void CallInTheCalvary()
	{
		if(!ctgNetworkController.IsMaster()) {
			return;
		}

		ctgServer.Logger.Log(GetType().ToString(), name + " CallInTheCalvary()");
		
		// do not use "defaultinternalobject" as that name affects the original vessel name in the return call
		string faction = gameObject.name;
		if(!faction.Contains("-")) {
			return;
		}
		faction = faction.Substring(0, faction.IndexOf("-"));
		
		if(faction == "Ship") {
			faction = "White";
		}
		
		ctgLocation loc = new ctgLocation();
		loc.race = faction;
		loc.locationType = "backup";
		loc.note = objectName;
		
		ctgGameType gt = ctgGlobal.GetGameType();
		gt.CreateLocationFleet(loc);
	}

	/// <summary>
	/// Builds the label controller once; later calls return immediately.
	/// </summary>
	private void BuildLabel()
	{
		if(labelController != null) {
			return;
		}
		labelController = ctgUIHelper.BuildLabel(this);
	}
	
	private void HideUILabel()
	{
		if(labelController == null) {
			return;
		}
		labelController.Hide();
	}
	
	/// <summary>
	/// Does nothing until BuildLabel has created the controller.
	/// </summary>
	private void DisplayUILabel(Color c, Vector3 screenPos, Rect labelRect)
	{
		if(labelController == null) {
			return;
		}
		
		labelController.Display(c, screenPos, labelRect);
		labelController.Show();
	}
}

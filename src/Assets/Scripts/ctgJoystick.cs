/*
 * Polls one player's gamepad on OUYA or desktop. It turns raw button and axis reads into public
 * flags and dead-zoned stick vectors, and hands out one-shot presses with per-button cooldowns.
 * Start loads saved settings from PlayerPrefs. Callers then call CheckJoystick to refresh the
 * flags, while Update counts down the cooldowns and refreshes the joystick list about once a
 * second. The *Pressed methods consume a flag and start its cooldown, so a held button repeats
 * only after that cooldown ends. On OUYA, reads go through OuyaExampleCommon; elsewhere they map
 * to named Unity input axes and buttons.
 */
using System;
using UnityEngine;

public class ctgJoystick : MonoBehaviour, OuyaSDK.IMenuButtonUpListener, OuyaSDK.IMenuAppearingListener, OuyaSDK.IPauseListener, OuyaSDK.IResumeListener
{

	/// <summary>
	/// CheckJoystick zeroes stick values strictly inside plus or minus this value. It applies to
	/// both left-stick axes and to the right stick's Y axis, and Start overwrites it from
	/// PlayerPrefs.
	/// </summary>
	public float joystickDeadZone = 0.25f;
	/// <summary>
	/// Dead zone for the right stick's X axis only; it is persisted under joystickDeadZoneRoll.
	/// </summary>
	public float joystickDeadZoneRoll = 0.25f;
	private OuyaSDK.OuyaPlayer currentPlayer = OuyaSDK.OuyaPlayer.player1;
	
	/// <summary>
	/// Both shoulder buttons share this cooldown, so consuming either one blocks the other until it
	/// runs out.
	/// </summary>
	private float eatShoulderTime = 0.25f;
	private float eatShoulderTimeLeft = 0f;
	/// <summary>
	/// All four D-pad directions share this cooldown, so a true DPadUpPressed also blocks
	/// DPadLeftPressed for 0.25 s.
	/// </summary>
	private float eatDPadTime = 0.25f;
	private float eatDPadTimeLeft = 0f;
	private float eatLeftStickTime = 0.5f;
	private float eatLeftStickTimeLeft = 0f;
	private float eatRightStickTime = 0.5f;
	private float eatRightStickTimeLeft = 0f;

	/// <summary>
	/// Seconds between calls to OuyaSDK.UpdateJoysticks made from Update.
	/// </summary>
	private float timeToUpdateJoysticks = 1f;
	private float timeToUpdateJoysticksLeft = 0f;
	private float eatMenuButtonTime = 0.50f;
	private float eatMenuButtonTimeLeft = 0f;
	private float eatAButtonTime = 0.50f;
	private float eatAButtonTimeLeft = 0f;
	private float eatBButtonTime = 0.50f;
	private float eatBButtonTimeLeft = 0f;
	private float eatXButtonTime = 0.50f;
	private float eatXButtonTimeLeft = 0f;
	private float eatYButtonTime = 0.50f;
	private float eatYButtonTimeLeft = 0f;

	/// <summary>
	/// AButtonDown keeps returning true until this runs out, counted from the last CheckJoystick
	/// that saw O held.
	/// </summary>
	private float holdAStateTime = 0.25f;
	private float holdAStateTimeLeft = 0f;

	// External vars
	public Vector2 leftStick;
    public Vector2 rightStick;
	public bool leftShoulder;
	public bool rightShoulder;
	public bool leftTrigger;
	public bool rightTrigger;
	/// <summary>
	/// True when the last CheckJoystick saw any stick, shoulder, trigger, face button, stick click
	/// or menu press; the D-pad is not counted. It is forced false whenever the joystick is
	/// disabled.
	/// </summary>
	public bool used;
	
	public bool dPadUp;
	public bool dPadDown;
	public bool dPadLeft;
	public bool dPadRight;
	/// <summary>
	/// Set by the OUYA menu-up callback or, for an Xbox 360 controller off OUYA, by CheckJoystick.
	/// ResetVars leaves it alone, so it stays set until MenuButtonPressed consumes it.
	/// </summary>
	private bool menuButton = false;

	public bool leftStickPress;
	public bool rightStickPress;

	public bool joystickEnabled;
	public int joystickThrust;
	public bool aHold;
	public bool aButton;
	public bool bButton;
	public bool xButton;
	public bool yButton;

	private ctgGlobalVariables ctgGlobal;
	private ctgUIBuilder uiBuilder;

	/// <summary>
	/// Controller kind that OuyaSDK reports for currentPlayer; CheckJoystick only tests whether it
	/// is an XBox360Controller. It is re-queried whenever the player, the enable flag or the thrust
	/// setting changes.
	/// </summary>
	private IOuyaController joystickType;
	
	void Awake()
	{
		ctgServer.Logger.Log(GetType().ToString(),"Awake()");

		// OnDestroy undoes these four registrations, so the SDK stops calling back once this
		// component is destroyed.
		OuyaSDK.registerMenuButtonUpListener(this);
		OuyaSDK.registerMenuAppearingListener(this);
		OuyaSDK.registerPauseListener(this);
		OuyaSDK.registerResumeListener(this);

		joystickType = OuyaSDK.GetSupportedController(currentPlayer);
		
		ctgServer.Logger.Log(GetType().ToString(),"Awake() End");
	}

	void OnDestroy()
	{
		OuyaSDK.unregisterMenuButtonUpListener(this);
		OuyaSDK.unregisterMenuAppearingListener(this);
		OuyaSDK.unregisterPauseListener(this);
		OuyaSDK.unregisterResumeListener(this);
	}
	
	void Start()
	{
		ctgServer.Logger.Log(GetType().ToString(),"Start()");
		ctgGlobal = ctgGlobalVariables.GetSceneGlobalVariables();
		uiBuilder = ctgUIBuilder.GetSceneUIBuilder();

        // Refresh the SDK's joystick list before HasJoysticks reads it, and clear any current
        // input axis values.
        UpdateJoysticks();
        Input.ResetInputAxes();

        if (HasJoysticks(true))
        {
            ctgServer.Logger.Log(GetType().ToString(), "ctgJoystick: " + OuyaSDK.Joysticks.Length + " joysticks found!");
            for (int i = 0; i < OuyaSDK.Joysticks.Length; i++)
                ctgServer.Logger.Log(GetType().ToString(), "ctgJoystick: " + OuyaSDK.Joysticks[i]);
        }
        else
        {
            ctgServer.Logger.Log(GetType().ToString(), "ctgJoystick: No Joysticks Found.");
        }

        // Default for the enable flag when nothing is saved: on (1) on OUYA, off (0) elsewhere.
        // Any saved value other than 1 counts as disabled.
        int baseValue = 0;
        if (ctgGlobalVariables.IsOUYA()) baseValue = 1;
        int v = PlayerPrefs.GetInt("joystickEnabled", baseValue);
        joystickEnabled = false;
        if (v == 1) joystickEnabled = true;

        joystickThrust = PlayerPrefs.GetInt("joystickThrust", 0);
        // Saved dead zones override the inspector values; 0.25 is used when none is saved.
        joystickDeadZone = PlayerPrefs.GetFloat("joystickDeadZone", 0.25f);
        joystickDeadZoneRoll = PlayerPrefs.GetFloat("joystickDeadZoneRoll", 0.25f);

        // Points the shared OuyaExampleCommon helper at this component's player.
        OuyaExampleCommon.Player = currentPlayer;
        ctgServer.Logger.Log(GetType().ToString(), "Start() End");
	}

    /// <summary>
    /// Applies at once and persists, so the next Start reloads the same value.
    /// </summary>
    public void SetDeadZone(float f)
    {
        joystickDeadZone = f;
        PlayerPrefs.SetFloat("joystickDeadZone", f);
    }

    public void SetDeadZoneRoll(float f)
    {
        joystickDeadZoneRoll = f;
        PlayerPrefs.SetFloat("joystickDeadZoneRoll", f);
    }

    void UpdateJoysticks()
    {
        OuyaSDK.UpdateJoysticks();
    }

    public void OuyaMenuButtonUp()
	{
		ctgServer.Logger.Log(GetType().ToString(),"ctgJoystick: " + System.Reflection.MethodBase.GetCurrentMethod());
		// Only latched here; MenuButtonPressed reports it and clears it.
		menuButton = true;
	}
	
	public void OuyaMenuAppearing()
	{
		ctgServer.Logger.Log(GetType().ToString(),"ctgJoystick: " + System.Reflection.MethodBase.GetCurrentMethod());
	}
	
	public void OuyaOnPause()
	{
		ctgServer.Logger.Log(GetType().ToString(),"ctgJoystick: " + System.Reflection.MethodBase.GetCurrentMethod());
	}
	
	public void OuyaOnResume()
	{
		ctgServer.Logger.Log(GetType().ToString(),"ctgJoystick: " + System.Reflection.MethodBase.GetCurrentMethod());
	}
	
	/// <summary>
	/// Persists the choice as 1 or 0, then refreshes the joystick list and the controller type.
	/// </summary>
	public void SetJoystick(bool b)
	{
		if (b)
        {
            this.joystickEnabled = true;
			PlayerPrefs.SetInt("joystickEnabled",1);
		}
		else
        {
            this.joystickEnabled = false;
			PlayerPrefs.SetInt("joystickEnabled",0);
		}
        UpdateJoysticks();
        this.SetJoystickType();
    }

    /// <summary>
    /// Stores and persists the value, then refreshes the joystick list and the controller type.
    /// </summary>
    public void SetJoystickThrust(int x)
    {
        this.joystickThrust = x;
        PlayerPrefs.SetInt("joystickThrust", x);
        this.UpdateJoysticks();
        this.SetJoystickType();
    }

    /// <summary>
    /// Looks for this component on the scene controller object. Returns null when that object is
    /// missing, and whatever GetComponent returns when the object lacks the component.
    /// </summary>
    public static ctgJoystick GetSceneJoyStick()
    {
        GameObject gameControllerObject = ctgSceneController.GetSceneControllerGameObject();

        if (gameControllerObject == null)
        {
            return null;
        }
        else
        {
            return (ctgJoystick)gameControllerObject.GetComponent<ctgJoystick>();
        }
    }

	/// <summary>
	/// Returns false for a null or empty joystick list and for any exception thrown while reading
	/// it. logError only controls whether that exception is logged.
	/// </summary>
	public bool HasJoysticks(bool logError)
	{
        // Under Android, with no Joypad, the array is empty with length 0.
        // Android (Pre OUYA SDK .31?) with no Joystick, OuyaSDK.Joysticks is null AND OuyaSDK.Joysticks.Length causes an exception.
		try
        {
			if (OuyaSDK.Joysticks == null) return false;
            if (OuyaSDK.Joysticks.Length == 0) return false;
        }
		catch(Exception e)
        {
            if (logError) ctgServer.Logger.Log(GetType().ToString(), e);
            return false;
		}

        return true;
	}

    /// <summary>
    /// Refreshes before returning; the result may be null or empty, as HasJoysticks allows for.
    /// </summary>
    public static string[] JoystickList()
    {
        OuyaSDK.UpdateJoysticks();
        return OuyaSDK.Joysticks;
    }

	public bool GetButton(OuyaSDK.KeyEnum k)
	{
		// Off OUYA, only keys that RawButton maps can read true, so D-pad, L2, R2, L3 and R3
		// always give false there.
		if (ctgGlobal.isOuya) return OuyaExampleCommon.GetButton(k, currentPlayer);
		else return RawButton(k);
	}

    public bool RawButton(OuyaSDK.KeyEnum k)
	{
		// Face buttons map to Unity's Fire1 to Fire4 buttons, and shoulders go through
		// uiBuilder.GetButton with 0.4f; any other key returns false.
		switch(k)
		{
		    case OuyaSDK.KeyEnum.BUTTON_O: return UnityEngine.Input.GetButton("Fire1");
		    case OuyaSDK.KeyEnum.BUTTON_U: return UnityEngine.Input.GetButton("Fire2");
		    case OuyaSDK.KeyEnum.BUTTON_Y: return UnityEngine.Input.GetButton("Fire3");
		    case OuyaSDK.KeyEnum.BUTTON_A: return UnityEngine.Input.GetButton("Fire4");
		    case OuyaSDK.KeyEnum.BUTTON_L1: return uiBuilder.GetButton("PreviousTarget", 0.4f);
		    case OuyaSDK.KeyEnum.BUTTON_R1: return uiBuilder.GetButton("NextTarget", 0.4f);
		}
		return false;
	}

    /// <summary>
    /// Also re-queries the controller type, which CheckJoystick uses to decide how the menu button
    /// is read.
    /// </summary>
    public void SetCurrentPlayer(OuyaSDK.OuyaPlayer p)
	{
		currentPlayer = p;
		SetJoystickType();
	}

	public void SetJoystickType()
	{
		joystickType = OuyaSDK.GetSupportedController(currentPlayer);
	}

	/// <summary>
	/// Checks players 1 to 8 in order and returns the first one with a face button down, so if two
	/// press at once the lower number wins. Returns unknown when none does, and reads through
	/// OuyaExampleCommon whatever the platform.
	/// </summary>
	public static OuyaSDK.OuyaPlayer WhichPlayerPressedSomething()
    {
        if (PressedAnything(OuyaSDK.OuyaPlayer.player1)) return OuyaSDK.OuyaPlayer.player1;
        if (PressedAnything(OuyaSDK.OuyaPlayer.player2)) return OuyaSDK.OuyaPlayer.player2;
        if (PressedAnything(OuyaSDK.OuyaPlayer.player3)) return OuyaSDK.OuyaPlayer.player3;
        if (PressedAnything(OuyaSDK.OuyaPlayer.player4)) return OuyaSDK.OuyaPlayer.player4;
        if (PressedAnything(OuyaSDK.OuyaPlayer.player5)) return OuyaSDK.OuyaPlayer.player5;
        if (PressedAnything(OuyaSDK.OuyaPlayer.player6)) return OuyaSDK.OuyaPlayer.player6;
        if (PressedAnything(OuyaSDK.OuyaPlayer.player7)) return OuyaSDK.OuyaPlayer.player7;
        if (PressedAnything(OuyaSDK.OuyaPlayer.player8)) return OuyaSDK.OuyaPlayer.player8;
        return OuyaSDK.OuyaPlayer.unknown;
    }

    /// <summary>
    /// Only the four face buttons count; sticks, D-pad and shoulders are ignored.
    /// </summary>
    public static bool PressedAnything(OuyaSDK.OuyaPlayer p)
    {
        if (OuyaExampleCommon.GetButton(OuyaSDK.KeyEnum.BUTTON_O,p)) return true;
		if (OuyaExampleCommon.GetButton(OuyaSDK.KeyEnum.BUTTON_U,p)) return true;
		if (OuyaExampleCommon.GetButton(OuyaSDK.KeyEnum.BUTTON_Y,p)) return true;
		if (OuyaExampleCommon.GetButton(OuyaSDK.KeyEnum.BUTTON_A,p)) return true;
		return false;
	}

    /// <summary>
    /// IDs 0 to 3 and 6 to 7 go through the one-shot consumers and so start cooldowns. IDs 4 and 5
    /// return the raw trigger flags with no cooldown, and any other ID gives false.
    /// </summary>
    public bool ButtonIDPressed(int buttonID)
    {
        switch(buttonID)
        {
            case 0: return AButtonPressed();
            case 1: return XButtonPressed();
            case 2: return YButtonPressed();
            case 3: return BButtonPressed();
            case 4: return leftTrigger;
            case 5: return rightTrigger;
            case 6: return LeftShoulderPressed();
            case 7: return RightShoulderPressed();

            default: return false;
        }
    }
	
	public void CheckJoystick()
	{
		// When disabled, or when no pads are found, the flags keep their old values and only used
		// is cleared.
		if (!joystickEnabled)
        {
			this.used = false;
			return;
		}
		
        // No joysticks on this platform, assume mouse control.
        if (!HasJoysticks(false))
        {
            this.used = false;
            return;
        }

		// Clear the flags first so a button released since the last poll reads false; aHold and
		// menuButton are not touched here.
		this.ResetVars();
		
		this.dPadUp = this.GetButton(OuyaSDK.KeyEnum.DPAD_UP);
		this.dPadDown = this.GetButton(OuyaSDK.KeyEnum.DPAD_DOWN);
		this.dPadLeft = this.GetButton(OuyaSDK.KeyEnum.DPAD_LEFT);
		this.dPadRight = this.GetButton(OuyaSDK.KeyEnum.DPAD_RIGHT);

		this.leftShoulder = this.GetButton(OuyaSDK.KeyEnum.BUTTON_L1);
		this.rightShoulder = this.GetButton(OuyaSDK.KeyEnum.BUTTON_R1);
		this.leftTrigger = this.GetButton(OuyaSDK.KeyEnum.BUTTON_L2);
		this.rightTrigger = this.GetButton(OuyaSDK.KeyEnum.BUTTON_R2);
		this.leftStickPress = this.GetButton(OuyaSDK.KeyEnum.BUTTON_L3);
		this.rightStickPress = this.GetButton(OuyaSDK.KeyEnum.BUTTON_R3);

		// aHold and aButton both read BUTTON_O, and each read while it is held restarts the hold
		// timer that Update counts down.
		this.aHold = this.GetButton(OuyaSDK.KeyEnum.BUTTON_O);
		if (this.aHold) this.holdAStateTimeLeft = this.holdAStateTime;
		this.aButton = this.GetButton (OuyaSDK.KeyEnum.BUTTON_O);
		this.xButton = this.GetButton (OuyaSDK.KeyEnum.BUTTON_U);
		this.yButton = this.GetButton (OuyaSDK.KeyEnum.BUTTON_Y);
		// BUTTON_U fills xButton and BUTTON_A fills bButton, matching RawButton's Fire2 and Fire4
		// mapping.
		this.bButton = this.GetButton (OuyaSDK.KeyEnum.BUTTON_A);

		// Grab Axis Info
		float LeftStickHoriz = GetAxis(OuyaSDK.KeyEnum.AXIS_LS_X,currentPlayer);
		float LeftStickVert = GetAxis(OuyaSDK.KeyEnum.AXIS_LS_Y,currentPlayer);
		float RightStickHoriz = GetAxis(OuyaSDK.KeyEnum.AXIS_RS_X,currentPlayer);
		float RightStickVert = GetAxis(OuyaSDK.KeyEnum.AXIS_RS_Y,currentPlayer);

		// Check dead zones
		leftStick    = new Vector2(DeadZoneJoystick(LeftStickHoriz, this.joystickDeadZone), DeadZoneJoystick(LeftStickVert, this.joystickDeadZone));
		// Dead zones zero small values but do not rescale: with 0.25, a reading of 0.2 becomes 0
		// and 0.3 stays 0.3. The right stick's X uses the roll dead zone and its Y uses the main
		// one.
		rightStick = new Vector2(DeadZoneJoystick(RightStickHoriz, this.joystickDeadZoneRoll), DeadZoneJoystick(RightStickVert, this.joystickDeadZone));

		if (ctgGlobal.isOuya)
		{
			// On OUYA both stick Y values are negated; desktop axis values are used as read.
			leftStick.y = -leftStick.y;
			rightStick.y = -rightStick.y;
		}
		else
		{
			if ((joystickType is XBox360Controller) == true)
			{
                // Off OUYA, an Xbox 360 pad's menu state is read from button index 15 on every
                // poll, replacing any latched value.
                menuButton = OuyaExampleCommon.GetButton(15, currentPlayer);
			}
		}

		// Any nonzero dead-zoned stick or any set button flag marks the pad as used.
		if (leftStick != Vector2.zero || rightStick != Vector2.zero || leftShoulder || rightShoulder || leftTrigger || rightTrigger || aButton || bButton || xButton || yButton || leftStickPress || rightStickPress || menuButton)
		{
			this.used = true;
		}
		else
		{
			this.used = false;
		}
		//end Joystick Check
	}
	
	/// <summary>
	/// Clears the current flags without touching cooldowns, aHold or menuButton.
	/// </summary>
	public void Clear()
	{
		this.ResetVars();
	}
	
	/// <summary>
	/// Off OUYA the player parameter is ignored: sticks map to the JoystickHorizontal,
	/// JoystickVertical, JoystickRoll and JoystickThrust axes, and other keys give 0.
	/// </summary>
	private float GetAxis(OuyaSDK.KeyEnum key, OuyaSDK.OuyaPlayer currentPlayer)
	{
		if (ctgGlobal.isOuya) return OuyaExampleCommon.GetAxis(key,currentPlayer);
		switch(key)
		{
			case OuyaSDK.KeyEnum.AXIS_LS_X: return Input.GetAxis("JoystickHorizontal"); 
		    case OuyaSDK.KeyEnum.AXIS_LS_Y: return Input.GetAxis("JoystickVertical"); 
            case OuyaSDK.KeyEnum.AXIS_RS_X: return Input.GetAxis("JoystickRoll"); 
            case OuyaSDK.KeyEnum.AXIS_RS_Y: return Input.GetAxis("JoystickThrust"); 
		}
		return 0f;
	}

    private void ResetVars()
    {
        this.leftTrigger = false;
        this.rightTrigger = false;
        this.dPadUp = false;
        this.dPadDown = false;
        this.dPadLeft = false;
        this.dPadRight = false;
        this.aButton = false;
        this.bButton = false;
        this.xButton = false;
        this.yButton = false;
        this.leftStickPress = false;
        this.rightStickPress = false;
        this.leftShoulder = false;
        this.rightShoulder = false;
        this.leftStick = Vector2.zero;
        this.rightStick = Vector2.zero;
    }

    void Update()
    {
		// ctgGlobal is normally set in Start; it is fetched here too if still null.
		if (ctgGlobal == null) ctgGlobal = ctgGlobalVariables.GetSceneGlobalVariables();
		if (joystickEnabled==false)
        {
			this.used = false;
			return;
		}

		// Counts down and clamps to between 0 and 1. On reaching 0 the list is refreshed and the
		// timer restarts, so refreshes come about once a second.
		timeToUpdateJoysticksLeft = Mathf.Clamp (timeToUpdateJoysticksLeft - Time.deltaTime, 0f, timeToUpdateJoysticks);
		if (timeToUpdateJoysticksLeft == 0)
        {
			this.UpdateJoysticks();
			timeToUpdateJoysticksLeft = timeToUpdateJoysticks;
		}

		// Cooldowns tick down to 0 and never below, and a *Pressed method fires only once its
		// timer is 0. For example, at 0.5 s and 60 fps, about 30 frames pass before a held A fires
		// again.
		if (eatDPadTimeLeft > 0f) eatDPadTimeLeft = Mathf.Clamp (eatDPadTimeLeft - Time.deltaTime, 0f, eatDPadTime);
		if (eatShoulderTimeLeft > 0f) eatShoulderTimeLeft = Mathf.Clamp (eatShoulderTimeLeft - Time.deltaTime, 0f, eatShoulderTime);
		eatLeftStickTimeLeft = Mathf.Clamp (eatLeftStickTimeLeft - Time.deltaTime, 0f, eatLeftStickTime);
		eatRightStickTimeLeft = Mathf.Clamp (eatRightStickTimeLeft - Time.deltaTime, 0f, eatRightStickTime);
		eatMenuButtonTimeLeft = Mathf.Clamp (eatMenuButtonTimeLeft - Time.deltaTime, 0f, eatMenuButtonTime);

		eatAButtonTimeLeft = Mathf.Clamp (eatAButtonTimeLeft - Time.deltaTime, 0f, eatAButtonTime);
		eatBButtonTimeLeft = Mathf.Clamp (eatBButtonTimeLeft - Time.deltaTime, 0f, eatBButtonTime);
		eatXButtonTimeLeft = Mathf.Clamp (eatXButtonTimeLeft - Time.deltaTime, 0f, eatXButtonTime);
		eatYButtonTimeLeft = Mathf.Clamp (eatYButtonTimeLeft - Time.deltaTime, 0f, eatYButtonTime);

		// When the hold timer runs out, aHold drops even though CheckJoystick set it from a live
		// read.
		holdAStateTimeLeft = Mathf.Clamp (holdAStateTimeLeft - Time.deltaTime, 0f, holdAStateTime);
		if (holdAStateTimeLeft == 0) aHold = false;
	}

	public bool MenuButtonPressed()
	{
		// Returns true at most once per 0.5 s cooldown and clears the latch, so each menu-up
		// callback is reported once.
		if (menuButton && eatMenuButtonTimeLeft <= 0)
		{
			this.eatMenuButtonTimeLeft = this.eatMenuButtonTime;
			menuButton = false;
			return true;
		}
		return false;
	}

	/// <summary>
	/// True while O reads down, or within holdAStateTime of the last poll that saw it; unlike
	/// AButtonPressed, it consumes nothing.
	/// </summary>
	public bool AButtonDown()
	{
		if (aButton) return true;
		if (holdAStateTimeLeft > 0) return true;
		
		return false;
	}

	/// <summary>
	/// Clearing aButton makes later calls before the next CheckJoystick return false. The cooldown
	/// then blocks firing again for 0.5 s even if the button stays held; B, X and Y work the same
	/// way.
	/// </summary>
	public bool AButtonPressed()
	{
		if (aButton && eatAButtonTimeLeft <= 0)
		{
			aButton = false;
			this.eatAButtonTimeLeft = this.eatAButtonTime;
			return true;
		}
		
		return false;
	}

	public bool BButtonPressed()
	{
		if (bButton && eatBButtonTimeLeft <= 0)
		{
			bButton = false;
			this.eatBButtonTimeLeft = this.eatBButtonTime;
			return true;
		}
		
		return false;
	}

	public bool XButtonPressed()
	{
		if (xButton && eatXButtonTimeLeft <= 0)
		{
			xButton = false;
			this.eatXButtonTimeLeft = this.eatXButtonTime;
			return true;
		}
		
		return false;
	}

	public bool YButtonPressed()
	{
		if (yButton && eatYButtonTimeLeft <= 0)
		{
			yButton = false;
			this.eatYButtonTimeLeft = this.eatYButtonTime;
			return true;
		}
		
		return false;
	}

	public bool LeftShoulderPressed()
	{
		if (leftShoulder && eatShoulderTimeLeft <= 0)
		{
			leftShoulder = false;
			this.eatShoulderTimeLeft = this.eatShoulderTime;
			
			return true;
		}
		
		return false;
	}

	public bool RightShoulderPressed()
	{
		if (rightShoulder && eatShoulderTimeLeft <= 0)
        {
			rightShoulder = false;
			this.eatShoulderTimeLeft = this.eatShoulderTime;
			
			return true;
		}
		return false;
	}

	public bool DPadUpPressed()
	{
		if (dPadUp && eatDPadTimeLeft <= 0)
		{
			dPadUp = false;
			this.eatDPadTimeLeft = this.eatDPadTime;
			return true;
		}
		return false;
	}

	public bool DPadDownPressed()
	{
		if (dPadDown && eatDPadTimeLeft <= 0)
		{
			dPadDown = false;
			this.eatDPadTimeLeft = this.eatDPadTime;
			return true;
		}
		return false;
	}

	public bool DPadLeftPressed()
	{
		if (dPadLeft && eatDPadTimeLeft <= 0)
		{
			dPadLeft = false;
			this.eatDPadTimeLeft = this.eatDPadTime;
			return true;
		}
		return false;
	}

	public bool DPadRightPressed()
	{
		if (dPadRight && eatDPadTimeLeft <= 0)
		{
			dPadRight = false;
			this.eatDPadTimeLeft = this.eatDPadTime;
			return true;
		}
		return false;
	}

	/// <summary>
	/// Each stick click has its own 0.5 s cooldown, unlike the shoulders and the D-pad.
	/// </summary>
	public bool LeftStickPressed()
	{
		if (leftStickPress && eatLeftStickTimeLeft <= 0)
		{
			leftStickPress = false;
			this.eatLeftStickTimeLeft = this.eatLeftStickTime;
			
			return true;
		}
		
		return false;
	}

	public bool RightStickPressed()
	{
		if (rightStickPress && eatRightStickTimeLeft <= 0)
		{
			rightStickPress = false;
			this.eatRightStickTimeLeft = this.eatRightStickTime;
			
			return true;
		}
		
		return false;
	}

	private bool isPC()
	{
		if (Application.platform == RuntimePlatform.WindowsEditor) return true;
		if (Application.platform == RuntimePlatform.WindowsPlayer) return true;
		if (Application.platform == RuntimePlatform.WindowsWebPlayer) return true;
		return false;
	}
	
	/// <summary>
	/// Uses only joystickDeadZone, with the same strict bounds as DeadZoneJoystick: with 0.25,
	/// exactly plus or minus 0.25 lies outside the zone.
	/// </summary>
	public bool InDeadZone (float x)
	{
		if (x < this.joystickDeadZone && x > -this.joystickDeadZone)
        {
			return true;
		}
		else
        {
			return false;
		}
	}
	
	/// <summary>
	/// Uses a fixed 0.25 threshold, independent of the saved dead-zone settings.
	/// </summary>
	public static float DeadZoneJoystick (float x)
	{
		return DeadZoneJoystick(x, 0.25f);
	}

	public static float DeadZoneJoystick (float x, float f)
	{
		if (x < f && x > -f) return 0;
		else return x;
	}
}

using UnityEngine;

// The helm station: reads the pilot's steering and throttle (axes, Q/E roll, R/F speed, X all stop,
// the joystick and the helm buttons of the UI builder) into turnDesired / speedChange / speedSet,
// which ShipConsole sends to the engine ("e|t", "e|f"), and draws the speed controls.
public class ShipConsoleHelm : MonoBehaviour {
	public ShipConsole parentConsole;
	public UIHelper ctgUIHelper;
	public float desiredSpeed;
	public Vector3 turnDesired = Vector3.zero;
	public float speedChange;
	public bool useSpeedSet;
	public float speedSet;

	private ctgUIBuilder uiBuilder;
	private ctgJoystick joystick;
	private float clickDelay = 0.2f;
	private float clickDelayLeft;

	public void Reset() {
		turnDesired = Vector3.zero;
		speedChange = 0f;
		useSpeedSet = false;
		speedSet = 0f;
		desiredSpeed = 0f;
		if (parentConsole != null) {
			ctgEngine engine = parentConsole.GetEngine();
			if (engine != null) {
				desiredSpeed = engine.GetThrustFactor();
			}
		}
	}

	void Update() {
		clickDelayLeft = Mathf.Clamp(clickDelayLeft - Time.deltaTime, 0f, clickDelay);
	}

	// a click for held helm buttons, not more often than clickDelay
	public void PlayClickSometimes() {
		if (clickDelayLeft > 0f || parentConsole == null) {
			return;
		}
		clickDelayLeft = clickDelay;
		parentConsole.PlayButtonClick();
	}

	public void CheckHelmInput() {
		if (uiBuilder == null) {
			uiBuilder = ctgUIBuilder.GetSceneUIBuilder();
		}
		if (joystick == null) {
			joystick = ctgJoystick.GetSceneJoyStick();
		}

		Vector3 turn = Vector3.zero;
		if (!uiBuilder.TextBoxFocused()) {
			turn.x = Input.GetAxis("Horizontal");
			turn.y = Input.GetAxis("Vertical");
		}
		if (uiBuilder.GetKey(KeyCode.Q) || uiBuilder.InputDown("rollleft", false)) {
			turn.z += 1f;
		}
		if (uiBuilder.GetKey(KeyCode.E) || uiBuilder.InputDown("rollright", false)) {
			turn.z -= 1f;
		}
		if (uiBuilder.GetKey(KeyCode.R) || uiBuilder.InputDown("speedup", false)) {
			speedChange = 1f;
		}
		if (uiBuilder.GetKey(KeyCode.F) || uiBuilder.InputDown("speeddown", false)) {
			speedChange = -1f;
		}
		if (uiBuilder.GetKeyDown(KeyCode.X) || uiBuilder.InputDown("speedstop", true)) {
			useSpeedSet = true;
			speedSet = 0f;
		}

		if (joystick != null && joystick.used) {
			turn.x += joystick.leftStick.x;
			turn.y += joystick.leftStick.y;
			turn.z -= joystick.rightStick.x;
			if (joystick.joystickThrust != 0) {
				useSpeedSet = true;
				speedSet = joystick.rightStick.y;
			}
			else {
				if (joystick.rightTrigger) {
					speedChange = 1f;
				}
				if (joystick.leftTrigger) {
					speedChange = -1f;
				}
			}
		}

		// the stick's Y by the helm's Y axis setting: inverted (-1), the stick up pitches the nose down
		turnDesired = new Vector3(Mathf.Clamp(turn.x, -1f, 1f), Mathf.Clamp(-turn.y * ctgOptions.GetSceneOptions().helmYAxis, -1f, 1f), Mathf.Clamp(turn.z, -1f, 1f));
	}

	// the speed readout and buttons, shown to whoever steers (helm, or a captain without one)
	public void DrawHelmControls(bool hideUI, ctgInterface targetInterface, Color consoleColor, float xScale, float yScale) {
		if (targetInterface == null) {
			return;
		}
		if (uiBuilder == null) {
			uiBuilder = ctgUIBuilder.GetSceneUIBuilder();
		}

		int percent = Mathf.RoundToInt(desiredSpeed * 100f);
		string speedText = percent.ToString() + "%";
		string colorHex = UIHelper.ColorToHex(consoleColor);

		if (ctgUIHelper.useBuilder) {
			if (hideUI) {
				ctgUIBuilder.SetDisplay(uiBuilder.helmControls, "none");
				return;
			}
			ctgUIBuilder.SetDisplay(uiBuilder.helmControls, "block");
			WireButton(uiBuilder.helmSpeedUp, "helm_speedup");
			WireButton(uiBuilder.helmSpeedDown, "helm_speeddown");
			WireButton(uiBuilder.helmSpeedStop, "helm_speedstop");
			WireButton(uiBuilder.helmRollLeft, "helm_rollleft");
			WireButton(uiBuilder.helmRollRight, "helm_rollright");
			uiBuilder.SetElement(uiBuilder.helmControlSpeedLabel, ctgUIHelper.LanguageFilter("Speed"));
			uiBuilder.SetElement(uiBuilder.helmControlSpeedPercent, "<span style=\"color:" + colorHex + ";\">" + speedText + "</span>");
			uiBuilder.SetElement(uiBuilder.helmSpeedBar, "<div style=\"width:" + Mathf.Clamp(percent, 0, 100).ToString() + "%;height:100%;background-color:" + colorHex + ";\"></div>");
			return;
		}
		if (hideUI) {
			return;
		}

		bool flying = targetInterface.ImFlyingThisCrazyThing();
		Rect area = new Rect(Screen.width - 480f * xScale - ctgUIHelper.masterMarginRight, Screen.height - 240f * yScale - ctgUIHelper.masterMarginBottom, 480f * xScale, 220f * yScale);
		GUILayout.BeginArea(area);
		GUI.color = consoleColor;
		ctgUIHelper.GUILayoutLabel(ctgUIHelper.LanguageFilter("Speed") + ": " + speedText, ctgUIHelper.normalText);
		GUI.color = Color.white;

		GUILayout.BeginHorizontal();
		if (ctgUIHelper.BlueButtonRepeat("-", ctgUIHelper.superSmallButtonOff, area) && flying) {
			speedChange = -1f;
			PlayClickSometimes();
		}
		if (ctgUIHelper.RedButton("Stop", ctgUIHelper.superSmallButtonOff, true, area) && flying) {
			useSpeedSet = true;
			speedSet = 0f;
			parentConsole.PlayButtonPress();
		}
		if (ctgUIHelper.BlueButtonRepeat("+", ctgUIHelper.superSmallButtonOff, area) && flying) {
			speedChange = 1f;
			PlayClickSometimes();
		}
		GUILayout.EndHorizontal();

		GUILayout.BeginHorizontal();
		if (ctgUIHelper.BlueButtonRepeat("Roll Left", ctgUIHelper.superSmallButtonOff, area) && flying) {
			turnDesired.z = 1f;
			PlayClickSometimes();
		}
		if (ctgUIHelper.BlueButtonRepeat("Roll Right", ctgUIHelper.superSmallButtonOff, area) && flying) {
			turnDesired.z = -1f;
			PlayClickSometimes();
		}
		GUILayout.EndHorizontal();
		GUILayout.EndArea();
	}

	// a helm button of the UI builder's page: held down it stays "down" in the builder's input state until released
	static void WireButton(PowerUI.Element e, string value) {
		if (e == null || e.value == value) {
			return;
		}
		e.value = value;
		e["onmousedown"] = "ctgUIBuilder.UIHandler";
		e["onmouseup"] = "ctgUIBuilder.UIHandlerUP";
	}

	// the helm's own components (those the ship puts at the helm), drawn like the captain's abilities
	public void Draw(bool hideUI, ctgInterface targetInterface, float rightSideWidth, float xScale, float yScale) {
		ShipConsoleTactical.DrawStationComponents(ctgUIHelper, targetInterface, ctgShipComponent.ConsoleType.Helm, hideUI, rightSideWidth, xScale, yScale);
	}
}

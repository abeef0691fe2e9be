/*
 * Shows the tactical station's components through DrawStationComponents, which engineering,
 * science and helm share. On ships with turret controls, Update reads stick and keyboard axes into
 * turnDesired while the tactical console is active and being drawn.
 */
using UnityEngine;

// The tactical station: the ship's tactical components (weapons and the like), drawn and fired the way
// the captain's abilities are, and on ships with turret controls the turret aim that ShipConsole sends on.
public class ShipConsoleTactical : MonoBehaviour {
	public ShipConsole parentConsole;
	public UIHelper ctgUIHelper;
	public ctgUIBuilder uiBuilder;
	public Vector3 turnDesired = Vector3.zero;

	private ctgJoystick joystick;

	public void Reset() {
		turnDesired = Vector3.zero;
	}

	void Update() {
		// Aim is read only while this console is active, showing the tactical station, on a ship
		// with turret controls, and with no text box focused.
		if (parentConsole == null || !parentConsole.isActive) {
			return;
		}
		if (parentConsole.currentDrawingConsole != ShipConsole.ConsoleType.Tactical) {
			return;
		}
		ctgInterface targetInterface = parentConsole.GetTargetInterface();
		if (targetInterface == null || !targetInterface.turretControls) {
			return;
		}
		if (uiBuilder != null && uiBuilder.TextBoxFocused()) {
			return;
		}
		// Vertical is negated, then multiplied by the tacticalYAxis option, so the player's
		// setting decides which way up aims.
		Vector3 turn = new Vector3(Input.GetAxis("Horizontal"), -Input.GetAxis("Vertical"), 0f);
		if (joystick == null) {
			joystick = ctgJoystick.GetSceneJoyStick();
		}
		if (joystick != null && joystick.used) {
			turn.x += joystick.leftStick.x;
			turn.y -= joystick.leftStick.y;
		}
		// Each axis is clamped to -1..1, because keyboard and stick input are added together and
		// can reach 2.
		turnDesired = new Vector3(Mathf.Clamp(turn.x, -1f, 1f), Mathf.Clamp(turn.y * ctgOptions.GetSceneOptions().tacticalYAxis, -1f, 1f), 0f);
	}

	public void Draw(bool hideUI, ctgInterface targetInterface, float rightSideWidth, float xScale, float yScale) {
		DrawStationComponents(ctgUIHelper, targetInterface, ctgShipComponent.ConsoleType.Tactical, hideUI, rightSideWidth, xScale, yScale);
	}

	// A station's components, as ShipConsole draws the captain's abilities: each one's button id runs on
	// through the station, "which" counts the components of its kind. With the UI builder the components
	// draw themselves; without it they are listed here with UIHelper's buttons.
	public static void DrawStationComponents(UIHelper ctgUIHelper, ctgInterface targetInterface, ctgShipComponent.ConsoleType consoleType, bool hideUI, float rightSideWidth, float xScale, float yScale) {
		if (targetInterface == null || targetInterface.allComponents == null) {
			return;
		}

		// GUI layout is used only when the UI is shown and no UI builder page is used. Otherwise
		// each component draws itself.
		bool useGUI = (hideUI == false && ctgUIHelper.useBuilder == false);
		Rect area = new Rect(Screen.width - rightSideWidth - ctgUIHelper.masterMarginRight, ctgUIHelper.masterMarginTop + 120f * yScale,
			rightSideWidth, Screen.height - ctgUIHelper.masterMarginTop - ctgUIHelper.masterMarginBottom - 360f * yScale);
		if (useGUI) {
			GUILayout.BeginArea(area);
		}

		string abilitiesType = string.Empty;
		int rows = 0;
		int rows2 = 0;
		for (int i = 0; i < targetInterface.allComponents.Length; i++) {
			ctgShipComponent component = targetInterface.allComponents[i];
			string componentName = component.GetType().ToString();
			// Engine, shield and warp drive components are left out entirely and counted in
			// neither rows nor rows2.
			if (componentName == "ctgEngine" || componentName == "ctgShield" || componentName == "ctgWarpDrive") {
				continue;
			}
			// rows counts consecutive components of the same type and restarts at 0 when the type
			// changes. For weapon, weapon, scanner, weapon, the "which" values are 0, 1, 0, 0.
			if (componentName == abilitiesType) {
				rows++;
			}
			else {
				rows = 0;
				abilitiesType = componentName;
			}
			// The station filter comes after counting, so "which" counts same-type neighbours from
			// every station, not just this one.
			if (component.consoleType != consoleType) {
				continue;
			}

			string helpText = string.Empty;
			if (componentName == "ctgWeapon") {
				helpText = "FireAll";
			}
			// rows2 counts only this station's components and is the button id UIHelper checks. It
			// is checked even when the UI is hidden, so button ids still fire components.
			if (ctgUIHelper.ButtonIDPressed(rows2, helpText) && component.CanActivate()) {
				component.ConsoleActivate(targetInterface, rows);
			}

			if (hideUI == false) {
				if (useGUI) {
					DrawComponentGUI(ctgUIHelper, targetInterface, component, rows, area);
				}
				else {
					// With the UI builder, the component draws itself, given its "which" and its
					// station button id.
					component.Draw(targetInterface, rows, xScale, yScale, rows2);
				}
			}
			rows2++;
		}

		if (useGUI) {
			GUILayout.EndArea();
		}
	}

	static void DrawComponentGUI(UIHelper ctgUIHelper, ctgInterface targetInterface, ctgShipComponent component, int which, Rect area) {
		// A component that isn't initialized is initialized on first draw, before CanActivate and
		// its labels are read.
		if (!component.initialized) {
			component.Initialize();
		}
		bool canUse = component.CanActivate();
		string buttonText = component.defaultButtonLabel;
		if (component is ctgWeapon) {
			buttonText = "Fire";
		}
		if (!canUse) {
			// A component that can't be used shows its remaining effect time while active, and
			// otherwise its cooldown text.
			buttonText = component.effectTimeLeft > 0f ? component.effectTimeLeft.ToString("0.0") + "s" : component.CoolDownLeft();
		}

		GUILayout.BeginHorizontal();
		ctgUIHelper.GUILayoutLabel(component.componentName + ": " + component.GetSubText(), ctgUIHelper.smallText);
		GUILayout.FlexibleSpace();
		if (canUse) {
			if (ctgUIHelper.GreenButton(buttonText, ctgUIHelper.superSmallButtonOff, true, area)) {
				component.ConsoleActivate(targetInterface, which);
			}
		}
		else {
			ctgUIHelper.GreyButton(buttonText, ctgUIHelper.superSmallButtonOff, false, area);
		}
		GUILayout.EndHorizontal();
	}
}

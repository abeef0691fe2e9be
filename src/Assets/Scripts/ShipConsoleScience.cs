/*
 * Shows the science station: its components, then a table of shield segments and the shield
 * frequency. The table is drawn as HTML for the UI builder or as immediate-mode GUI. In HTML,
 * focus and frequency clicks leave as button values ("focus_i", "frequencychange_0"). In GUI mode,
 * they call parentConsole.HandleFocus and HandleFrequencyChange directly. The frequency can be
 * changed only while no change is pending.
 */
using UnityEngine;

// The science station: its components (scanners and the like) and the shield panel: each segment's
// strength, absorb and recharge with its focus button ("s|r|shield|segment"), and the frequency on the
// button that modulates it. ShipConsole's HandleFocus / HandleFrequencyChange take the clicks.
public class ShipConsoleScience : MonoBehaviour {
	public ShipConsole parentConsole;
	public UIHelper ctgUIHelper;
	public ctgUIBuilder uiBuilder;

	public void Reset() {
		if (uiBuilder == null) {
			return;
		}
		uiBuilder.SetElement(uiBuilder.focusNames, string.Empty);
		uiBuilder.SetElement(uiBuilder.focusInfo0, string.Empty);
		uiBuilder.SetElement(uiBuilder.focusInfo1, string.Empty);
		uiBuilder.SetElement(uiBuilder.focusInfo2, string.Empty);
		uiBuilder.SetElement(uiBuilder.focusButtons, string.Empty);
		// Also removes the frequency button's click value and handler, so a cleared page can't
		// start a change.
		SetFrequencyButton(string.Empty, false);
	}

	public void Draw(bool hideUI, ctgInterface targetInterface, float rightSideWidth, float xScale, float yScale) {
		if (targetInterface == null) {
			return;
		}
		ShipConsoleTactical.DrawStationComponents(ctgUIHelper, targetInterface, ctgShipComponent.ConsoleType.Science, hideUI, rightSideWidth, xScale, yScale);
		if (hideUI) {
			return;
		}
		ctgShield shield = targetInterface.GetTheShield();
		if (ctgUIHelper.useBuilder) {
			DrawShieldHTML(shield);
		}
		else {
			DrawShieldGUI(shield, xScale, yScale);
		}
	}

	string FrequencyText(ctgShield shield) {
		// A frequency of zero or more in nextShieldFrequency marks a change in progress. The text
		// then shows the target frequency and the seconds left, to one decimal.
		if (shield.nextShieldFrequency >= 0) {
			return ctgUIHelper.LanguageFilter("Changing frequency to") + " " + ctgShield.ShieldFrequency(shield.nextShieldFrequency) + ": " + shield.timeToChangeFrequencyLeft.ToString("0.0") + "s";
		}
		return ctgUIHelper.LanguageFilter("Shield Frequency") + ": " + ctgShield.ShieldFrequency(shield.shieldFrequency);
	}

	string SegmentPercent(ctgShield shield, float[] health, int i) {
		// A maximum of zero or less reads as "0%" and avoids dividing by zero.
		if (shield.shieldMax <= 0f) {
			return "0%";
		}
		// Each segment is measured against the shield's overall maximum. With health 30 and
		// shieldMax 120 this gives "25%", which PercentColor shows in red.
		return (health[i] / shield.shieldMax * 100f).ToString("0") + "%";
	}

	// the frequency button of the builder's page shows the frequency and takes a click when it can
	void SetFrequencyButton(string text, bool clickable) {
		PowerUI.Element b = uiBuilder.frequencyChangeButton;
		if (b == null) {
			return;
		}
		uiBuilder.SetElement(b, text);
		string value = clickable ? "frequencychange_0" : string.Empty;
		// The value and handler are written only when the value changes, not on every frame the
		// text is refreshed.
		if (b.value != value) {
			b.value = value;
			b["onmousedown"] = clickable ? "ctgUIBuilder.UIHandler" : string.Empty;
		}
	}

	void DrawShieldHTML(ctgShield shield) {
		// Without a shield or segment names, the panel says "No shields", and the focus and
		// frequency controls are cleared.
		if (shield == null || shield.GetSegmentNames() == null) {
			uiBuilder.SetElement(uiBuilder.focusNames, ctgUIHelper.LanguageFilter("No shields"));
			uiBuilder.SetElement(uiBuilder.focusButtons, string.Empty);
			SetFrequencyButton(string.Empty, false);
			return;
		}
		string[] names = shield.GetSegmentNames();
		float[] health = shield.GetSegmentHealth();
		string focusNames = string.Empty;
		string info0 = string.Empty;
		string info1 = string.Empty;
		string info2 = string.Empty;
		string buttons = string.Empty;
		string focusText = ctgUIHelper.LanguageFilter("Focus");
		for (int i = 0; i < names.Length; i++) {
			focusNames += ctgUIHelper.LanguageFilter(names[i]) + "<br/>";
			info0 += ShipConsoleEngineering.PercentColor(SegmentPercent(shield, health, i)) + "<br/>";
			info1 += shield.CalculatedAbsorb(i).ToString("0.0") + "<br/>";
			info2 += shield.CalculatedRechargePerSecond(i).ToString("0.0") + "/s<br/>";
			string divClass = "targetButton";
			// The segment the shield is focused on gets the current-button class.
			if (shield.shieldFocus == i) {
				divClass += " targetButtonCurrent";
			}
			buttons += "<div class=\"" + divClass + "\" value=\"focus_" + i.ToString() + "\" onmousedown=\"ctgUIBuilder.UIHandler\">" + focusText + "</div>";
		}
		uiBuilder.SetElement(uiBuilder.focusNames, focusNames);
		uiBuilder.SetElement(uiBuilder.focusInfo0, info0);
		uiBuilder.SetElement(uiBuilder.focusInfo1, info1);
		uiBuilder.SetElement(uiBuilder.focusInfo2, info2);
		uiBuilder.SetElement(uiBuilder.focusButtons, buttons);
		// The button takes clicks only while no frequency change is pending.
		SetFrequencyButton(FrequencyText(shield), shield.nextShieldFrequency < 0);
	}

	void DrawShieldGUI(ctgShield shield, float xScale, float yScale) {
		Rect area = new Rect(ctgUIHelper.masterMarginLeft, Screen.height - ctgUIHelper.masterMarginBottom - 420f * yScale, 560f * xScale, 400f * yScale);
		GUILayout.BeginArea(area);
		ctgUIHelper.GUILayoutLabel("Shields", ctgUIHelper.smallHeading);
		if (shield == null || shield.GetSegmentNames() == null) {
			ctgUIHelper.GUILayoutLabel("No shields", ctgUIHelper.smallText);
			GUILayout.EndArea();
			return;
		}
		string[] names = shield.GetSegmentNames();
		float[] health = shield.GetSegmentHealth();
		for (int i = 0; i < names.Length; i++) {
			GUILayout.BeginHorizontal();
			ctgUIHelper.GUILayoutLabel(names[i] + ": " + SegmentPercent(shield, health, i) + "  " + shield.CalculatedAbsorb(i).ToString("0.0") + "  " + shield.CalculatedRechargePerSecond(i).ToString("0.0") + "/s", ctgUIHelper.smallText);
			GUILayout.FlexibleSpace();
			if (shield.shieldFocus == i) {
				ctgUIHelper.BlueSuperSmallButtonOn("Focus " + names[i], area);
			}
			else if (ctgUIHelper.BlueSuperSmallButtonOff("Focus " + names[i], true, area)) {
				parentConsole.HandleFocus(i.ToString());
			}
			GUILayout.EndHorizontal();
		}
		GUILayout.BeginHorizontal();
		ctgUIHelper.GUILayoutLabel(FrequencyText(shield), ctgUIHelper.smallText);
		GUILayout.FlexibleSpace();
		// Modulate appears only while no change is pending. Otherwise the label's countdown stands
		// alone.
		if (shield.nextShieldFrequency < 0 && ctgUIHelper.GreenButton("Modulate", ctgUIHelper.superSmallButtonOff, true, area)) {
			parentConsole.HandleFrequencyChange();
		}
		GUILayout.EndHorizontal();
		GUILayout.EndArea();
	}
}

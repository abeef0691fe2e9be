/*
 * Shows the engineering station: the station's own components, then a repair list and a boost
 * table. Draw picks between HTML for the UI builder and immediate-mode GUI for the same rows. In
 * HTML, clicks reach the page through button values ("repair_n", "boost_" plus a boost id). In GUI
 * mode, DrawGUI passes them straight to parentConsole.HandleRepair and HandleBoost. Repair row 0
 * is the hull. Row n is entry n-1 of RepairList, which matches the stats' healing index, so the
 * highlighted row is the one being repaired.
 */
using UnityEngine;
using System.Collections.Generic;

// The engineering station: its components, the repair list (hull, engines, shields, weapons, as ctgStats
// heals them: "n|r|c|index") and the boost table (each component's range / strength / cooldown term:
// "n|ebr|", "n|ebs|", "n|ebc|"). ShipConsole's HandleRepair / HandleBoost take the clicks.
public class ShipConsoleEngineering : MonoBehaviour {
	public ShipConsole parentConsole;
	public UIHelper ctgUIHelper;
	public ctgUIBuilder uiBuilder;

	/// <summary>
	/// Indexed by boost column: 0 range, 1 strength, 2 cooldown. This is the same order that
	/// BoostTerm and BoostOn use.
	/// </summary>
	private static string[] boostCommands = new string[] { "ebr", "ebs", "ebc" };

	// "75%" coloured green, yellow or red by its value
	public static string PercentColor(string percent) {
		UIHelper h = UIHelper.GetSceneUIHelper();
		// The "%" is stripped before parsing. "70%" gives green, "50%" yellow and "20%" red,
		// because the red test runs last and overrides yellow.
		float value = ctgGlobalVariables.CheckFloat(percent.Replace("%", string.Empty).Trim());
		string color = h.colorGreenHex;
		if (value < 66f) {
			color = h.colorYellowHex;
		}
		if (value < 33f) {
			color = h.colorRedHex;
		}
		return "<span style=\"color:" + color + ";\">" + percent + "</span>";
	}

	// a new shield frequency; fromConsole: a player asked for it (the change takes its time), otherwise at once
	public void ConsoleShieldFreqChange(ctgInterface targetInterface, bool fromConsole) {
		if (targetInterface == null) {
			return;
		}
		ctgShield shield = targetInterface.GetTheShield();
		// A frequency of zero or more in nextShieldFrequency means a change is already under way,
		// so no new one is started.
		if (shield == null || shield.nextShieldFrequency >= 0) {
			return;
		}
		if (fromConsole && parentConsole != null) {
			parentConsole.PlayButtonPress();
		}
		shield.ModulateShield(fromConsole);
	}

	public void Reset() {
		if (uiBuilder == null) {
			return;
		}
		// Clears all seven builder elements so no stale rows stay on the page while the station
		// isn't drawn.
		uiBuilder.SetElement(uiBuilder.repairNames, string.Empty);
		uiBuilder.SetElement(uiBuilder.repairInfo, string.Empty);
		uiBuilder.SetElement(uiBuilder.repairButtons, string.Empty);
		uiBuilder.SetElement(uiBuilder.boostNames, string.Empty);
		uiBuilder.SetElement(uiBuilder.boostButtons0, string.Empty);
		uiBuilder.SetElement(uiBuilder.boostButtons1, string.Empty);
		uiBuilder.SetElement(uiBuilder.boostButtons2, string.Empty);
	}

	public void Draw(bool hideUI, float leftSideWidth, float rightSideWidth, ctgInterface targetInterface, float xScale, float yScale) {
		if (targetInterface == null) {
			return;
		}
		// Runs even when hideUI is set, so the station's component button ids are still checked
		// while the panel is hidden.
		ShipConsoleTactical.DrawStationComponents(ctgUIHelper, targetInterface, ctgShipComponent.ConsoleType.Engineering, hideUI, rightSideWidth, xScale, yScale);
		if (hideUI) {
			return;
		}
		if (ctgUIHelper.useBuilder) {
			DrawRepairHTML(targetInterface);
			DrawBoostHTML(targetInterface);
		}
		else {
			DrawGUI(targetInterface, leftSideWidth, xScale, yScale);
		}
	}

	// the components in the order ctgStats repairs them (healing 1, 2, ...)
	List<ctgShipComponent> RepairList(ctgInterface targetInterface) {
		// Order matters: engines, then shields, then weapons. List index i is repaired when
		// healing equals i + 1, because 0 is taken by the hull.
		List<ctgShipComponent> list = new List<ctgShipComponent>();
		if (targetInterface.GetEngines() != null) {
			list.AddRange(targetInterface.GetEngines());
		}
		if (targetInterface.GetShields() != null) {
			list.AddRange(targetInterface.GetShields());
		}
		if (targetInterface.GetWeapons() != null) {
			list.AddRange(targetInterface.GetWeapons());
		}
		return list;
	}

	string HullPercent(ctgInterface targetInterface) {
		float current, max;
		int healing;
		targetInterface.GetHealth(out current, out max, out healing);
		// A maximum of zero or less reads as "0%" and avoids dividing by zero.
		if (max <= 0f) {
			return "0%";
		}
		return (current / max * 100f).ToString("0") + "%";
	}

	static string HtmlButton(string value, string text, bool current) {
		string divClass = "targetButton";
		if (current) {
			divClass += " targetButtonCurrent";
		}
		return "<div class=\"" + divClass + "\" value=\"" + value + "\" onmousedown=\"ctgUIBuilder.UIHandler\">" + text + "</div>";
	}

	// the boost id for a term column: "ebr|name|n", n counting the components of that name before it
	string BoostID(ctgInterface targetInterface, ctgShipComponent component, int column) {
		// Names are compared in lower case. With two components named "Phaser", the second one in
		// strength gets "ebs|phaser|1". This lets the handler find the same instance again.
		string name = component.componentName.ToLower();
		int n = 0;
		foreach (ctgShipComponent c in targetInterface.allComponents) {
			if (c == component) {
				break;
			}
			if (c.componentName.ToLower() == name) {
				n++;
			}
		}
		return boostCommands[column] + "|" + name + "|" + n.ToString();
	}

	static string BoostTerm(ctgShipComponent c, int column) {
		if (column == 0) {
			return c.termRange;
		}
		if (column == 1) {
			return c.termStrength;
		}
		return c.termCoolDown;
	}

	static bool BoostOn(ctgShipComponent c, int column) {
		if (column == 0) {
			// A multiplier above 1 means that term is currently boosted.
			return c.engBoostRange > 1f;
		}
		if (column == 1) {
			return c.engBoostStrength > 1f;
		}
		return c.engBoostCoolDown > 1f;
	}

	static bool Boostable(ctgShipComponent c) {
		return c.termRange != string.Empty || c.termStrength != string.Empty || c.termCoolDown != string.Empty;
	}

	void DrawRepairHTML(ctgInterface targetInterface) {
		int healing = targetInterface.GetStats().healing;
		string repairText = ctgUIHelper.LanguageFilter("Repair");
		string repairingText = ctgUIHelper.LanguageFilter("Repairing");

		string names = ctgUIHelper.LanguageFilter("Hull") + "<br/>";
		string info = PercentColor(HullPercent(targetInterface)) + "<br/>";
		// The hull's button reads "Repairing" and is marked current while healing is 0.
		string buttons = HtmlButton("repair_0", healing == 0 ? repairingText : repairText, healing == 0);

		List<ctgShipComponent> list = RepairList(targetInterface);
		for (int i = 0; i < list.Count; i++) {
			ctgShipComponent c = list[i];
			names += ctgUIHelper.LanguageFilter(c.componentName) + "<br/>";
			// GetDamagedFactor is taken as a percentage of damage. A factor of 25 shows as "75%",
			// which is green.
			info += PercentColor((100f - c.GetDamagedFactor()).ToString("0") + "%") + "<br/>";
			buttons += HtmlButton("repair_" + (i + 1).ToString(), healing == i + 1 ? repairingText : repairText, healing == i + 1);
		}

		uiBuilder.SetElement(uiBuilder.repairNames, names);
		uiBuilder.SetElement(uiBuilder.repairInfo, info);
		uiBuilder.SetElement(uiBuilder.repairButtons, buttons);
	}

	void DrawBoostHTML(ctgInterface targetInterface) {
		if (targetInterface.allComponents == null) {
			return;
		}
		string names = string.Empty;
		string[] columns = new string[] { string.Empty, string.Empty, string.Empty };
		foreach (ctgShipComponent c in targetInterface.allComponents) {
			if (!Boostable(c)) {
				continue;
			}
			names += ctgUIHelper.LanguageFilter(c.componentName) + "<br/>";
			for (int column = 0; column < 3; column++) {
				string term = BoostTerm(c, column);
				if (term == string.Empty) {
					// A placeholder cell for a missing term keeps each button column lined up row
					// by row with the names column.
					columns[column] += "<div class=\"targetButton targetButtonNA\">&nbsp;</div>";
					continue;
				}
				// A term that is already boosted is marked current, but it still carries its click
				// value.
				columns[column] += HtmlButton("boost_" + BoostID(targetInterface, c, column), ctgUIHelper.LanguageFilter(term), BoostOn(c, column));
			}
		}
		uiBuilder.SetElement(uiBuilder.boostNames, names);
		uiBuilder.SetElement(uiBuilder.boostButtons0, columns[0]);
		uiBuilder.SetElement(uiBuilder.boostButtons1, columns[1]);
		uiBuilder.SetElement(uiBuilder.boostButtons2, columns[2]);
	}

	void DrawGUI(ctgInterface targetInterface, float leftSideWidth, float xScale, float yScale) {
		int healing = targetInterface.GetStats().healing;
		// The area is anchored to the bottom-left margin and is 540 scaled units tall, placed 560
		// units above the bottom margin.
		Rect area = new Rect(ctgUIHelper.masterMarginLeft, Screen.height - ctgUIHelper.masterMarginBottom - 560f * yScale, leftSideWidth, 540f * yScale);
		GUILayout.BeginArea(area);

		ctgUIHelper.GUILayoutLabel("Repair", ctgUIHelper.smallHeading);
		DrawRepairRowGUI("Hull", HullPercent(targetInterface), 0, healing, area);
		List<ctgShipComponent> list = RepairList(targetInterface);
		for (int i = 0; i < list.Count; i++) {
			DrawRepairRowGUI(list[i].componentName, (100f - list[i].GetDamagedFactor()).ToString("0") + "%", i + 1, healing, area);
		}

		GUILayout.Space(10f * yScale);
		ctgUIHelper.GUILayoutLabel("Boost", ctgUIHelper.smallHeading);
		if (targetInterface.allComponents != null) {
			foreach (ctgShipComponent c in targetInterface.allComponents) {
				if (!Boostable(c)) {
					continue;
				}
				GUILayout.BeginHorizontal();
				ctgUIHelper.GUILayoutLabel(c.componentName, ctgUIHelper.smallText);
				GUILayout.FlexibleSpace();
				for (int column = 0; column < 3; column++) {
					string term = BoostTerm(c, column);
					if (term == string.Empty) {
						continue;
					}
					if (BoostOn(c, column)) {
						// A boosted term is drawn as an "on" button and takes no click. Only
						// unboosted terms can be sent to HandleBoost.
						ctgUIHelper.BlueSuperSmallButtonOn(term, area);
					}
					else if (ctgUIHelper.BlueSuperSmallButtonOff(term, true, area)) {
						parentConsole.HandleBoost(BoostID(targetInterface, c, column));
					}
				}
				GUILayout.EndHorizontal();
			}
		}
		GUILayout.EndArea();
	}

	void DrawRepairRowGUI(string name, string percent, int id, int healing, Rect area) {
		GUILayout.BeginHorizontal();
		ctgUIHelper.GUILayoutLabel(name + ": " + percent, ctgUIHelper.smallText);
		GUILayout.FlexibleSpace();
		// The row being repaired shows a disabled grey button. Every other row offers a green
		// Repair button that sends its id as text.
		if (healing == id) {
			ctgUIHelper.GreyButton("Repairing", ctgUIHelper.superSmallButtonOff, false, area);
		}
		else if (ctgUIHelper.GreenButton("Repair", ctgUIHelper.superSmallButtonOff, true, area)) {
			parentConsole.HandleRepair(id.ToString());
		}
		GUILayout.EndHorizontal();
	}
}

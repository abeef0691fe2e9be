/*
 * Draws the game master panel on the right side for the object selected in parentConsole. It shows
 * the object's name in its tag colour, its hull, and its AI state. Each command is sent to the
 * selected object as a string through RemoteSendData.
 */
using UnityEngine;

// The game master's panel (for the sysop, toggled by ShipConsole.HandleClickedGM): the selected object,
// its hull and AI, and the commands ctgInterface takes from a game master ("a|c|...": attack, follow,
// ignore, wander, default, release, target this ship), and destroying it ("a|d").
public class ShipConsoleGM : MonoBehaviour {
	public ShipConsole parentConsole;
	public UIHelper ctgUIHelper;

	/// <summary>
	/// These two arrays run in parallel: the button at index i sends code i, so they must stay the
	/// same length and order.
	/// </summary>
	private static string[] commandNames = new string[] { "Attack", "Follow", "Ignore", "Wander", "Default", "Release" };
	private static string[] commandCodes = new string[] { "a", "f", "i", "w", "d", "r" };

	public void Draw(Color consoleColor, float leftSideWidth, float rightSideWidth, ctgInterface targetInterface, float xScale, float yScale) {
		if (targetInterface == null) {
			return;
		}
		Rect area = new Rect(Screen.width - rightSideWidth - ctgUIHelper.masterMarginRight, ctgUIHelper.masterMarginTop + 120f * yScale,
			rightSideWidth, Screen.height - ctgUIHelper.masterMarginTop - ctgUIHelper.masterMarginBottom - 240f * yScale);
		GUILayout.BeginArea(area);

		GUI.color = consoleColor;
		ctgUIHelper.GUILayoutLabel("Game Master", ctgUIHelper.normalHeading);
		GUI.color = Color.white;

		ctgInterface selected = ctgInterface.GetObjectInterface(parentConsole.GetCurrentSelectedObject());
		if (selected == null) {
			ctgUIHelper.GUILayoutLabel("Select a target.", ctgUIHelper.smallText);
			// The area is closed before the early return so GUILayout's Begin and End calls stay
			// balanced.
			GUILayout.EndArea();
			return;
		}

		ctgStats stats = selected.GetStats();
		float current, max;
		int healing;
		selected.GetHealth(out current, out max, out healing);
		GUI.color = UIHelper.TagColor(selected.tag);
		ctgUIHelper.GUILayoutLabel(stats.objectName, ctgUIHelper.normalText);
		GUI.color = Color.white;
		ctgUIHelper.GUILayoutLabel("Hull: " + current.ToString("0") + "/" + max.ToString("0"), ctgUIHelper.smallText);

		ctgAI ai = selected.GetComponent<ctgAI>();
		if (ai != null) {
			string aiText = "AI: Off";
			if (ai.enabled) {
				aiText = "AI: " + ai.state.ToString();
				// The override is shown only when it differs from Default.
				if (ai.stateOverride != ctgAI.State.Default) {
					aiText += " (" + ai.stateOverride.ToString() + ")";
				}
				if (ai.targetObject != null) {
					ctgStats targetStats = ai.targetObject.GetComponent<ctgStats>();
					if (targetStats != null) {
						aiText += " -> " + targetStats.objectName;
					}
				}
			}
			ctgUIHelper.GUILayoutLabel(aiText, ctgUIHelper.smallText);

			// Commands are offered only while the AI is enabled, because the label already reads
			// "AI: Off" otherwise.
			if (ai.enabled) {
				GUILayout.BeginHorizontal();
				for (int i = 0; i < commandNames.Length; i++) {
					if (ctgUIHelper.BlueButton(commandNames[i], ctgUIHelper.superSmallButtonOff, true, area)) {
						parentConsole.PlayButtonPress();
						selected.RemoteSendData("a|c|" + commandCodes[i]);
					}
				}
				GUILayout.EndHorizontal();

				// "Target Us" is offered only for other objects. It sends this ship's ObjectID as
				// the target.
				if (selected != targetInterface && ctgUIHelper.BlueButton("Target Us", ctgUIHelper.superSmallButtonOff, true, area)) {
					parentConsole.PlayButtonPress();
					selected.RemoteSendData("a|c|t|" + targetInterface.ObjectID());
				}
			}
		}

		// Destroy is never offered for the ship this console is drawn for.
		if (selected != targetInterface && ctgUIHelper.RedButton("Destroy", ctgUIHelper.superSmallButtonOff, true, area)) {
			parentConsole.PlayButtonPress();
			selected.RemoteSendData("a|d");
		}
		GUILayout.EndArea();
	}
}

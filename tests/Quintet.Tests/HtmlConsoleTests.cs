using System;
using System.Reflection;
using PowerUI;
using PowerUI.Css;
using UnityEngine;
using Xunit;

// The ship console in HTML: ctgUIBuilder's page on PowerUI, its buttons, stats, labels, style and skins.
public class HtmlConsoleTests {

	// From the start, as a guest, the Tutorial's Solo launched with its console.
	static GameObject Launch () {
		return StartTests.Launch("Getting Started", "Tutorial");
	}

	static Element Find (string id) {
		return UI.document.getElementById(id);
	}

	// The element of the page that carries the value (the builder's buttons).
	// The player holds the element with the value down for some frames, then lets go; a frame follows.
	static void Press (string value, int held) {
		Element e = Play.FindByValue(UI.document.html, value);
		e.OnMouseDown();
		EngineHost.Frame(held);
		e.OnMouseUp();
		EngineHost.Frame(1);
	}

	// A line of an event script, as the game's action controller runs it.
	static void Script (string line, int frames) {
		ctgAction.GetSceneActionController().ProcessEventScriptLine(null, null, line, null, null);
		EngineHost.Frame(frames);
	}

	[Fact]
	public void TheConsoleIsBuiltAsElementsWithTheBuildersIds () {
		Launch();
		ctgUIBuilder ui = ctgUIBuilder.GetSceneUIBuilder();

		foreach (FieldInfo field in typeof(ctgUIBuilder).GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)) {
			// the scrollbars (..Scrollbar, chatScollbar) are PowerUI's own, not the page's
			if (field.FieldType != typeof(Element) || field.Name.EndsWith("ollbar")) {
				continue;
			}
			Element e = (Element)field.GetValue(ui);
			Assert.True(e != null, field.Name);
			// Each field's element is found again by its own id, so these ids must be unique on
			// the page.
			Assert.Same(e, Find(e.id));
		}
		// the Solo's laser: a row made from the template
		Element laser = Find("functionID_componentButtonID_0");
		Assert.Same(Find("primaryFunctions"), laser.parentNode);
		Assert.Contains(">Laser<", laser.innerHTML);
	}

	[Fact]
	public void AConsoleButtonsClickReachesItsShipComponent () {
		GameObject ship = Launch();
		ctgWeapon laser = ship.GetComponentInChildren<ctgWeapon>();

		// a sub-button: the laser's frequency D, reached in 5 s
		Press("functionID_componentButtonID_0_sub0_3", 1);
		Assert.Contains("Changing Frequency", Find("functionID_componentButtonID_0").innerHTML);
		EngineHost.Frame(300);
		// Frequency D is index 3.
		Assert.Equal(3, laser.weaponFrequency);

		// the laser's own button fires it; with no target locked its beam has nothing to reach
		Press("functionID_componentButtonID_0", 1);
		Assert.True(laser.effectTimeLeft > 0f);
		// The expected text has two spaces, as the page writes it.
		Assert.Contains(">Select a  target<", Find("functionID_componentButtonID_0").innerHTML);

		// the helm's button, held for half a second
		Press("helm_speedup", 30);
		// Holding the button for 30 frames reaches 0.3, compared to 3 decimal places.
		Assert.Equal(0.3f, ShipConsole.GetSceneShipConsole().shipConsoleHelm.desiredSpeed, 3);

		// the menu's button hides the console
		Press("toggleui", 1);
		Assert.Equal("none", UI.document.html.style.display);
	}

	[Fact]
	public void StatsAndLabelsUpdateAsTheShipChanges () {
		GameObject ship = Launch();
		Assert.Contains("Hull:<span style=\"color:#aa0000;\">100</span>", Find("stats").innerHTML);
		ship.GetComponent<ctgStats>().Damage(100f);
		EngineHost.Frame(1);
		// One hundred damage takes the shown hull from 100 to 75.
		Assert.Contains("Hull:<span style=\"color:#aa0000;\">75</span>", Find("stats").innerHTML);

		// a drone's label: under the builder's threshold of visible labels the GUI draws it instead
		ctgStats drone = Array.Find(GameObject.FindGameObjectsWithTag("AIEnemy"), go => go.GetComponent<ctgStats>().objectName == "Drone-2").GetComponent<ctgStats>();
		Element label = Find("objectLabel_" + drone.localGUID);
		// While under the threshold, the page's label stays hidden and the GUI draws its own.
		Assert.Equal(DisplayType.None, label.Style.Computed.Display);
		Assert.Contains("Label: Drone-2", EngineHost.Drawn);

		ctgUIBuilder.GetSceneUIBuilder().forceUIBuilderLabels = true;
		EngineHost.Frame(1);
		Assert.DoesNotContain("Label: Drone-2", EngineHost.Drawn);
		Assert.Equal("Drone-2", label.innerHTML);
		Assert.Equal(DisplayType.Inline, label.Style.Computed.Display);
		Assert.Equal(UIHelper.HexToColor(drone.labelColor), label.Style.Computed.ColorOverlay);
		Vector3 at = label.Style.Computed.Transform.Translate;

		// the ship turns: the label moves on the screen
		EngineHost.SetAxis("Horizontal", 1f);
		EngineHost.Frame(30);
		EngineHost.SetAxis("Horizontal", 0f);
		// The label must move by more than 0.1.
		Assert.True(Vector3.Distance(at, label.Style.Computed.Transform.Translate) > 0.1f);

		// clicking the label targets the drone
		Press(label.value, 1);
		Assert.Same(drone.gameObject, ShipConsole.GetSceneShipConsole().GetCurrentSelectedObject());
	}

	[Fact]
	public void TheStyleSheetsPropertiesAndTheComputedStyleApplyToTheElements () {
		Launch();

		// an id's rule, a class's, an inline style
		Assert.Equal("22px", Find("masthead").Style.Computed["font-size"].Text);
		Element laser = Play.FindByValue(UI.document.html, "functionID_componentButtonID_0");
		// An alpha of 0x99 / 255, which is 0.6.
		Assert.Equal(new Color(0f, 0f, 0f, 0x99 / 255f), laser.Style.Computed.BGColour.BaseColour);
		Assert.Equal(DisplayType.InlineBlock, Find("menuView").Style.Computed.Display);
		Assert.Equal(DisplayType.None, Find("functionTemplate").Style.Computed.Display);
		// a percentage of the page, which the builder sizes to the screen
		Assert.Equal(Screen.width, Find("console").Style.Computed.InnerWidth);
		// overflow-y gives the scroller its scrollbar, which the builder names
		Assert.Equal("targetScrollbar", Find("targetScroller").VerticalScrollbar.Element.className);
	}

	[Fact]
	public void ASkinServedByTheWebServiceReplacesTheDefaultOne () {
		GameObject ship = Launch();
		// The skin's HTML goes in before its style sheet, one frame each.
		Script("loadhtml|console-skin.html", 1);
		Script("loadcss|console-skin.css", 1);

		Element masthead = Find("masthead");
		Assert.Equal("skinBar", masthead.className);
		Assert.Equal("30px", masthead.Style.Computed["font-size"].Text);
		// The skin's style sheet halves the console's width, using integer division.
		Assert.Equal(Screen.width / 2, Find("console").Style.Computed.InnerWidth);
		// the skinned console goes on
		ship.GetComponent<ctgStats>().Damage(100f);
		EngineHost.Frame(1);
		Assert.Contains(">75<", Find("stats").innerHTML);
		Assert.Contains(">Laser<", Find("primaryFunctions").innerHTML);
	}

	[Fact]
	public void ASkinOfOnlyAStyleSheetRestylesTheDefaultPage () {
		Launch();
		Script("loadcss|console-skin.css", 1);

		// With no skin HTML loaded, the default masthead keeps an empty class.
		Assert.Equal("", Find("masthead").className);
		Assert.Equal(Screen.width / 2, Find("console").Style.Computed.InnerWidth);
		Assert.Contains(">Laser<", Find("primaryFunctions").innerHTML);
	}
}

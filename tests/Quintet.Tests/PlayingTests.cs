/*
 * Drives the game through a test host in xUnit tests: each test boots or steps through the menus
 * by button text, launches a ship, advances frames, then reads scene objects and UI element HTML
 * or styles. ToShipPicker must run before Launch, and any ship choice such as "Quintet" is stepped
 * in between, since Launch only presses "Launch!" and takes the object tagged LocalPlayer. Switch
 * and Functions act on the launched ship's console page. Time passes only through the frame counts
 * given to Step, Frame and the helpers, so the assertions rely on those counts.
 */
using System;
using UnityEngine;
using Xunit;

// The gamePlay scene: the showroom's ships, the launched ship with its console, its stations and its flight.
public class PlayingTests {

	// From the start, as a guest, to the Tutorial's ship picker.
	static void ToShipPicker () {
		StartTests.ToScenarioTypes();
		StartTests.Step("Getting Started", 30);
		StartTests.Step("Tutorial", 30);
		StartTests.Step("Next >", 30);
		StartTests.Step("OK", 30);
	}

	/// <summary>
	/// Waits 300 frames after pressing "Launch!" so the ship exists before the tagged lookup; the
	/// result is whatever carries the LocalPlayer tag at that moment.
	/// </summary>
	static GameObject Launch () {
		StartTests.Step("Launch!", 300);
		return GameObject.FindWithTag("LocalPlayer");
	}

	// The player presses a station's switch on the console's page.
	static void Switch (string console) {
		// Presses every child whose value matches, so a duplicate would be pressed twice and an
		// unknown station presses nothing; the 30 frames then let the console redraw.
		foreach (PowerUI.Element e in ctgUIBuilder.GetSceneUIBuilder().consoleSwitchSwitches.childNodes) {
			if (e.value == "switch_" + console) {
				e.OnMouseDown();
			}
		}
		EngineHost.Frame(30);
	}

	static string Functions () {
		// Tests check substrings of this HTML, such as the ">Laser<" label, rather than parsing
		// it.
		return PowerUI.UI.document.getElementById("primaryFunctions").innerHTML;
	}

	[Fact]
	public void ShowroomBuildsAtBoot () {
		string log = StartTests.Logged(() => {
			StartTests.Boot();
			EngineHost.Frame(200);
		});

		Transform sampler = GameObject.Find("_Sampler").transform;
		// its light and the five races' five ships
		Assert.Equal(26, sampler.childCount);
		Assert.NotNull(sampler.FindChild("Blue-Quintet(Clone)"));
		Assert.DoesNotContain("Exception:", log);
	}

	[Fact]
	public void TutorialLaunchBringsTheShipWithItsConsoleAndItsAliensAndStation () {
		string log = StartTests.Logged(() => {
			ToShipPicker();
			Launch();
		});

		GameObject ship = GameObject.FindWithTag("LocalPlayer");
		Assert.StartsWith("Ship-Solo", ship.name);
		Assert.Same(ship.GetComponent<ctgInterface>(), ShipConsole.GetSceneShipConsole().GetTargetInterface());
		ctgUIBuilder ui = ctgUIBuilder.GetSceneUIBuilder();
		Assert.Contains(">Captain<", ui.divConsoleName.innerHTML);
		// a Solo's captain has no helm station and steers the ship himself
		Assert.Equal("block", ui.helmControls.style.display);
		Assert.Equal(2, GameObject.FindGameObjectsWithTag("AIEnemy").Length);
		Assert.Single(GameObject.FindGameObjectsWithTag("SpaceStation"));
		Transform radar = GameObject.Find("_radar").transform;
		Assert.NotNull(radar.FindChild("RadarBlip(Clone)-Drone-1"));
		Assert.NotNull(radar.FindChild("RadarBlip(Clone)-Drone-2"));
		// Drone-1, behind the ship, has its label on the radar
		Assert.Contains("Label: Drone-1", EngineHost.Drawn);
		Assert.DoesNotContain("Exception:", log);
		Assert.DoesNotContain("Error:", log);
	}

	[Fact]
	public void HelmThrottleAndTurnMoveTheShip () {
		ToShipPicker();
		GameObject ship = Launch();
		Vector3 start = ship.transform.position;

		EngineHost.SetAxis("Horizontal", 1f);
		for (int i = 0; i < 60; i++) {
			EngineHost.Press(KeyCode.R);
			EngineHost.Frame(1);
		}
		EngineHost.SetAxis("Horizontal", 0f);
		EngineHost.Frame(60);

		// each frame R adds 1% throttle; a second of full turn at the Solo's rotate 12
		Assert.Equal(0.6f, ShipConsole.GetSceneShipConsole().shipConsoleHelm.desiredSpeed, 3);
		// eulerAngles.y lies in 0 to 360, so a 12 degree turn to the right reads as 12, compared
		// to one place.
		Assert.Equal(12f, ship.transform.eulerAngles.y, 1);
		Vector3 moved = ship.transform.position - start;
		Assert.True(moved.magnitude > 50f);
		Assert.True(moved.x > 0f);
		// the chase camera follows, behind the ship
		Vector3 fromShip = Camera.main.transform.position - ship.transform.position;
		Assert.True(fromShip.magnitude < 80f);
		// A negative dot product means the camera sits against the ship's forward direction, that
		// is, behind it.
		Assert.True(Vector3.Dot(fromShip, ship.transform.forward) < 0f);
	}

	[Fact]
	public void TheTargetDistancesFollowTheShipAfterItStops () {
		GameObject ship = StartTests.Launch("Created By Other Players", "Flag Run");
		for (int i = 0; i < 35; i++) {
			EngineHost.Press(KeyCode.R);
			EngineHost.Frame(1);
		}
		EngineHost.Press(KeyCode.X);
		// The 600 frames give the ship time to come to rest before the distances are read.
		EngineHost.Frame(600);

		// the base's row comes first
		Vector3 closest;
		float distance = GameObject.FindWithTag("Base").GetComponent<ctgStats>().GetDistance(ship.transform.position, out closest);
		// The cast truncates, so a distance of 123.9 must open the list as "123<br".
		Assert.StartsWith((int)distance + "<br", ctgUIBuilder.GetSceneUIBuilder().targetDistances.innerHTML);
	}

	[Fact]
	public void InvertingTheHelmsYAxisTurnsTheNoseTheOtherWay () {
		ToShipPicker();
		GameObject ship = Launch();
		// a desktop's default: the Y axis inverted, the stick up pitches the nose down
		EngineHost.SetAxis("Vertical", 1f);
		EngineHost.Frame(30);
		EngineHost.SetAxis("Vertical", 0f);
		EngineHost.Frame(1);
		// The nose's vertical component after 30 frames of full stick is kept as the baseline for
		// the setting turned off.
		float down = ship.transform.forward.y;
		Assert.True(down < 0f);

		Play.FindByValue(PowerUI.UI.document.html, "options").OnMouseDown();
		StartTests.Step("Controls", 5);
		StartTests.Step("Off", 5);
		StartTests.Step("OK", 5);
		EngineHost.SetAxis("Vertical", 1f);
		EngineHost.Frame(30);
		// With the axis no longer inverted, the same stick input must leave the nose higher than
		// the baseline.
		Assert.True(ship.transform.forward.y > down);
	}

	[Fact]
	public void EachStationDrawsOnAQuintetAndSwitchingChangesIt () {
		ToShipPicker();
		StartTests.Step("Quintet", 30);
		// Picking the Quintet activates its sample in the showroom before any launch.
		Assert.True(GameObject.Find("_Sampler").transform.FindChild("Ship-Quintet(Clone)").gameObject.activeSelf);
		Launch();
		ctgUIBuilder ui = ctgUIBuilder.GetSceneUIBuilder();
		Assert.Contains("Self Destruct", Functions());
		Assert.Equal("none", ui.helmControls.style.display);

		Switch("helm");
		Assert.Contains(">Helm<", ui.divConsoleName.innerHTML);
		Assert.Equal("block", ui.helmControls.style.display);

		Switch("tactical");
		Assert.Contains(">Laser<", Functions());
		Assert.Equal("none", ui.helmControls.style.display);

		Switch("engineering");
		Assert.Equal("block", ui.repairContainer.style.display);
		Assert.Contains("Shield", ui.repairNames.innerHTML);

		Switch("science");
		Assert.Equal("none", ui.repairContainer.style.display);
		Assert.Equal("block", ui.focusContainer.style.display);
		Assert.Contains(">Scanner<", Functions());
	}

	[Fact]
	public void OnAQuintetOnlyTheHelmStationSteers () {
		ToShipPicker();
		StartTests.Step("Quintet", 30);
		GameObject ship = Launch();

		EngineHost.SetAxis("Horizontal", 1f);
		EngineHost.Frame(30);
		// The yaw must stay exactly zero, as the captain's station ignores the steering axis on
		// this ship.
		Assert.Equal(0f, ship.transform.eulerAngles.y);

		Switch("helm");
		// The axis is still held at 1, so the 30 frames inside Switch are enough for the helm to
		// turn the ship.
		Assert.True(ship.transform.eulerAngles.y > 1f);
	}

	[Fact]
	public void TheCaptainEjectsHisOwnCrewButNoOneFromAnotherShip () {
		ToShipPicker();
		StartTests.Step("Quintet", 30);
		Launch();
		ctgNetworkProperties room = ctgNetworkProperties.GetSceneNetworkProperties();
		ctgTeam mine = ctgTeam.FindTeam(room, "USS Test");
		mine.helm = "Dave";
		mine.Save(room);
		// A second team on another ship, with Carol at its helm, shows whether ejection reaches
		// beyond the captain's own crew.
		new ctgTeam(string.Empty, "USS Other", "Bob", "Ship-Duet", string.Empty, false, -1, string.Empty, string.Empty, string.Empty) { helm = "Carol" }.Save(room);
		// The frames let both saved teams reach the room before the eject buttons are used.
		EngineHost.Frame(30);

		Play.FindByValue(PowerUI.UI.document.html, "eject_helm").OnMouseDown();
		EngineHost.Frame(1);
		// Ejecting Carol is called directly, because no eject button for another ship's crew is
		// shown.
		ctgNetworkController.GetSceneNetworkController().EjectPlayer("Carol");
		Assert.Equal(string.Empty, ctgTeam.FindTeam(room, "USS Test").helm);
		Assert.Equal("Carol", ctgTeam.FindTeam(room, "USS Other").helm);
	}
}

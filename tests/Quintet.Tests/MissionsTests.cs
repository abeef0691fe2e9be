using System;
using UnityEngine;
using Xunit;

// Missions, maps, scenario actions, dialogs, event scripts and the light event system, from the program's start.
public class MissionsTests {

	static ctgGlobalVariables Global () {
		return ctgGlobalVariables.GetSceneGlobalVariables();
	}

	// From the start, as a guest, a Solo launched into the scenario that the group's button lists.
	static void Launch (string group, string scenario, int frames) {
		StartTests.ToScenarioTypes();
		Pick(group, scenario, frames);
	}

	// From the scenario types, a Solo launched into the group's scenario.
	static void Pick (string group, string scenario, int frames) {
		StartTests.Step(group, 60);
		StartTests.Step(scenario, 30);
		StartTests.Step("Next >", 30);
		StartTests.Step("OK", 30);
		StartTests.Step("Launch!", frames);
	}

	// The player presses an element of the console's HTML page, as Play's step `ui` does.
	static void Ui (string value, int frames) {
		// The element is found anywhere under the page's html root and gets a press and a release,
		// as a click does.
		PowerUI.Element e = Play.FindByValue(PowerUI.UI.document.html, value);
		e.OnMouseDown();
		e.OnMouseUp();
		EngineHost.Frame(frames);
	}

	internal static ctgInterface Named (string name) {
		// Only AIEnemy-tagged objects are searched. The first whose objectName contains the name
		// wins, so "Hive-" matches any name containing it. Null when none matches.
		foreach (GameObject go in GameObject.FindGameObjectsWithTag("AIEnemy")) {
			if (go.GetComponent<ctgStats>().objectName.Contains(name)) {
				return go.GetComponent<ctgInterface>();
			}
		}
		return null;
	}

	// Maps and missions
	static GameObject[] MissionAI () {
		// Only the AI of the current mission is kept: each missionGUID must equal the mission's,
		// so other fleets at the location are left out.
		string guid = new ctgMissionData(Global().currentMissionInfo).missionGUID;
		return Array.FindAll(GameObject.FindGameObjectsWithTag("AIEnemy"), go => go.GetComponent<ctgInterface>().missionGUID == guid);
	}

	[Fact]
	public void AMissionStartsWithItsObjectiveAndItsCompletionIsNoticed () {
		Launch("Open World / MMO", "Open Space 2.0", 300);
		Ui("functionID_map", 30);
		StartTests.Step("Open Space", 30);
		Assert.Contains("Label: Scouts at Haven [A0]", EngineHost.Drawn);
		// a mission for upgraded accounts stays locked in the free game
		Assert.Contains("Label: Relay Watch [B0]", EngineHost.Drawn);
		Assert.Contains("Button: N/A", EngineHost.Drawn);

		StartTests.Step("btnMission_haven-scouts", 60);
		ctgMissionData mission = new ctgMissionData(Global().currentMissionInfo);
		Assert.Equal("haven-scouts", mission.missionKey);
		Assert.Equal("started", mission.missionStatus);
		GameObject[] scouts = MissionAI();
		Assert.Equal(2, scouts.Length);
		Assert.Contains("Current Mission:", ctgUIBuilder.GetSceneUIBuilder().divScenarioInfo.innerHTML);
		Assert.Contains("Button: Active", EngineHost.Drawn);

		StartTests.Step("Close", 30);
		// The mission completes only after every one of its AI has been sent this. The 300 frames
		// let the end show.
		foreach (GameObject scout in scouts) {
			scout.GetComponent<ctgInterface>().RemoteSendData("a|d");
		}
		EngineHost.Frame(300);
		Assert.Equal(string.Empty, Global().currentMissionInfo);
		Assert.Contains("Label: Mission Successful", EngineHost.Drawn);
	}

	[Fact]
	public void AMapLocationIsChosenAndWarpedToWhereItsFleetWaits () {
		Launch("Open World / MMO", "Open Space 2.0", 300);
		Ui("functionID_map", 30);
		StartTests.Step("A1", 30);
		// The map's A1 cell sets "1,0" as the next desired location. Nothing moves until the warp.
		Assert.Equal("1,0", Global().nextDesiredLocation);
		StartTests.Step("Close", 30);

		Ui("functionID_warp", 600);
		Assert.Equal("1,0", Global().currentCoords);
		// The room name carries the coordinates, so arriving joins that location's room.
		Assert.Equal("sg_os2|1,0||", PhotonNetwork.room.name);
		Assert.NotNull(GameObject.FindWithTag("LocalPlayer"));
		// the Drift is a Small alien location: the Patrol fleet, two Solos
		Assert.Equal(2, GameObject.FindGameObjectsWithTag("AIEnemy").Length);
	}

	[Fact]
	public void AMissionTakenElsewhereStartsOnArrivalAndFailsWhenTheShipIsLost () {
		Launch("Open World / MMO", "Open Space 2.0", 300);
		Ui("functionID_map", 30);
		StartTests.Step("Open Space", 30);
		StartTests.Step("btnMission_drift-sweep", 30);
		// Taking a mission away from its location only sets the destination. Its status stays
		// empty until the warp arrives.
		Assert.Equal("1,0", Global().nextDesiredLocation);
		Assert.Equal(string.Empty, new ctgMissionData(Global().currentMissionInfo).missionStatus);
		StartTests.Step("Close", 30);

		Ui("functionID_warp", 600);
		Assert.Equal("started", new ctgMissionData(Global().currentMissionInfo).missionStatus);
		Assert.Equal(2, MissionAI().Length);

		GameObject.FindWithTag("LocalPlayer").GetComponent<ctgInterface>().RemoteSendData("a|d");
		EngineHost.Frame(60);
		Assert.Equal(string.Empty, Global().currentMissionInfo);
		Assert.Contains("Label: Mission Failed", EngineHost.Drawn);
	}

	// Scenario actions, dialogs and event scripts
	[Fact]
	public void AScenarioActionRunsItsStepsInOrderAndItsObjectsCarryTheirActions () {
		Launch("Created By Other Players", "Range Drill", 30);
		// the location's action: its text first, the target only after the pause
		int frames = 0;
		// Runs up to 300 single frames, stopping once the action's text is drawn. At that point
		// the target must not exist yet.
		while (!EngineHost.Drawn.Contains("Label: Range is hot. Target inbound.") && frames++ < 300) {
			EngineHost.Frame(1);
		}
		Assert.Null(Named("Target"));
		EngineHost.Frame(240);
		ctgInterface target = Named("Target");
		Assert.NotNull(target);
		// it wanders onto its waypoint, whose action runs
		Assert.Contains("Label: Target is on station.", EngineHost.Drawn);

		// the captain picks it and uses the location's custom action on it
		EngineHost.SetAxis("ClosestEnemyTarget", 1f);
		// A five-frame pulse on the axis, then released, so the closest enemy is picked once.
		EngineHost.Frame(5);
		EngineHost.SetAxis("ClosestEnemyTarget", 0f);
		EngineHost.Frame(30);
		Ui("functionID_customaction", 30);
		Assert.Contains("Label: Range officer: weapons free.", EngineHost.Drawn);

		// its death action
		target.RemoteSendData("a|d");
		EngineHost.Frame(60);
		Assert.Contains("Label: Target destroyed. Range is cold.", EngineHost.Drawn);
		EngineHost.Frame(240);
		Assert.Contains("Label: Mission Successful", EngineHost.Drawn);
	}

	[Fact]
	public void AGMScenarioFromTheChatShowsItsDialogAndTheAnswerRunsItsAction () {
		StartTests.ToScenarioTypes();
		// The script is loaded through the chat before the group is opened, so the group lists it.
		// The group is spelled as its button draws it.
		EngineHost.Type("txtChatText", "/loadgmscript gm-briefing.json");
		EngineHost.Frame(2);
		StartTests.Step("Send", 60);
		Pick("GM Scenerios", "Outpost Briefing", 300);
		Assert.Contains("Label: Outpost Commander", EngineHost.Drawn);
		Assert.Contains("Label: We will go.", EngineHost.Drawn);
		Assert.Contains("Label: Not now.", EngineHost.Drawn);

		StartTests.Step("Choose", 60);
		Assert.DoesNotContain("Label: Outpost Commander", EngineHost.Drawn);
		Assert.Contains("Label: Commander: Good hunting.", EngineHost.Drawn);
		Assert.NotNull(Named("Raider"));
	}

	[Fact]
	public void AnEventScriptRunsItsStartEventWhichFiresAnotherAndABadLineIsReportedToTheGM () {
		Launch("Getting Started", "Tutorial", 300);
		ctgGameService gs = ctgGameService.GetSceneGameService();
		// A bad line is reported to the game master, so the flag is set before the script loads.
		gs.isSYSOP = true;
		// what an event script's "executescript|range-events.txt" line does
		gs.LoadAndExecute("range-events.txt");
		EngineHost.Frame(120);

		// Scripts are kept by file name. The start event had to fire [attack] for its status to be
		// "ran".
		ctgEventScript script = gs.scriptList["range-events.txt"];
		Assert.Equal("ran", script.eventList["attack"].status);
		ctgInterface spawned = Named("Hive-");
		Assert.NotNull(spawned);
		// spawned asleep behind the ship, woken by the [attack] event
		Assert.True(spawned.transform.position.z < -1000f);
		Assert.Equal("LocalPlayer", spawned.GetComponent<ctgAI>().GetFindByTag());
		Assert.Equal(ctgAI.State.Attack, spawned.GetComponent<ctgAI>().stateOverride);
		Assert.Contains("I don't understand: firetorpedoes", PowerUI.UI.document.getElementById("chatScroller").innerHTML);
	}

	// The light event system
	// Runs frames until what the light devices were told shows, or a few seconds pass (the commands go out on their own thread).
	internal static void FramesUntil (Func<bool> done) {
		// At most 100 rounds of five frames and 20 ms, about 500 frames and two seconds. A timeout
		// returns quietly and leaves the caller's assert to fail. done is checked before every
		// round, so any side effect it has repeats.
		for (int i = 0; i < 100 && !done(); i++) {
			EngineHost.Frame(5);
			System.Threading.Thread.Sleep(20);
		}
	}

	internal static void ToShip () {
		StartTests.Step("Play as Guest", 30);
		EngineHost.Type("txtShipName", "USS Test");
		EngineHost.Frame(30);
		StartTests.Step("Next >", 30);
		Pick("Getting Started", "Tutorial", 300);
	}

	[Fact]
	public void TheEventSystemPanelMakesAHueScriptThatTurnsTheShipsHullIntoALightCommand () {
		StartTests.Boot();
		EngineHost.Frame(200);
		StartTests.Step("Options", 30);
		StartTests.Step("EventSystem", 30);
		StartTests.Step("Generate", 60);
		StartTests.Step("Yes", 30);
		StartTests.Step("OK", 30);
		Assert.Contains("/api/quintetapp/lights/", PlayerPrefs.GetString("eventScript"));
		Assert.Equal(1, PlayerPrefs.GetInt("eventSystemEnabled"));

		// Only commands sent after the ship launches count. states[before] is the first of them.
		int before = HueBridge.states.Count;
		ToShip();
		FramesUntil(() => HueBridge.states.Count > before);
		// a full hull is blue
		Assert.Equal("lights/1/state {\"on\":true, \"sat\":255, \"bri\":127, \"hue\":43690}", HueBridge.states[before]);
	}

	[Fact]
	public void ADmxDeviceGetsTheColourOfTheTriggerWhoseRangeTheHullIsIn () {
		StartTests.Boot();
		// Set after Boot and read at Play.Restart. A hull in 0–49 runs "low", in 50–100 runs
		// "high".
		PlayerPrefs.SetInt("eventSystemEnabled", 1);
		PlayerPrefs.SetString("eventScript", "{ \"devices\": [ { \"id\": \"bar\", \"type\": \"dmx\", \"address\": \"10\", \"config\": \"rgbm\" } ]," +
			" \"triggers\": [ { \"tag\": \"LocalPlayer\", \"state\": \"hull\", \"valuelow\": 0, \"valuehigh\": 49, \"action\": \"low\" }," +
			" { \"tag\": \"LocalPlayer\", \"state\": \"hull\", \"valuelow\": 50, \"valuehigh\": 100, \"action\": \"high\" } ]," +
			" \"actions\": [ { \"id\": \"low\", \"commands\": [ { \"what\": \"bar\", \"color\": \"#ff000080\" } ] }," +
			" { \"id\": \"high\", \"commands\": [ { \"what\": \"bar\", \"color\": \"#00ff00ff\" } ] } ] }");
		// Cleared so a value left by an earlier test cannot end the wait early.
		Array.Clear(OpenDMX.buffer, 0, OpenDMX.buffer.Length);
		Play.Restart();
		EngineHost.Frame(200);
		ToShip();
		// The rgbm device at address 10 takes bytes 10 to 13. "#00ff00ff" gives 0, 255, 0, 255, so
		// byte 11 reaching 255 means the full hull's "high" colour is out.
		FramesUntil(() => OpenDMX.buffer[11] == 255);
		Assert.Equal(new byte[] { 0, 255, 0, 255 }, OpenDMX.buffer[10..14]);

		ctgStats stats = GameObject.FindWithTag("LocalPlayer").GetComponent<ctgStats>();
		// 30% of the hull falls in 0–49, so "low" follows: "#ff000080" gives 255, 0, 0, 128.
		stats.healthCurrent = stats.healthMax * 0.3f;
		FramesUntil(() => OpenDMX.buffer[10] == 255);
		Assert.Equal(new byte[] { 255, 0, 0, 128 }, OpenDMX.buffer[10..14]);
	}
}

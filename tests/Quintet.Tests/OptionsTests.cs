/*
 * Tests the options panels, the in-game chat and the end of a game. Each test starts from a boot
 * or a launched scenario, clicks GUI controls by their text, and presses elements of the console's
 * HTML page by their value. Persistence is checked by setting values, running Play.Restart with
 * 200 frames, and reading them back from the live components. The light test clears the shared
 * OpenDMX buffer first and then polls it with MissionsTests.FramesUntil, because the commands
 * arrive on their own thread.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

// ctgOptions' panels, the chat and the end of a game, from the program's start.
public class OptionsTests {

	/// <summary>
	/// Looked up on each call, so after a restart it returns the new scene's options.
	/// </summary>
	static ctgOptions Options () {
		return ctgOptions.GetSceneOptions();
	}

	/// <summary>
	/// All the texts are clicked one after another, and frames run only once, after the last click.
	/// </summary>
	static void Click (params string[] texts) {
		foreach (string text in texts) {
			EngineHost.Click(text);
		}
		EngineHost.Frame(5);
	}

	// From the start, as a guest, a scenario of "Getting Started" launched with the ship named.
	static void Launch (string scenario, string ship) {
		// The last argument is the ship picker's button, such as "Solo" or "Quintet".
		StartTests.ToScenarioTypes();
		StartTests.Step("Getting Started", 30);
		StartTests.Step(scenario, 30);
		StartTests.Step("Next >", 30);
		StartTests.Step("OK", 30);
		StartTests.Step(ship, 30);
		StartTests.Step("Launch!", 300);
	}

	// The player presses the element of the console's HTML page that carries the value.
	static void Press (string value) {
		// The test stops here unless OnMouseDown returns true. Thirty frames then let the press
		// take effect.
		Assert.True(Play.FindByValue(PowerUI.UI.document.html, value).OnMouseDown());
		EngineHost.Frame(30);
	}

	/// <summary>
	/// The chat is read as the raw HTML of the builder's chat scroller.
	/// </summary>
	static string ChatShown () {
		return ctgUIBuilder.GetSceneUIBuilder().chatScroller.innerHTML;
	}

	[Fact]
	public void TheChosenLanguageTranslatesTheOptionsTheConsoleAndTheMenuAfterARestart () {
		StartTests.Launch("Getting Started", "Tutorial");
		// In a game, Escape opens the options, where the "es" button picks Spanish.
		EngineHost.Press(KeyCode.Escape);
		EngineHost.Frame(5);
		StartTests.Step("es", 5);
		Assert.Contains("Label: Idioma", EngineHost.Drawn);
		Assert.Contains("Button: Sonido", EngineHost.Drawn);
		// a text that the table lacks stays as it is
		Assert.Contains("Button: EventSystem", EngineHost.Drawn);
		StartTests.Step("OK", 30);
		// Besides the options, the console page itself is translated once "OK" is pressed.
		Assert.Contains(">Capitán<", ctgUIBuilder.GetSceneUIBuilder().divConsoleName.innerHTML);

		// The Spanish main menu after the restart shows that the language choice was stored.
		Play.Restart();
		EngineHost.Frame(200);
		Assert.Contains("Button: Jugar como invitado", EngineHost.Drawn);
		Assert.Contains("Label: Noticias", EngineHost.Drawn);
	}

	[Fact]
	public void EachPanelsSettingsHoldAfterARestart () {
		StartTests.Boot();
		EngineHost.Frame(200);
		StartTests.Step("Options", 5);
		// The graphics panel: "low" is read back as quality level 2, "5%" as TVAdjust 2, "0.75" as
		// the UI scale and "4" as 4x anti-aliasing.
		Click("low", "5%", "0.75", "4");
		// the first "On" is the planet atmosphere's (on already), then anti-aliasing and bloom
		Click("On", "On", "On");
		Click("Off");
		StartTests.Step("Sound", 5);
		// Three "low" clicks, for music, sound effects and voice chat; each volume is read back as
		// 0.25.
		Click("low", "low", "low");
		StartTests.Step("Controls", 5);
		// The two "Off" clicks are read back as helmYAxis and tacticalYAxis 1, and the two "0.10"
		// clicks as the joystick's two dead zones.
		Click("Off", "Off", "0.10", "0.10");
		StartTests.Step("UI Skin", 5);
		Click("Yes");
		StartTests.Step("Kiosk", 5);
		// The device ID typed in the Kiosk panel comes back as the global "deviceid", and "Labels"
		// comes back as view-screen setting 1.
		EngineHost.Type("txtDeviceID", "Bridge1");
		Click("Labels");
		StartTests.Step("OK", 5);

		Play.Restart();
		EngineHost.Frame(200);

		// Each value is read from the object that uses it after the restart, not from PlayerPrefs.
		UIHelper ui = UIHelper.GetSceneUIHelper();
		ctgCamera cam = Camera.main.GetComponent<ctgCamera>();
		ctgAudioController audio = ctgAudioController.GetSceneAudioController();
		Assert.Equal(2, QualitySettings.GetQualityLevel());
		Assert.Equal(2, ui.TVAdjust);
		Assert.Equal(0.75f, ui.GetScale());
		Assert.Equal(4, QualitySettings.antiAliasing);
		Assert.True(cam.bloom);
		Assert.Equal(4f, cam.posSpeed);
		Assert.False(Options().drawPlanetAtmosphere);
		Assert.Equal(0.25f, audio.GetMusicVolume());
		Assert.Equal(0.25f, audio.GetSoundEffectsVolume());
		Assert.Equal(0.25f, audio.GetVoiceChatVolume());
		Assert.Equal(1, Options().helmYAxis);
		Assert.Equal(1, Options().tacticalYAxis);
		Assert.Equal(0.10f, ctgJoystick.GetSceneJoyStick().joystickDeadZone);
		Assert.Equal(0.10f, ctgJoystick.GetSceneJoyStick().joystickDeadZoneRoll);
		Assert.Equal(1, ctgUIBuilder.GetSceneUIBuilder().uiSkinningEnabled);
		Assert.Equal("Bridge1", ctgGlobalVariables.GetSceneGlobalVariables().Get("deviceid"));
		Assert.Equal(1, Options().currentViewScreenSetting);
	}

	// The panels' text areas have no control name: the player types into each by the label drawn before it.
	[Fact]
	public void ASkinAndAnEventScriptTypedIntoTheOptionsTakeHoldInTheGame () {
		StartTests.Boot();
		EngineHost.Frame(200);
		// The same skin files that the web service serves, read from the test's output folder.
		string served = Path.Combine(AppContext.BaseDirectory, "GameService");
		StartTests.Step("Options", 30);
		StartTests.Step("UI Skin", 30);
		// Each text area is found by its label: "HTML" for the page and "CSS" for the style sheet.
		EngineHost.Type("HTML", File.ReadAllText(Path.Combine(served, "console-skin.html")));
		EngineHost.Type("CSS", File.ReadAllText(Path.Combine(served, "console-skin.css")));
		StartTests.Step("Yes", 30);
		StartTests.Step("EventSystem", 30);
		// The label is matched word for word, so this string has to match the drawn text exactly.
		EngineHost.Type("The event system let's you write your own script files to trigger DMX or Philips HUE lights, sounds, music and more.",
			"{ \"devices\": [ { \"id\": \"bar\", \"type\": \"dmx\", \"address\": \"10\", \"config\": \"rgbm\" } ], \"triggers\": [ { \"tag\": \"LocalPlayer\"," +
			" \"state\": \"hull\", \"valuelow\": 0, \"valuehigh\": 100, \"action\": \"on\" } ], \"actions\": [ { \"id\": \"on\", \"commands\": [ { \"what\": \"bar\", \"color\": \"#00ff00ff\" } ] } ] }");
		StartTests.Step("Yes", 30);
		StartTests.Step("OK", 30);
		// Cleared so that the wait below sees only what this run writes. The device sits at
		// address 10 with config "rgbm", so the colour #00ff00ff lands as bytes 10 to 13 = {0,
		// 255, 0, 255}, and byte 11 turning 255 is the green.
		Array.Clear(OpenDMX.buffer, 0, OpenDMX.buffer.Length);
		MissionsTests.ToShip();
		MissionsTests.FramesUntil(() => OpenDMX.buffer[11] == 255);

		// The class comes from the skin's HTML, which shows that the typed skin replaced the page.
		Assert.Equal("skinBar", PowerUI.UI.document.getElementById("masthead").className);
		Assert.Equal(new byte[] { 0, 255, 0, 255 }, OpenDMX.buffer[10..14]);
	}

	[Fact]
	public void InAGameTheConsoleOpensControlsAndOptionsAndExitLeavesForTheMainMenu () {
		Launch("Tutorial", "Solo");
		Press("controls");
		Assert.Contains("Label: Keyboard Controls", EngineHost.Drawn);
		StartTests.Step("OK", 30);

		Press("options");
		Assert.Contains("Button: Graphics", EngineHost.Drawn);
		// "Quit" opens the exit choice, and "Exit" leaves the room and loads the main menu within
		// 200 frames.
		StartTests.Step("Quit", 30);
		StartTests.Step("Exit", 200);

		Assert.Null(PhotonNetwork.room);
		Assert.Equal("mainMenu", ctgSceneController.GetSceneController().GetCurrentScene());
		Assert.Contains("Label: Create a Ship", EngineHost.Drawn);
	}

	[Fact]
	public void QuickChatAndATypedLineReachTheirChannelsAndAnEmptyLineSendsNothing () {
		// Launched on a Quintet, which has the crew channels.
		Launch("Tutorial", "Quintet");
		// Channel 4 is the one that the chat shows as "All Ships".
		Press("chatchannel_4");
		Press("chatquickchat");
		StartTests.Step("Let's Do This!", 30);
		Assert.Contains("All Ships - Let's Do This!", ChatShown());

		Play.Type("chatText", "Hold the line");
		Press("chatsend");
		Assert.Contains("Hold the line", ChatShown());
		// The line above was sent. A second press of send must leave the chat's HTML unchanged.
		string shown = ChatShown();
		Press("chatsend");
		Assert.Equal(shown, ChatShown());

		// a station's macro goes to the ship's crew
		Press("chatquickchat");
		StartTests.Step("Fire At Will", 30);
		// Here the macro is picked first, and the message shows under channel 5, "Tactical".
		Press("chatchannel_5");
		Assert.Contains("Tactical - Fire At Will", ChatShown());
	}

	[Fact]
	public void LosingTheShipInAScenarioThatForbidsItShowsTheFailureThenTheMainMenu () {
		Launch("Target Practice", "Quintet");
		Press("functionID_selfdestruct");
		// By the tests' rate of 300 frames to 5 s, this is about 15 s. That is enough for the ship
		// to be lost and the score scene to load.
		EngineHost.Frame(900);

		Assert.Equal("score", ctgSceneController.GetSceneController().GetCurrentScene());
		Assert.Contains("Label: Target Practice:", EngineHost.Drawn);
		Assert.Contains("Label:  Failure!", EngineHost.Drawn);
		// The score screen names the scenario, the result with a leading space, and the ship.
		Assert.Contains("Label: USS Test", EngineHost.Drawn);

		StartTests.Step("Menu", 200);
		Assert.Equal("mainMenu", ctgSceneController.GetSceneController().GetCurrentScene());
		Assert.Contains("Label: Create a Ship", EngineHost.Drawn);
	}

	[Fact]
	public void AGameMastersTimeLimitEndsTheGameAsASuccessThatTheServiceIsTold () {
		string name = WebServiceTests.SignUp();
		EngineHost.Type("txtShipName", "USS Test");
		EngineHost.Frame(30);
		StartTests.Step("Next >", 30);
		StartTests.Step("Cooperative", 30);
		StartTests.Step("Station Defense", 30);
		StartTests.Step("Next >", 30);
		StartTests.Step("OK", 30);
		StartTests.Step("Launch!", 300);
		// the service's game-master flag, which its login reply can give
		ctgGameService.GetSceneGameService().isSYSOP = true;
		// "/timeleft 0" is typed into the chat and sent, and it acts only with the flag set above.
		Play.Type("chatText", "/timeleft 0");
		Press("chatsend");
		EngineHost.Frame(200);

		Assert.Contains("Label: Station Defense:", EngineHost.Drawn);
		Assert.Contains("Label:  Success!", EngineHost.Drawn);
		// GameService.reports records what the game sent: "success", the signed-up name, then the
		// mission data.
		Assert.Contains("success|" + name + "|mission=", GameService.reports);
	}
}

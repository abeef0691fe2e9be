using System.IO;
using UnityEngine;
using Xunit;

// The program's start, as examples/Play runs it: startup level, then the streamed Menu level and the main menu.
public class StartTests {

	internal static void Boot () {
		// Each test starts from a reset engine and no network connection, so no earlier test's
		// room or scene remains.
		EngineHost.Reset();
		PhotonNetwork.Disconnect();
		// The game service runs before the scenes are built, and the main menu shows its news.
		Play.StartGameService();
		Play.BuildScenes();
	}

	internal static void Step (string click, int frames) {
		EngineHost.Click(click);
		EngineHost.Frame(frames);
	}

	// What the game logs while the steps run.
	internal static string Logged (System.Action steps) {
		// Console.Out is swapped for the steps and restored in finally, even when a step throws.
		TextWriter stdout = System.Console.Out;
		StringWriter log = new StringWriter();
		System.Console.SetOut(log);
		try {
			steps();
		}
		finally {
			System.Console.SetOut(stdout);
		}
		return log.ToString();
	}

	// From the start, as a guest, a scenario of a type launched in a ship (a Solo unless named); the player's ship.
	internal static GameObject Launch (string type, string scenario, string ship = null) {
		ToScenarioTypes();
		Step(type, 30);
		Step(scenario, 30);
		Step("Next >", 30);
		Step("OK", 30);
		if (ship != null) {
			Step(ship, 30);
		}
		Step("Launch!", 300);
		return GameObject.FindWithTag("LocalPlayer");
	}

	// From the start, as a guest, through "Create a Ship" to the scenario types.
	internal static void ToScenarioTypes () {
		Boot();
		EngineHost.Frame(200);
		Step("Play as Guest", 30);
		EngineHost.Type("txtShipName", "USS Test");
		EngineHost.Frame(30);
		Step("Next >", 30);
	}

	[Fact]
	public void StartupScreenHandsOverToTheMainMenu () {
		Boot();
		// After one frame ctgStartup is still present. 200 frames later it has handed over and is
		// gone.
		EngineHost.Frame(1);
		// a desktop player shows no loading text (ctgStartup.ShowLoading)
		Assert.DoesNotContain("Label: Initializing...", EngineHost.Drawn);
		Assert.NotNull(Object.FindObjectOfType(typeof(ctgStartup)));

		EngineHost.Frame(200);

		Assert.Null(Object.FindObjectOfType(typeof(ctgStartup)));
		Assert.NotNull(Camera.main);
		// The main menu's first screen, with the web service's news and no connection error.
		Assert.Contains("Label: News", EngineHost.Drawn);
		Assert.Contains(EngineHost.Drawn, line => line.StartsWith("Label: Welcome aboard, Captain."));
		Assert.DoesNotContain(EngineHost.Drawn, line => line.StartsWith("Label: Error connecting to Quintet server."));
	}

	[Fact]
	public void MainMenuShowsHeaderFooterAndButtons () {
		Boot();
		EngineHost.Frame(200);

		Assert.Contains("Label: Quintet : 16.1 ", EngineHost.Drawn);
		Assert.Contains("Label: Your Version: 16.1", EngineHost.Drawn);
		Assert.Contains("Button: Play as Guest", EngineHost.Drawn);
		Assert.Contains("Button: Credits", EngineHost.Drawn);
		Assert.Contains("Button: Options", EngineHost.Drawn);
	}

	[Fact]
	public void CreditsOpenAndClose () {
		Boot();
		EngineHost.Frame(200);
		int before = EngineHost.Drawn.Count;

		Step("Credits", 30);
		Assert.True(EngineHost.Drawn.Count > before);
		Assert.Contains("Button: OK", EngineHost.Drawn);

		Step("OK", 30);
		Assert.Equal(before, EngineHost.Drawn.Count);
	}

	[Fact]
	public void LowResolutionScreenOpensAndCloses () {
		Boot();
		// Set before the menu's frames run, so the menu sees a screen under 720p.
		Screen.SetResolution(1024, 600, false);
		EngineHost.Frame(200);
		Assert.Contains("Label: Your screen is lower than 720p.\nGo to Options->Graphics->UI Scaling if the UI does not fit.", EngineHost.Drawn);

		Step("OK", 30);

		Assert.DoesNotContain("Label: Your screen is lower than 720p.\nGo to Options->Graphics->UI Scaling if the UI does not fit.", EngineHost.Drawn);
		// The dismissal is saved in PlayerPrefs.
		Assert.Equal(1, PlayerPrefs.GetInt("mainMenu_hasSeenLowRes"));
	}

	[Fact]
	public void HelpOpensForAFirstTimeCaptainAndCloses () {
		ToScenarioTypes();
		Step("Next >", 30);
		Assert.Contains("Label: First time as Captain?\nChoose a Solo ship to get the hang of the controls.", EngineHost.Drawn);

		Step("OK", 30);

		Assert.DoesNotContain("Label: First time as Captain?\nChoose a Solo ship to get the hang of the controls.", EngineHost.Drawn);
		Assert.Equal(1, PlayerPrefs.GetInt("mainMenu_hasBeenCaptain"));
	}

	[Fact]
	public void PaidScenarioStaysLockedInTheFreeGame () {
		ToScenarioTypes();
		Step("Cooperative", 30);
		Step("Transport Escort", 30);
		Step("Next >", 30);

		// A guest is not upgraded, so the lock shows instead of the first-time help.
		Assert.False(ctgGlobalVariables.GetSceneGlobalVariables().IsUpgraded());
		Assert.Contains("Label: You need to signup for an account", EngineHost.Drawn);
		Assert.DoesNotContain("Label: First time as Captain?\nChoose a Solo ship to get the hang of the controls.", EngineHost.Drawn);
	}
}

using System;
using System.IO;
using UnityEngine;
using Xunit;

// The game's talk with the web service stand-in: from the program's start, through the main menu and ctgGameService.
public class WebServiceTests {

	/// <summary>
	/// Looked up on each call rather than kept in a field, so a test always gets the game service
	/// of the scene its latest Boot built.
	/// </summary>
	static ctgGameService Service () {
		return ctgGameService.GetSceneGameService();
	}

	// The menu is guest-only (ctgMainMenu.GUEST_ONLY), so an account is made here as its signup screen makes one;
	// voiceServer: the voice chat server's address in place of the one that the version reply named.
	internal static string SignUp (bool rememberMe = false, string voiceServer = null) {
		StartTests.Boot();
		EngineHost.Frame(200);
		if (voiceServer != null) {
			// Written after the 200 startup frames, once the main menu is up, and before the
			// signup request is made.
			ctgVersion.GetSceneVersion().voicechatserver = voiceServer;
		}
		// "Cap" plus the first 8 hex digits of a dashless GUID gives an 11-character name that
		// differs on each run, so repeated signups don't meet the "already taken" refusal.
		string name = "Cap" + Guid.NewGuid().ToString("N").Substring(0, 8);
		// The password "secret" is the one SignUpLogOutAndSignInAgain logs back in with; the email
		// is derived from the name so it is new as well.
		Service().RequestSignup(name, name + "@example.com", "secret", rememberMe);
		EngineHost.Frame(30);
		return name;
	}

	// Options, its Quit panel, Logout
	internal static void LogOut () {
		StartTests.Step("Options", 30);
		StartTests.Step("Quit", 30);
		StartTests.Step("Logout", 30);
	}

	[Fact]
	public void GuestSignInShowsTheServerDataAndGlobalChat () {
		StartTests.Boot();
		EngineHost.Frame(200);
		StartTests.Step("Play as Guest", 30);
		string guest = Service().userName;
		Assert.StartsWith("Guest", guest);

		EngineHost.Type("txtChatText", "Hello from the bridge");
		EngineHost.Frame(2);
		// the chat polls every 5 s, the user list redraws every 3 s
		StartTests.Step("Send", 310 + 180);

		Assert.Contains(EngineHost.Drawn, line => line.StartsWith("Label: US Server: ") && line.EndsWith(" Players"));
		// The user list draws the local user as two spaces, the name, " (you)" and a line break.
		Assert.Contains(EngineHost.Drawn, line => line.Contains("  " + guest + " (you)\n"));
		Assert.Contains("Label: " + guest + ": Hello from the bridge", EngineHost.Drawn);
	}

	[Fact]
	public void SignUpLogOutAndSignInAgain () {
		string name = SignUp();
		Assert.True(Service().IsLoggedIn());
		Assert.Contains(EngineHost.Drawn, line => line.StartsWith("Label: Logged in as: " + name));

		LogOut();
		Assert.False(Service().IsLoggedIn());
		Assert.Contains("Button: Play as Guest", EngineHost.Drawn);

		// The name is sent upper-cased, yet the stored userName must equal the name as signed up.
		Service().RequestLogin(name.ToUpper(), "secret", false);
		EngineHost.Frame(30);
		Assert.True(Service().IsLoggedIn());
		Assert.Equal(name, Service().userName);
	}

	[Fact]
	public void AWrongPasswordOrATakenNameIsRefusedWithTheServicesMessage () {
		string name = SignUp();
		LogOut();

		Service().RequestLogin(name, "wrong", false);
		EngineHost.Frame(30);
		Assert.False(Service().IsLoggedIn());
		Assert.Contains("Label: Wrong username or password.", EngineHost.Drawn);
		// The refusal's OK is clicked before the next request is made.
		StartTests.Step("OK", 30);

		// Same name, different email: the refusal still comes.
		Service().RequestSignup(name, "other@example.com", "secret", false);
		EngineHost.Frame(30);
		Assert.False(Service().IsLoggedIn());
		Assert.Contains("Label: That username or email is already taken.", EngineHost.Drawn);
	}

	[Fact]
	public void FeedbackIsSent () {
		string name = SignUp();
		StartTests.Step("Feedback", 30);
		EngineHost.Type("txtFeedbackMessage", "The radar flickers");
		EngineHost.Frame(2);
		StartTests.Step("Send", 30);

		// GameService.feedback holds each received message as the sender's name, ": ", the text
		// and a line break.
		Assert.Contains(GameService.feedback, line => line.StartsWith(name + ": The radar flickers\n"));
	}

	[Fact]
	public void CreatedByOtherPlayersListsTheServedScenariosAndLoadsOne () {
		StartTests.ToScenarioTypes();
		StartTests.Step("Created By Other Players", 30);
		Assert.Contains("Button: * Asteroid Patrol", EngineHost.Drawn);
		Assert.Contains("Button: Red versus Blue", EngineHost.Drawn);

		StartTests.Step("Red versus Blue", 30);
		StartTests.Step("Next >", 30);

		// The chosen scenario is read back by the id "c1002", with its name and team names as
		// served.
		ctgGameType loaded = ctgGlobalVariables.GetSceneGlobalVariables().GetGameType("c1002");
		Assert.Equal("Red versus Blue", loaded.gameName);
		Assert.Equal(new string[] { "Red", "Blue" }, loaded.teamNameList);
	}

	[Fact]
	public void ARedeemCodeIsRefusedAndTheGameStaysUnpaid () {
		SignUp();
		EngineHost.Type("txtShipName", "USS Test");
		EngineHost.Frame(30);
		StartTests.Step("Next >", 30);
		StartTests.Step("Cooperative", 30);
		StartTests.Step("Transport Escort", 30);
		StartTests.Step("Next >", 30);
		Assert.Contains("Label: Upgraded Account Needed", EngineHost.Drawn);

		EngineHost.Type("txtCDKey", "ABCD-1234");
		EngineHost.Frame(2);
		StartTests.Step("Redeem", 30);

		Assert.Contains("Label: That code is not valid.", EngineHost.Drawn);
		Assert.False(ctgGlobalVariables.GetSceneGlobalVariables().IsUpgraded());
	}

	[Fact]
	public void ANewerVersionOnTheServiceShowsTheUpdateScreenWhoseGoOpensTheDesktopLink () {
		// The version file is rewritten to 17.0 only around the boot and restored in finally, even
		// if the boot throws; the update screen was already drawn by then.
		string file = Path.Combine(AppContext.BaseDirectory, "GameService", "version.txt");
		string served = File.ReadAllText(file);
		File.WriteAllText(file, served.Replace("<version>16.1</version>", "<version>17.0</version>"));
		try {
			StartTests.Boot();
			EngineHost.Frame(200);
		}
		finally {
			File.WriteAllText(file, served);
		}
		Assert.Contains("Label: There is a newer version of Quintet.", EngineHost.Drawn);
		// StartTests.Logged captures the console, where the OpenURL call is written when Go is
		// clicked.
		Assert.Contains("OpenURL: http://www.game-info.example/download/quintet-desktop", StartTests.Logged(() => StartTests.Step("Go", 2)));
	}

	[Fact]
	public void AServiceThatCannotBeReachedIsReported () {
		StartTests.Boot();
		string address = ctgGameService.serviceHost;
		ctgGameService.serviceHost = "127.0.0.1:1";
		try {
			EngineHost.Frame(200);
		}
		finally {
			ctgGameService.serviceHost = address;
		}
		Assert.Contains(EngineHost.Drawn, line => line.StartsWith("Label: Error connecting to Quintet server."));
	}
}

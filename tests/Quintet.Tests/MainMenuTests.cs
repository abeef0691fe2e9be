/*
 * Drives the main menu from a fresh boot, the way a player would. It clicks controls by their text
 * through StartTests.Step, advances frames through EngineHost, and reads the menu's state back
 * from the GUI lines drawn in the last frame (EngineHost.Drawn) and from Photon and PlayerPrefs.
 * Play.Restart followed by 200 frames stands in for the next start of the program, which lets the
 * tests check what a choice leaves behind for that start.
 */
using ExitGames.Client.Photon;
using UnityEngine;
using Xunit;

// The main menu's parts, from the program's start: accounts, network setup, joining a ship, the scenario lists and teams.
public class MainMenuTests {

	/// <summary>
	/// Looked up on each call, not kept, so it returns whatever service the scene holds at that
	/// moment.
	/// </summary>
	static ctgGameService Service () {
		return ctgGameService.GetSceneGameService();
	}

	[Fact]
	public void ARememberedSignInIsBackAtTheNextStartUntilLoggedOut () {
		// The argument is true here; the rest of the test counts on that login being found again
		// after the restart.
		string name = WebServiceTests.SignUp(true);

		Play.Restart();
		EngineHost.Frame(200);
		Assert.True(Service().IsLoggedIn());
		// Matched with StartsWith, since the label may carry more text after the name.
		Assert.Contains(EngineHost.Drawn, line => line.StartsWith("Label: Logged in as: " + name));

		WebServiceTests.LogOut();
		Play.Restart();
		EngineHost.Frame(200);
		Assert.False(Service().IsLoggedIn());
		Assert.Contains("Label: Logged in as: Waiting for login...", EngineHost.Drawn);
	}

	// Offline, the game plays in a room of its own, on no server; the setting holds at the next start.
	[Fact]
	public void NetworkSetupGoesOfflineThenBackToAnotherServer () {
		StartTests.Boot();
		EngineHost.Frame(200);
		// Added before going offline. The offline list below must still be empty, and after going
		// back online the same ship must show.
		Play.AddShipOfAnotherPlayer("USS Alpha", "Ship-Duet", "defense", string.Empty);
		StartTests.Step("Network Setup", 30);
		StartTests.Step("btnNetworkSetupOffline", 30);
		StartTests.Step("OK", 30);
		Assert.Contains("Label: Network Status: Offline Mode!", EngineHost.Drawn);
		StartTests.Step("Play Offline", 30);
		Assert.Contains("Label: There are no ships to join right now.", EngineHost.Drawn);
		EngineHost.Type("txtShipName", "USS Test");
		EngineHost.Frame(30);
		// Two "Next >" clicks and an "OK" carry the named ship through the setup pages to the
		// launch.
		foreach (string click in new string[] { "Next >", "Next >", "OK" }) {
			StartTests.Step(click, 30);
		}
		StartTests.Step("Launch!", 300);
		Assert.NotNull(GameObject.FindWithTag("LocalPlayer"));
		Assert.True(PhotonNetwork.offlineMode);
		Assert.Equal(0, PhotonNetwork.countOfPlayers);

		Play.Restart();
		EngineHost.Frame(200);
		// After the restart, the menu offers "Play Offline", which shows that the offline choice
		// was kept.
		Assert.Contains("Button: Play Offline", EngineHost.Drawn);
		StartTests.Step("Network Setup", 30);
		StartTests.Step("btnNetworkSetupInternet", 30);
		StartTests.Step("EU", 30);
		StartTests.Step("OK", 30);
		StartTests.Step("Play as Guest", 200);

		Assert.Contains("Label: Network Status: Connected to Server! (EU)", EngineHost.Drawn);
		Assert.Contains("Label: USS Alpha", EngineHost.Drawn);
		// the chat polls every 5 s, the user list redraws every 3 s: the player is under the EU server
		EngineHost.Frame(310 + 180);
		// The EU label is followed by one drawn line that holds its whole user list, with each
		// name indented two spaces and the player's own marked "(you)".
		int eu = EngineHost.Drawn.FindIndex(line => line.StartsWith("Label: EU Server: "));
		Assert.Contains("  " + Service().userName + " (you)\n", EngineHost.Drawn[eu + 1]);
		Assert.Equal(CloudRegionCode.eu, PhotonNetwork.PhotonServerSettings.PreferredRegion);
		// The network choice is stored as the enum's int value under "networkSystem".
		Assert.Equal((int)ctgNetworkController.NetworkSystem.Internet, PlayerPrefs.GetInt("networkSystem"));
	}

	[Fact]
	public void AShipFromTheListIsJoinedAtItsStationWithItsPassword () {
		StartTests.Boot();
		EngineHost.Frame(200);
		Play.AddShipOfAnotherPlayer("USS Alpha", "Ship-Duet", "defense", string.Empty);
		// A ship with a password is listed with " (password)" after its name.
		Play.AddShipOfAnotherPlayer("USS Bravo", "Ship-Trio", "defense", "sesame");
		StartTests.Step("Play as Guest", 200);
		Assert.Contains("Label: USS Alpha", EngineHost.Drawn);
		Assert.Contains("Label: USS Bravo (password)", EngineHost.Drawn);

		StartTests.Step("Science", 30);
		EngineHost.Type("txtTempPassword", "nope");
		// Two frames let the text field take the typed password before "Join" reads it.
		EngineHost.Frame(2);
		StartTests.Step("Join", 30);
		Assert.Contains("Label: Wrong password", EngineHost.Drawn);
		Assert.Null(PhotonNetwork.room);

		EngineHost.Type("txtTempPassword", "sesame");
		EngineHost.Frame(2);
		StartTests.Step("Join", 60);
		// The room name is "sg_", the ship's name, "_" and the scenario key, for example "sg_USS
		// Bravo_defense".
		Assert.Equal("sg_USS Bravo_defense", PhotonNetwork.room.name);
		ctgGlobalVariables global = ctgGlobalVariables.GetSceneGlobalVariables();
		Assert.Equal("USS Bravo", global.Get("teamName"));
		Assert.Equal("science", global.Get("consoleName"));
	}

	[Fact]
	public void EachScenarioTypeButtonListsItsScenarios () {
		StartTests.ToScenarioTypes();
		// Each row holds a scenario-type button's text and one scenario that the button must list.
		string[,] lists = {
			{ "Getting Started", "Tutorial" },
			{ "Cooperative", "Station Defense" },
			{ "PVP / Team", "Team - Deathmatch" },
			{ "Open World / MMO", "Open Space" },
			{ "Playlists", "First Flight: Tutorial, Target Practice" },
			{ "Created By Other Players", "* Asteroid Patrol" }
		};
		for (int i = 0; i < lists.GetLength(0); i++) {
			StartTests.Step(lists[i, 0], 30);
			// the selected one is a label, the others buttons
			Assert.Contains(EngineHost.Drawn, line => line == "Button: " + lists[i, 1] || line == "Label: " + lists[i, 1]);
		}

		// a guest has made none of the served scenarios
		StartTests.Step("Your Scenarios", 30);
		// Both names are served scenarios, and neither may show for a guest.
		Assert.DoesNotContain("Button: * Asteroid Patrol", EngineHost.Drawn);
		Assert.DoesNotContain("Button: Red versus Blue", EngineHost.Drawn);
	}

	[Fact]
	public void APvpTeamChoiceReachesTheRoomProperties () {
		StartTests.ToScenarioTypes();
		StartTests.Step("PVP / Team", 30);
		StartTests.Step("Team - Deathmatch", 30);
		StartTests.Step("Next >", 30);
		StartTests.Step("OK", 30);
		// The Blue team's button; the room's team list is then expected to give the ship faction
		// 1.
		StartTests.Step("Blue - 0", 30);
		StartTests.Step("Launch!", 60);

		// The "teamList" room property is a string, and FindTeam looks up the entry for the ship
		// named "USS Test" in it.
		ctgTeam team = ctgTeam.FindTeam((string)PhotonNetwork.room.customProperties["teamList"], "USS Test");
		Assert.Equal(1, team.faction);
		Assert.True(team.pvp);
	}
}

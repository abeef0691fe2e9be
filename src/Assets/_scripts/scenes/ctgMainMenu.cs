/*
 * Draws parts of the main menu's immediate-mode GUI: the footer, the scenario-type browser in a
 * narrow layout (group list plus scrolling list) and a wide layout (category columns plus detail
 * panel), and the ship-type picker. It also holds name checks against reserved words and against
 * ships already listed in network rooms. Each draw method runs once per OnGUI pass and writes
 * shared selection fields such as gameSelected, teamList, selectedShipCount, foundSelected,
 * currentGameTypeGroup and shipTypeSelected. Later passes and other scene code read these fields,
 * so the order in which these methods run within one pass affects what is drawn. Clicking a row
 * calls SelectScenario, and DrawGameTypeNextBack then moves on to ship selection.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


public partial class ctgMainMenu : ctgScene {

	/// <summary>
	/// Draws a one-row bar at the bottom of the screen, with the version on the left and the
	/// network status on the right.
	/// </summary>
	private void DrawFooter() {

		float footerHeight = 50.0f * yScale;
		// The width is twice the 1024 reference width, scaled, then capped at the screen width.
		// For example, xScale 0.75 gives 1536; on a 1280-pixel screen it is capped to 1280, so the
		// area starts at x = 0.
		float footerWidth = 1024.0f * 2 * xScale;
		if (footerWidth > Screen.width) {

			footerWidth = Screen.width;

		}

		GUILayout.BeginArea(new Rect(Screen.width / 2 - footerWidth / 2, Screen.height - footerHeight, footerWidth, footerHeight));
		{
			GUILayout.BeginHorizontal();
			{
				GUILayout.Space(40 * xScale);

				string footerText = "<color=#666666>Your Version:</color> " + ctgVersion.thisVersion;

				// The latest-version notice appears only when a remote version string has arrived
				// (it is non-empty) and differs from the running build.
				if (version.version != string.Empty && version.version != ctgVersion.thisVersion) {

					footerText += "<color=#666666> - Latest:</color> <color=#ff0000>" + version.version + "</color>";

				}

				ctgUIHelper.GUILayoutLabel(footerText, ctgUIHelper.smallText);



				GUILayout.FlexibleSpace();

				// Offline mode is checked before the error code, so offline always shows "Offline
				// Mode!" whatever the status code says. An error status shows statusString in red;
				// any other status shows it uncoloured.
				if (ctgNet.networkSystem == ctgNetworkController.NetworkSystem.Offline) {

					ctgUIHelper.GUILayoutLabel("<color=#666666>Network Status:</color> <color=#ff0000>Offline Mode!</color>", ctgUIHelper.smallText);

				} else if (ctgNet.statusCode == ctgNetworkController.StatusCode.Error) {

					ctgUIHelper.GUILayoutLabel("<color=#666666>Network Status:</color> <color=#ff0000>" + ctgNet.statusString + "</color>", ctgUIHelper.smallText);

				} else {

					ctgUIHelper.GUILayoutLabel("<color=#666666>Network Status:</color> " + ctgNet.statusString, ctgUIHelper.smallText);

				}

				GUILayout.Space(40 * xScale);
			}
			GUILayout.EndHorizontal();

		}
		GUILayout.EndArea();


	}





	/// <summary>
	/// Returns true when any overlay is open: options, credits, network settings, login, signup,
	/// help or a chat popup. It returns false only when none of them is drawn.
	/// </summary>
	private bool Overlay() {

		if (options.drawOptions) {

			return true;

		}

		if (drawingCredits) {

			return true;

		}

		if (drawingNetworkSettings) {

			return true;

		}

		if (drawingLogin) {

			return true;

		}

		if (drawingSignup) {

			return true;

		}

		if (drawingHelp) {

			return true;

		}

		if (chat.displayPopup) {

			return true;

		}

		return false;

	}

	/// <summary>
	/// Compares the lower-cased name against a fixed list of reserved words, so the check ignores
	/// case. It returns true when the name may not be used.
	/// </summary>
	private bool ShipNameUnavailable(string shipName) {

		if (shipName.ToLower() == "base") {

			return true;
		}

		if (shipName.ToLower() == "basebig") {

			return true;
		}

		if (shipName.ToLower() == "ball") {

			return true;
		}

		if (shipName.ToLower() == "hedronbase") {

			return true;
		}


		if (shipName.ToLower() == "flag") {

			return true;
		}

		if (shipName.ToLower() == "flagadvanced") {

			return true;
		}

		if (shipName.ToLower() == "ball") {

			return true;
		}

		if (shipName.ToLower() == "precious") {

			return true;
		}



		if (shipName.ToLower() == "ring") {

			return true;
		}


		if (shipName.ToLower() == "collectible") {

			return true;
		}

		if (shipName.ToLower() == "dodecahedron") {

			return true;
		}

		if (shipName.ToLower() == "polyhedron") {

			return true;
		}


		if (shipName.ToLower() == "white") {

			return true;
		}

		if (shipName.ToLower() == "ship") {

			return true;
		}

		if (shipName.ToLower() == "red") {

			return true;
		}

		if (shipName.ToLower() == "yellow") {

			return true;
		}

		if (shipName.ToLower() == "green") {

			return true;
		}

		if (shipName.ToLower() == "blue") {

			return true;
		}

		if (shipName.ToLower() == "drone") {

			return true;
		}

		if (shipName.ToLower() == "fighter") {

			return true;
		}

		if (shipName.ToLower() == "cruiser") {

			return true;
		}

		if (shipName.ToLower() == "destroyer") {

			return true;
		}

		if (shipName.ToLower() == "battleship") {

			return true;
		}

		if (shipName.ToLower() == "sentry") {

			return true;
		}

		if (shipName.ToLower() == "mothership") {

			return true;
		}

		if (shipName.ToLower() == "pod") {

			return true;
		}

		if (shipName.ToLower() == "transport") {

			return true;
		}

		if (shipName.ToLower() == "transport-ship") {

			return true;
		}

		if (shipName.ToLower() == "transport-1") {

			return true;
		}

		if (shipName.ToLower() == "space station") {

			return true;
		}

		if (shipName.ToLower() == "science station") {

			return true;
		}

		if (shipName.ToLower() == "aeon") {

			return true;
		}

		if (shipName.ToLower() == "astraea") {

			return true;
		}

		if (shipName.ToLower() == "outpost") {

			return true;
		}

		if (shipName.ToLower() == "nebula") {

			return true;
		}

		if (shipName.ToLower() == "artifact") {

			return true;
		}

		if (shipName.ToLower() == "gate") {

			return true;
		}

		if (shipName.ToLower() == "warp gate") {

			return true;
		}

		if (shipName.ToLower() == "cosmic gate") {

			return true;
		}

		if (shipName.ToLower() == "ancient gate") {

			return true;
		}


		// These last four names are reserved for one account each. They are refused unless
		// gs.userName, compared without case, equals the matching account name.
		if (shipName.ToLower() == "uss second prize" && gs.userName.ToLower() != "pilotone") {

			return true;
		}

		if (shipName.ToLower() == "pilotone" && gs.userName.ToLower() != "pilotone") {

			return true;
		}

		if (shipName.ToLower() == "prometheus" && gs.userName.ToLower() != "pilottwo") {

			return true;
		}

		if (shipName.ToLower() == "fhs foe hammer" && gs.userName.ToLower() != "pilotthree") {

			return true;
		}

		return false;


	}

	/// <summary>
	/// Reports whether another ship already uses this name in any room in roomList. It always
	/// returns false when disconnected or when the name is empty, so offline play never sees a
	/// clash.
	/// </summary>
	private bool ShipNameInUse(string shipName) {

		if (!ctgNetworkController.IsConnected()) {

			return false;

		}

		if (shipName == string.Empty) {

			return false;

		}

		foreach (RoomInfo gameRoom in roomList) {

			// Each room stores its teams as a serialised "teamList" room property.
			// ctgTeam.FindTeam searches it for a team with this ship name, and the first match
			// ends the scan.
			string roomTeamList = ctgNetProp.GetRoomProperty(gameRoom, "teamList");

			ctgTeam existingTeam = ctgTeam.FindTeam(roomTeamList, shipName);

			if (existingTeam != null) {

				return true;

			}


		}


		return false;


	}

	/// <summary>
	/// Despite its name, this only rejects crew station and broadcast words such as "captain",
	/// "helm" and "all", compared without case. It never looks up other players, and when
	/// disconnected it returns false even for these words.
	/// </summary>
	private bool NameInUse(string playerName) {

		if (!ctgNetworkController.IsConnected()) {

			return false;

		}

		if (playerName == string.Empty) {

			return false;

		}


		string nameStr = playerName.ToLower();

		if (nameStr == "captain") {

			return true;

		}

		if (nameStr == "helm") {

			return true;

		}

		if (nameStr == "tactical") {

			return true;

		}

		if (nameStr == "engineering") {

			return true;

		}

		if (nameStr == "science") {

			return true;

		}

		if (nameStr == "viewscreen") {

			return true;

		}

		if (nameStr == "backviewscreen") {

			return true;

		}

		if (nameStr == "all") {

			return true;

		}




		return false;


	}

	/// <summary>
	/// Looks up a config by resource name in the global config table, returning null when the key
	/// is absent instead of throwing.
	/// </summary>
	private ctgConfig GetConfig(string resourceName) {

		if (!ctgGlobal.configList.ContainsKey(resourceName)) {

			return null;

		}

		ctgConfig config = ctgGlobal.configList[resourceName];
		return config;
	}









	/// <summary>
	/// Narrow layout: a fixed-width left column of group selectors with Next/Back beneath it, and a
	/// right column holding a scroll view of the scenarios in the current group.
	/// </summary>
	private void DrawGameTypeList(Rect containerRect) {

		GUI.color = Color.white;

		int listWidth = (int)(460*xScale);
		int columnSpacing = (int)(40 * xScale);


		GUILayout.BeginHorizontal();
		{

			GUILayout.FlexibleSpace();


			GUILayout.BeginVertical(GUILayout.Width(listWidth));



			DrawHeader("Scenario Type");

			GUILayout.Space(18 * yScale);

			DrawGameTypeGroupSelector("beginners", "Getting Started", "Scenerios for beginners");
			DrawGameTypeGroupSelector("coop", "Cooperative", "Players work together");
			DrawGameTypeGroupSelector("pvp", "PVP / Team", "Players verses other Players");
			DrawGameTypeGroupSelector("open", "Open World / MMO", "Explore and Conquer");

			DrawGameTypeGroupSelector("playlist", "Playlists", "Collections of scenarios");
			DrawGameTypeGroupSelector("others", "Created By Other Players", "Made by others");
			DrawGameTypeGroupSelector("yours", "Your Scenarios", "Built by you");
			DrawGameTypeGroupSelector("gmcustom", "GM Scenerios", "Built by your GM");

			GUILayout.Space(40 * yScale);
			DrawGameTypeNextBack(containerRect);

			GUILayout.EndVertical();


			GUILayout.Space(columnSpacing);

			// The right column takes whatever the container width leaves after the left column and
			// the gap. For example, with xScale 1 and a 1400-wide container, 1400 - (460 + 40) =
			// 900.
			int rightSideWidth = (int)(containerRect.width - (listWidth + columnSpacing));
			GUILayout.BeginVertical(GUILayout.Width(rightSideWidth));



			DrawHeader("Choose a Scenario");

			GUILayout.Space(18 * yScale);



			totalRowsDisplayed = 0;

			// The scroll view height leaves 160 scaled units for the header and spacing.
			// rowsThatFit assumes about 170 units per row; for example, a 900-high container at
			// yScale 1 gives 740 / 170 = 4 rows after integer truncation.
			scrollViewHeight = containerRect.height - (160.0f * yScale);

			rowsThatFit = (int)(scrollViewHeight / (170.0f * yScale));

			// When isOuya is set, the view is made another 100 units shorter and the row count is
			// fixed at 5 instead of being computed.
			if (ctgGlobal.isOuya) {


				scrollViewHeight -= (100.0f * yScale);
				rowsThatFit = 5;

			}




			// Passing GUIStyle.none for both scrollbar styles hides the bars. The scroll offset is
			// kept in scenarioListScrollBar.listScroll so it survives between GUI passes, and the
			// view is 60 units narrower than its column.
			scenarioListScrollBar.listScroll = GUILayout.BeginScrollView(scenarioListScrollBar.listScroll, false, false, GUIStyle.none, GUIStyle.none, GUILayout.Width(rightSideWidth - (60.0f * xScale)), GUILayout.Height(scrollViewHeight));
			{
				DrawGameTypeGroup();
			}
			GUILayout.EndScrollView();



			GUILayout.EndVertical();


			GUILayout.FlexibleSpace();


		}
		GUILayout.EndHorizontal();





	}

	/// <summary>
	/// Draws the Next and Back buttons. Next validates the selected scenario and moves on to ship
	/// picking; Back returns to the main screen.
	/// </summary>
	private void DrawGameTypeNextBack(Rect containerRect) {

		// Naming the next control lets the gamepad A button act as Next, but only when the current
		// entry in btnShipTypeListCurrent is this control name.
		string controlName = "btnChooseShip0";

		GUI.SetNextControlName(controlName);

		bool aButtonPressed = false;

		if (btnShipTypeListCurrent[shipTypeListIndex] == controlName && joystick.AButtonPressed()) {

			aButtonPressed = true;

		}


		// With nothing selected, Next is drawn at 30% opacity and its click result is ignored, so
		// it looks disabled but takes up the same space.
		if (currentSelectedGameType == null) {

			GUI.color = new Color(1, 1, 1, 0.3f);

			ctgUIHelper.GreenButton("Next >", ctgUIHelper.wideButtonOff, true, containerRect);


			GUI.color = Color.white;

		} else {
			if (ctgUIHelper.GreenButton("Next >", ctgUIHelper.wideButtonOff, true, containerRect) || aButtonPressed) {


				PlayButtonSelect();


				// Clearing selectedFaction means every new scenario choice starts with no faction
				// picked.
				selectedFaction = -1;

				// The upgrade requirement is checked before the account requirement, so a guest on
				// a scenario that needs both sees only the upgrade prompt. Either prompt stops the
				// move to ship picking.
				if (currentSelectedGameType.requiresUpgrade && !ctgGlobal.IsUpgraded()) {

					showNeedsUpgrade = true;

				} else if (currentSelectedGameType.requiresAccount && gs.isGuest) {

					showNeedsAccount = true;

				} else {


					// Player-made scenarios (category "custom", built in DrawGameTypeCustom) have
					// their full details requested from the game service before moving on.
					if (currentSelectedGameType.category == "custom") {

						gs.RequestCustomScenarioDetails(currentSelectedGameType.id);

					}

					if (currentSelectedGameType.map != null) {

						// For maps that use a web API, the previous login result is cleared first
						// and the saved login name is loaded from PlayerPrefs under the scenario
						// id plus "_txtLogin". The password is always blanked before WebAPIQLogin
						// is called with the ship name and the "captain" role.
						if (currentSelectedGameType.map.useWebAPI) {

							gs.webAPILoginSuccessful = false;

							txtLogin = PlayerPrefs.GetString(currentSelectedGameType.id + "_txtLogin");
							txtPassword = string.Empty;

							gs.WebAPIQLogin(shipName, "captain");
							
						}

					}




					// The screen changes to ship picking only when no extra login form is being
					// drawn; otherwise the menu stays here.
					if (!drawingExtraLogin) {

						SwitchToPickShip();

					}


				}



			}
		}

		

		GUI.color = Color.white;

		GUILayout.Space(24 * yScale);

		GUI.SetNextControlName("btnBack");

		// A click on Back or a gamepad B press both lead back to the main screen and hide all
		// sampler previews.
		if (ctgUIHelper.RedSmallButtonOff("< Back", false) || joystick.BButtonPressed()) {

			PlayButtonSelect();

			menuState = MenuState.MainScreen;
			HideAllSampler();

		}


	}

	/// <summary>
	/// Sends the current group id to the matching list drawer; an unknown group id draws nothing.
	/// "yours" and "others" read the downloaded custom scenario list, and the rest filter scenario
	/// definitions by category.
	/// </summary>
	private void DrawGameTypeGroup() {


		if (currentGameTypeGroup == "beginners") {

			DrawGameTypeGroupByCategory("beginners");

		} else if (currentGameTypeGroup == "coop") {

			DrawGameTypeGroupByCategory("coop");

		} else if (currentGameTypeGroup == "pvp") {

			DrawGameTypeGroupByCategory("pvp");

		} else if (currentGameTypeGroup == "open") {

			DrawGameTypeGroupByCategory("open");

			// The open-world group also checks the web API login state after drawing its rows,
			// once per GUI pass.
			CheckWebAPILogin();

		} else if (currentGameTypeGroup == "yours") {


			DrawGameTypeCustom("yours");

		} else if (currentGameTypeGroup == "others") {

			DrawGameTypeCustom("others");

		} else if (currentGameTypeGroup == "gmcustom") {

			DrawGameTypeGroupByCategory("gmcustom");

		} else if (currentGameTypeGroup == "playlist") {


			DrawGameTypeGroupByCategory("playlist");

		}

	}

	/// <summary>
	/// Draws one short-mode row for each scenario whose category matches, and counts the rows drawn
	/// in totalRowsDisplayed.
	/// </summary>
	private void DrawGameTypeGroupByCategory(string category) {

		totalRowsDisplayed = 0;

		ctgGameType[] gameTypes = ctgGlobal.gameTypes;


		// GM scenarios come from the game service's customList instead of the global table. The
		// category filter below still applies, so only entries whose category is "gmcustom"
		// appear.
		if (category == "gmcustom") {

			gameTypes = gs.customList.ToArray();

		}


		foreach (ctgGameType gameType in gameTypes) {

			if (gameType.category != category) {

				continue;

			}

			totalRowsDisplayed++;

			DrawGameType(gameType, true);

		}
	}

	/// <summary>
	/// Lists scenarios from the downloaded custom list. "yours" keeps only those created by the
	/// current user and "others" keeps only those created by someone else, both compared without
	/// case.
	/// </summary>
	private void DrawGameTypeCustom(string which) {

		int columnSpacing = (int)(8*yScale);

		// These styles are copies, so changing their text colours does not affect the shared
		// textButton style.
		GUIStyle btn = new GUIStyle(ctgUIHelper.textButton);

		btn.normal.textColor = new Color(0.6f, 0.6f, 0.6f, 1);
		
		GUIStyle highlight = new GUIStyle(ctgUIHelper.textButton);
		highlight.normal.textColor = new Color(1, 1, 0, 1);

		// When isOuya is set, hover and active colours are made equal to normal so there is no
		// pointer highlight on a gamepad-driven screen.
		if (ctgGlobal.isOuya) {

			btn = new GUIStyle(ctgUIHelper.textButton);
			btn.hover.textColor = btn.normal.textColor;
			btn.active.textColor = btn.normal.textColor;

		}




		// An empty or not-yet-received list is treated as still loading, so a server that returns
		// zero scenarios keeps showing the loading label.
		bool maybeLoading = true;

		if (which == "gmcustom") {

			maybeLoading = false;

		} else if (gs.customScenarios == null) {

			maybeLoading = true;

		} else if (gs.customScenarios.Count <= 0) {

			maybeLoading = true;

		} else {

			maybeLoading = false;

		}








		if (maybeLoading) {

			ctgUIHelper.GUILayoutLabel("Loading scenario list...", ctgUIHelper.normalHeading);


		} else {

			totalRowsDisplayed = 0;

			bool didHR = false;

			List<object> customScenarios = gs.customScenarios;

			for (int z = 0; z < customScenarios.Count; z++) {

				// Each entry is a parsed JSON object. Missing fields are read through the
				// ctgGameType helpers, and createdBy is lower-cased below, so entries are expected
				// to carry a "createdby" value.
				Dictionary<string, object> customItem = ctgGlobalVariables.GetDictionaryFromJsonObject(customScenarios[z]);

				string id = ctgGameType.GetString(customItem, "id");
				string name = ctgGameType.GetString(customItem, "name");
				string description = ctgGameType.GetString(customItem, "description");
				string createdBy = ctgGameType.GetString(customItem, "createdby");
				int teamSetup = ctgGameType.GetInt(customItem, "teamSetup");
				int featured = ctgGameType.GetInt(customItem, "featured");

				if (which == "yours") {
					if (createdBy.ToLower() != gs.userName.ToLower()) {

						continue;

					}
				} else {
					if (which == "others" && createdBy.ToLower() == gs.userName.ToLower()) {

						continue;

					}


				}

				if (which == "others" && featured == 0 && !didHR) {

					if (totalRowsDisplayed > 0) {

						didHR = true;

					}

				}

				totalRowsDisplayed++;

				string strFeatured = string.Empty;

				// Featured entries in the "others" list get a "* " prefix on their title.
				if (which == "others" && featured > 0) {

					strFeatured = "* ";
				}

				// The selected row is drawn as a green label. Because custom scenarios have no
				// room data here, the team list and ship count are reset on every pass.
				if (id == gameSelected) {

					ctgUIHelper.GUILayoutLabel("<color=" + ctgUIHelper.colorGreenHex + ">" + strFeatured + name + "</color>", ctgUIHelper.normalText);

					teamList = string.Empty;
					selectedShipCount = 0;

				} else {

					GUIStyle thisStyle = btn;

					if (ctgUIHelper.GUILayoutButton(strFeatured + name, thisStyle)) {
						selectedShipCount = 0;

						foundSelected = true;

						// A custom scenario becomes a ctgGameType with category "custom" built
						// from the JSON fields. ParseCustomTeamSetup expands the numeric
						// teamSetup, and the "custom" category makes Next request full details
						// later.
						ctgGameType thisGameType = new ctgGameType();

						thisGameType.category = "custom";
						thisGameType.id = id;
						thisGameType.gameName = name;
						thisGameType.gameDescription = description;
						thisGameType.teamSetup = teamSetup;
						thisGameType.ParseCustomTeamSetup();

						SelectScenario(thisGameType);

					}
				}

				ctgUIHelper.GUILayoutLabel("<color=#666666>" + description + "</color>", ctgUIHelper.smallText);

				GUILayout.Space(columnSpacing);

				ctgUIHelper.GUILayoutLabel("Created by: <color=" + ctgUIHelper.colorBlueHex + ">" + createdBy + "</color>", ctgUIHelper.smallText);

				GUILayout.Space(40 * yScale);
			}

		}

		

	}

	/// <summary>
	/// Draws one group entry in the left column: a green label if it is the current group,
	/// otherwise a button that switches to it.
	/// </summary>
	private void DrawGameTypeGroupSelector(string groupid, string groupname, string description) {

		// The GM group is hidden completely while the game service's customList is null or empty.
		if (groupid == "gmcustom") {

			if (gs.customList == null) {

				return;
			}

			if (gs.customList.Count <= 0) {

				return;
			}

		}

		GUIStyle btnGrp = ctgUIHelper.textButton;
		btnGrp.normal.textColor = new Color(0.6f, 0.6f, 0.6f, 1);

		if (ctgGlobal.isOuya) {

			btnGrp = new GUIStyle(ctgUIHelper.textButton);
			btnGrp.hover.textColor = btnGrp.normal.textColor;
			btnGrp.active.textColor = btnGrp.normal.textColor;

		}



		if (currentGameTypeGroup == groupid) {

			GUI.color = ctgUIHelper.colorGreen;

			ctgUIHelper.GUILayoutLabel(groupname, ctgUIHelper.normalText);


			GUI.color = Color.white;


		} else {

				if (ctgUIHelper.GUILayoutButton(groupname, btnGrp)) {

					PlayButtonPress();

					currentGameTypeGroup = groupid;

					// Switching to either player-made group asks the game service for the scenario
					// list. Until it arrives, DrawGameTypeCustom shows the loading label.
					if (groupid == "yours" || groupid == "others") {

						gs.RequestCustomScenarioList();

				}

			}
		}

		GUILayout.Space(20 * yScale);

	}

	/// <summary>
	/// Wide layout: four fixed-width category columns across the top, then a thin divider, the
	/// selected scenario in full detail and Next/Back below.
	/// </summary>
	private void DrawGameTypeListWide(Rect containerRect) {

		GUI.color = Color.white;

		int columnWidth = (int)(460*xScale);
		int columnSpacing = (int)(40 * xScale);

		GUILayout.BeginHorizontal();
		{

			GUILayout.FlexibleSpace();


			GUILayout.BeginVertical(GUILayout.Width(columnWidth));

			DrawHeader("Getting Started");
			DrawGameTypeCategory("beginners");

			GUILayout.EndVertical();

			GUILayout.Space(columnSpacing);

			GUILayout.BeginVertical(GUILayout.Width(columnWidth));

			DrawHeader("Cooperative");
			DrawGameTypeCategory("coop");

			GUILayout.EndVertical();

			GUILayout.Space(columnSpacing);


			GUILayout.BeginVertical(GUILayout.Width(columnWidth));

			DrawHeader("PVP/Team");
			// The PVP column also lists "team" scenarios under the same header, and the open-world
			// column also lists "3rdparty" ones.
			DrawGameTypeCategory("pvp");

			DrawGameTypeCategory("team");

			GUILayout.EndVertical();

			GUILayout.Space(columnSpacing);



			GUILayout.BeginVertical(GUILayout.Width(columnWidth));

			DrawHeader("Open World / MMO");
			DrawGameTypeCategory("open");

			DrawGameTypeCategory("3rdparty");


			GUILayout.Space(columnSpacing);

			GUILayout.EndVertical();

			GUILayout.FlexibleSpace();


		}
		GUILayout.EndHorizontal();


			GUILayout.BeginVertical();
			{

				GUILayout.Space(20 * xScale);

				GUILayout.BeginHorizontal();
				{
				GUILayout.BeginVertical();
				{

					// A label with a fixed height of 2 scaled units and a blue background texture,
					// drawn at half opacity, serves as a horizontal rule.
					GUIStyle cssbar = new GUIStyle(ctgUIHelper.mediumHeading);
					cssbar.fixedHeight = 2.0f * yScale;

					cssbar.normal.background = ctgUIHelper.blueTex;

					GUI.color = new Color(1, 1, 1, 0.5f);
					ctgUIHelper.GUILayoutLabel(" ", cssbar);

					GUI.color = Color.white;


				GUILayout.Space(20 * yScale);

				// Full mode (shortMode false) shows the heading, description, success text, team
				// setup and current ships of the selected scenario.
				if (currentSelectedGameType != null) {
					DrawGameType(currentSelectedGameType, false);
				}
				}
				GUILayout.EndVertical();

				}
				GUILayout.EndHorizontal();


				GUILayout.Space(40 * yScale);
				DrawGameTypeNextBack(containerRect);



			}
			GUILayout.EndVertical();


	}


	/// <summary>
	/// Draws the compact button list for one category in the wide layout, appending each scenario's
	/// current player count from the room list.
	/// </summary>
	private void DrawGameTypeCategory(string category) {

		GUIStyle btn = ctgUIHelper.textButton;
		btn.normal.textColor = new Color(0.6f, 0.6f, 0.6f, 1);

		if (ctgGlobal.isOuya) {

			btn = new GUIStyle(ctgUIHelper.textButton);
			btn.hover.textColor = btn.normal.textColor;
			btn.active.textColor = btn.normal.textColor;

		}






		GUILayout.Space(10 * yScale);

		foreach (ctgGameType gameType in ctgGlobal.gameTypes) {

			if (category != gameType.category) {

				continue;
			}


			int playerCount = 0;

			gameTotalRowsDisplayed++;




			// GetRoomInfo returns the matching room's serialised team list and sets playerCount
			// through its out parameter. A count of 3, for example, turns a label into "Name (3)".
			string curTeamList = GetRoomInfo(gameType, roomList, out playerCount);



			string btnText = ctgUIHelper.LanguageFilter(gameType.gameName);

			if (playerCount > 0) {

				btnText += " (" + playerCount + ")";

			}

			// While a scenario is selected, its row rewrites teamList and selectedShipCount on
			// every pass, so they follow live room changes.
			if (gameType.id == gameSelected) {

				ctgUIHelper.GUILayoutLabel("<color=" + ctgUIHelper.colorGreenHex + ">" + ctgUIHelper.LanguageFilter(btnText) + "</color>", ctgUIHelper.normalText);

				teamList = curTeamList;
				selectedShipCount = playerCount;

			} else {

				if (ctgUIHelper.GUILayoutButton(btnText, btn)) {

					selectedShipCount = playerCount;

					foundSelected = true;

					SelectScenario(gameType);

				}
			}

			GUILayout.Space(10 * yScale);

		}



	}


	/// <summary>
	/// Builds the display text for one scenario and draws it either as a selectable row with a
	/// short summary (shortMode) or as the full detail panel.
	/// </summary>
	private void DrawGameType(ctgGameType gameType, bool shortMode) {

		GUIStyle btn = ctgUIHelper.textButton;
		btn.normal.textColor = new Color(0.6f, 0.6f, 0.6f, 1);

		if (ctgGlobal.isOuya) {

			btn = new GUIStyle(ctgUIHelper.textButton);
			btn.hover.textColor = btn.normal.textColor;
			btn.active.textColor = btn.normal.textColor;

		}



		int columnSpacing = (int)(8*yScale);

		string btnText = ctgUIHelper.LanguageFilter(gameType.gameName);

		// Scenarios with an idlist (ids separated by "|") show the names of the games they
		// contain. Ids that do not resolve are skipped, names have any "Team - " prefix removed,
		// and the final joiner is " and " when the last id resolves. For example, A|B|C becomes
		// "Title: A, B and C".
		if (gameType.idlist != string.Empty) {


			string strIdList = string.Empty;

			string[] listOfIds = gameType.idlist.Split('|');

			for (int c = 0; c < listOfIds.Length; c++) {

				string id = listOfIds[c];

				ctgGameType thisGame = ctgGlobal.GetGameType(id);

				if (thisGame != null) {



					if (strIdList != string.Empty) {

						if (c == listOfIds.Length - 1) {

							strIdList += " and ";

						} else {

							strIdList += ", ";


						}

					}

					strIdList += ctgUIHelper.LanguageFilter(thisGame.gameName.Replace("Team - ", string.Empty).Trim());
					



				}



			}




			btnText += ": " + strIdList;

			// Titles over 40 characters are shortened by dropping a fixed set of words and turning
			// " and" into a comma.
			if (btnText.Length > 40) {

				btnText = btnText.Replace(" Attack", string.Empty)
					.Replace(" of Nine", string.Empty)
					.Replace(" Defense", string.Empty)
					.Replace(" Escort", string.Empty)
					.Replace("When ", string.Empty)
					.Replace("The Narucki Run", "Narucki")
					.Replace(" and", ",");
			}

		}

		string description = gameType.gameDescription;

		// An empty full description falls back to the short one. Newlines are flattened to spaces
		// so each description stays on one line.
		if (description == string.Empty) {
			description = gameType.shortDescription;
		}




		description = ctgUIHelper.LanguageFilter(description);
		description = description.Replace("\n", " ");


		string sucessHeading = ctgUIHelper.LanguageFilter("Success");


		string successDescription = ctgUIHelper.LanguageFilter(gameType.successDescription.Replace("\n", " "));



		int playerCount = 0;

		string curTeamList = GetRoomInfo(gameType, roomList, out playerCount);






		string playerDescription = ctgUIHelper.LanguageFilter("There are no ships right now. Launch your ship!");

		// The ship list joins the team names parsed from the room's team list with commas, and
		// replaces the default "no ships" text only when playerCount is above zero.
		ctgTeam[] teamItems = ctgTeam.FromTeamList(curTeamList);

		if (playerCount > 0) {

			string currentPlayerList = string.Empty;

			foreach (ctgTeam team in teamItems) {
				if (currentPlayerList != string.Empty) {

					currentPlayerList += ", ";

				}

				currentPlayerList += team.teamName;

			}

			playerDescription = ctgUIHelper.LanguageFilter("Current Ships") + ": " + currentPlayerList;

		}



		// Instance types 1 and 2 replace the ship list with a private-instance note. These checks
		// come after the list is built, so they win.
		if (gameType.instanceType == 1) {

			playerDescription = "Only your ship and crew will be in this scenario.";
		}

		if (gameType.instanceType == 2) {

			playerDescription = "Only you will be in this scenario.";
		}



		// Team-setup text is chosen by later rules overriding earlier ones: co-op by default, then
		// forced PVP, then a named team list with two or more entries (for example, "3 teams: A,
		// B, C"), then race-based teams last.
		string teamSetup = "Co-Op: All players work together.";


		if (gameType.forcePVP) {

			teamSetup = "PVP: All players vs other players.";

		}


		if (gameType.teamNameList != null && gameType.teamNameList.Length > 1) {


			// This local teamList exists only inside this block and is separate from the teamList
			// field that short mode writes below.
			string teamList = string.Empty;

			foreach (string playerName in gameType.teamNameList) {

				if (teamList != string.Empty) {

					teamList += ", ";
				}

				teamList += playerName;

			}


			teamSetup = gameType.teamNameList.Length.ToString() + " teams: " + teamList;



		}


		if (gameType.teamType == "race") {

			teamSetup = "Ships of the same race are on the same team.";
		}




		if (shortMode) {

			if (gameType.id == gameSelected) {

				ctgUIHelper.GUILayoutLabel("<color=" + ctgUIHelper.colorGreenHex + ">" + ctgUIHelper.LanguageFilter(btnText) + "</color>", ctgUIHelper.normalText);
				teamList = curTeamList;
				selectedShipCount = playerCount;

			} else {

				if (ctgUIHelper.GUILayoutButton(btnText, btn)) {

					selectedShipCount = playerCount;

					foundSelected = true;

					SelectScenario(gameType);

				}

			}

			ctgUIHelper.GUILayoutLabel("<color=#666666>" + description + "</color>", ctgUIHelper.smallText);

			GUILayout.Space(columnSpacing);

			// The text may be an instance-type note, but its colour still depends only on
			// playerCount: blue when ships are present, grey otherwise.
			if (playerCount > 0) {

				ctgUIHelper.GUILayoutLabel("<color=" + ctgUIHelper.colorBlueHex + ">" + playerDescription + "</color>", ctgUIHelper.smallText);

			} else {

				ctgUIHelper.GUILayoutLabel("<color=#666666>" + playerDescription + "</color>", ctgUIHelper.smallText);

			}

			GUILayout.Space(40 * yScale);

		} else {


			ctgUIHelper.GUILayoutLabel(btnText, ctgUIHelper.mediumHeading);

			ctgUIHelper.GUILayoutLabel("<color=#666666>" + description + "</color>", ctgUIHelper.normalHeading);

			GUILayout.Space(20*yScale);


			if (successDescription != string.Empty) {




				ctgUIHelper.GUILayoutLabel(sucessHeading + ": <color=" + ctgUIHelper.colorGreenHex + ">" + successDescription + "</color>", ctgUIHelper.smallText);
				GUILayout.Space(columnSpacing);

			}

			ctgUIHelper.GUILayoutLabel("<color=" + ctgUIHelper.colorYellowHex + ">" + teamSetup + "</color>", ctgUIHelper.smallText);
			GUILayout.Space(columnSpacing);


			ctgUIHelper.GUILayoutLabel("<color=" + ctgUIHelper.colorBlueHex + ">" + playerDescription + "</color>", ctgUIHelper.smallText);


		}






	}


	/// <summary>
	/// Lists the ship types named in resourceList and lets the user choose one with a click or,
	/// when isOuya is set, with the gamepad stick. The choice is stored in shipTypeSelected and
	/// passed to ChooseShipType.
	/// </summary>
	private void DrawPickShipType(Rect containerRect, string raceName, string[] resourceList) {

		// When nothing is chosen yet, "Ship-Solo" is set and applied before drawing, so a ship
		// type is always selected here.
		if (shipTypeSelected == string.Empty) {
			// make sure we have a default ship type

			shipTypeSelected = "Ship-Solo";
			ChooseShipType(shipTypeSelected);
		}

		GUI.color = Color.white;



		int thisBtn;
		GUILayout.BeginVertical();
		{


			gameTotalRowsDisplayed = 0;


			// thisBtn records the list index of the currently selected row, or stays -1 if the
			// selection is not in resourceList. Gamepad navigation below runs only when it is 0 or
			// more.
			thisBtn = -1;


			GUIStyle btn = ctgUIHelper.textButton;

			if (ctgGlobal.isOuya) {

				btn = new GUIStyle(ctgUIHelper.textButton);
				btn.hover.textColor = btn.normal.textColor;
				btn.active.textColor = btn.normal.textColor;

			}







			for (int z = 0; z < resourceList.Length; z++) {

				string key = resourceList[z];
				// Every key is expected to exist in ctgGlobal.configList, because config.id is
				// read directly. The button label is the id with the "Ship-" and colour prefixes
				// removed.
				ctgConfig config = GetConfig(key);

				string btnText = config.id.Replace("Ship-", string.Empty).Replace("Yellow-", string.Empty).Replace("Red-", string.Empty).Replace("Green-", string.Empty).Replace("Blue-", string.Empty);


				GUILayout.Space(14 * yScale);

				GUILayout.BeginHorizontal();
				{

					if (key == shipTypeSelected) {

						ctgUIHelper.GUILayoutLabel("<color=" + ctgUIHelper.colorGreenHex + ">" + ctgUIHelper.LanguageFilter(btnText) + "</color>", ctgUIHelper.normalText);

						foundShipSelected = true;

						thisBtn = z;

					} else {

						// Each unselected row gets a control name with its index so focus-based
						// navigation can address it.
						GUI.SetNextControlName("btnShipSelect" + z);

						if (ctgUIHelper.GUILayoutButton(btnText, btn)) {

							PlayButtonPress();

							shipTypeSelected = key;

							foundShipSelected = true;

							ChooseShipType(key);
						}

						GUI.color = Color.white;
					}

					GUILayout.FlexibleSpace();
				}
				GUILayout.EndHorizontal();

				GUI.color = Color.white;





			}





		}
		GUILayout.EndVertical();

		if (ctgUIHelper.JoystickEnabled() && ctgGlobal.isOuya && thisBtn >= 0) {

			bool changeSelected = false;

			// A left or right stick push moves between five colour columns, clamped to 0..4. Each
			// move is accepted only while joystickDelayLeft is 0, and it resets that delay to
			// joystickDelay.
			if (joystick.leftStick.x < 0 && joystickDelayLeft == 0) {


				joystickDelayLeft = joystickDelay;
				currentPickShipColumn--;

				if (currentPickShipColumn < 0) {

					currentPickShipColumn = 0;

				}

				changeSelected = true;

			}

			if (joystick.leftStick.x > 0 && joystickDelayLeft == 0) {


				joystickDelayLeft = joystickDelay;
				currentPickShipColumn++;

				if (currentPickShipColumn >= 5) {

					currentPickShipColumn = 4;

				}

				changeSelected = true;

			}

			// Column 0 maps to whiteList, and columns 1 to 4 to the yellow, red, green and blue
			// lists.
			string[] activeArray = whiteList;

			if (currentPickShipColumn == 1) {

				activeArray = yellowList;

			}

			if (currentPickShipColumn == 2) {

				activeArray = redList;

			}

			if (currentPickShipColumn == 3) {

				activeArray = greenList;

			}

			if (currentPickShipColumn == 4) {

				activeArray = blueList;

			}


			// Stick up (positive y) moves to the previous row and stick down to the next, using
			// the same delay gate.
			if (joystick.leftStick.y > 0 && joystickDelayLeft == 0) {


				joystickDelayLeft = joystickDelay;
				thisBtn--;

				changeSelected = true;

			}

			if (joystick.leftStick.y < 0 && joystickDelayLeft == 0) {


				joystickDelayLeft = joystickDelay;
				thisBtn++;

				changeSelected = true;

			}




			// The row index from resourceList is reused in the chosen colour list and clamped to
			// its bounds. For example, row 2 with a 2-entry list becomes row 1, so a column change
			// keeps roughly the same row.
			if (thisBtn < 0) {

				thisBtn = 0;

			}

			if (thisBtn >= activeArray.Length) {

				thisBtn = activeArray.Length - 1;

			}



			// The new key is applied only when a stick move happened on this pass, so holding the
			// stick still does not reselect every frame.
			if (changeSelected) {

				string key = activeArray[thisBtn];

				PlayButtonPress();

				shipTypeSelected = key;

				foundShipSelected = true;

				ChooseShipType(key);


			}

		}


	}


}

/*
 * Draws the main menu's Unity immediate-mode GUI for each menu state, and finds and joins ship
 * rooms from the Photon room list. DrawMainMenu switches on menuState and lays every screen inside
 * a centered rect worked out from the screen size, xScale and yScale. Rooms count only when their
 * name starts with version.RoomPrefix(). Each room's "teamList" property becomes ctgTeam entries,
 * and their free, unlocked consoles decide what can be joined. Joins start from DrawRoomList's
 * buttons, from ProcessCommand's "/join", or in kiosk mode from FindDeviceID. Each path checks the
 * upgrade, scenario and account needs before DoJoining, and the show* flags, clickedJoin and
 * tempPasswordStatus carry the outcome across frames.
 */
using ExitGames.Client.Photon;

using System;

using UnityEngine;

public partial class ctgMainMenu : ctgScene {
	#region Methods
	/// <summary>
	/// Controls are drawn and their clicks read in the same call, so every branch pairs each
	/// GUILayout Begin with its End before it returns.
	/// </summary>
	void DrawMainMenu() {
		// Read once per call, for the kiosk name-in-use check and FindDeviceID.
		string fullPlayerName = ctgNetworkController.GetPlayerName();
	
		// Sets the width: 1920 scaled pixels, 200 more when isOuya, plus the players and type
		// columns. If that is wider than the screen, it shrinks to the screen width less 8 scaled
		// pixels. Below 1000, fitsWide becomes false and DrawRoomList drops the game name column.
		// Example: xScale 1 and a 100-wide button give 2040, which a 1280 screen cuts to 1272;
		// fitsWide stays true.
		float reqWidth = 1920 * xScale;
		if (ctgGlobal.isOuya) reqWidth += 200 * xScale;
		bool fitsWide = false;
		float reqRoomNameWidth = 480 * xScale;
		float reqRoomTypeWidth = 20 * xScale;

		float reqRoomPlayersWidth = ctgUIHelper.superSmallButtonOffWide.fixedWidth * 1;

		fitsWide = true;
		reqWidth += reqRoomPlayersWidth + reqRoomTypeWidth;

		if (reqWidth > Screen.width) {
			reqWidth = Screen.width - 8 * xScale;
			if (reqWidth < 1000) {
				fitsWide = false;
			}
		}

		// Keeps 94 scaled pixels (84 + 10) above the rect for the top bar and 340 below it.
		// Example: a 1080-high screen at yScale 1 gives a rect 646 tall that starts at y 94.
		float reqHeight = Screen.height;
		float buffer = 10 * yScale;
		float buffer2 = 84 * yScale;
		float buffer3 = 340 * yScale;
		reqHeight -= (buffer2 + buffer + buffer3);
		float buffer4 = buffer2 + buffer;

		Rect rect = new Rect(Screen.width / 2 - reqWidth / 2, buffer4, reqWidth, reqHeight);

		Rect reqRect = new Rect(rect);
		reqRect.x = 0;
		reqRect.width = Screen.width;
	
		Texture background = ctgUIHelper.blackTex;

		GUI.color = new Color(1.0f,1.0f,1.0f,0.6f);
		GUI.color = Color.white;
		if (menuState == MenuState.Begin) {
			DrawBeginning();
		} else if (menuState == MenuState.MainScreen) {
			// The main screen needs a login or a guest session; without one it falls back to the
			// Begin screen.
			if (!gs.IsLoggedIn() && !gs.isGuest) {
				menuState = MenuState.Begin;
				HideAllSampler();
				return;
			}

			// Kiosk mode ("kioskmode" parsed to 1) with a "desireddeviceid" set replaces the ship
			// list with a wait for the ship that carries that device id.
			string newRoomDeviceID = ctgGlobal.Get("desireddeviceid");
			int kioskMode = ctgGlobalVariables.CheckInt(ctgGlobal.Get("kioskmode"));
			if (kioskMode == 1 && newRoomDeviceID != String.Empty) {
				// Setting showNameInUse here also makes FindDeviceID return at once on later
				// frames.
				if (NameInUse(fullPlayerName)) {
					showNameInUse = true;
					joining = false;
					clickedJoin = false;
					return;
				}

				// Once a join has been chosen and no web call or error is pending, the password
				// prompt or the join is drawn in place of the waiting text. The container rect
				// passed in is shifted down by 100 scaled pixels.
				if (clickedJoin && webAPIOverTimeLeft <= 0f && gs.errorPending == String.Empty) {
					Rect expandedRect = new Rect(rect);

					expandedRect.y += 100f*yScale;
	
					GUILayout.BeginArea(rect);

					HandleClickedJoin(expandedRect);

					GUILayout.EndArea();

					return;
				}
				// The console name is shown in its console colour and the device id in quotes.
				// FindDeviceID then runs on every frame to look for the ship again.
				GUIStyle labelHeadingText = new GUIStyle(ctgUIHelper.largeHeading);
				labelHeadingText.alignment = TextAnchor.UpperCenter;

				GUILayout.BeginArea(rect);
				GUILayout.Space(120*yScale);

				string console = ctgGlobal.Get("desiredconsole");
				ctgUIHelper.GUILayoutLabel("<color="+UIHelper.GetConsoleColor(console)+">"+console+"</color>",labelHeadingText);

				GUILayout.Space(60*yScale);

				ctgUIHelper.GUILayoutLabel("<color=#aaaaaa>Waiting for Device</color>", labelHeadingText);

				GUILayout.Space(60*yScale);

				ctgUIHelper.GUILayoutLabel("\"" + newRoomDeviceID + "\"", labelHeadingText);
				GUILayout.FlexibleSpace();


				GUILayout.EndArea();

				FindDeviceID(fullPlayerName, newRoomDeviceID, console);

				return;
			} else {
				
				// Picks the list of control names that gamepad navigation walks on this screen.
				if (ctgGlobal.isOuya) {
					btnShipTypeListCurrent = btnShipTypeListExtra;
				} else {
					btnShipTypeListCurrent = btnShipTypeListShips;
				}

				GUI.color = Color.white;

				GUILayout.BeginArea(rect);

				GUILayout.BeginVertical();
	
				// The create panel is hidden while a join is in progress, which leaves the area to
				// the password prompt.
				if (!clickedJoin) {
					//	DRAW CREATE	A SHIP Window
					DrawHeader("Create a Ship");

					GUILayout.Space(18*yScale);

					GUILayout.BeginHorizontal();
					GUILayout.FlexibleSpace();

					GUILayout.BeginVertical();

					DrawShipNameEntry(rect);
					GUILayout.Space(30*yScale);
					DrawShipPasswordEntry(rect);

					GUILayout.EndVertical();
	
					GUILayout.Space(60*xScale);

					GUILayout.BeginVertical();
					GUILayout.Space(100*yScale);
					DrawShipTypeEntry(false, rect);

					GUILayout.Space(24*yScale);
			
					// Gamepad A while btnBack is the selected entry counts as a click. The B
					// button goes back from anywhere on this screen.
					bool hoverd = false;
					if (btnShipTypeListCurrent[shipTypeListIndex]=="btnBack" && joystick.AButtonPressed()) {
						hoverd = true;
					}

					GUI.SetNextControlName("btnBack");
					if (ctgUIHelper.RedSmallButtonOff("< Back", false) || hoverd || joystick.BButtonPressed()) {
						PlayButtonSelect();
						menuState = MenuState.Begin;
						HideAllSampler();
					}
			
					GUILayout.FlexibleSpace();

					GUILayout.EndVertical();

					GUILayout.FlexibleSpace();

					GUILayout.EndHorizontal();
				}


				GUILayout.Space(10*yScale);

				GUILayout.BeginHorizontal();

				GUILayout.FlexibleSpace();

				GUIStyle optionButton = new GUIStyle(ctgUIHelper.superSmallTextButton);

				optionButton.fixedWidth = 180*xScale;
				optionButton.alignment = TextAnchor.UpperLeft;

				// Each filter button shows the label at the same index as the stored code in the
				// second array, and a click advances the index cyclically. Example: consoleFilter
				// "T" is index 2 and shows "console: tac"; a click stores "E". A stored code that
				// is not in the array leaves the index at 0, so the button shows "all" and its
				// next click stores "H".
				string[] consoleFilterList = {
					"all","helm","tac","eng","sci"};

				string[]  consoleFilterListLong = {
										string.Empty, "H", "T", "E", "S"};

				int consoleFilterListIndex = 0;
				for (int i = 0; i < consoleFilterListLong.Length; ++i) {
					if (ctgGlobal.consoleFilter == consoleFilterListLong[i]) {
						consoleFilterListIndex = i;
						break;
					}
				}

				if (ctgUIHelper.Button("console: "+consoleFilterList[consoleFilterListIndex], optionButton, Color.white, true, rect)) {
					PlayButtonPress();
					consoleFilterListIndex++;
					if (consoleFilterListIndex >= consoleFilterListLong.Length) {
						consoleFilterListIndex = 0;
					}
					ctgGlobal.consoleFilter = consoleFilterListLong[consoleFilterListIndex];
				}

				// "F" keeps only ships that TeamHasFriend accepts, "NOF" only the others, and an
				// empty code keeps all.
				string[] friendFilterList = {
										"all","yes", "no"};
				string[]  friendFilterListLong = {
					string.Empty, "F", "NOF"};

				int friendFilterListIndex = 0;
				for (int i = 0; i < friendFilterListLong.Length; ++i) {
					if (ctgGlobal.friendFilter == friendFilterListLong[i]) {
						friendFilterListIndex = i;
						break;
					}
				}

				if (ctgUIHelper.Button("friends: "+friendFilterList[friendFilterListIndex], optionButton, Color.white, true, rect)) {
					PlayButtonPress();
					friendFilterListIndex++;
					if (friendFilterListIndex >= friendFilterListLong.Length) {
						friendFilterListIndex = 0;
					}
					ctgGlobal.friendFilter = friendFilterListLong[friendFilterListIndex];
				}

				// "P" keeps only ships with a hashed password, "NOP" only ships without one.
				string[] passwordFilterList = {
					"all","yes","no"};
				string[] passwordFilterListLong = {
					string.Empty, "P", "NOP"};

				int passwordFilterListIndex = 0;
				for (int i = 0; i < passwordFilterListLong.Length; ++i) {
					if (ctgGlobal.passwordFilter == passwordFilterListLong[i]) {
						passwordFilterListIndex = i;
						break;
					}
				}
				if (ctgUIHelper.Button("password: "+passwordFilterList[passwordFilterListIndex], optionButton, Color.white, true, rect)) {
					PlayButtonPress();
					passwordFilterListIndex++;
					if (passwordFilterListIndex >= passwordFilterListLong.Length) {
						passwordFilterListIndex = 0;
					}
					ctgGlobal.passwordFilter = passwordFilterListLong[passwordFilterListIndex];
				}

				GUILayout.Space(6*xScale);

				GUILayout.EndHorizontal();
				// The negative space pulls the heading up by the small text's font size.
				GUILayout.Space(-ctgUIHelper.superSmallText.fontSize);
				//	DRAW ROOM LIST
				DrawHeader("Join a Ship");

				// Also sets totalRowsDisplayed, scrollViewHeight and roomScrollRowsThatFit, which
				// the scroll bar below reads.
				DrawRoomList(rect, fitsWide);

				GUI.color = Color.white;

				if (ctgGlobal.isOuya && roomList != null && shipCount != 0) {
					GUILayout.Space(20*yScale);
					ctgUIHelper.GUILayoutLabel("Use Right Stick to select a ship. <color="+ctgUIHelper.colorBlueHex+">Press</color> Right Stick to join!", ctgUIHelper.normalTextCentered);
				}
				GUILayout.FlexibleSpace();

				GUILayout.EndVertical();
				GUILayout.EndArea();

				//	ROOM SCROLL LIST
				Rect scrollRect = new Rect(rect);

				const float scrollWidth = 40;
				float scrollPadX = scrollWidth * xScale;
				float scrollPadY = 480 * yScale + 80 * yScale;
				float bottomPad = 20 * yScale;
			
				if (ctgGlobal.isOuya) {
					// DrawRoomList recomputes scrollViewHeight on every frame, so this 100-pixel
					// cut for isOuya does not build up and only shortens the bar.
					scrollViewHeight -= 100 * yScale;
				}

				roomListScrollBar.scrollRect = new Rect(scrollRect.xMax - scrollPadX, scrollRect.y + scrollPadY, scrollPadX, scrollViewHeight - bottomPad);
				roomListScrollBar.scrollRectFudge = new Rect(roomListScrollBar.scrollRect);
				roomListScrollBar.scrollRectFudge.width += 20*xScale;

				// Example: with 5 rows that fit, 4 rows give 6 > 5 and the bar is drawn, while 3
				// rows give 5 and it is not.
				if (totalRowsDisplayed + 2 > roomScrollRowsThatFit) {
					roomListScrollBar.DrawScrollBar(roomScrollRowsThatFit, totalRowsDisplayed, roomScrollItemHeight, xScale, yScale);
				}
			}
		} else if (menuState == MenuState.PickShipType) {
			//	DRAW CREATE	A SHIP Window
			GUI.color = Color.white;
		
			// Screens under 700 pixels high get half the vertical spacing below the ship columns.
			float snapH = 1;

			if (Screen.height < 700) snapH = 0.5f;
			GUILayout.BeginArea(rect);

			float reqShipColumnWidth = 360 * xScale;
			float shipColumnPad = 28 * xScale;

			GUILayout.BeginHorizontal();

			GUILayout.FlexibleSpace();

			teamList = String.Empty;

			//	White Ship Column
			GUILayout.BeginVertical(GUILayout.Width(reqShipColumnWidth));

			DrawHeader(ctgGlobalVariables.raceNameList[0]);

			DrawPickShipType(rect, ctgGlobalVariables.raceNameList[0], whiteList);

			GUILayout.EndVertical();

			GUILayout.Space(shipColumnPad);

			//	Yellow Ship Column
			GUILayout.BeginVertical(GUILayout.Width(reqShipColumnWidth));
		
			DrawHeader(ctgGlobalVariables.raceNameList[1]);
			
			DrawPickShipType(rect, ctgGlobalVariables.raceNameList[1], yellowList);
				
			GUILayout.EndVertical();

			GUILayout.Space(shipColumnPad);

			//	Red Ship Column
			GUILayout.BeginVertical(GUILayout.Width(reqShipColumnWidth));
		
			DrawHeader(ctgGlobalVariables.raceNameList[2]);
			
			DrawPickShipType(rect, ctgGlobalVariables.raceNameList[2], redList);
				
			GUILayout.EndVertical();

			GUILayout.Space(shipColumnPad);
			//	Green Ship Column
			GUILayout.BeginVertical(GUILayout.Width(reqShipColumnWidth));
		
			DrawHeader(ctgGlobalVariables.raceNameList[3]);
			
			DrawPickShipType(rect, ctgGlobalVariables.raceNameList[3], greenList);
				
			GUILayout.EndVertical();

			GUILayout.Space(shipColumnPad);
			//	Blue Ship Column
			GUILayout.BeginVertical(GUILayout.Width(reqShipColumnWidth));
		
			DrawHeader(ctgGlobalVariables.raceNameList[4]);
			
			DrawPickShipType(rect, ctgGlobalVariables.raceNameList[4], blueList);
				
			GUILayout.EndVertical();

			GUILayout.Space(shipColumnPad);

			GUILayout.FlexibleSpace();

			GUILayout.EndHorizontal();

			GUILayout.Space(40*xScale);

			GUILayout.BeginHorizontal();

			GUILayout.BeginVertical();

	
			// A label 2 scaled pixels high with the blue texture as its background, drawn at half
			// alpha, serves as a divider line.
			GUIStyle lineStyle = new GUIStyle(ctgUIHelper.mediumHeading);
			lineStyle.fixedHeight = 2*yScale;
			lineStyle.normal.background = ctgUIHelper.blueTex;

			GUI.color = new Color(1.0f,1.0f,1.0f,0.5f);
			ctgUIHelper.GUILayoutLabel(" ", lineStyle);
			GUI.color = Color.white;
			
			
			GUILayout.Space(20*yScale*snapH);

			DrawShipInfo(rect);

			GUILayout.EndVertical();

			GUILayout.EndHorizontal();

			GUILayout.Space(24*yScale*snapH);


			GUI.SetNextControlName("btnBack");
			// Back returns to the game type list and clears the chosen faction to -1.
			if (ctgUIHelper.RedSmallButtonOff("< Back", false) || joystick.BButtonPressed()) {
				PlayButtonSelect();
				menuState = MenuState.PickGameType;
				HideAllSampler();
				selectedFaction = -1;
			}

			GUILayout.FlexibleSpace();

			GUILayout.Space(20*yScale*snapH);

			GUILayout.EndArea();


			// Players with hasBeenCaptain 0 get the help overlay on this screen.
			if (hasBeenCaptain == 0) {
				drawingHelp = true;
			}
		} else if (menuState == MenuState.PickGameType) {
			GUI.color = Color.white;
			GUILayout.BeginArea(rect);

			DrawGameTypeList(rect);
			GUILayout.EndArea();


			//	ROOM SCROLLER
			Rect scrollRect = new Rect(rect);

			// The scenario bar starts 80 scaled pixels below the rect's top and stops 160 above
			// its bottom, or 260 when isOuya. Its item height of 170 is passed unscaled.
			const float scrollWidth = 40;
			float scrollPadX = scrollWidth * xScale;
			float scrollPadY = 80 * yScale;
			float bottomPad = 160 * yScale;
			if (ctgGlobal.isOuya) {
				bottomPad += 100 * yScale;
			}

			scenarioListScrollBar.scrollRect = new Rect(scrollRect.xMax - scrollPadX, scrollRect.y + scrollPadY, scrollPadX, rect.height - bottomPad);
			scenarioListScrollBar.scrollRectFudge = new Rect(scenarioListScrollBar.scrollRect);
			scenarioListScrollBar.scrollRectFudge.width += 20*xScale;

			if (totalRowsDisplayed + 1 > rowsThatFit) {
				scenarioListScrollBar.DrawScrollBar(rowsThatFit, totalRowsDisplayed, 170f, xScale, yScale);
			}
		}
	}

	/// <summary>
	/// Returns the name of the first versioned room whose fourth '|' field equals playlistname, and
	/// that room's "gameType" as a ctgGameType. Example: a name split as "A|B|C|Quest" gives the
	/// scenario name "Quest". If no room matches, or the name is empty, it returns an empty string
	/// and currentGameType stays null.
	/// </summary>
	string FindActivePlaylist(string playlistname, out ctgGameType currentGameType) {
		currentGameType = null;

		if (playlistname==String.Empty) return String.Empty;

		foreach (RoomInfo room in roomList) {
	 
			if (room == null) continue;

			string roomName = (string)room.name;
			if (!roomName.StartsWith(version.RoomPrefix())) continue;

			//	Parse The Room Name
			string[] strSplit = roomName.Split(new char[] {'|'});
			string connected = string.Empty;
			string scenario = string.Empty;
			string scenarioName = string.Empty;

			if (strSplit.Length>1) {
				connected = strSplit[1];
			}
			if (strSplit.Length>2) {
				scenario = strSplit[2];
			}
			if (strSplit.Length>3) {
				scenarioName = strSplit[3];
			}

			if (scenarioName!=playlistname) continue;

			string gameTypeName = ctgNetProp.GetRoomProperty(room, "gameType");

			currentGameType = ctgGlobal.GetGameType(gameTypeName);

			return roomName;
		}
		return String.Empty;
	}

	void FindDeviceID(string playerName, string deviceid, string desiredconsole) {
		// Any open dialog stops the search, so a failed attempt is not retried on every frame
		// while its message shows.
		if (roomList==null) return;

		if (showNameInUse) return;
		if (showNeedsUpgrade) return;
		if (showNeedsAccount) return;
		if (showNoScenario) return;

		foreach (RoomInfo room in roomList) {
			if (room==null) continue;
	 
			string roomName = (string)room.name;

			if (!roomName.StartsWith(version.RoomPrefix())) continue;

			string teamList = ctgNetProp.GetRoomProperty(room, "teamList");

			if (teamList==string.Empty) continue;

			// Only teams whose deviceid equals the requested one are considered.
			ctgTeam[] teams = ctgTeam.FromTeamList(teamList);

			string gameTypeName = ctgNetProp.GetRoomProperty(room, "gameType");
			int jsonSize = ctgNetProp.GetRoomPropertyAsInt(room, "customJSONSize");

			foreach (ctgTeam team in teams) {
		
				if (team.deviceid==String.Empty) continue;
				if (team.deviceid!=deviceid) continue;

				ctgGameType gametype = ctgGlobal.GetGameType(gameTypeName);
				if (jsonSize!=0) {
					gametype = new ctgGameType();
					gametype.requiresUpgrade = true;
				}
				if (gametype==null) continue;

				// The team needs a captain and must not be warping in or out, and the wanted
				// console must be free.
				if (team.captain==String.Empty) continue;

				if (team.shipStatus == "warpin") continue;
				if (team.shipStatus == "warpout") continue;

				if (team.AtConsole(desiredconsole)!=String.Empty) continue;

				// Strips every race prefix with its dash, so "X-Solo" becomes "Solo"; solo ships
				// and escape pods are never joined.
				string shipType = team.shipType;
				foreach (string race in shipTypeRacePrefix) {
					shipType = shipType.Replace(race + "-", string.Empty);
				}

				if (shipType == "Solo" || shipType == "EscapePod") {
					continue;
				}

				string desiredConsoleLower = desiredconsole.ToLower();
				// The viewscreen and back viewscreen are accepted on any remaining ship, while
				// other consoles must exist on the ship type.
				if (desiredConsoleLower != "viewscreen" && desiredConsoleLower != "backviewscreen" && !HasConsole(team.shipType, desiredconsole)) continue;

				// A player of the same name already aboard turns on the name-in-use dialog and
				// ends the search.
				if (team.HasPlayer(playerName)) {
					showNameInUse = true;
					joining = false;
					clickedJoin = false;
					return;
				}

				if (jsonSize!=0) {
					gametype = GetDecompressedCustomGameType(room, gameTypeName, jsonSize);
					if (gametype == null) continue;
				}

				// Passes the game type's id and custom JSON to gs only when both are present.
				if (gametype.id != string.Empty && gametype.customJSON!=String.Empty) {
					gs.SetDetails(gametype.id, gametype.customJSON);
				}

				// The checks run in order: upgrade, then owned scenario, then account for guests.
				// The first one that fails raises its dialog flag and clears clickedJoin; only
				// when all pass does DoJoining run.
				if (gametype.requiresUpgrade && !IsUpgraded()) {
					ctgServer.Logger.Log(GetType().ToString(), "Requires Upgrade");
					PlayButtonPress();
					showNeedsUpgrade = true;
					clickedJoin = false;
				} else if (!ctgGlobal.HasScenario(gametype.id)) {
					ctgServer.Logger.Log(GetType().ToString(), "Does not have scenario.");
					PlayButtonPress();
					showNoScenario = true;
					clickedJoin = false;
				} else if (gametype.requiresAccount && gs.isGuest) {
					ctgServer.Logger.Log(GetType().ToString(), "Requires Upgrade");
					PlayButtonPress();
					showNeedsAccount = true;
					clickedJoin = false;
				}
				else {
					DoJoining(desiredconsole, team.teamName, gametype, roomName, team.shipType, team.hashedPassword);
				}
			}
		}
	} // FindDeviceID


	void DrawBeginning() {
		// With an overlay up, none of the Begin buttons is drawn.
		if (Overlay()) return;

		Color magenta = ctgUIHelper.colorBlue;
		Color white = new Color(1.0f,1.0f,1.0f,1);
		Color yellow = new Color(0.66f,0.66f,0.00f,1);
		Color red = new Color(0.66f,0.00f,0.00f,1);
		Color green = new Color(0.00f,0.66f,0.00f,1);
		Color blue = new Color(0.00f,0.78f,1.00f,1);
		Color grey = new Color(0.30f,0.30f,0.30f,1);

		float buttonPadY = 40*yScale;
		// Each button takes one slot of its fixed height plus 40 scaled pixels. The block is six
		// slots, seven with Quit, centred and then raised by 100 scaled pixels. Below 700 pixels
		// it is two slots shorter and not raised, matching Options and Network Setup being hidden
		// there. Example: a height of 80 at yScale 1 gives 120 per slot and a 720-high block.
		float buttonHeight = ctgUIHelper.wideButton.fixedHeight * 1 + buttonPadY * 1;
		
		float reqHeight = buttonHeight * 6;
		bool showQuit = ctgGlobalVariables.ShowQuit();
		if (showQuit) reqHeight += buttonHeight;
		
		float botPad = 100 * yScale;
		if (Screen.height<700) {
			reqHeight-=buttonHeight*2;
			botPad = 0;
		}
		
		Rect Rect = new Rect(Screen.width/2 - ctgUIHelper.wideButton.fixedWidth/2, Screen.height/2 - reqHeight/2 - botPad, ctgUIHelper.wideButton.fixedWidth, ctgUIHelper.wideButton.fixedHeight);
		
		bool executed = true;	
		int noHover = 0;

		// The buttons are still drawn while disabled, but their clicks are ignored.
		bool enabled = true;
		if (Overlay()) enabled = false;
		if (ctgGlobal.quickTickLeft>0) enabled = false;
		
		bool hoverd = false;
		// Network system value 0 is the offline case that this branch's label names. Each branch
		// picks currentMenuList, which the gamepad selection at the end walks through.
		if ((int)(ctgNet.networkSystem) == 0) {
			currentMenuList = btnListOfflineMode;
			
			GUI.Label(Rect, "<color=#aa0000>"+ctgUIHelper.LanguageFilter("You are in offline mode.")+"</color>",ctgUIHelper.normalTextCentered);
			Rect.y+=Rect.height+buttonPadY;

			GUI.SetNextControlName("btnPlay");
			hoverd = false;
			if (currentMenuList[menuIndex]=="btnPlay" && joystick.AButtonPressed()) {
				hoverd = true;
			}

			if (ctgUIHelper.WideButton(Rect, "Play Offline", green, noHover, executed) || hoverd) { // Play As Guest
				if (enabled) {
					ctgNet.SetPlayerName(ctgNet.RandomizeName ());
					if ((int)(ctgNet.networkSystem) == 0) {
						gs.ForceGuestLogin();
					}
					justClickedSignupLogin = true;
					shipPassword = String.Empty;
					PlayButtonSelect();
				}
			}	
			Rect.y+=Rect.height+buttonPadY;
		} else if (ctgNet.networkSystem == ctgNetworkController.NetworkSystem.LAN) {
			currentMenuList = btnListOfflineMode;
			
			GUI.Label(Rect, "<color=#aa0000>" + ctgUIHelper.LanguageFilter("You are in LAN mode.") + "</color>",ctgUIHelper.normalTextCentered);
			Rect.y+=Rect.height+buttonPadY;

			GUI.SetNextControlName("btnPlay");
			hoverd = false;
			if (currentMenuList[menuIndex]=="btnPlay" && joystick.AButtonPressed()) {
				hoverd = true;
			}

			int kioskMode = ctgGlobalVariables.CheckInt(ctgGlobal.Get("kioskmode"));
			string newRoomDeviceID = ctgGlobal.Get("desireddeviceid");
			// Kiosk mode on the LAN presses Play on its own on every frame while a device id is
			// wanted.
			if (kioskMode == 1 && newRoomDeviceID != String.Empty) {
				hoverd = true;
			}

			if (ctgUIHelper.WideButton(Rect, "Play on LAN", green, noHover, executed) || hoverd) { // Play As Guest
				if (enabled) {
					ctgNet.SetPlayerName(ctgNet.RandomizeName ());
					if ((int)(ctgNet.networkSystem) == 0 || ctgNet.networkSystem == ctgNetworkController.NetworkSystem.LAN) {
						gs.ForceGuestLogin();
					}
					justClickedSignupLogin = true;
					shipPassword = String.Empty;
					PlayButtonSelect();
				}
			}	
			Rect.y+=Rect.height+buttonPadY;
		} else if (gs.IsLoggedIn() || gs.isGuest) {
			currentMenuList = btnListLoggedIn;
			
			string playerName = ctgNetworkController.GetPlayerName ();
			GUI.Label(Rect, "<color=#666666>"+ctgUIHelper.LanguageFilter("You are logged in as")+":</color> " + playerName,ctgUIHelper.normalTextCentered);
			Rect.y+=Rect.height+buttonPadY;
			
			GUI.SetNextControlName("btnPlay");
			hoverd = false;
			if (currentMenuList[menuIndex]=="btnPlay" && joystick.AButtonPressed()) {
				hoverd = true;
			}

			if (ctgUIHelper.WideButton(Rect, "Play", green, noHover, executed) || hoverd) {
				if (enabled) {
					PlayButtonSelect();
					drawingLogin = false;
					drawingSignup = false;
					drawingExtraLogin = false;
					shipPassword = String.Empty;
					menuState = MenuState.MainScreen;
					HideAllSampler();
					clickedJoin = false;
					tempPasswordStatus = 0;
				}
			}		
			
			Rect.y+=Rect.height+buttonPadY;
		
			GUI.SetNextControlName("btnLogout");
			hoverd = false;
			if (currentMenuList[menuIndex]=="btnLogout" && joystick.AButtonPressed()) {
				hoverd = true;
			}

			if (ctgUIHelper.WideButton(Rect, "Logout", green, noHover, executed) || hoverd) { // Logout
				if (enabled) {
					Logout();
					txtPassword = String.Empty;
					shipPassword = String.Empty;
					PlayButtonSelect();
				}
			}		
			
			Rect.y+=Rect.height+buttonPadY;
		} else {
			currentMenuList = btnListNotLoggedIn;
			
			GUI.SetNextControlName("btnLogin");
			hoverd = false;
			if (currentMenuList[menuIndex]=="btnLogin" && joystick.AButtonPressed()) {
				hoverd = true;
			}

			// GUEST_ONLY hides Login and Signup, and their slots are not advanced, so later
			// buttons move up.
			if (!GUEST_ONLY) {
				if (ctgUIHelper.WideButton(Rect, "Login", green, noHover, executed) || hoverd) { // Login
					if (enabled) {
						PlayButtonSelect();
						txtPassword = String.Empty;
						drawingLogin = true;
						btnLoginScreenListIndex = 0;
						shipPassword = String.Empty;
					}
				}
				Rect.y+=Rect.height+buttonPadY;
			
				GUI.SetNextControlName("btnSignup");
				hoverd = false;
				if (currentMenuList[menuIndex]=="btnSignup" && joystick.AButtonPressed()) {
					hoverd = true;
				}

				if (ctgUIHelper.WideButton(Rect, "Signup", green, noHover, executed) || hoverd) { // Signup
					if (enabled) {
						PlayButtonSelect();
						txtPassword = String.Empty;
						drawingSignup = true;
						btnLoginScreenListIndex = 0;
						shipPassword = String.Empty;
					}
				}	
				Rect.y+=Rect.height+buttonPadY;
			
			}
			
			GUI.SetNextControlName("btnPlay");
			hoverd = false;
			if (currentMenuList[menuIndex]=="btnPlay" && joystick.AButtonPressed()) {
				hoverd = true;
			}

			if (ctgUIHelper.WideButton(Rect, "Play as Guest", green, noHover, executed) || hoverd) { // Play As Guest
				if (enabled) {
					shipPassword = String.Empty;
					ctgNet.SetPlayerName(ctgNet.RandomizeName ());
					// Offline forces a guest login; otherwise the normal guest login is used.
					if ((int)(ctgNet.networkSystem) == 0) {
						gs.ForceGuestLogin();
					} else {
						gs.GuestLogin();
					}
					justClickedSignupLogin = true;
					PlayButtonSelect();
				}
			}	
			Rect.y+=Rect.height+buttonPadY;
		}
		
		// An extra gap separates the play buttons from the option buttons.
		Rect.y+=buttonPadY;
		
		if (Screen.height>=700) {
			GUI.SetNextControlName("btnOptions");
			hoverd = false;
			if (currentMenuList[menuIndex]=="btnOptions" && joystick.AButtonPressed()) {
				hoverd = true;
			}

			if (ctgUIHelper.WideButton(Rect, "Options", blue, noHover, executed) || hoverd) { // Options
				if (enabled) {
					PlayButtonSelect();
					options.drawOptions = true;
				}
			}	
			Rect.y+=Rect.height+buttonPadY;
			
			
			GUI.SetNextControlName("btnNetworkSettings");
			hoverd = false;
			if (currentMenuList[menuIndex]=="btnNetworkSettings" && joystick.AButtonPressed()) {
				hoverd = true;
			}

			if (ctgUIHelper.WideButton(Rect, "Network Setup", blue, noHover, executed) || hoverd) { // NetworkSettings
				if (enabled) {
					PlayButtonSelect();
					drawingNetworkSettings = true;
				}
			}	
			Rect.y+=Rect.height+buttonPadY;
		}
		
		GUI.SetNextControlName("btnCredits");
		hoverd = false;
		if (currentMenuList[menuIndex]=="btnCredits" && joystick.AButtonPressed()) {
			hoverd = true;
		}

		if (ctgUIHelper.WideButton(Rect, "Credits", blue, noHover, executed) || hoverd) { // Credits
			if (enabled) {
				PlayButtonSelect();
				drawingCredits = true;
			}
		}					
		if (showQuit) {
			Rect.y+=Rect.height+buttonPadY;
			// Quit is not tied to gamepad A here, unlike the other buttons.
			if (ctgUIHelper.WideButton(Rect, "Quit", red, noHover, executed)) { // Quit
				if (enabled) {
					PlayButtonSelect();
					options.QuitIt ();
				}
			}	
		}

		// Moves menuIndex through currentMenuList from the gamepad's input.
		menuIndex = ctgUIHelper.HandleJoystick(menuIndex, currentMenuList);
	}
	
	/// <summary>
	/// Draws two translucent rounded panels at the top: the title and version on the left, and the
	/// network or login status on the right.
	/// </summary>
	void DrawTopOfScreen() {	
		string fullPlayerName = ctgNetworkController.GetPlayerName();

		bool snapWide = UIHelper.TightFit();

		float baseHeight = 200 * yScale;
		
		float masterMarginTop = ctgUIHelper.masterMarginTop;
		float masterMarginLeft = ctgUIHelper.masterMarginLeft;
		
		float titleLeftPad = 20 * xScale;
		float paddingTop = 15 * yScale;
		float commandWidth = 560*xScale;
		string title = "Quintet";
		string version = "";
		int playerNameFontSize = (int)(48*yScale);

		Texture2D texture = ctgUIHelper.roundedRectOn;

		snapWide = true;

		if (snapWide || Screen.height <= 720) {
			shortTop = true;
			baseHeight = 84 * yScale;
		}

		if (ctgGlobalVariables.IsIOS()) {
			version = String.Empty;
		}
		
		version = ": " + ctgVersion.thisVersion + " " + version;
		
		Color bgColor = ctgUIHelper.colorBlue;
		
		// Places the texture so its right and bottom edges land at the left margin plus
		// commandWidth and the top margin plus baseHeight. Example: a texture 600 wide at xScale 1
		// with commandWidth 560 puts x at the margin less 40.
		Rect backgroundRect = new Rect(ctgUIHelper.masterMarginLeft - (texture.width * xScale - commandWidth), ctgUIHelper.masterMarginTop - (texture.height*yScale - baseHeight), texture.width*xScale, texture.height*yScale);
		
		//	Left
		bgColor.a = 0.7f;
		GUI.color = bgColor;
		GUI.DrawTexture(backgroundRect, texture, ScaleMode.ScaleToFit);
		
		GUI.color = Color.white;

		string versionColor = ctgUIHelper.GetConsoleColor(ShipConsole.ConsoleType.Captain);
		string grey = "#666666";


		// On the short top bar the title and version share one line; otherwise the title is large
		// and the version sits 120 scaled pixels below it.
		if (snapWide || Screen.height <= 720) {
			Rect titleRect = new Rect(titleLeftPad + ctgUIHelper.masterMarginLeft, 20*yScale+masterMarginTop, commandWidth - titleLeftPad, baseHeight - paddingTop);
			GUI.Label(titleRect, "<color="+versionColor+">"+title+"</color> <color="+grey+">"+version+"</color>", ctgUIHelper.normalHeading);
		} else {
			Rect titleRect = new Rect(titleLeftPad + ctgUIHelper.masterMarginLeft, paddingTop+masterMarginTop, commandWidth - titleLeftPad, baseHeight - paddingTop);
			GUI.Label(titleRect, "<color="+versionColor+">"+title+"</color>", ctgUIHelper.largeHeading);
			titleRect.y += 120 * yScale;
			titleRect.x += 4*xScale;
			GUI.Label(titleRect, "<color="+grey+">"+version+"</color>", ctgUIHelper.normalHeading);
		}

		
		//	Right
		backgroundRect.x = Screen.width - commandWidth - ctgUIHelper.masterMarginRight;
		
		bgColor.a = 0.7f;
		GUI.color = bgColor;
		GUI.DrawTexture(backgroundRect, texture, ScaleMode.ScaleToFit);
		
		GUI.color = Color.white;
		
		
		Rect playerRect = new Rect(backgroundRect);
		playerRect.y = paddingTop+ctgUIHelper.masterMarginTop;

		playerRect.width = commandWidth;
		playerRect.x += titleLeftPad;
		
		GUILayout.BeginArea(playerRect);

		// The status line shows, by priority, offline mode, then the network error text, then the
		// logged-in name, then the wait for a login.
		if ((int)(ctgNet.networkSystem) == 0) {
			ctgUIHelper.GUILayoutLabel("<color=#666666>"+ctgUIHelper.LanguageFilter("Network")+":</color> <color=#ff0000>"+ctgUIHelper.LanguageFilter("Offline Mode!")+"</color>", ctgUIHelper.smallText);
		} else if (ctgNet.statusCode == ctgNetworkController.StatusCode.Error) {
			ctgUIHelper.GUILayoutLabel("<color=#666666>"+ctgUIHelper.LanguageFilter("Network")+":</color> <color=#ff0000>"+(ctgUIHelper.LanguageFilter(ctgNet.statusString))+"</color>", ctgUIHelper.smallText);
		} else if (gs.isGuest || gs.IsLoggedIn()) {
			ctgUIHelper.GUILayoutLabel("<color=#666666>"+ctgUIHelper.LanguageFilter("Logged in as:") + "</color> <color="+ctgUIHelper.colorBlueHex+">"+fullPlayerName+"</color>", ctgUIHelper.smallText);
		} else {
			ctgUIHelper.GUILayoutLabel("<color=#666666>"+ctgUIHelper.LanguageFilter("Logged in as:") + "</color> <color="+ctgUIHelper.colorBlueHex+">Waiting for login...</color>", ctgUIHelper.smallText);
		}

		GUILayout.EndArea();
	}

	// the stations a ship in the room list can be joined at
	private string[] roomConsoles = new string[] {
		"helm",
		"tactical",
		"engineering",
		"science",
		"viewscreen"
	};

	// clickedJoin: asks the ship's password if it has one, then joins its room
	void HandleClickedJoin(Rect containerRect) {
		// Joins straight away when the chosen ship has no hashed password, or when the password
		// was accepted on an earlier frame.
		if (ctgGlobal.Get("hashedPassword") == String.Empty || tempPasswordStatus == 1) {
			JoinRoom(ctgGlobal.Get("roomName"));
			return;
		}

		// If the ship can no longer be found by name, the join is dropped.
		ctgTeam team = FindTeamSomewhere(ctgGlobal.Get("teamName"));
		if (team == null) {
			clickedJoin = false;
			return;
		}

		GUILayout.Space(60*yScale);
		ctgUIHelper.GUILayoutLabel("Password to join " + team.teamName + "?", ctgUIHelper.normalTextCentered);
		if (tempPasswordStatus == 2) {
			ctgUIHelper.GUILayoutLabel("<color=#ff0000>Wrong password</color>", ctgUIHelper.smallTextCentered);
		}
		GUILayout.Space(20*yScale);

		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		// When isOuya, the field is driven through the gamepad button list instead of a text box.
		if (ctgGlobal.isOuya) {
			tempPassword = ButtonTextField(tempPassword, "btnTxtTempPassword", btnTempPasswordList[btnTempPasswordListIndex], true, containerRect);
		} else {
			tempPassword = TextField(tempPassword, ctgUIHelper.largeTextField, 500*xScale, containerRect, "txtTempPassword", true);
		}
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();

		GUILayout.Space(40*yScale);

		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		// Gamepad A counts as a click on Cancel only while Cancel is the selected entry in
		// btnTempPasswordList.
		bool padClick = btnTempPasswordList[btnTempPasswordListIndex] == "btnTxtTempPasswordCancel" && joystick.AButtonPressed();
		GUI.SetNextControlName("btnTxtTempPasswordCancel");
		if (ctgUIHelper.RedButton("Cancel", ctgUIHelper.smallButtonOff, true, containerRect) || padClick || joystick.BButtonPressed()) {
			PlayButtonSelect();
			clickedJoin = false;
			tempPasswordStatus = 0;
			tempPassword = String.Empty;
		}
		GUILayout.Space(40*xScale);
		padClick = btnTempPasswordList[btnTempPasswordListIndex] == "btnTxtTempPasswordOK" && joystick.AButtonPressed();
		GUI.SetNextControlName("btnTxtTempPasswordOK");
		if (ctgUIHelper.GreenButton("Join", ctgUIHelper.smallButtonOff, true, containerRect) || padClick) {
			PlayButtonSelect();
			// A right password sets status 1, so the next call joins at the top of this method;
			// status 2 shows "Wrong password". The typed text is cleared either way.
			if (team.CheckPassword(tempPassword)) {
				tempPasswordStatus = 1;
			} else {
				tempPasswordStatus = 2;
			}
			tempPassword = String.Empty;
		}
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();

		btnTempPasswordListIndex = ctgUIHelper.HandleJoystick(btnTempPasswordListIndex, btnTempPasswordList);
	}

	// the ships of this version's rooms that pass the filters and have a station open, with a button for each open station
	void DrawRoomList(Rect containerRect, bool fitsWide) {
		// Resets the row count on every frame. Example: a 646-high container at yScale 1 leaves 86
		// for the list, which with an item height of 40 fits 2 rows.
		totalRowsDisplayed = 0;
		scrollViewHeight = containerRect.height - 560*yScale;
		roomScrollRowsThatFit = (int)(scrollViewHeight / (roomScrollItemHeight*yScale));

		// While a join is in progress the list gives way to the password prompt, which is held
		// back while a web call runs or an error is pending.
		if (clickedJoin) {
			if (webAPIOverTimeLeft <= 0f && gs.errorPending == String.Empty) {
				HandleClickedJoin(containerRect);
			}
			return;
		}

		GUILayout.Space(18*yScale);

		// The built-in scroll bars are hidden; roomListScrollBar draws its own bar and keeps the
		// scroll position.
		roomListScrollBar.listScroll = GUILayout.BeginScrollView(roomListScrollBar.listScroll, false, false, GUIStyle.none, GUIStyle.none, GUILayout.Width(containerRect.width - 60*xScale), GUILayout.Height(scrollViewHeight));

		if (roomList != null) {
			foreach (RoomInfo room in roomList) {
				if (room == null) continue;
				if (!room.name.StartsWith(version.RoomPrefix())) continue;

				ctgTeam[] teams = ctgTeam.FromTeamList(ctgNetProp.GetRoomProperty(room, "teamList"));
				if (teams == null) continue;

				ctgGameType gametype = ctgGlobal.GetGameType(ctgNetProp.GetRoomProperty(room, "gameType"));

				foreach (ctgTeam team in teams) {
					// Skips ships that have no captain, are warping, or fail the password or
					// friend filter.
					if (team.captain == String.Empty) continue;
					if (team.shipStatus == "warpin" || team.shipStatus == "warpout") continue;
					if (ctgGlobal.passwordFilter == "P" && team.hashedPassword == String.Empty) continue;
					if (ctgGlobal.passwordFilter == "NOP" && team.hashedPassword != String.Empty) continue;
					if (ctgGlobal.friendFilter == "F" && !TeamHasFriend(team)) continue;
					if (ctgGlobal.friendFilter == "NOF" && TeamHasFriend(team)) continue;

					bool consoleFound = false;
					// The console filter code, lowercased, must prefix an open station: "T"
					// matches "tactical", and an empty code matches all of them.
					foreach (string console in roomConsoles) {
						if (console.StartsWith(ctgGlobal.consoleFilter.ToLower()) && ConsoleOpen(team, console)) consoleFound = true;
					}
					if (!consoleFound) continue;

					// This count drives the scroll bar and the empty-list message.
					totalRowsDisplayed++;

					string shipLabel = team.teamName;
					if (team.hashedPassword != String.Empty) shipLabel += " <color=#666666>(password)</color>";

					GUILayout.BeginHorizontal(GUILayout.Height(roomScrollItemHeight*yScale));
					ctgUIHelper.GUILayoutLabel(shipLabel, ctgUIHelper.normalText, GUILayout.Width(480*xScale));
					ctgUIHelper.GUILayoutLabel("<color=" + UIHelper.GetWordColor(team.shipType) + ">" + team.shipType + "</color>", ctgUIHelper.smallText, GUILayout.Width(240*xScale));
					if (fitsWide && gametype != null) {
						ctgUIHelper.GUILayoutLabel("<color=#666666>" + ctgUIHelper.LanguageFilter(gametype.gameName) + "</color>", ctgUIHelper.smallText, GUILayout.Width(360*xScale));
					}
					GUILayout.FlexibleSpace();
					// Shows a button for every open station, not only the filtered ones, each in
					// its console's colour.
					foreach (string console in roomConsoles) {
						if (!ConsoleOpen(team, console)) continue;
						if (ctgUIHelper.Button(ctgGlobalVariables.UpperCaseFirstLetter(console), ctgUIHelper.superSmallButtonOff, UIHelper.HexToColor(UIHelper.GetConsoleColor(console)), false, containerRect)) {
							JoinShip(room, team, console);
						}
						GUILayout.Space(10*xScale);
					}
					GUILayout.EndHorizontal();
				}
			}
		}

		if (totalRowsDisplayed == 0) {
			ctgUIHelper.GUILayoutLabel("<color=#666666>There are no ships to join right now.</color>", ctgUIHelper.normalText);
		}

		GUILayout.EndScrollView();
	}

	// whether a ship type has a console: its config's console list, which the ship's ctgInterface gets, else the ship itself
	bool HasConsole(string shipType, string console) {
		ctgConfig config = GetConfig(shipType);
		if (config != null && config.consoleList != String.Empty) {
			// A plain substring test on the config's list string.
			return config.consoleList.Contains(console.ToLower());
		}

		// Loads the ship prefab from ResourceFolder(shipType) followed by the type name; if no
		// prefab loads, the ship has no console.
		GameObject ship = (GameObject)Resources.Load(ctgGlobalVariables.ResourceFolder(shipType) + shipType);
		if (ship == null) return false;
		return ShipConsole.HasConsole(ship.GetComponent<ctgInterface>(), console);
	}

	// "/join <ship name> [console]" from the chat: joins that ship from the menu, at the viewscreen unless a console is named
	public void ProcessCommand(string s) {
		// Empty entries are removed, so runs of spaces act as a single separator.
		string[] parts = s.Split(new char[] {' '}, StringSplitOptions.RemoveEmptyEntries);
		if (parts.Length < 2 || parts[0].ToLower() != "/join" || roomList == null) return;

		string console = "viewscreen";
		int nameParts = parts.Length - 1;
		// The last word counts as the console only when it names one of roomConsoles and a ship
		// name still remains. Example: "/join Red Star science" joins "Red Star" at science, while
		// "/join Helm" looks for a ship named Helm and joins it at the viewscreen.
		if (parts.Length > 2 && Array.IndexOf(roomConsoles, parts[parts.Length - 1].ToLower()) >= 0) {
			console = parts[parts.Length - 1].ToLower();
			nameParts--;
		}
		string shipName = String.Join(" ", parts, 1, nameParts);

		foreach (RoomInfo room in roomList) {
			if (room == null) continue;
			if (!room.name.StartsWith(version.RoomPrefix())) continue;

			// The first room in list order with a ship of that name and the console open wins.
			ctgTeam team = ctgTeam.FindTeam(ctgNetProp.GetRoomProperty(room, "teamList"), shipName);
			if (team != null && ConsoleOpen(team, console)) {
				JoinShip(room, team, console);
				return;
			}
		}
		chat.AddLogMessage("No open " + console + " on a ship named " + shipName);
	}

	// a station one can join: free, not locked, and on the ship (every ship but a Solo or an escape pod has viewscreens), as in FindDeviceID
	bool ConsoleOpen(ctgTeam team, string console) {
		// An occupied or locked station is closed, as is any station on a solo ship or an escape
		// pod.
		if (team.AtConsole(console) != String.Empty || team.IsConsoleLocked(console)) return false;
		if (team.shipType.EndsWith("-Solo") || team.shipType.EndsWith("-EscapePod")) return false;
		if (console == "viewscreen" || console == "backviewscreen") return true;
		return HasConsole(team.shipType, console);
	}

	// the room list's and "/join"'s join: the checks FindDeviceID makes, then DoJoining
	void JoinShip(RoomInfo room, ctgTeam team, string console) {
		// Unlike FindDeviceID, this path leaves clickedJoin alone and starts the join as soon as
		// every check passes.
		if (team.HasPlayer(ctgNetworkController.GetPlayerName())) {
			showNameInUse = true;
			return;
		}

		string gameTypeName = ctgNetProp.GetRoomProperty(room, "gameType");
		int jsonSize = ctgNetProp.GetRoomPropertyAsInt(room, "customJSONSize");
		ctgGameType gametype = ctgGlobal.GetGameType(gameTypeName);
		// For a custom game the decompressed type replaces the looked-up one; if it comes back
		// null, nothing happens.
		if (jsonSize != 0) {
			gametype = GetDecompressedCustomGameType(room, gameTypeName, jsonSize);
		}
		if (gametype == null) return;

		if (gametype.id != string.Empty && gametype.customJSON != String.Empty) {
			gs.SetDetails(gametype.id, gametype.customJSON);
		}

		// The press sound plays whether the join goes ahead or a dialog opens.
		PlayButtonPress();
		if (gametype.requiresUpgrade && !IsUpgraded()) {
			showNeedsUpgrade = true;
		} else if (!ctgGlobal.HasScenario(gametype.id)) {
			showNoScenario = true;
		} else if (gametype.requiresAccount && gs.isGuest) {
			showNeedsAccount = true;
		} else {
			DoJoining(console, team.teamName, gametype, room.name, team.shipType, team.hashedPassword);
		}
	}
	#endregion
}

/*
 * Draws the captain's console with Unity's immediate-mode GUILayout, so the whole layout and every
 * button check run again each time it is drawn. DrawMissions either falls back to the map view or
 * builds a centred panel: a header with three list tabs, the warp map grid, a scroll list chosen
 * by consoleListType, location descriptions and a Close button, then a separate scrollbar placed
 * in screen space. Buttons in the list go through AcceptMission and ChooseScenario, which write
 * the choice into ctgGlobal and send it through ctgNet. The list reads that choice back on the
 * next draw to show "Active" or "Selected". DrawTeamScore and DrawTeamObjectList draw per-faction
 * score and object rows, indexing the game type's parallel team arrays by faction.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public partial class ctgOptions : MonoBehaviour {

    /// <summary>
    /// Builds the console from the current game type and global state. Early exits leave
    /// drawMissions false. On the full path it ends the GUILayout area before it positions the
    /// external scrollbar, so that scrollbar is drawn in screen coordinates rather than inside the
    /// area.
    /// </summary>
    void DrawMissions(ctgGameType currentGameType) {
        bool mapOnly = MapOnly();
        bool hasCapture = false;
        if (currentGameType.map != null) {
            hasCapture = currentGameType.map.hasCapture;
        }

        // Coordinates mode or a map-only game replaces the console with the plain map and returns
        // before any team or mission lookup.
        if (useCordsMode || mapOnly) {
            drawMissions = false;
            drawMap = true;
            DrawMap(currentGameType);
            return;
        }

        bool isRanked = ctgGlobal.IsUpgraded();
        string teamName = ctgGlobal.Get("teamName");

        // The null-map check must come before the layout code below, because FindLocation and
        // TotalLocations are called on currentGameType.map without further checks.
        if (ctgGlobal.warpSequenceStarted || ctgGlobal.warpSequenceActivated || currentGameType.map == null) {
            drawMissions = false;
            return;
        }

        if (!ctgNetworkController.IsConnected()) {
            drawMissions = false;
        }
        // The mission string comes from the player's team when one is found under the stored team
        // name, otherwise from the global value; an empty team value also falls back to the global
        // one.
        ctgTeam myTeam = ctgTeam.FindTeam(ctgNetProp, teamName);
        string teamMission = string.Empty;
        if (myTeam != null) {
            teamMission = myTeam.currentMissionInfo;
        } else {
            teamMission = ctgGlobal.currentMissionInfo;
        }
        if (teamMission == string.Empty) teamMission = ctgGlobal.currentMissionInfo;


        // For a string written by AcceptMission, such as "k1,<guid>,Name,B4,", cords[0] is "k1"
        // and cords[1] is the GUID. Splitting an empty string yields one empty entry, so the
        // length guards keep both fields empty in that case instead of throwing.
        string[] cords = teamMission.Split(',');
        string teamMissionX = string.Empty;
        string teamMissionY = string.Empty;
        if (cords.Length > 0) teamMissionX = cords[0];
        if (cords.Length > 1) teamMissionY = cords[1];

        ctgUIHelper.BlackOut(0.9f);

        // The panel is laid out on a 1920x1200 design size scaled per axis. With xScale 0.5 it is
        // 960 pixels wide.
        float canvasWidth = (1920 * xScale);
        float canvasHeight = (1200 * yScale);

        float locationHeight = 0f;
        // Location descriptions add 60 scaled units of height, plus 140 more when the map has over
        // 25 locations. At yScale 1 that gives 1200 + 60 + 140 = 1400. locationHeight is kept
        // because the list area below shrinks by the same amount.
        if (currentGameType.useLocationDescriptions) {
            if (currentGameType.map.TotalLocations() > 25) {
                locationHeight = 140 * yScale;
            } 
            canvasHeight += (60 * yScale);
            canvasHeight += locationHeight;
        }

        Texture2D bgTexture = ctgUIHelper.roundedRectBlackOn;
        Color originalbgColor = ctgUIHelper.colorBlue;

        GUIStyle textStyle = new GUIStyle(ctgUIHelper.normalText);
        GUIStyle headingStyle = ctgUIHelper.normalTextCentered;

        Color faintColor = ctgUIHelper.colorBlue;
        faintColor.a = 0.8f;

        // Centres the panel on screen; every later GUILayout call is relative to this rect once
        // BeginArea is called.
        Rect canvasRect = new Rect(Screen.width / 2 - canvasWidth / 2, Screen.height / 2 - canvasHeight / 2, canvasWidth, canvasHeight);

        GUI.color = faintColor;
        GUI.color = Color.white;

        float originalPadding = 40 * xScale;
        float indentPadding = 6 * yScale;

        // textStyle is a copy of normalText, so setting its margin does not change the shared
        // style used elsewhere.
        textStyle.margin.left = (int)originalPadding;

        ctgLocation currentLocation = currentGameType.map.FindLocation(ctgGlobal.currentCoords);
        string currentLocationStr = ctgGameType.CoordsName(currentLocation.coords);

        //current tile colour
        string tileType = string.Empty;
        // GetTileColor also returns the tile type through the out parameter. Its colour is turned
        // into a hex string so the location title can be tinted like its map tile.
        Color currentTileColor = ctgGameType.GetTileColor(clientController, currentGameType, currentLocation, out tileType);
        string tileColorStr = UIHelper.ColorToHex(currentTileColor);

        string colorStr = string.Empty;
        string locationStr = "<color=#ffffff>"+currentLocationStr+"</color>";
        // A location with a title shows coordinates plus title in the tile colour, passed through
        // LanguageFilter. An untitled one shows only its coordinate name in white.
        if (currentLocation.title != string.Empty) {
            locationStr = "<color="+tileColorStr+">" + ctgUIHelper.LanguageFilter(currentLocationStr + " " + currentLocation.title) + "</color>";
        }

        colorStr += ctgUIHelper.LanguageFilter(currentGameType.gameName)+" - ";
        colorStr += "<color=#888888>" + ctgUIHelper.LanguageFilter("Location") + ":</color> " + locationStr;

        // Every Begin call from here to EndArea is paired with an End in the same order on every
        // path through the method. Adding an early return or an unmatched Begin between them would
        // unbalance the layout groups.
        GUILayout.BeginArea(canvasRect);
        GUILayout.BeginVertical();

        GUILayout.Space(20 * yScale);

        GUILayout.BeginHorizontal();

        GUILayout.Space(40 * xScale);

        GUILayout.BeginVertical();

        ctgUIHelper.GUILayoutLabel("Captain's Console", ctgUIHelper.largeHeading);
        ctgUIHelper.GUILayoutLabel(colorStr, ctgUIHelper.normalText);
        
        GUILayout.EndVertical();
        GUILayout.FlexibleSpace();

        GUILayout.BeginVertical();

        ctgUIHelper.GUILayoutLabel("Scenarios", ctgUIHelper.nearlyAlmostLargeHeading);

        // Each tab button uses the "on" style when it matches consoleListType. A press changes
        // consoleListType before the list branch reads it further down, so the new list appears in
        // the same draw.
        GUILayout.BeginHorizontal();
        GUIStyle infoStyle = ctgUIHelper.smallButtonOff;
        if (consoleListType == ConsoleListType.Missions) {
            infoStyle = ctgUIHelper.smallButtonOn;
        }

        // Maps with capture show the first tab as "Sectors" instead of "Open Space"; both select
        // the Missions list.
        string listOptionStr = "Open Space";
        if (hasCapture) listOptionStr = "Sectors";
        if (ctgUIHelper.GreenButton(listOptionStr, infoStyle, true, canvasRect)) {
            PlayButtonPress();
            consoleListType = ConsoleListType.Missions;
        }

        GUILayout.Space(20 * xScale);

        infoStyle = ctgUIHelper.smallButtonOff;
        if (consoleListType == ConsoleListType.Yours) {
            infoStyle = ctgUIHelper.smallButtonOn;
        }
        if (ctgUIHelper.BlueButton("Yours", infoStyle, true, canvasRect)) {
            PlayButtonPress();
            consoleListType = ConsoleListType.Yours;
        }

        GUILayout.Space(20 * xScale);

        infoStyle = ctgUIHelper.smallButtonOff;
        if (consoleListType == ConsoleListType.CustomScenarios) {
            infoStyle = ctgUIHelper.smallButtonOn;
        }
        if (ctgUIHelper.RedButton("Others", infoStyle, true, canvasRect)) {
            PlayButtonPress();
            consoleListType = ConsoleListType.CustomScenarios;
        }

        GUILayout.EndHorizontal();

        GUILayout.EndVertical();

        GUILayout.Space(40 * xScale);

        GUILayout.EndHorizontal();

        // lineStyle is a 2-unit-high blank label with a white texture. GUI.color tints it into a
        // horizontal rule, and the same style is reused for separators between scenarios and above
        // the footer.
        GUIStyle lineStyle = new GUIStyle(ctgUIHelper.mediumHeading);
        lineStyle.fixedHeight = 2 * yScale;
        lineStyle.normal.background = ctgUIHelper.darkGrey;

        GUILayout.Space(16 * yScale);
        GUI.color = ctgUIHelper.colorBlue;
        lineStyle.normal.background = ctgUIHelper.whiteTex;
        ctgUIHelper.GUILayoutLabel(" ", lineStyle);
        GUI.color = Color.white;
        GUILayout.Space(16 * yScale);

        // missions stays null when the game type has no mission list, which makes the mission loop
        // below draw nothing.
        List<ctgMission> missions = null;
        if (currentGameType.missionList != null) {
            missions = currentGameType.missionList.missionList;
        }

        GUILayout.BeginHorizontal();

        GUILayout.Space(20 * xScale);
        GUILayout.BeginVertical();

        GUILayout.Space(10 * yScale);

        ctgUIHelper.GUILayoutLabel("<color=#888888>Select warp destination:</color>", ctgUIHelper.normalTextCentered);
        // A hint is shown only for short warp ranges: below 2 means adjacent only, below 3 means
        // two sectors. A maxWarpDistance of 3 or more shows no hint.
        if (currentGameType.maxWarpDistance < 2f) {
            ctgUIHelper.GUILayoutLabel("You can only warp to an adjacent area.", ctgUIHelper.smallTextCentered);
        } else if (currentGameType.maxWarpDistance < 3f) {
            ctgUIHelper.GUILayoutLabel("You can warp up to 2 sectors away.", ctgUIHelper.smallTextCentered);
        }

        GUILayout.Space(10 * yScale);

        DrawMapFilter(canvasRect);

        GUILayout.Space(20 * yScale);

        DrawMapGrid(currentGameType, mapOnly, canvasRect);

        GUILayout.EndVertical();

        GUILayout.Space(20 * xScale);
        GUILayout.BeginVertical();

        // Mirrors the list column's position in screen space: offset 704 and 240 design units from
        // the panel corner, 1140 wide, and 440 units plus locationHeight shorter than the panel.
        // It sizes the scroll view and later places the external scrollbar.
        Rect wideDisplayRect = new Rect(canvasRect);
        wideDisplayRect.x = wideDisplayRect.x + (704 * xScale);
        wideDisplayRect.y = wideDisplayRect.y + (240 * yScale);
        wideDisplayRect.height = wideDisplayRect.height - (440 * yScale);
        wideDisplayRect.width = 1140 * xScale;
        wideDisplayRect.height -= locationHeight;

        float listBoxWidth = wideDisplayRect.width;
        // The scrollbar is 30 units shorter than the scroll view it drives.
        float listBoxHeight = wideDisplayRect.height - (30 * yScale);
        int listDisplayTotal = 0;

        // Both built-in scrollbars are hidden with GUIStyle.none. The scroll offset lives in
        // missionListScrollBar, so it persists between draws and the custom scrollbar drawn at the
        // end can move it.
        missionListScrollBar.listScroll = GUILayout.BeginScrollView(missionListScrollBar.listScroll, false, false, GUIStyle.none, GUIStyle.none, GUILayout.Width(listBoxWidth), GUILayout.Height(wideDisplayRect.height));

        string shipType = string.Empty;
        if (myTeam != null) {
            shipType = myTeam.shipType;
        } else {
            shipType = ctgGlobal.Get("shipType");
        }

        string race = ctgAI.GetRace(shipType);


        GUIStyle goButtonStyle = new GUIStyle(ctgUIHelper.smallText);
        goButtonStyle.normal.textColor = ctgUIHelper.colorBlue;

        // The Missions tab lists the game type's missions, then either capture standings or
        // shortcuts to the built-in scenarios and the main menu.
        if (consoleListType == ConsoleListType.Missions) {

            GUILayout.Space(20 * yScale);

            ctgUIHelper.GUILayoutLabel(currentGameType.gameName, ctgUIHelper.normalText);
            GUILayout.Space(10 * yScale);
            if (hasCapture) {
                GUI.color = Color.grey;
                ctgUIHelper.GUILayoutLabel("Total owned sectors:", ctgUIHelper.normalTextRegular);
            } else {
                GUI.color = Color.grey;
                ctgUIHelper.GUILayoutLabel("Choose a nearby sector on the map to warp to.", ctgUIHelper.normalTextRegular);
                GUILayout.Space(10 * yScale);
                ctgUIHelper.GUILayoutLabel("You can also warp to your own scenarios or other players.", ctgUIHelper.normalTextRegular);
            }

            GUILayout.Space(40 * yScale);
            GUI.color = Color.white;

            if (missions != null) {
                // The active mission is identified by parsing the team's mission string into a
                // key. A listed mission with the same key shows "Active" instead of an Accept
                // button.
                string activeKey = new ctgMissionData(teamMission).missionKey;
                foreach (ctgMission m in missions) {
                    GUILayout.BeginHorizontal();
                    GUILayout.BeginVertical();
                    ctgUIHelper.GUILayoutLabel(ctgUIHelper.LanguageFilter(m.name) + " <color=#888888>[" + m.location + "]</color>", ctgUIHelper.normalText);
                    ctgUIHelper.GUILayoutLabel("<color=#888888>" + ctgUIHelper.LanguageFilter(m.description) + "</color>", ctgUIHelper.smallText, GUILayout.Width(800 * xScale));
                    GUILayout.EndVertical();
                    GUILayout.FlexibleSpace();
                    // Lock beats Active. A player without an upgraded account sees "N/A" even on
                    // the active mission, and only an unlocked, inactive mission gets a live
                    // Accept button.
                    if (m.requiresUpgrade && !isRanked) {
                        ctgUIHelper.GreyButton("N/A", ctgUIHelper.smallButtonOff, false, canvasRect);
                    } else if (m.key == activeKey) {
                        ctgUIHelper.GreyButton("Active", ctgUIHelper.smallButtonOff, false, canvasRect);
                    } else {
                        // Names the Accept button "btnMission_" plus the mission key so focus can
                        // be set or queried per mission by name.
                        GUI.SetNextControlName("btnMission_" + m.key);
                        if (ctgUIHelper.GreenButton("Accept", ctgUIHelper.smallButtonOff, false, canvasRect)) {
                            AcceptMission(m, teamName);
                        }
                    }
                    GUILayout.EndHorizontal();
                    GUILayout.Space(20 * yScale);
                }
            }

            // captureLists and captureListsTotal are indexed in parallel with teamNameList and
            // teamColorList, so each needs at least as many entries as there are team names.
            if (hasCapture) {
                for (int ii = 0; ii < currentGameType.teamNameList.Length; ii++) {
                    ctgUIHelper.GUILayoutLabel("<color=" + currentGameType.teamColorList[ii] + ">" + currentGameType.teamNameList[ii] + " (" + captureListsTotal[ii] + ")</color>", ctgUIHelper.normalText);
                    string mapStr = string.Empty;
                    // Each team's owned sectors are stored as one pipe-separated string; empty
                    // entries are dropped. They are joined with ", " and wrapped every 25 names.
                    // For example, 30 sectors give one line of 25 and a second line of 5.
                    string[] split = captureLists[ii].Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
                    int linePadding = 0;
                    for (int jj = 0; jj < split.Length; jj++) {
                        if (linePadding >= 25) {
                            linePadding = 0;
                            mapStr += "\n";
                        }
                        if (linePadding > 0) {
                            mapStr += ", ";
                        }
                        mapStr += split[jj];
                        linePadding++;
                    }
                    ctgUIHelper.GUILayoutLabel("<color=" + currentGameType.teamColorList[ii] + ">" + mapStr + "</color>", ctgUIHelper.smallText);
                    GUILayout.Space(30 * yScale);
                }
                GUI.color = Color.white;
            } else {

                // Each built-in scenario shortcut is hidden while it is already the current game.
                // Choosing one does not move the player: it requests the scenario details, records
                // it as the next desired scenario and sends an empty desired location with faction
                // -1, and the move happens on the next warp.
                if (currentGameType.id != "openspace") {
                    string scenarioName = "openspace";
                    string scenarioTitle = "PVP Sandbox";
                    GUILayout.Space(20 * yScale);
                    ctgUIHelper.GUILayoutLabel("Go to PVP Sandbox", ctgUIHelper.normalText);
                    GUI.color = Color.grey;
                    ctgUIHelper.GUILayoutLabel("You will start in your home sector.", ctgUIHelper.normalTextRegular);
                    GUI.color = Color.white;

                    GUILayout.Space(20 * yScale);

                    // Once recorded as next desired, the button becomes a disabled "Selected" with
                    // a reminder to warp; it stays that way until nextDesiredScenario changes.
                    if (ctgGlobal.nextDesiredScenario == "openspace") {
                        ctgUIHelper.GreyButton("Selected", ctgUIHelper.smallButtonOff, false, canvasRect);
                        GUILayout.Space(20 * yScale);
                        ctgUIHelper.GUILayoutLabel("Use warp to voyage home.", ctgUIHelper.smallText);
                    } else {
                        if (ctgUIHelper.GreenButton("PVP Sandbox", ctgUIHelper.smallButtonOff, false, canvasRect)) {
                            PlayButtonPress();
                            string desiredLocation = string.Empty;
                            gs.RequestCustomScenarioDetails(scenarioName);
                            ctgGlobal.nextDesiredScenario = scenarioName;
                            ctgGlobal.nextDesiredScenarioName = scenarioTitle;
                            ctgNet.SetDesiredLocation(desiredLocation, scenarioName, scenarioTitle, teamName, -1);
                        }
                    }
                }

                if (currentGameType.id != "os2") {
                    string scenarioName = "os2";
                    string scenarioTitle = "Open Space 2.0";
                    GUILayout.Space(20 * yScale);
                    ctgUIHelper.GUILayoutLabel("Go to Open Space 2.0", ctgUIHelper.normalText);
                    GUI.color = Color.grey;
                    ctgUIHelper.GUILayoutLabel("You will start in your home sector.", ctgUIHelper.normalTextRegular);
                    GUI.color = Color.white;

                    GUILayout.Space(20 * yScale);

                    if (ctgGlobal.nextDesiredScenario == "os2") {
                        ctgUIHelper.GreyButton("Selected", ctgUIHelper.smallButtonOff, false, canvasRect);
                        GUILayout.Space(20 * yScale);
                        ctgUIHelper.GUILayoutLabel("Use warp to voyage home.", ctgUIHelper.smallText);
                    } else {
                        if (ctgUIHelper.GreenButton("OS 2.0", ctgUIHelper.smallButtonOff, false, canvasRect)) {
                            PlayButtonPress();
                            string desiredLocation = string.Empty;
                            gs.RequestCustomScenarioDetails(scenarioName);
                            ctgGlobal.nextDesiredScenario = scenarioName;
                            ctgGlobal.nextDesiredScenarioName = scenarioTitle;
                            ctgNet.SetDesiredLocation(desiredLocation, scenarioName, scenarioTitle, teamName, -1);
                        }
                    }
                }

                //Exit

                GUILayout.Space(60 * yScale);
                ctgUIHelper.GUILayoutLabel("Exit to Main Menu", ctgUIHelper.normalText);

                GUILayout.Space(10 * yScale);
                GUI.color = Color.grey;
                ctgUIHelper.GUILayoutLabel("Exit this scenario and return to the main menu.", ctgUIHelper.normalTextRegular);
                GUI.color = Color.white;

                GUILayout.Space(20 * yScale);

                // Main Menu hides every panel and raises leaveRoom instead of leaving the room
                // from inside the drawing code.
                if (ctgUIHelper.RedButton("Main Menu", ctgUIHelper.smallButtonOff, false, canvasRect)) {
                    PlayButtonPress();
                    HideAll();
                    leaveRoom = true;
                }
            }
        } else if (consoleListType == ConsoleListType.Yours || consoleListType == ConsoleListType.CustomScenarios) {

            // A null list and an empty list both show the loading message, so an empty server
            // response looks the same as a pending one.
            bool error = false;

            if (gs.customScenarios == null) {
                error = true;
            } else if (gs.customScenarios.Count <= 0) {
                error = true;
            } else {
                error = false;
            }

            if (error) {
                ctgUIHelper.GUILayoutLabel("Loading scenario list...", ctgUIHelper.normalHeading);
            } else {

                listDisplayTotal = 0;

                for (int ii = 0; ii < gs.customScenarios.Count; ii++) {
                    // Each entry is a JSON object turned into a dictionary and read by key with
                    // GetString and GetInt.
                    var dict = ctgGlobalVariables.GetDictionaryFromJsonObject(gs.customScenarios[ii]);

                    string scenarioID = ctgGameType.GetString(dict, "id");
                    string scenarioName = ctgGameType.GetString(dict, "name");
                    string scenarioDescription = ctgGameType.GetString(dict, "description");
                    string creatorName = ctgGameType.GetString(dict, "createdby");
                    int teamSetup = ctgGameType.GetInt(dict, "teamSetup");

                    // "Yours" keeps only scenarios whose creator matches the user name, ignoring
                    // case; "Others" keeps the rest. Skipped entries do not count toward
                    // listDisplayTotal.
                    if (consoleListType == ConsoleListType.Yours) {
                        if (creatorName.ToLower() != gs.userName.ToLower()) continue;
                    } else {
                        if (creatorName.ToLower() == gs.userName.ToLower()) continue;
                    }

                    // listDisplayTotal counts only shown entries. It puts a separator above every
                    // entry except the first, decides whether the empty message appears, and gives
                    // the scrollbar its item count.
                    listDisplayTotal++;

                    if (listDisplayTotal > 1) {
                        GUILayout.Space(20 * yScale);
                        GUI.color = new Color(1f, 1f, 1f, 0.6f);
                        ctgUIHelper.GUILayoutLabel(" ", lineStyle);
                        GUI.color = Color.white;
                        GUILayout.Space(20 * yScale);
                    }

                    GUILayout.BeginHorizontal();

                    GUILayout.BeginVertical();
                    ctgUIHelper.GUILayoutLabel(scenarioName, ctgUIHelper.normalHeading);
                    ctgUIHelper.GUILayoutLabel("<color=#888888>" + ctgUIHelper.LanguageFilter(scenarioDescription) + "</color>", ctgUIHelper.smallText, GUILayout.Width(800 * xScale));
                    ctgUIHelper.GUILayoutLabel("<color=#888888>" + ctgUIHelper.LanguageFilter("Created By")+": </color> " + creatorName, ctgUIHelper.smallText);
                    string currentStatus = "<color=#888888>" + ctgUIHelper.LanguageFilter("None") + "</color>";                    

                    bool isActiveScenario = false;
                    
                    // A selected scenario shows "Loading Data..." until gs.customScenarioFileData
                    // has an entry for its ID. Being the current game overrides either status with
                    // "Active".
                    if (ctgGlobal.nextDesiredScenario == scenarioID) {
                        if (!gs.customScenarioFileData.ContainsKey(scenarioID)) {
                            currentStatus = "<color=#aa0000>" + ctgUIHelper.LanguageFilter("Loading Data...") + "</color>";
                        } else {
                            currentStatus = "<color=#00aa00>" + ctgUIHelper.LanguageFilter("Selected - Use warp to enter scenario.") + "</color>";
                        }
                    }                    

                    if (currentGameType.id == scenarioID) {
                        isActiveScenario = true;
                        currentStatus = "<color=#00aa00>" + ctgUIHelper.LanguageFilter("Active") + "</color>";
                    }

                    // Without an upgraded account the status line is replaced by an upgrade
                    // notice. The clickable link appears only when OKToBeTakei returns true and
                    // the ctgSteam check reports false.
                    if (!isRanked) {
                        GUILayout.BeginHorizontal();
                        ctgUIHelper.GUILayoutLabel("<color=#ff00ff>" + ctgUIHelper.LanguageFilter("Requires Upgraded Account")+"</color>", ctgUIHelper.smallText);
                        if (ctgGlobalVariables.OKToBeTakei() && !ctgSteam.SteamIsRunning()) {
                            GUILayout.Space(10 * xScale);
                            ctgUIHelper.GUILayoutLabel("Visit ", ctgUIHelper.smallText);
                            GUILayout.Space(10 * xScale);
                            if (ctgUIHelper.GUILayoutButton("www.upgrade-portal.example", goButtonStyle)) {
                                Application.OpenURL("http://www.upgrade-portal.example");
                            }
                            ctgUIHelper.GUILayoutLabel(" to upgrade.", ctgUIHelper.smallText);
                        }
                        GUILayout.FlexibleSpace();
                        GUILayout.EndHorizontal();
                    } else {
                        ctgUIHelper.GUILayoutLabel("<color=#888888>" + ctgUIHelper.LanguageFilter("Status") + ": </color>" + currentStatus, ctgUIHelper.smallText);
                    }

                    GUILayout.EndVertical();
                    GUILayout.BeginVertical();

                    GUILayout.Space(40 * yScale);

                    // Same precedence as missions: lock first, then Active, then the selection
                    // state, and only otherwise live choice buttons.
                    if (!isRanked) {
                        GUI.color = new Color(1f, 1f, 1f, 0.5f);
                        ctgUIHelper.GreyButton("N/A", ctgUIHelper.smallButtonOff, false, canvasRect);
                        GUI.color = Color.white;
                    } else if (isActiveScenario) {
                        ctgUIHelper.GreyButton("Active", ctgUIHelper.smallButtonOff, false, canvasRect);
                    } else if (ctgGlobal.nextDesiredScenario == scenarioID) {
                        // When teamSetup equals 20, a selected scenario shows "Red Team" for
                        // nextDesiredFaction 0 and "Blue Team" for any other value. Unselected, it
                        // offers Red (Vtran) and Blue (Nimbus) buttons instead of one Choose
                        // button, which passes faction -1.
                        if (teamSetup == 20) {
                            if (ctgGlobal.nextDesiredFaction == 0) {
                                ctgUIHelper.GreyButton("Red Team", ctgUIHelper.smallButtonOff, false, canvasRect);
                            } else {
                                ctgUIHelper.GreyButton("Blue Team", ctgUIHelper.smallButtonOff, false, canvasRect);
                            }
                        } else {
                            ctgUIHelper.GreyButton("Selected", ctgUIHelper.smallButtonOff, false, canvasRect);
                        }
                    } else {
                        if (teamSetup == 20) {
                            GUIStyle buttonStyle = ctgUIHelper.superSmallButtonOff;                            
                            GUILayout.BeginHorizontal();
                            if (ctgUIHelper.RedButton("Red", buttonStyle, false, canvasRect)) {
                                ChooseScenario(scenarioID, scenarioName, teamName, (int)ctgAI.ctgFaction.Vtran);
                            }
                            GUILayout.Space(10 * xScale);
                            if (ctgUIHelper.BlueButton("Blue", buttonStyle, false, canvasRect)) {
                                ChooseScenario(scenarioID, scenarioName, teamName, (int)ctgAI.ctgFaction.Nimbus);
                            }
                            GUILayout.EndHorizontal();
                        } else {
                            if (ctgUIHelper.GreenButton("Choose", ctgUIHelper.smallButtonOff, false, canvasRect)) {
                                ChooseScenario(scenarioID, scenarioName, teamName, -1);
                            }
                        }
                    }

                    GUILayout.EndVertical();

                    GUILayout.EndHorizontal();
                }

                // This message also appears on the Others tab when every scenario was filtered out
                // as the user's own.
                if (listDisplayTotal == 0) {
                    ctgUIHelper.GUILayoutLabel("You have not created any custom scenarios yet.", ctgUIHelper.normalHeading);
                }
            }
        }

        GUILayout.EndScrollView();
        GUILayout.EndVertical();

        GUILayout.FlexibleSpace();

        GUILayout.Space(10 * xScale);

        GUILayout.EndHorizontal();

        GUILayout.Space(10 * yScale);

        GUI.color = ctgUIHelper.colorBlue;
        lineStyle.normal.background = ctgUIHelper.whiteTex;
        ctgUIHelper.GUILayoutLabel(" ", lineStyle);
        GUI.color = Color.white;

        if (currentGameType.useLocationDescriptions) {
            GUILayout.Space(16 * yScale);
        } else {
            GUILayout.Space(14 * yScale);
        }

        GUILayout.BeginHorizontal();

        GUILayout.Space(20 * xScale);

        GUILayout.BeginVertical();

        // Location descriptions sit beside the Close button under the bottom rule; their extra
        // height was already added to the canvas.
        DrawLocationDescriptionsSorted(currentGameType);

        GUILayout.EndVertical();

        GUILayout.FlexibleSpace();

        GUILayout.BeginVertical();

        if (currentGameType.useLocationDescriptions) {
            GUILayout.Space(30 * yScale);
        }

        GUIStyle buttonStyleOff = ctgUIHelper.wideButton;

        // The Close button switches to the medium style for maps with over 25 locations, the same
        // threshold that enlarged the description area.
        if (currentGameType.map.TotalLocations() > 25) {
            buttonStyleOff = ctgUIHelper.mediumButton;
        }

        // The joystick's A or B button closes the console just like the Close button.
        if (ctgUIHelper.GreenButton("Close", buttonStyleOff, true, canvasRect) || joystick.AButtonPressed() || joystick.BButtonPressed()) {
            PlayButtonPress();
            HideAll();
        }

        GUILayout.EndVertical();

        GUILayout.FlexibleSpace();

        GUILayout.EndHorizontal();

        GUILayout.Space(20 * yScale);

        GUILayout.EndVertical();

        GUILayout.EndArea();

        // The scrollbar is placed 30 units to the right of the list area, is 40 units wide and is
        // as tall as listBoxHeight; scrollRectFudge is the same rect 20 units wider.
        // listDisplayTotal is only incremented in the scenario lists, so on the Missions tab it
        // passes 0.
        float scrollBarWidth = 40f * xScale;

        missionListScrollBar.scrollRect = new Rect(wideDisplayRect.x + wideDisplayRect.width + (30 * xScale),
          wideDisplayRect.y, scrollBarWidth, listBoxHeight);

        missionListScrollBar.scrollRectFudge = new Rect(missionListScrollBar.scrollRect);
        missionListScrollBar.scrollRectFudge.width += (20 * xScale);
        missionListScrollBar.DrawScrollBar(4, listDisplayTotal, 200, xScale, yScale);

    }


    // the team takes the mission on: it starts here when the captain is at its location, else on arrival there
    void AcceptMission(ctgMission m, string teamName) {
        PlayButtonPress();
        // Mission string layout is key, a new GUID, name, location and a trailing comma. Because
        // the GUID is new on every call, accepting the same mission twice produces two different
        // strings.
        string missionInfo = m.key + "," + Guid.NewGuid().ToString() + "," + m.name + "," + m.location + ",";
        // The team's mission string is stored first. The mission starts at once when the current
        // coordinates' name equals the mission location; otherwise the ship is sent to the
        // coordinates parsed from that location.
        ctgNet.SetTeamMissionInfo(teamName, missionInfo);
        if (m.location == ctgGameType.CoordsName(ctgGlobal.currentCoords)) {
            ctgNet.MissionStartup(teamName, missionInfo);
        } else {
            SendCoords(ctgGameType.NameToCoords(m.location));
        }
    }

    /// <summary>
    /// Records the custom scenario as the next destination without moving the player. It requests
    /// the scenario's details, stores the ID, name and faction in ctgGlobal and sends an empty
    /// desired location. The scenario list reads nextDesiredScenario and nextDesiredFaction back to
    /// show "Selected" or the chosen team.
    /// </summary>
    public void ChooseScenario(string customScenarioID, string customScenarioName, string teamName, int desiredFaction) {
        PlayButtonPress();
        string desiredLocation = string.Empty;
        gs.RequestCustomScenarioDetails(customScenarioID);
        ctgGlobal.nextDesiredScenario = customScenarioID;
        ctgGlobal.nextDesiredScenarioName = customScenarioName;
        ctgGlobal.nextDesiredFaction = desiredFaction;
        ctgNet.SetDesiredLocation(desiredLocation, customScenarioID, customScenarioName, teamName, desiredFaction);
    }

    /// <summary>
    /// Shows one faction's captured total against a target of 8, or 25 when the game name contains
    /// "5x5". For example, a "5x5" game with teamTotals[1] = 12 shows team 1's name and "12/25" in
    /// its colour. currentFaction indexes teamColorList, teamNameList and teamTotals alike.
    /// </summary>
    void DrawTeamScore(ctgInstance id, int currentFaction, int[] teamTotals, ctgGameType currentGameType) {
        int totalNeeded = 8;
        if (currentGameType.gameName.Contains("5x5")) {
            totalNeeded = 25;
        }
        GUILayout.BeginHorizontal();
        string labelStr = "<color=" + currentGameType.teamColorList[currentFaction] + ">" + currentGameType.teamNameList[currentFaction] + "</color>";
        ctgUIHelper.GUILayoutLabel(labelStr, ctgUIHelper.normalTextRegular, GUILayout.Width(200 * xScale));
        labelStr = "<color=" + currentGameType.teamColorList[currentFaction] + ">" + teamTotals[currentFaction] + "</color>/" + totalNeeded;
        ctgUIHelper.GUILayoutLabel(labelStr, ctgUIHelper.normalTextRegular);
        GUILayout.EndHorizontal();

        GUILayout.Space(10 * yScale);
    }

    /// <summary>
    /// Lists the instance's objects that belong to currentFaction, skipping null entries, each with
    /// its coordinate name. State 0 shows health as a rounded percentage, so 45 of 60 shows "75%";
    /// any other state shows "Destroyed".
    /// </summary>
    void DrawTeamObjectList(ctgInstance id, int currentFaction, ctgGameType currentGameType) {
        foreach (ctgInstanceObject currentObject in id.objectList.Values) {
            if (currentObject == null) continue;

            if (currentObject.faction != currentFaction) continue;

            GUILayout.BeginHorizontal();
            string labelStr = "<color=" + currentGameType.teamColorList[currentFaction] + ">" + currentObject.name + "</color>";
            labelStr += " <color=#666666>[" + ctgGameType.CoordsName(currentObject.currentCoords) + "]</color>";
            ctgUIHelper.GUILayoutLabel(labelStr, ctgUIHelper.normalTextRegular, GUILayout.Width(300 * xScale));
            if (currentObject.state == 0) {
                float percent = currentObject.healthCurrent / currentObject.health * 100f;
                labelStr = percent.ToString("0") + "%";
            } else {
                labelStr = "<color=#666666>Destroyed</color>";
            }
            ctgUIHelper.GUILayoutLabel(labelStr, ctgUIHelper.normalTextRegular);
            GUILayout.EndHorizontal();

            GUILayout.Space(10 * yScale);

        }
    }


}

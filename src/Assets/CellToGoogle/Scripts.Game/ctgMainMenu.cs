/*
 * Draws part of the main menu with Unity's immediate-mode GUI. It covers the scenario list, the
 * selected ship's details, team choice, the private-room toggle and several centered notices. Each
 * drawing call both lays out a control and reports whether it was clicked, so every method draws
 * and reacts to clicks or joystick A/B presses in the same pass. Selection lives in shared fields.
 * DrawPickGameTypeShort and SelectScenario set gameSelected and currentSelectedGameType;
 * DrawShipInfo reads them and hands a playlist's first game type to DrawScenarioInfoShort, which
 * picks the launch menu and faction before drawing the launch button. Each notice method clears
 * its own show flag when dismissed, which is what stops it being drawn on later passes.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using ExitGames.Client.Photon;

public partial class ctgMainMenu : ctgScene
{
	/// <summary>
	/// Lists the game types in a column: the selected one as a green label, every other one as a
	/// button that selects it through SelectScenario. For the selected row, the team list and ship
	/// count from GetRoomInfo are copied into teamList and selectedShipCount.
	/// </summary>
	private void DrawPickGameTypeShort(Rect containerRect, List<ctgGameType> gameTypeList)
	{
		if (gameTypeList==null) return;
		if (gameTypeList.Count <= 0) return;
		
		// An empty gameSelected, on first display or after the clear at the end of this method,
		// makes the first entry the selection.
		if (string.IsNullOrEmpty(gameSelected))
		{
		    currentSelectedGameType = gameTypeList[0];
            gameSelected = currentSelectedGameType.id;
		}
		
		int foundSelectedAt = -1;
		// -1 means no row has matched the selection yet; it stays -1 when the selected id is not
		// in the list and no row is clicked.
		selectedShipCount=-1;
        int foundIndexAt = -1;

		GUIStyle gameListButtonStyle = ctgUIHelper.textButton;
		gameListButtonStyle.normal.textColor = new Color(0.6f, 0.6f, 0.6f, 1.0f);
		// When ctgGlobal.isOuya is set, a copy of the style is used with hover and active colors
		// equal to the normal color, so rows do not change color on hover or press.
		if (ctgGlobal.isOuya)
		{
			gameListButtonStyle = new GUIStyle(ctgUIHelper.textButton);
			gameListButtonStyle.hover.textColor = gameListButtonStyle.normal.textColor;
			gameListButtonStyle.active.textColor = gameListButtonStyle.normal.textColor;
		}
		
		for (int i = 0; i < gameTypeList.Count; i++)
		{
			ctgGameType gameType = gameTypeList[i];
			int shipCount=0;
			
			// Counts every row drawn; this method adds to it but never resets it.
			gameTotalRowsDisplayed++;
			
			// GetRoomInfo gives this game type's team list from roomList and its ship count as an
			// out value; both are kept only when this row is the selected or clicked one.
			string teamListLocal = GetRoomInfo(gameType, roomList, out shipCount);
            string gameName = gameType.gameName;
			
		    if (gameType.id == gameSelected)
		    {
		        ctgUIHelper.GUILayoutLabel("<color=" + ctgUIHelper.colorGreenHex + ">" + ctgUIHelper.LanguageFilter(gameName) + "</color>", ctgUIHelper.normalText);
				GUI.color = Color.white;
				teamList = teamListLocal;
				selectedShipCount=shipCount;
				foundSelected=true;

		        foundSelectedAt = i;
		    }
		    else
		    {
		        if (ctgUIHelper.GUILayoutButton(gameName, gameListButtonStyle))
		        {
					// Setting foundSelected here, before SelectScenario updates gameSelected,
					// keeps the clear at the end of the method from undoing a selection made in
					// this pass.
					selectedShipCount=shipCount;
					foundSelected=true;
		            SelectScenario(gameType);
		        }
		    }

            // The grey short description is shown only when the screen is at least 700 pixels
            // tall, the same threshold DrawShipInfo and DrawScenarioInfoShort use for their
            // compact layouts.
            if (Screen.height>=700) ctgUIHelper.GUILayoutLabel("<color=#666666>" + ctgUIHelper.LanguageFilter(gameType.shortDescription) + "</color>",ctgUIHelper.superSmallText);
            GUILayout.Space(8 * yScale);
		}

		if (!foundSelected)
		{
			gameSelected = String.Empty;
		}
	}
	
    /// <summary>
    /// Stores the choice in currentSelectedGameType even when it is null. A non-null choice also
    /// plays the click sound, sets gameSelected, saves it in PlayerPrefs under
    /// "ctgMainMenu_gameSelected" and resets selectedFaction to -1, so the team must be picked
    /// again. Custom-category types go on to SetupCustom.
    /// </summary>
    private void SelectScenario(ctgGameType selectedGameType)
    {
	    currentSelectedGameType = selectedGameType;

		if (selectedGameType==null) return;
		
		PlayButtonPress();
        gameSelected = currentSelectedGameType.id;
	    PlayerPrefs.SetString("ctgMainMenu_gameSelected", gameSelected);

		selectedFaction = -1;	    

		if (selectedGameType.category=="custom")
		{
			SetupCustom(selectedGameType);
		}
	}

	/// <summary>
	/// Asks for the custom scenario's details by id and records its id and name as the next desired
	/// scenario in ctgGlobal, with faction -1 meaning none chosen yet.
	/// </summary>
	private void SetupCustom(ctgGameType selectedGameType)
	{
		gs.RequestCustomScenarioDetails(selectedGameType.id);
		
		ctgGlobal.nextDesiredScenario = selectedGameType.id;
		ctgGlobal.nextDesiredScenarioName = selectedGameType.gameName;
		ctgGlobal.nextDesiredFaction = -1;
	}
    
	/// <summary>
	/// Describes shipTypeSelected: display name, consoles, hull and shield, weapons and effects. It
	/// then shows either the Trio notice or the scenario panel. Below 700 pixels of height,
	/// infoYScale halves every spacing and hides the hull and shield line.
	/// </summary>
	private void DrawShipInfo(Rect containerRect)
	{
		float infoYScale = 1.0f;
		if (Screen.height<700)
		{
			infoYScale=0.5f;
		}
		
		ctgConfig config = GetConfig(shipTypeSelected);
		
		GUILayout.BeginVertical();

		// Each Replace runs in turn on the config id, so an id such as "Red-Scout" is displayed as
		// "Davul Scout", and "Ship-" becomes "Human ".
		string niceName = config.id.Replace("Ship-","Human ").Replace("Yellow-","Zurna ").Replace("Red-","Davul ").Replace("Green-","Santoor ").Replace("Blue-","Udu ");
		string color = UIHelper.GetWordColor(config.id);
		
		ctgUIHelper.GUILayoutLabel("<color="+color+">"+ctgUIHelper.LanguageFilter(niceName)+"</color>",ctgUIHelper.mediumHeading);
		GUILayout.Space(6 * yScale * infoYScale);

		GUI.color = Color.white;

		// Newlines are stripped and the list is split on '|': "captain|helm|weapons" gives three
		// entries. Captain is written first in white, so the "captain" entry is skipped in the
		// loop and is not listed twice. The other two follow, each colored by GetConsoleColor.
		string[] partList=config.consoleList.Replace("\n",String.Empty).Trim().Split(new char[]{'|'});

		string consoleList = "<color=#ffffff>" + ctgUIHelper.LanguageFilter("Captain") + "</color>";
		foreach (string item in partList)
		{
			if (item=="captain") continue;
			consoleList+=", <color="+ UIHelper.GetConsoleColor(item) +">"+ ctgUIHelper.LanguageFilter(ctgGlobalVariables.UpperCaseFirstLetter(item)) + "</color>";
		}

	    ctgUIHelper.GUILayoutLabel("<color=#666666>Consoles:</color> " + consoleList, ctgUIHelper.normalText);
		GUI.color = Color.white;

		GUILayout.Space(20 * yScale * infoYScale);

		GUIStyle smallTextOfInterest = ctgUIHelper.smallText;
		
		// Hull and shield are read from the live ship object selectedShipInterface, and nothing
		// here is drawn without one.
		if (selectedShipInterface!=null)
		{
			ctgStats stats = selectedShipInterface.GetComponent<ctgStats>();
		   	string listOfInterest="<color=#666666>"+ ctgUIHelper.LanguageFilter("Hull")+":</color> <color="+ ctgUIHelper.colorGreenHex + ">"+stats.healthMax+"</color>";
			
			ctgShield[] shield = selectedShipInterface.GetShields();
			if (shield!=null)
			if (shield.Length>0)
			{
				// The shield text is its max strength followed by a segment count: shieldMax 200
				// with 4 segment healths gives "200x4". When GetSegmentHealth returns null, the
				// count comes from the shield's name suffix (Full, Two, Four or Six). A name with
				// none of these suffixes leaves just "200".
				string shieldInfo=shield[0].shieldMax.ToString();
				
				float[] segs=shield[0].GetSegmentHealth();
				if (segs == null)
				{
					if (shield[0].name.EndsWith("Full")) shieldInfo+="x1";
					if (shield[0].name.EndsWith("Two")) shieldInfo+="x2";
					if (shield[0].name.EndsWith("Four")) shieldInfo+="x4";
					if (shield[0].name.EndsWith("Six")) shieldInfo+="x6";
				}
				else
				{
					shieldInfo+="x" + segs.Length.ToString();
				}
				
				
			    listOfInterest += "   <color=#666666>" + ctgUIHelper.LanguageFilter("Shield") + ":</color> <color=" + ctgUIHelper.colorBlueHex + ">" + shieldInfo + "</color>";
			}
			
			// On short screens the line is built but not drawn.
			if (infoYScale>0.5f)
			{
				ctgUIHelper.GUILayoutLabel(listOfInterest,smallTextOfInterest);
				GUILayout.Space(10 * yScale * infoYScale);
			}
		}
		
		// Weapons are comma-separated names, each followed by its projectile list with '|' turned
		// into commas. For example, "Nuke|Mine" adds " (Nuke, Mine)". Without a selected ship the
		// string stays empty and no label is drawn.
		string weaponsOfInterest=string.Empty;

		if (selectedShipInterface!=null)
		{
			weaponsOfInterest+="<color=#666666>" + ctgUIHelper.LanguageFilter("Weapons") + ":</color> ";
		
			ctgWeapon[] weaponList = selectedShipInterface.GetWeapons();
			if (weaponList !=null)
			for (int i = 0;	i<weaponList.Length; i++)
			{
				ctgWeapon weapon = weaponList[i];
			    if (i>0) weaponsOfInterest += "<color=#666666>, </color> ";
				weaponsOfInterest += ctgUIHelper.LanguageFilter(weapon.componentName);
				
				if (weapon.projectileList!=String.Empty)
				{
					weaponsOfInterest+=" (" + weapon.projectileList.Replace("|",", ") + ")";
				}
			}
		}
		
		if (weaponsOfInterest!=String.Empty)
		{
			ctgUIHelper.GUILayoutLabel(weaponsOfInterest,smallTextOfInterest);
			GUILayout.Space(10 * yScale * infoYScale);
		}

		string effectsOfInterest=string.Empty;

		if (selectedShipInterface!=null)
		{
			int effectCount=0;
			
			effectsOfInterest+="<color=#666666>" + ctgUIHelper.LanguageFilter("Effects") + ":</color> ";
			
		    // Effects are every ship component under the "ComponentContainer" child except those
		    // caught by the name filters below. The leading space in " Laser" and " Cannon" means
		    // only names with a word before those parts are skipped.
		    Transform componentContainer = selectedShipInterface.transform.FindChild("ComponentContainer");
			if (componentContainer != null)
			{
			    ctgShipComponent[] shipComponentList = componentContainer.GetComponentsInChildren<ctgShipComponent>();
				if (shipComponentList !=null)
			    for (int i = 0;	i<shipComponentList.Length; i++)
			    {
			        ctgShipComponent shipComponent = shipComponentList[i];
					if (shipComponent.componentName=="Warp Drive") continue;
					if (shipComponent.componentName=="Shield") continue;
					if (shipComponent.componentName=="Missile") continue;
					if (shipComponent.componentName.Contains("Torpedo")) continue;
					if (shipComponent.componentName.Contains(" Laser")) continue;
					if (shipComponent.componentName.Contains(" Cannon")) continue;
					if (shipComponent.componentName.Contains("Alert")) continue;
			        // effectCount decides the separator rather than i, so skipped components do
			        // not leave a leading comma.
			        if (effectCount>0) effectsOfInterest += "<color=#666666>, </color> ";
					effectsOfInterest += ctgUIHelper.LanguageFilter(shipComponent.componentName);
					effectCount++;
			    }
			
			    // The drop-a-thing's '|' separated thingList is inserted after the "D.A.T." entry.
			    // For example, "Mine|Decoy" turns it into "D.A.T. (Mine, Decoy)". Nothing changes
			    // if no effect name contains "D.A.T.".
			    ctgDropAThing dropAThing = componentContainer.GetComponentInChildren<ctgDropAThing>();
				if (dropAThing!=null)
				{
					effectsOfInterest=effectsOfInterest.Replace("D.A.T.","D.A.T. (" + dropAThing.thingList.Replace("|",", ") + ")");
				}
			}
		}
		
		if (effectsOfInterest!=String.Empty)
		{
			ctgUIHelper.GUILayoutLabel(effectsOfInterest,smallTextOfInterest);
			GUILayout.Space(10 * yScale * infoYScale);
		}
		
		GUILayout.Space(20 * yScale * infoYScale);
		
		GUI.color = Color.white;
		
		GUILayout.EndVertical();

		// A ship type ending in "Trio" without gs.HasTrio() gets the upgrade message instead of
		// the scenario panel, so this path draws no launch button.
		if (shipTypeSelected.EndsWith("Trio") && !gs.HasTrio())
		{
		    string trioMessage = "Trio ships are only available for supporters of the Trio level or higher.";
			ctgUIHelper.GUILayoutLabel(trioMessage,ctgUIHelper.normalHeading);
			// When OKToBeTakei() is true and Steam is not running, a button opens the game's
			// website in the browser. Under Steam, the Trio DLC store overlay is offered instead,
			// on click or joystick A.
			if (ctgGlobalVariables.OKToBeTakei())
			if (!ctgSteam.SteamIsRunning())
			{
				GUIStyle c = new GUIStyle(ctgUIHelper.normalHeading);
				c.normal.textColor=ctgUIHelper.colorBlue;
				c.hover.textColor=ctgUIHelper.colorGreen;
				GUILayout.BeginHorizontal();
				ctgUIHelper.GUILayoutLabel(ctgUIHelper.LanguageFilter("Visit")+" ",ctgUIHelper.normalHeading);
				GUILayout.Space(10 * xScale);
				if (ctgUIHelper.GUILayoutButton("www.game-site.example",c))
				{
					Application.OpenURL("http://www.game-site.example");
				}
				ctgUIHelper.GUILayoutLabel(" "+ctgUIHelper.LanguageFilter("to find out how to upgrade your account."),ctgUIHelper.normalHeading);
				GUILayout.FlexibleSpace();
				GUILayout.EndHorizontal();
			}
			if (ctgSteam.SteamIsRunning())
			{
				GUILayout.Space(20 * yScale);
				if (ctgUIHelper.GreenButton("Open Steam",ctgUIHelper.wideButton,true,containerRect) || joystick.AButtonPressed())
				{
					PlayButtonPress();
					showNeedsUpgrade=false;
					ctgSteam.ShowStoreOverlay(ctgSteamManager.AppCode.TrioDLC);
				}
			}
			// The code entry is offered only to logged-in accounts that are not guests.
			if (ctgGlobalVariables.OKToBeTakei())
			if (gs.IsLoggedIn() && !gs.isGuest)
			{
				GUILayout.Space(20 * yScale);
				DrawEnterCode(containerRect);
			}

		}
		else
		{
		    // A playlist is described by its first game type when GetPlaylistGameType(0) returns
		    // one; otherwise the playlist entry itself is passed on.
		    ctgGameType realGameType = currentSelectedGameType;
			if (realGameType.category == "playlist")
			{
			    ctgGameType realest = realGameType.GetPlaylistGameType(0);
				if (realest!=null)
				{
				    realGameType=realest;
				}
			}
				DrawScenarioInfoShort(containerRect,realGameType);
		}
	}
	
	/// <summary>
	/// Chooses the launch menu and shows either the allegiance or the team buttons, then draws the
	/// launch button. PVP or multi-team types get launchMenuSimple and all others get
	/// launchMenuAll. launchMenuIndex is clamped to the last entry of the chosen menu: index 4 with
	/// a 3-entry menu becomes 2.
	/// </summary>
	private void DrawScenarioInfoShort(Rect containerRect, ctgGameType currentGameType)
	{
		launchMenu = launchMenuAll;
		if (currentGameType.forcePVP || currentGameType.numberOfTeams>1)
		{
			launchMenu = launchMenuSimple;
		}
		if (launchMenuIndex>=launchMenu.Length) launchMenuIndex=launchMenu.Length-1;
		
	
		GUILayout.BeginVertical();
		
		
		GUIStyle teamInfoStyle = ctgUIHelper.smallText;
	    string localTeamList = string.Empty;
		

		
		GUI.color = Color.white;
		
		bool privateYes=false;
		
		bool shortScreen=false;
		if (Screen.height<700) shortScreen=true;
		
	if (currentGameType.numberOfTeams>1)
	{
		// In race games the allegiance is shown rather than chosen. A selectedFaction below 0 is
		// raised to 0 before it indexes raceNameList. SetFactionByRace, called near the end of
		// this method, then sets the faction from the ship type.
		if (currentGameType.teamType=="race")
	    {
			string shipType = ctgGlobal.Get("shipType");
			if (selectedFaction<0) selectedFaction=0;
			
			GUILayout.Space(20 * yScale);
			
			
			string color = UIHelper.GetWordColor(shipType);
			
		
		    string raceName = ctgGlobalVariables.raceNameList[selectedFaction];
			
			ctgUIHelper.GUILayoutLabel("<color=#888888>Your allegiance: </color><color=" + color + ">" + raceName + "</color>", ctgUIHelper.normalText);
			GUILayout.Space(20 * yScale);
			
			// privateRoom is forced off for race and team games and for forced-PVP single-team
			// games. Only the plain single-team case leaves the player's choice as it was.
			privateYes=false;
			privateRoom=false;
		}
		else
		{
			DrawChooseTeam(currentGameType, containerRect);
		    privateYes = true;
		    privateRoom=false;
			
		}
	}
	else
	{
	    if (currentGameType.forcePVP)
	    {
	        GUI.color = ctgUIHelper.colorRed;
	        ctgUIHelper.GUILayoutLabel("All ships will be in Player Vs. Player mode!", teamInfoStyle);
	        GUI.color = Color.white;
	        GUILayout.Space(6 * yScale);

		    privateYes=false;
		    privateRoom=false;
        } else
        {
            if (shortScreen)
            {
                GUILayout.Space(4 * yScale);
            } else
            {
                GUILayout.Space(20 * yScale);
            }

            privateYes = true;
        }
		
	}
	
        if (shortScreen)
        {
            GUILayout.Space(4 * yScale);
        }
        else
        {
            GUILayout.Space(20 * yScale);
        }

		if (currentGameType.teamType=="race")
		{
			SetFactionByRace();
		}

		DrawLaunchButton(containerRect,string.Empty, "Launch!", ctgUIHelper.wideButtonOff);

		GUILayout.EndVertical();
	    
	}
	
	/// <summary>
	/// Maps the "shipType" global to a faction through ctgGameType.GetFactionByRace, so in race
	/// games the ship type decides the team.
	/// </summary>
	private void SetFactionByRace()
	{
		string shipType = ctgGlobal.Get("shipType");
		selectedFaction = ctgGameType.GetFactionByRace(shipType);
	}
	
	/// <summary>
	/// Counts ships per faction from the room's team list and draws one button per team name. Each
	/// is labeled "Name - count" unless the game uses a map. For example, factions 0, 0, 1 with
	/// teams Red and Blue give "Red - 2" and "Blue - 1". Entries with a negative faction are not
	/// counted.
	/// </summary>
	private void DrawChooseTeam(ctgGameType currentGameType, Rect containerRect)
	{
	    int shipCount=0;
	    string teamListLocal=GetRoomInfo(currentGameType,roomList, out shipCount);
		int[] facWho = new int[10];
		if (teamListLocal!=string.Empty)
		{
			ctgTeam[] teamListParse = ctgTeam.FromTeamList(teamListLocal);
			foreach (ctgTeam item in teamListParse)
			{
				if (item.faction>=0)
				{
					facWho[item.faction]++;
				}
			}
		}
		
		// When IsOUYA() is true, -1 (no team) becomes the first team, so one team is always
		// highlighted.
		if (ctgGlobalVariables.IsOUYA())
		{
			if (selectedFaction < 0)
			{
				selectedFaction = 0;
			}
		}
		
	    if (selectedFaction >= currentGameType.teamNameList.Length)
	    {
	        selectedFaction = currentGameType.teamNameList.Length;
	    }

		GUILayout.Space(20 * yScale);
        ctgUIHelper.GUILayoutLabel("Select a team for your ship and crew.", ctgUIHelper.normalText);
		GUILayout.Space(20 * yScale);
		
		GUILayout.BeginHorizontal();
		for (int i = 0; i < currentGameType.teamNameList.Length; i++)
		{
		    GUIStyle style = ctgUIHelper.smallButtonOff;
		    string label = currentGameType.teamNameList[i];
			
			Color teamColor = ctgUIHelper.colorGreen;
			// Team colors are used only when teamColorList has exactly one entry per team name;
			// otherwise every button is green.
			if (currentGameType.teamColorList.Length == currentGameType.teamNameList.Length)
			{
			    teamColor = UIHelper.HexToColor(currentGameType.teamColorList[i]);
			}
			
		    if (i == selectedFaction)
		    {
		        style = ctgUIHelper.smallButtonOn;
			}
			
			string teamButtonLabel = label + " - " + facWho[i];
			
			
			if (currentGameType.useMap)
			{
				teamButtonLabel=label;
			}
			
		    // A click plays the click sound and stores the team index as selectedFaction; that
		    // team is drawn with smallButtonOn on the next pass.
		    if (ctgUIHelper.Button(teamButtonLabel, style, teamColor,true,containerRect))
		    {
				PlayButtonPress();
		        selectedFaction =i;
		    }
		    GUILayout.Space(20 * xScale);
		}
		
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
	}
	
	/// <summary>
	/// privateRoom goes first through ctgUIHelper.Toggle and then through ToggleHelper with the
	/// "btnTogglePrivate" id and the current ship-type button; each call receives the value the
	/// previous one returned. The top spacing is skipped when ctgGlobal.isOuya is set.
	/// </summary>
	private void DrawPrivateShipEntry(Rect containerRect)
	{
		if (!ctgGlobal.isOuya) GUILayout.Space(20 * yScale);
		GUILayout.BeginHorizontal();
		
		privateRoom =ctgUIHelper.Toggle(privateRoom,containerRect);
		GUILayout.Space(16 * xScale);
		
        ctgUIHelper.GUILayoutLabel("<color=#888888>private room</color>", ctgUIHelper.normalTextRegular);
		
		GUILayout.Space(20 * xScale);
		
		privateRoom=ToggleHelper(privateRoom, "btnTogglePrivate", btnShipTypeListCurrent[shipTypeListIndex], 0, containerRect);
		
        GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		
	}
		
	
	/// <summary>
	/// The same private toggle, but ToggleHelper runs first with the current launch menu entry and
	/// a scaled 20-unit offset, and the checkbox second.
	/// </summary>
	private void DrawPrivate(Rect containerRect)
	{
		GUILayout.BeginHorizontal();
		
		privateRoom=ToggleHelper(privateRoom, "btnTogglePrivate", launchMenu[launchMenuIndex], 20 * xScale, containerRect);
		privateRoom=ctgUIHelper.Toggle(privateRoom,containerRect);
		GUILayout.Space(20 * xScale);

	    ctgUIHelper.GUILayoutLabel("Make this private for just you and your crew.", ctgUIHelper.normalTextRegular);
		
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();

	}
	
	/// <summary>
	/// Notice that Trio ships need an upgrade. Logged-out or guest users are switched to the
	/// account notice, though the rest of this pass still draws this one. The 1600 by 600 scaled
	/// area is centered: a 1920-pixel-wide screen with xScale 1 gives x = 960 - 800 = 160.
	/// </summary>
	private void DrawNoTrio()
	{
		if (!gs.IsLoggedIn() || gs.isGuest)
		{
			showNeedsUpgrade=false;
			showNoTrio=false;
			showNeedsAccount=true;
		}
		
		bool isSteam = ctgSteam.SteamIsRunning();
		
	    float areaHeight = 600 * yScale;
		float areaWidth = 1600 * xScale;
		
		ctgUIHelper.BlackOut(0.8f);
	    Rect containerRect = new Rect(Screen.width / 2 - areaWidth / 2,Screen.height / 2 - areaHeight / 2,areaWidth, areaHeight);
		
		GUILayout.BeginArea(containerRect);
		
		if (isSteam)
		{
			GUILayout.BeginHorizontal();
			GUILayout.FlexibleSpace();
		    ctgUIHelper.GUILayoutLabel("To unlock the Trio ships", ctgUIHelper.almostLargeHeading);
			GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();
			
			GUILayout.BeginHorizontal();
			GUILayout.FlexibleSpace();
		    ctgUIHelper.GUILayoutLabel("you need to have the Trio DLC", ctgUIHelper.almostLargeHeading);
			GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();

			GUILayout.Space(40 * yScale);
			
			GUILayout.BeginHorizontal();
			
			// B or Not Now just closes the notice. A or Open Steam closes it and opens the Trio
			// DLC store overlay.
			if (ctgUIHelper.RedMediumButton("Not Now",containerRect) || joystick.BButtonPressed())
			{
				PlayButtonSelect();
				showNoTrio=false;
			}
			
			GUILayout.Space(60 * xScale);
			
			
			if (ctgUIHelper.GreenButton("Open Steam",ctgUIHelper.wideButton,true,containerRect) || joystick.AButtonPressed())
			{
				PlayButtonSelect();
				showNoTrio=false;
				ctgSteam.ShowStoreOverlay(ctgSteamManager.AppCode.TrioDLC);
			}

			GUILayout.EndHorizontal();

		} else
		{
			GUILayout.BeginHorizontal();
			GUILayout.FlexibleSpace();
		    ctgUIHelper.GUILayoutLabel("The Trio ship is only available to", ctgUIHelper.almostLargeHeading);
			GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();
			
			GUILayout.BeginHorizontal();
			GUILayout.FlexibleSpace();
		    ctgUIHelper.GUILayoutLabel("supporters of the Trio tier or higher.", ctgUIHelper.almostLargeHeading);
			GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();
			
			GUILayout.Space(60 * yScale);
			
			GUILayout.BeginHorizontal();
			GUILayout.FlexibleSpace();
			// Without Steam, a single OK, or either A or B, closes the notice.
			if (ctgUIHelper.GreenMediumButton("OK",containerRect) || joystick.AButtonPressed() || joystick.BButtonPressed())
			{
				PlayButtonSelect();
				showNoTrio=false;
			}
			GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();
		}
		
		// Logged-in non-guest accounts can also redeem a code from this notice.
		if (ctgGlobalVariables.OKToBeTakei())
		if (gs.IsLoggedIn() && !gs.isGuest)
		{
			GUILayout.Space(80 * yScale);
			DrawEnterCode(containerRect);
		}
		
		GUILayout.EndArea();
	}
	
	/// <summary>
	/// Centered, dimmed notice that the ship being joined plays a scenario this client lacks; OK, A
	/// or B clears showNoScenario.
	/// </summary>
	private void DrawNoScenario()
	{
	    float areaHeight = 600 * yScale;
		float areaWidth = 1600 * xScale;

		ctgUIHelper.BlackOut(0.8f);
	    Rect containerRect = new Rect(Screen.width / 2 - areaWidth / 2,Screen.height / 2 - areaHeight / 2,areaWidth, areaHeight);

        GUILayout.BeginArea(containerRect);
		
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
        ctgUIHelper.GUILayoutLabel("You do not have the scenario that ship is playing.", ctgUIHelper.almostLargeHeading);
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
        ctgUIHelper.GUILayoutLabel("You may need to upgrade to a newer version.", ctgUIHelper.almostLargeHeading);
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		
		GUILayout.Space(60 * yScale);
		
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();

		if (ctgUIHelper.GreenMediumButton("OK",containerRect) || joystick.AButtonPressed() || joystick.BButtonPressed())
		{
			PlayButtonSelect();
			showNoScenario=false;
		}
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();

		GUILayout.EndArea();
	}



	/// <summary>
	/// Notice stating the ship-name minimum. The length is not checked here. Closing it clears
	/// showShipNameMinimum and returns focus to the "txtShipName" field.
	/// </summary>
	private void DrawShipNameMinimum()
	{
	    float areaHeight = 600 * yScale;
		float areaWidth = 1600 * xScale;
		
		ctgUIHelper.BlackOut(0.8f);
	    Rect containerRect = new Rect(Screen.width / 2 - areaWidth / 2,Screen.height / 2 - areaHeight / 2,areaWidth, areaHeight);

		GUILayout.BeginArea(containerRect);
		
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
        ctgUIHelper.GUILayoutLabel("Your ship name must be at least", ctgUIHelper.almostLargeHeading);
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
        GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
        ctgUIHelper.GUILayoutLabel("3 characters long.", ctgUIHelper.almostLargeHeading);
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		GUILayout.Space(60 * yScale);
		
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();

		if (ctgUIHelper.GreenMediumButton("OK",containerRect) || joystick.AButtonPressed() || joystick.BButtonPressed())
		{
			PlayButtonSelect();
			showShipNameMinimum=false;
			FocusControl("txtShipName");
		}
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();

		GUILayout.EndArea();
	}



	/// <summary>
	/// Centered notice that this game type needs an account; OK, A or B clears showNeedsAccount.
	/// </summary>
	private void DrawNeedAccount()
	{
	    float areaHeight = 600 * yScale;
		float areaWidth = 1600 * xScale;
		
		ctgUIHelper.BlackOut(0.8f);
	    Rect containerRect = new Rect(Screen.width / 2 - areaWidth / 2,Screen.height / 2 - areaHeight / 2,areaWidth, areaHeight);

        GUILayout.BeginArea(containerRect);
		
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
        ctgUIHelper.GUILayoutLabel("You need to signup for an account", ctgUIHelper.almostLargeHeading);
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
        ctgUIHelper.GUILayoutLabel("to play this game type.", ctgUIHelper.almostLargeHeading);
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		
		GUILayout.Space(60 * yScale);
		
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();

		if (ctgUIHelper.GreenMediumButton("OK",containerRect) || joystick.AButtonPressed() || joystick.BButtonPressed())
		{
			PlayButtonSelect();
			showNeedsAccount=false;
		}
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();

		GUILayout.EndArea();
	}
	
	/// <summary>
	/// Draws nothing unless the player is logged in. Redeem or joystick A sends txtCDKey through
	/// gs.RequestRedeem and closes the upgrade and Trio notices.
	/// </summary>
	private void DrawEnterCode(Rect r)
	{
		if (!gs.IsLoggedIn()) return;
		
		ctgUIHelper.GUILayoutLabel("Enter Code/Key below:",ctgUIHelper.normalHeading);
		GUILayout.Space(4 * xScale);
		
		GUIStyle s = new GUIStyle(ctgUIHelper.mediumButton);
		// A negative top margin, 16 units scaled by yScale, pulls the Redeem button up within the
		// row beside the large text field.
		s.margin.top=(int)(-16 * yScale);
		
		GUILayout.BeginHorizontal();
		txtCDKey= TextField(txtCDKey, ctgUIHelper.largeTextField, 500 * xScale, r, "txtCDKey", false);
		GUILayout.Space(20 * xScale);
		
		if (ctgUIHelper.GreenButton("Redeem",s,true,r) || joystick.AButtonPressed())
		{
			PlayButtonPress();
			showNeedsUpgrade=false;
			showNoTrio=false;
			gs.RequestRedeem(txtCDKey);
		}

		GUILayout.EndHorizontal();
	}
}

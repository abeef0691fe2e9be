/*
 * Builds parts of the main menu's immediate-mode GUI, redrawn on every OnGUI pass: the upgrade
 * prompt, the ship name and password fields and the "Next" step that moves from naming a ship to
 * picking a game type. Text fields either edit inline or hand off to a touch-screen keyboard kept
 * per control name in keyboardList. Room helpers scan the network room list. They match rooms to a
 * game type, total ship counts, find a team by name, and decompress a room's custom scenario JSON,
 * caching the result per game type and room name. Mouse clicks and joystick presses drive the same
 * actions, and the joystick focus index is updated after each frame's buttons are drawn.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public partial class ctgMainMenu : ctgScene
{
	/// <summary>
	/// Draws the upgrade prompt for one frame. The showNeeds* flags it clears are read by the
	/// caller to decide whether to draw it again on the next frame.
	/// </summary>
	private void DrawNeedUpgrade()
	{
		// Guests and logged-out players get the account prompt instead; the flags change now, but
		// this frame still draws the upgrade panel.
		if (!gs.IsLoggedIn() || gs.isGuest)
		{
			this.showNeedsUpgrade = false;
			this.showNoTrio = false;
			this.showNeedsAccount = true;			
		}
		
		ctgUIHelper.BlackOut(0.8f);
		// At xScale = yScale = 1 the panel is 1600×860, centred by subtracting half its size from
		// half the screen size.
		float containerWidth = 1600f * this.xScale;
		float containerHeight = 860f * this.yScale;
		Rect containerRect = new Rect(Screen.width / 2 - containerWidth / 2, Screen.height / 2 - containerHeight / 2, containerWidth, containerHeight);
		GUILayout.BeginArea(containerRect);
		
		GUI.color = ctgUIHelper.colorBlue;
		ctgUIHelper.GUILayoutLabel("Upgraded Account Needed", ctgUIHelper.largeHeading);
		GUI.color = Color.white;
		
		GUILayout.Space(40 * this.yScale);
		
		bool isMobile = ctgGlobalVariables.IsMobileDevice();
		bool isIOS = ctgGlobalVariables.IsIOS();
		bool isOUYA = ctgGlobalVariables.IsOUYA();
		bool isAndroid = ctgGlobalVariables.IsAndroid();
		
		bool steamIsRunning = ctgSteam.SteamIsRunning();
		
		// Three layouts: a store overlay when the Steam client is running, a back-only notice on
		// iOS, Android or the third platform check, and a website link everywhere else.
		if (steamIsRunning)
		{
			ctgUIHelper.GUILayoutLabel("Buy the upgrade DLC to get additional scenarios.", ctgUIHelper.smallHeading);
			GUILayout.Space(4 * this.yScale);
			ctgUIHelper.GUILayoutLabel("You will also be helping out an indie developer and his dream of making", ctgUIHelper.smallHeading);
			GUILayout.Space(4 * this.yScale);
			ctgUIHelper.GUILayoutLabel("a fun space game!", ctgUIHelper.smallHeading);
			GUILayout.Space(20 * this.yScale);
			ctgUIHelper.GUILayoutLabel("A one time DLC includes all additional scenarios.", ctgUIHelper.smallHeading);
			GUILayout.Space(20 * this.yScale);
			
			GUILayout.BeginHorizontal();
			// Joystick B acts as "Not Now" and A as the green button, so a pad can answer without
			// moving focus.
			if (ctgUIHelper.RedMediumButton("Not Now", containerRect) || joystick.BButtonPressed())
			{
				this.PlayButtonPress();
				this.showNeedsUpgrade = false;
			}
			GUILayout.Space(40 * this.xScale);
			if (ctgUIHelper.GreenButton("Open Steam", ctgUIHelper.wideButton, true, containerRect) || joystick.AButtonPressed())
			{
				this.PlayButtonPress();
				this.showNeedsUpgrade = false;
				this.ctgSteam.ShowStoreOverlay(ctgSteamManager.AppCode.UpgradeDLC);
			}			
			GUILayout.EndHorizontal();
			// The code entry is only offered to a signed-in, non-guest account.
			if (gs.IsLoggedIn() && !gs.isGuest)
			{
				GUILayout.Space(80 * this.yScale);
				this.DrawEnterCode(containerRect);
			}
		}
		else if (isIOS || isOUYA || isAndroid)
		{
			ctgUIHelper.GUILayoutLabel("You need an upgraded account to play these additional scenarios.", ctgUIHelper.smallHeading);
			GUILayout.Space(4 * this.yScale);
			GUILayout.Space(40 * this.yScale);
			
			GUILayout.BeginHorizontal();
			// On these platforms A and B both close the notice, since there is nothing to buy
			// here.
			if (ctgUIHelper.RedMediumButton("< Back", containerRect) || joystick.AButtonPressed() || joystick.BButtonPressed())
			{
				this.PlayButtonSelect();
				this.showNeedsUpgrade = false;
			}
			GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();
		}
		else
		{
			ctgUIHelper.GUILayoutLabel("Buy the upgrade to get additional scenarios with new locations.", ctgUIHelper.smallHeading);
			GUILayout.Space(4 * this.yScale);
			
			ctgUIHelper.GUILayoutLabel("You will also be helping an indie dev and his dream of making games.", ctgUIHelper.smallHeading);
			GUILayout.Space(20 * this.yScale);
			
			ctgUIHelper.GUILayoutLabel("A one time price includes all additional scenarios.", ctgUIHelper.smallHeading);
			GUILayout.Space(4 * this.yScale);	
			
			ctgUIHelper.GUILayoutLabel("Visit <color=" + ctgUIHelper.colorBlueHex + ">www.spacegame.example</color> to upgrade!", ctgUIHelper.smallHeading);				
			GUILayout.Space(20 * this.yScale);
			
			GUILayout.BeginHorizontal();
			if (ctgUIHelper.RedMediumButton("Not Now", containerRect) || joystick.BButtonPressed())
			{
				this.PlayButtonPress();
				this.showNeedsUpgrade = false;
			}
			GUILayout.Space(60 * this.xScale);
			if (ctgUIHelper.GreenButton("Open Website", ctgUIHelper.wideButton, true, containerRect) || joystick.AButtonPressed())
			{
				this.PlayButtonPress();
				this.showNeedsUpgrade = false;
				Application.OpenURL("http://spacegame.example");
			}
			GUILayout.EndHorizontal();
			if (gs.IsLoggedIn() && !gs.isGuest)
			{
				GUILayout.Space(80 * this.yScale);
				this.DrawEnterCode(containerRect);
			}			
		}
		
		GUILayout.EndArea();
	}
	
	/// <summary>
	/// Draws the "Next" button that validates the ship name and moves on to game type selection,
	/// then updates joystick focus and checks for a web login.
	/// </summary>
	private void DrawShipTypeEntry(bool center, Rect containerRect)
	{
		GUI.color = Color.white;
		
		Color[] shipSizeColorList = new Color[5];
		shipSizeColorList[0] = new Color(1, 1, 1, 1);
		shipSizeColorList[1] = new Color(168f/255f, 168f/255f, 0, 1);
		shipSizeColorList[2] = new Color(168f/255f, 0, 0, 1);
		shipSizeColorList[3] = new Color(0, 168f/255f, 0, 1);
		shipSizeColorList[4] = new Color(0f/255f, 200f/255f, 255f/255f, 1);
		
		GUILayout.BeginHorizontal();
		GUILayout.BeginVertical();
		// A name under 3 characters dims the button with alpha 0.3, but it stays clickable so the
		// minimum-length warning can be shown.
		if (shipName.Length < 3)
		{
			GUI.color = new Color(1, 1, 1, 0.3f);
		}
		string currentBtn = "btnChooseShip0";
		GUI.SetNextControlName(currentBtn);
		bool autoPick = false;
		// A joystick A press counts as a click only when the focused entry in
		// btnShipTypeListCurrent is this button's control name.
		if (this.btnShipTypeListCurrent[this.shipTypeListIndex] == currentBtn && joystick.AButtonPressed())
		{
			autoPick = true;
		}
		if (ctgUIHelper.GreenButton("Next >", ctgUIHelper.wideButtonOff, true, containerRect) || autoPick)
		{
			this.PlayButtonSelect();
			this.selectedFaction = -1;
			// Checks run in order and only the first failure sets its warning flag: length, then
			// name in use, then name unavailable. Only a name passing all three advances.
			if (shipName.Length < 3)
			{
				this.showShipNameMinimum = true;
			}
			else if (ShipNameInUse(shipName))
			{
				this.showShipNameInUse = true;
			}
			else if (ShipNameUnavailable(shipName))
			{
				this.showShipNameUnavailable = true;
			}
			else
			{
				SwitchToPickGameType();
			}
		}
		GUI.color = Color.white;
		
		GUILayout.EndVertical();
		GUILayout.EndHorizontal();
		
		// Called after the button is drawn, so a focus move from this frame's input applies to the
		// next frame's A-press check.
		this.shipTypeListIndex = ctgUIHelper.HandleJoystick(this.shipTypeListIndex, this.btnShipTypeListCurrent);
		
		this.CheckWebAPILogin();
	}
	
	/// <summary>
	/// Runs every frame while the ship entry is shown. It only acts for a selected game type whose
	/// map uses the web API.
	/// </summary>
	private void CheckWebAPILogin()
	{
		if (this.currentSelectedGameType == null)
		{
			return;
		}
		
		if (this.currentSelectedGameType.map == null)
		{
			return;
		}
		
		if (!this.currentSelectedGameType.map.useWebAPI)
		{
			return;
		}
		
		// Treats the success flag as a one-time event: it is cleared after handling, so the switch
		// to ship picking happens once per login. No switch happens if the player already clicked
		// Join.
		if (gs.webAPILoginSuccessful)
		{
			ctgServer.Logger.Log(this.GetType().ToString(), "webAPILoginSuccessful");
			if (!this.clickedJoin)
			{
				this.SwitchToPickShip();
			}
			gs.webAPILoginSuccessful = false;
		}
	}
	
	private void SwitchToPickGameType()
	{
		this.menuState = MenuState.PickGameType;
		this.HideAllSampler();
	}
	
	private void SwitchToPickShip()
	{
		this.menuState = MenuState.PickShipType;
		this.SwitchSampler(this.shipTypeSelected);
	}
	
	/// <summary>
	/// Both sampler helpers expect a GameObject named "_Sampler" with a ctgSampler component in the
	/// scene.
	/// </summary>
	private void HideAllSampler()
	{
		GameObject thisSampler = GameObject.Find("_Sampler");
		ctgSampler sampler = thisSampler.GetComponent<ctgSampler>();
		sampler.HideAllSampler();
		
		ctgSpaceCamera.SetSceneSpaceCameraMode(ctgSpaceCamera.Mode.Rotate);
	}
	
	private void SwitchSampler(string resourceName)
	{
		GameObject thisSampler = GameObject.Find("_Sampler");
		ctgSampler sampler = thisSampler.GetComponent<ctgSampler>();
		// When the sampler returns a ship, its interface is kept for later use and its stats label
		// is removed so it does not show over the preview.
		GameObject newShip = sampler.SwitchSampler(resourceName);
		if (newShip != null)
		{
			this.selectedShipInterface = newShip.GetComponent<ctgInterface>();
			ctgStats stats = newShip.GetComponent<ctgStats>();
			if (stats != null)
			{
				stats.RemoveLabel();
			}
		}
	}
	
	/// <summary>
	/// Records the chosen ship type and the current ship name in ctgGlobal, using the ship name as
	/// the team name too. It also saves the name to PlayerPrefs so it persists between sessions.
	/// </summary>
	private void ChooseShipType(string resourceName)
	{
		ctgGlobal.Set("shipType", resourceName);
		
		this.SwitchSampler(resourceName);
		this.selectedFaction = -1;
		
		string shipType = resourceName;
		
		string teamName = this.shipName;
		ctgGlobal.Set("shipName", this.shipName);
		ctgGlobal.Set("teamName", teamName);
		ctgGlobal.Set("consoleName", "captain");
		
		PlayerPrefs.SetString ("shipName", shipName);
		
		// With a valid name, a remaining wait over 2 is cut to zero; waits of 2 or less are left
		// to run.
		if (this.shipName.Length >= 3 && this.instanceUpdateLeft > 2f)
		{
			this.instanceUpdateLeft = 0;
		}
	}
	
	private void FocusControl(string controlName)
	{
		GUI.FocusControl(controlName);
	}
	
	/// <summary>
	/// Returns the field's new value each frame. The caller must store it and pass it back as
	/// currentValue on the next call, because immediate-mode fields keep no state of their own.
	/// </summary>
	private string TextField(string currentValue, GUIStyle style, float width, Rect containerRect, string controlName, bool isPassword)
	{
		string returnValue = currentValue;
		
		bool isMobile = ctgGlobalVariables.IsMobileDevice();
		
		GUI.SetNextControlName(controlName);
		
		bool useMobileKeyboard = false;
		// The touch-screen keyboard is used only when the platform supports it and the code is not
		// running in the Unity editor; otherwise an inline field is drawn.
		if (TouchScreenKeyboard.isSupported)
		{
			useMobileKeyboard = true;
		}
		
		if (ctgGlobalVariables.IsUnityEditor())
		{
			useMobileKeyboard = false;
		}
		
		if (useMobileKeyboard && !ctgGlobalVariables.IsUnityEditor())
		{
			ctgUIHelper.GUILayoutLabel(currentValue, style, GUILayout.Width(width));
		}
		else if (isPassword)
		{
			GUIStyle newStyle = new GUIStyle(style);
			// The password style is a copy, so raising its top padding to a third of the font size
			// does not change the shared style.
			newStyle.padding.top = newStyle.fontSize / 3;
			returnValue = GUILayout.PasswordField(currentValue, '*', newStyle, GUILayout.Width(width));
		}
		else
		{
			returnValue = GUILayout.TextField(currentValue, style, GUILayout.Width(width));
		}
		
		// GetLastRect is relative to the layout area, so the container offset is added to get
		// screen coordinates for the click test.
		Rect lastRect = GUILayoutUtility.GetLastRect();
		lastRect.x += containerRect.x;
		lastRect.y += containerRect.y;
		
		// The hit area grows by 20*yScale above and below and 50*xScale on each side. At scale 1 a
		// 460-wide field becomes 560 wide and 40 taller.
		lastRect.y -= 20 * this.yScale;
		lastRect.height += 40 * this.yScale;
		
		lastRect.x -= 50 * this.xScale;
		lastRect.width += 100 * this.xScale;
		
		if (ctgUIHelper.CheckOnMouseDown(lastRect, false, false))
		{
			this.FocusControl(controlName);
			
			if (useMobileKeyboard)
			{
				// Each control name gets its own keyboard entry, so the name and password fields
				// can each open their own keyboard.
				this.keyboardList[controlName] = TouchScreenKeyboard.Open(returnValue, TouchScreenKeyboardType.Default, false, false, false);
			}
		}
		
		if (useMobileKeyboard)
		{
			// A finished keyboard's text is returned once, and then its slot is set to null. Later
			// frames return currentValue, which by then holds the caller's stored copy of that
			// text.
			if (this.keyboardList.ContainsKey(controlName) &&
			    this.keyboardList[controlName] != null && 
			    this.keyboardList[controlName].done)
			{
				returnValue = this.keyboardList[controlName].text;
				this.keyboardList[controlName].text = string.Empty;
				this.keyboardList[controlName] = null;
			}
		}
		
		return returnValue;
	}
	
	/// <summary>
	/// Draws the ship name prompt and, unless an overlay is up, its input field. Each frame's input
	/// is passed through CleanName before it is stored, so shipName always holds the cleaned form.
	/// </summary>
	private void DrawShipNameEntry(Rect containerRect)
	{
		GUI.color = Color.white;
		
		string nameSuggestion = ctgNetworkController.GetPlayerName();
		GUIStyle largeFieldXPlus = new GUIStyle(ctgUIHelper.largeTextField);
		largeFieldXPlus.alignment = TextAnchor.MiddleLeft;
		
		this.firstShipNamePass = false;
		
		ctgUIHelper.GUILayoutLabel("What is the name of your ship?", ctgUIHelper.normalText);
		GUILayout.Space(4 * this.yScale);
		// The example name is drawn only on screens at least 700 pixels tall.
		if (Screen.height >= 700)
		{
			GUI.color = new Color(0.5f, 0.5f, 0.5f, 1f);
			ctgUIHelper.GUILayoutLabel("Such as: USS Second Prize", ctgUIHelper.smallText);
		}
		GUI.color = Color.white;
		
		GUILayout.Space(12 * this.yScale);
		
		if (!this.Overlay())
		{
			// When ctgGlobal.isOuya is set, a joystick-friendly label and button replace the
			// free-text field.
			if (ctgGlobal.isOuya)
			{
				shipName = ctgNetworkController.CleanName(this.ButtonTextField(this.shipName, "btnShipNameEntry", this.btnShipTypeListCurrent[this.shipTypeListIndex], false, containerRect), true, 25);
			}
			else
			{
				shipName = ctgNetworkController.CleanName(this.TextField(this.shipName, largeFieldXPlus, 460 * this.xScale, containerRect, "txtShipName", false), true, 25);
			}
		}
	}
	
	private void DrawShipPasswordEntry(Rect containerRect)
	{
		GUIStyle largeFieldXPlus = new GUIStyle(ctgUIHelper.largeTextField);
		largeFieldXPlus.alignment = TextAnchor.MiddleLeft;
		
		
		ctgUIHelper.GUILayoutLabel("Password to join your ship?", ctgUIHelper.normalText);
		GUILayout.Space(4 * this.yScale);
		GUI.color = new Color(0.5f, 0.5f, 0.5f, 1f);
		ctgUIHelper.GUILayoutLabel("Keeps strangers off your ship (optional)", ctgUIHelper.smallText);
		GUI.color = Color.white;
		
		GUILayout.Space(12 * this.yScale);
		
		if (!this.Overlay())
		{
			if (ctgGlobal.isOuya)
			{
				shipPassword = this.ButtonTextField(this.shipPassword, "btnShipPasswordEntry", this.btnShipTypeListCurrent[this.shipTypeListIndex], true, containerRect);
			}
			else
			{
				shipPassword = this.TextField(this.shipPassword, largeFieldXPlus, 460 * this.xScale, containerRect, "txtShipPassword", true);
			}
		}
		
		// Clamps the password to 50 characters after input, even on frames when an overlay hides
		// the field.
		if (shipPassword.Length > 50)
		{
			shipPassword = shipPassword.Substring(0, 50);
		}
	}
	
	/// <summary>
	/// Default width of 340*xScale for the label-plus-button field.
	/// </summary>
	private string ButtonTextField(string s, string controlName, string currentSelected, bool passwordField, Rect containerRect)
	{
		return ButtonTextField(s, controlName, currentSelected, 340 * this.xScale, passwordField, containerRect);
	}
	
	private string ButtonTextField(string s, string controlName, string currentSelected, float width, bool passwordField, Rect containerRect)
	{
		string textToShow = s;
		if (textToShow == string.Empty)
		{
			textToShow = string.Empty;
		}
		else if (passwordField)
		{
			// Password values are shown as one asterisk per character; for example "abc" is shown
			// as "***". Empty values stay empty.
			textToShow = string.Empty;
			for (int i = 0; i < s.Length; i++)
			{
				textToShow += "*";
			}
		}
		
		GUILayout.BeginHorizontal();
		ctgUIHelper.GUILayoutLabel(textToShow, ctgUIHelper.largeTextField, GUILayout.Width(width));
		GUILayout.Space(20 * this.xScale);
		
		GUI.SetNextControlName(controlName);
		bool autoPick = false;
		if (currentSelected == controlName && joystick.AButtonPressed())
		{
			autoPick = true;
		}
		if (ctgUIHelper.BlueButton("Change", ctgUIHelper.smallButtonOff, true, containerRect) || autoPick)
		{
			this.PlayButtonPress();
		}
		
		GUILayout.EndHorizontal();
		
		return s;
	}

	/// <summary>
	/// Collects the team lists of every room belonging to the given game type and returns them
	/// joined into one string. shipCount stays -1 when no matching room has a team list, and
	/// otherwise holds the sum of ctgTeam.Count over them.
	/// </summary>
	string GetRoomInfo(ctgGameType gameType, RoomInfo[] roomList, out int shipCount)
	{
		shipCount = -1;
		string roomInfo = string.Empty;
		foreach (RoomInfo roomInfo2 in roomList)
		{
			if (roomInfo2 == null)
			{
				continue;
			}

			bool gameTypeMatch = false;
			// A room matches if its name is the room name followed by "|||", or starts with the
			// room name and "|" for map types, or contains "|" plus the id for playlists. For room
			// name "Alpha", "Alpha|||" matches by the first rule.
			if (roomInfo2.name == gameType.roomName + "|||")
			{
				gameTypeMatch = true;
			}
			if (gameType.useMap && roomInfo2.name.StartsWith(gameType.roomName + "|"))
			{
				gameTypeMatch = true;
			}
			if (gameType.category == "playlist" && roomInfo2.name.Contains("|" + gameType.id))
			{
				gameTypeMatch = true;
			}
			if (gameTypeMatch)
			{
				string teamList = ctgNetProp.GetRoomProperty(roomInfo2, "teamList");
				if (teamList == string.Empty)
				{
					continue;
				}
				// The first counted room lifts shipCount from -1 to 0, so a matching room with
				// zero teams still reports 0 rather than "no rooms".
				if (shipCount == -1)
				{
					shipCount = 0;
				}
				shipCount = shipCount + ctgTeam.Count(teamList);
				roomInfo += teamList;
			}
		}
		return roomInfo;
	}
	
	/// <summary>
	/// Totals the teams across every room whose name has this version's room prefix. It stores 0
	/// when there is no room list.
	/// </summary>
	void CountTeams()
	{
		int shipCount = 0;
		if (this.roomList == null)
		{
			this.shipCount = 0;
			return;
		}
		foreach (RoomInfo roomInfo in this.roomList)
		{
			if (roomInfo == null)
			{
				continue;
			}
			
			string name = roomInfo.name;
			if (!name.StartsWith(version.RoomPrefix()))
			{
				continue;
			}
			
			string teamList = ctgNetProp.GetRoomProperty(roomInfo, "teamList");
			string gameType = ctgNetProp.GetRoomProperty(roomInfo, "gameType");
			
			if (teamList == string.Empty)
			{
				continue;
			}
			
			ctgTeam[] teams = ctgTeam.FromTeamList(teamList);
			
			shipCount = shipCount + teams.Length;
		}
		this.shipCount = shipCount;
	}
	
	/// <summary>
	/// Returns the first team, across rooms with this version's prefix, whose teamName equals the
	/// argument exactly, or null if none matches.
	/// </summary>
	ctgTeam FindTeamSomewhere(string teamName)
	{
		foreach (RoomInfo roomInfo in this.roomList)
		{
			if (roomInfo == null)
			{
				continue;
			}
			
			string name = roomInfo.name;
			if (!name.StartsWith(version.RoomPrefix()))
			{
				continue;
			}
			
			string teamList = ctgNetProp.GetRoomProperty(roomInfo, "teamList");
			string gameType = ctgNetProp.GetRoomProperty(roomInfo, "gameType");
			
			if (teamList == string.Empty)
			{
				continue;
			}
			
			ctgTeam[] teams = ctgTeam.FromTeamList(teamList);
			
			if (teams == null)
			{
				continue;
			}
			
			if (teams.Length == 0)
			{
				continue;
			}
			
			foreach (ctgTeam team in teams)
			{
				if (team.teamName == teamName)
				{
					return team;
				}
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Rebuilds a room's custom scenario from its compressed "customJSON" property. The result is
	/// cached under gameType + ":" + room name, so each room is decompressed only once while its
	/// entry exists.
	/// </summary>
	private ctgGameType GetDecompressedCustomGameType(RoomInfo roomInfo, string gameType, int customJSONSize)
	{
		ctgGameType gameTypeObject = null;

		string gameTypeKey = gameType + ":" + roomInfo.name;
		if (this.roomGameTypeCustomJSONCache == null)
		{
			this.roomGameTypeCustomJSONCache = new Dictionary<string, string>();
		}
		if (this.roomGameTypeCustomGameTypeCache == null)
		{
			this.roomGameTypeCustomGameTypeCache = new Dictionary<string, ctgGameType>();
		}
		
		if (this.roomGameTypeCustomGameTypeCache.ContainsKey(gameTypeKey))
		{
			gameTypeObject = this.roomGameTypeCustomGameTypeCache[gameTypeKey];
		}
		
		if (gameTypeObject == null)
		{
			byte[] compressedBytes = ctgNetProp.GetRoomPropertyAsByteArray(roomInfo, "customJSON");
			
			// A missing property is logged with the expected size and null is returned. Nothing is
			// cached, so the next call tries again.
			if (compressedBytes == null)
			{
				ctgServer.Logger.Log(this.GetType().ToString(), "customJSON issue (" + customJSONSize + "): " + gameTypeKey);
				return gameTypeObject;
			}

			// customJSONSize is passed to the decompressor along with the bytes.
			byte[] uncompressedBytes = ctgGlobalVariables.DecompressBytes(compressedBytes, customJSONSize);
			string customJSON = ctgGlobalVariables.GetString(uncompressedBytes);
			
			if (this.roomGameTypeCustomJSONCache.ContainsKey(gameTypeKey))
			{
				this.roomGameTypeCustomJSONCache[gameTypeKey] = customJSON;
			}
			else
			{
				this.roomGameTypeCustomJSONCache.Add(gameTypeKey, customJSON);
			}
			
			gameTypeObject = new ctgGameType();
			gameTypeObject.ParseCustomScenario(customJSON);
			// Scenarios whose JSON sets no category default to "custom".
			if (gameTypeObject.category == string.Empty)
			{
				gameTypeObject.category = "custom";
			}
			
			if (this.roomGameTypeCustomGameTypeCache.ContainsKey(gameTypeKey))
			{
				this.roomGameTypeCustomGameTypeCache[gameTypeKey] = gameTypeObject;
			}
			else
			{
				this.roomGameTypeCustomGameTypeCache.Add(gameTypeKey, gameTypeObject);
			}
		}
		
		return gameTypeObject;
	}

	/// <summary>
	/// Checks each of the team's ten seats in turn and returns true at the first occupant who is a
	/// friend of the player.
	/// </summary>
	private bool TeamHasFriend(ctgTeam team)
	{
		if (gs.IsFriend(team.captain))
		{
	        return true;    
		}
		if (gs.IsFriend(team.helm))
		{
	        return true;    
		}
		if (gs.IsFriend(team.tactical))
		{
	        return true;    
		}
		if (gs.IsFriend(team.engineering))
		{
	        return true;    
		}
		if (gs.IsFriend(team.science))
		{
	        return true;    
		}
		if (gs.IsFriend(team.viewscreen))
		{
	        return true;    
		}
		if (gs.IsFriend(team.backviewscreen))
		{
	        return true;    
		}
		if (gs.IsFriend(team.extraSeat1))
		{
	        return true;    
		}
		if (gs.IsFriend(team.extraSeat2))
		{
	        return true;    
		}
		if (gs.IsFriend(team.extraSeat3))
		{
	        return true;    
		}
		
		return false;
	}
}

/*
 * Draws the main menu's online panels and its login popup with Unity's immediate-mode GUI, so each
 * method must run inside a GUI pass and redraws every time it is called. Session records in
 * userSessionSplit are '|' separated strings that feed both the per-server player list and the
 * per-server counts. DrawUserList keeps per-server StringBuilders and counts that are rebuilt only
 * when userListCacheTimeLeft has run out. DrawLaunchButton turns the selected game type, faction,
 * ship name and playlist into a room name, then creates or joins that room. The login popup
 * switches between login, extra login and signup through the drawingLogin, drawingExtraLogin and
 * drawingSignup flags; an extra login clears map.homeLoaded, which holds DrawLaunchButton in its
 * waiting state.
 */
using ExitGames.Client.Photon;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using System.Xml.Serialization;
using UnityEngine;

public partial class ctgMainMenu : ctgScene
{
	/// <summary>
	/// Lists the players on each server, grouped under a per-server heading, inside a scroll view.
	/// Records are parsed into the cache only on frames where userListCacheTimeLeft is zero or
	/// less; on other frames the cached text, counts and userListRows are drawn unchanged.
	/// </summary>
	private void DrawUserList()
	{
		// Allocated once, on the first call, with one slot per entry of serverArrayNames; the
		// slots are indexed by serverIndex in the loop below.
		if (userListCache == null)
		{
			userListCache = new StringBuilder[ctgNetworkController.serverArrayNames.Length];
			userListCountCache = new int[userListCache.Length];
			for (int i = 0; i < userListCache.Length; ++i)
			{
				userListCache[i] = new StringBuilder(string.Empty);
				userListCountCache[i] = 0;
			}
			userListRows = 0;
		}

		// An expired cache zeroes the row count here, before the network check, so the rebuild
		// below can count the rows again from zero.
		if (userListCacheTimeLeft <= 0.0f)
		{
			userListRows = 0;
		}

		// Nothing is drawn for any network system other than Internet, and the cache is not
		// rebuilt.
		if (ctgNet.networkSystem != ctgNetworkController.NetworkSystem.Internet)
		{
			return;
		}
		
		float MIN_POS_X = 520.0f * xScale;
		float MIN_POS_Y = 800.0f * yScale;
		float MIN_SIZE_X = 800.0f * xScale;

		MIN_POS_Y += ctgUIHelper.masterMarginBottom;
		MIN_SIZE_X += ctgUIHelper.masterMarginRight;

		float LEFT_MARGIN = 20.0f * xScale;
		float TOP_MARGIN = 20.0f * yScale;
		
		Color boxColor = ctgUIHelper.colorBlue;
		boxColor.a = 0.5f;
		GUI.color = boxColor;
		Texture tex = ctgUIHelper.roundedRectBlackOn;
		// The x position is MIN_POS_X + left margin - MIN_SIZE_X, so most of the box sits off the
		// left edge and only its right part shows. For example, with a scale of 1 and zero
		// margins, x = 520 - 800 = -280 and the visible right edge is at 520. The top is
		// BottomHeight above the bottom margin, and the height runs past the bottom of the screen.
		Rect guiRect = new Rect(0 - MIN_SIZE_X + (MIN_POS_X + ctgUIHelper.masterMarginLeft), Screen.height - ctgUIHelper.masterMarginBottom - ctgUIHelper.BottomHeight(), MIN_SIZE_X, MIN_POS_Y);
		Rect guiRectInset = new Rect(guiRect);
		guiRectInset.y += TOP_MARGIN;
		// The inset is pulled back on screen at the left margin. At a scale of 1 it is 520 - 40 =
		// 480 wide, and it reaches down to TOP_MARGIN above the screen bottom.
		guiRectInset.x = LEFT_MARGIN + ctgUIHelper.masterMarginLeft;
		guiRectInset.width = MIN_POS_X - (LEFT_MARGIN * 2.0f);
		guiRectInset.height = Screen.height - guiRectInset.y - TOP_MARGIN;
		GUI.DrawTexture(guiRect, tex);
		GUI.color = Color.white;
		
		#region userlist rect
		float headingM = 100.0f * xScale;
		float regionM = 100.0f * xScale;
		float activityM = 240.0f * xScale;
		float spaceM = 20.0f * xScale;
		
		GUIStyle labelPropertyStyle = new GUIStyle(ctgUIHelper.smallText);
		GUILayout.BeginArea(guiRectInset);
		float scrollListHeight = guiRectInset.height;
		// Both built-in scrollbars are hidden with GUIStyle.none. The visible scrollbar is drawn
		// after EndArea through userListScrollBar, which shares listScroll with this view.
		userListScrollBar.listScroll = GUILayout.BeginScrollView(userListScrollBar.listScroll, false, false, GUIStyle.none, GUIStyle.none, GUILayout.Width(MIN_POS_X - 60.0f * xScale), GUILayout.Height(scrollListHeight));
		// An empty session string means no server data has arrived yet, so a placeholder is shown
		// instead of the lists.
		if (gs.userSessionList == string.Empty)
		{
			ctgUIHelper.GUILayoutLabel("<color=#888888>" + ctgUIHelper.LanguageFilter("(waiting for server data...)") + "</color>", labelPropertyStyle);
		}
		else
		{
			string[] userSessionSplit = this.userSessionSplit;

			for (int serverIndex = 0; serverIndex < ctgNetworkController.serverArrayNames.Length; serverIndex++)
			{

				// During a rebuild, each server adds two rows to userListRows, along with one row
				// for each user listed under it.
				if (userListCacheTimeLeft <= 0.0f)
				{
					userListRows += 2;
				}
				
				string item = ctgNetworkController.serverArrayNames[serverIndex];

				GUILayout.Space(2.0f * yScale);
				
				// The values cached for this server are used by default and are replaced only when
				// the cache is rebuilt.
				int count = userListCountCache[serverIndex];
				StringBuilder listContents = userListCache[serverIndex];

				if (userListCacheTimeLeft <= 0.0f)
				{
					count = 0;
					listContents = new StringBuilder(string.Empty);
					string lastRoomName = string.Empty;
					foreach (string user in userSessionSplit)
					{
						string[] s = user.Split('|');
						// A record needs at least five fields: name, location, occupation, server
						// and version. Shorter records are skipped.
						if (s.Length < 5)
						{
							continue;
						}
						string userName = s[0];
						string userLocation = s[1];
						string userOccupation = s[2];
						string userServerName = s[3];
						if (userServerName == string.Empty)
						{
							// A record with a blank server field is counted under the server named
							// "US".
							userServerName = "US";
						}
						string userVersion = s[4];
						if (userServerName != item)
						{
							continue;
						}
						
						// Only records whose name matches the one just kept for this server are
						// dropped. For example, A, A, B, A lists A, B, A.
						if (lastRoomName == userName)
						{
							continue;
						}
						lastRoomName = userName;
						listContents.Append("  ");
						// The prefix is shown as [location-occupation] or [location]. An
						// occupation without a location shows no prefix.
						if (userLocation != string.Empty)
						{
							if (userOccupation != string.Empty)
							{
								listContents.Append("<color=#444444>[" + userLocation + "-" + userOccupation + "]</color> ");
							}
							else
							{
								listContents.Append("<color=#444444>[" + userLocation + "]</color> ");
							}
						}
						listContents.Append(userName);
						// A blank version is shown as "??", and it gets the red version tag unless
						// thisVersion is itself "??".
						if (userVersion == string.Empty)
						{
							userVersion = "??";
						}
						if (userVersion != ctgVersion.thisVersion)
						{
							listContents.Append(" <color=#aa0000>v" + userVersion + "</color>");
						}
						if (userName == gs.userName)
						{
							listContents.Append(" <color=#444444>(you)</color>");
						}
						listContents.Append("\n");
						
						++count;
						++userListRows;
					}
					
					// The new text and count are stored back for this server, so later frames draw
					// them without parsing again.
					userListCache[serverIndex] = listContents;
					userListCountCache[serverIndex] = count;
				}
				GUILayout.Label("<color=#ffffff>" + item + " Server: " + count + " " + ctgUIHelper.LanguageFilter("Players") + "</color>", labelPropertyStyle);
				GUILayout.Label("<color=#888888>" + listContents.ToString() + "</color>", labelPropertyStyle);
			}
			
			// Only an exact 0.0f restarts the timer, while the rebuild above runs for any value at
			// or below zero.
			if (userListCacheTimeLeft == 0.0f)
			{
				userListCacheTimeLeft = userListCacheTime;
			}
		}
		GUILayout.EndScrollView();
		GUILayout.EndArea();
		
		Rect newResourceTest = new Rect(guiRectInset);

		float SCROLLBAR_WIDTH = 40.0f * xScale;
		float SCROLLBAR_X_BUFFER = 0.0f * yScale;
		// The scrollbar track is 40 * xScale wide, sits against the right edge of the inset and is
		// as tall as the list. The fudge rect is a copy of it widened 20 * xScale to the right.
		userListScrollBar.scrollRect = new Rect(newResourceTest.xMax - SCROLLBAR_WIDTH, newResourceTest.y + SCROLLBAR_X_BUFFER, SCROLLBAR_WIDTH, scrollListHeight);
		userListScrollBar.scrollRectFudge = new Rect(userListScrollBar.scrollRect);
		userListScrollBar.scrollRectFudge.width += 20.0f * xScale;
		int countPerScreen = 8;
		// The scrollbar appears only when there are eight or more rows. For example, two servers
		// with three users each give 2 * 2 + 6 = 10 rows, so the bar is drawn.
		if ((userListRows + 1) > countPerScreen)
		{
			userListScrollBar.DrawScrollBar(countPerScreen, userListRows, 40.0f, xScale, yScale);
		}
		#endregion
	}
	
	/// <summary>
	/// Shows a row for each server with its name, its player count and a Switch button. The count
	/// for the current server comes from ctgNet.PlayersOnCurrentServerCount, and the counts for
	/// other servers come from the session records. There is no caching, so the records are scanned
	/// on every call.
	/// </summary>
	private void DrawServerList()
	{
		if (ctgNet.networkSystem != ctgNetworkController.NetworkSystem.Internet)
		{
			return;
		}
		
		float MIN_POS_X = 450.0f * xScale;
		float MIN_POS_Y = 800.0f * yScale;
		float MIN_SIZE_X = 800.0f * xScale;

		MIN_POS_Y += ctgUIHelper.masterMarginBottom;
		MIN_SIZE_X += ctgUIHelper.masterMarginRight;

		float LEFT_MARGIN = 20.0f * xScale;
		float TOP_MARGIN = 20.0f * yScale;
		
		Color boxColor = ctgUIHelper.colorBlue;
		boxColor.a = 0.5f;
		GUI.color = boxColor;
		Texture tex = ctgUIHelper.roundedRectBlackOn;
		// This uses the same off-left placement as the user list, but 450 wide, so at a scale of 1
		// x = 450 - 800 = -350. The top is a fixed 340 * yScale above the bottom margin.
		Rect guiRect = new Rect(0 - MIN_SIZE_X + (MIN_POS_X + ctgUIHelper.masterMarginLeft), Screen.height - ctgUIHelper.masterMarginBottom - 340.0f * yScale, MIN_SIZE_X, MIN_POS_Y);
		Rect guiRectInset = new Rect(guiRect);
		guiRectInset.y += TOP_MARGIN;
		guiRectInset.x = LEFT_MARGIN + ctgUIHelper.masterMarginLeft;
		guiRectInset.width = MIN_POS_X - (LEFT_MARGIN * 2.0f);
		// Unlike the user list, the height is not reduced by TOP_MARGIN, so the area runs to the
		// screen bottom.
		guiRectInset.height = Screen.height - guiRectInset.y;
		GUI.DrawTexture(guiRect, tex);
		GUI.color = Color.white;
		
		#region userlist rect
		float headingM = 100.0f * xScale;
		float regionM = 100.0f * xScale;
		float activityM = 240.0f * xScale;
		float spaceM = 20.0f * xScale;
		
		GUILayout.BeginArea(guiRectInset);
		GUIStyle labelPropertyStyle = new GUIStyle(ctgUIHelper.smallTextCentered);
		labelPropertyStyle.contentOffset = new Vector2(0.0f, (8.0f * yScale));
		if (gs.userSessionList == string.Empty)
		{
			ctgUIHelper.GUILayoutLabel("<color=#888888>" + ctgUIHelper.LanguageFilter("(waiting for server data...)") + "</color>", labelPropertyStyle);
		}
		else
		{
			string[] userSessionSplit = this.userSessionSplit;

			for (int serverIndex = 0; serverIndex < ctgNetworkController.serverArrayNames.Length; serverIndex++)
			{
				string item = ctgNetworkController.serverArrayNames[serverIndex];
				GUILayout.Space(2.0f * yScale);

				int count = 0;
				if (serverIndex == ctgNet.currentServer)
				{
					count = ctgNet.PlayersOnCurrentServerCount();
				}
				else
				{					
					foreach (string user in userSessionSplit)
					{
						string[] s = user.Split('|');
						// Here a record needs only four fields, because only index 3, the server
						// field, is read.
						if (s.Length < 4)
						{
							continue;
						}
						// Despite its name, userName holds field 3, the server name. A blank field
						// matches no server here, and the "US" default from DrawUserList is not
						// applied.
						string userName = s[3];
						if (userName != item)
						{
							continue;
						}
						count++;
					}
				}
				
				GUILayout.BeginHorizontal();
				ctgUIHelper.GUILayoutLabel("<color=#888888>" + item + "</color>", labelPropertyStyle, GUILayout.Width(headingM + spaceM));
				ctgUIHelper.GUILayoutLabel("<color=#888888>" + count + "</color>", labelPropertyStyle, GUILayout.Width(regionM + spaceM));
				// The current server's button is drawn in the On style and its click is ignored.
				// Clicking the button of any other server calls SetCurrentServer with that index.
				if (serverIndex == ctgNet.currentServer)
				{
					ctgUIHelper.GreenButton("Switch", ctgUIHelper.superSmallButtonOnWide, true, guiRectInset);
				}
				else if (ctgUIHelper.GreenButton("Switch", ctgUIHelper.superSmallButtonOffWide, true, guiRectInset))
				{
					SetCurrentServer(serverIndex);
				}
				GUILayout.EndHorizontal();
			}
		}
		GUILayout.EndArea();
		
		
		
		#endregion
	}

	/// <summary>
	/// Draws a right-side News panel that reveals version.news one character at a time and offers a
	/// link when version.newslink is set.
	/// </summary>
	private void DrawNews()
	{
		if (ctgNet.networkSystem != ctgNetworkController.NetworkSystem.Internet)
		{
			return;
		}
		
		float MIN_POS_X = 520.0f * xScale;
		float MIN_POS_Y = 800.0f * yScale;
		float MIN_SIZE_X = 800.0f * xScale;

		MIN_POS_Y += ctgUIHelper.masterMarginBottom;
		MIN_SIZE_X += ctgUIHelper.masterMarginRight;

		float LEFT_MARGIN = 20.0f * xScale;
		float TOP_MARGIN = 20.0f * yScale;
		
		Color boxColor = ctgUIHelper.colorBlue;
		boxColor.a = 0.5f;
		GUI.color = boxColor;
		Texture tex = ctgUIHelper.roundedRectBlackOn;
		// The box is anchored MIN_POS_X in from the right edge, minus the right margin, and is
		// MIN_SIZE_X wide, so it runs off the right side of the screen.
		Rect guiRect = new Rect(Screen.width - MIN_POS_X - ctgUIHelper.masterMarginRight, Screen.height - ctgUIHelper.masterMarginBottom - ctgUIHelper.BottomHeight(), MIN_SIZE_X, MIN_POS_Y);
		Rect guiRectInset = new Rect(guiRect);
		guiRectInset.y += TOP_MARGIN;
		guiRectInset.x += LEFT_MARGIN;
		guiRectInset.width = MIN_POS_X - (LEFT_MARGIN * 2.0f);
		guiRectInset.height = Screen.height - guiRectInset.y;
		GUI.DrawTexture(guiRect, tex);
		GUI.color = Color.white;
		
		#region userlist rect
				
		GUILayout.BeginArea(guiRectInset);
		ctgUIHelper.GUILayoutLabel("News", ctgUIHelper.normalHeading);
		GUILayout.Space(10.0f * yScale);

		// write news one character at a time ala old arcade game messages
		string newsTxt = string.Empty;
		if (version.news == string.Empty)
		{
			newsTxt = "(loading news...)";
		}
		else
		{
			// A step happens only when newsTicker reads exactly 0. The ticker is then set back to
			// 1, and newsPos grows by one until it equals the news length, which keeps Substring
			// in range for the current string.
			if (newsTicker == 0.0f)
			{
				newsTicker = 1.0f;
				if (newsPos < version.news.Length)
				{
					newsPos++;
				}
			}
			newsTxt = version.news.Substring(0, newsPos);
		}
		
		GUILayout.Label("<color=#999999>" + newsTxt + "</color>", ctgUIHelper.smallTextWrap, GUILayout.Width(guiRectInset.width));

		// link to a web page that expands on news
		string newsLink = version.newslink;
		if (newsLink != string.Empty)
		{
			GUILayout.FlexibleSpace();
			GUILayout.Space(10.0f * yScale);

			ctgUIHelper.GUILayoutLabel("<color=" + ctgUIHelper.colorBlueHex + ">" + ctgUIHelper.LanguageFilter("open link in web browser") + "</color>", ctgUIHelper.smallTextCentered);
			GUILayout.Space(10.0f * yScale);
			// The click test uses the whole inset rect, so a mouse press anywhere in the news area
			// opens the link, not only a press on the label.
			if (ctgUIHelper.CheckOnMouseDown(guiRectInset, false))
			{
				Application.OpenURL(newsLink);
			}
		}
		// extra scrollspace for bottom of screen
		GUILayout.Space((float)ctgUIHelper.masterMarginBottom);
		GUILayout.EndArea();
		
		#endregion
	}

	/// <summary>
	/// Draws a heading label followed by a thin bar, 2 * yScale high, that uses blueTex as its
	/// background and is drawn at half alpha.
	/// </summary>
	private void DrawHeader(string s)
	{
		Color boxColor = ctgUIHelper.colorBlue;
		boxColor.a = 0.3f;

		GUIStyle guiStyleHeading = ctgUIHelper.normalHeading;
		ctgUIHelper.GUILayoutLabel(s, guiStyleHeading);

		GUIStyle guiStyleBar = new GUIStyle(ctgUIHelper.mediumHeading);
		guiStyleBar.fixedHeight = 2.0f * yScale;
		guiStyleBar.normal.background = ctgUIHelper.blueTex;
		GUI.color = new Color(1, 1, 1, 0.5f);
		ctgUIHelper.GUILayoutLabel(" ", guiStyleBar);
		GUI.color = Color.white;
	}

	/// <summary>
	/// Draws the launch button and, when it fires, sets up ship and game settings, builds a room
	/// name and then creates or joins the room. It returns true only when launch is blocked because
	/// no faction has been chosen. It returns false while data is loading, and also after a normal
	/// launch.
	/// </summary>
	private bool DrawLaunchButton(Rect containerRect, string instance_id, string buttontext, GUIStyle style)
	{
		bool showGameTypeDescription = false;
		// Internet only currently shows when not connected to the internet
		if (ctgNetworkController.IsConnected() == false)
		{
			ctgUIHelper.GUILayoutLabel("<color=#ff0000>" + ctgUIHelper.LanguageFilter("WARNING: You do not appear to be online! Check your network settings.") + "</color>\n", ctgUIHelper.smallText);
			GUILayout.Space(8.0f * yScale);
		}

		ctgGameType gt = currentSelectedGameType;
		// A custom game type is swapped for the full copy from ctgGlobal. A null result means the
		// scenario has not loaded yet, so no button is drawn.
		if (currentSelectedGameType.category == "custom")
		{
			ctgGameType customGameType = ctgGlobal.GetGameType(gt.id);
			if (customGameType == null)
			{
				// scenario is still waiting for load, don't allow launch yet
				GUILayout.Space(12.0f * yScale);
				ctgUIHelper.GUILayoutLabel("<color=#ff0000>" + ctgUIHelper.LanguageFilter("Loading scenario data...") + "</color>\n", ctgUIHelper.normalText);
				GUILayout.Space(8.0f * yScale);
				return false;
			}
			gt = customGameType;
		}

		// Maps that use the web API block launch in three cases: there is no location dictionary,
		// the dictionary contains the key ",", or homeLoaded is false. The first and last cases
		// share the waitForMapToGetLoaded flag.
		if (gt.map != null && gt.map.useWebAPI)
		{
			bool waitForMapToGetLoaded = true;
			Dictionary<string, ctgLocation> locDictionary = gt.map.GetLocationDictionary();
			if (locDictionary == null)
			{
				waitForMapToGetLoaded = false;
			}
			else 
			if (locDictionary.ContainsKey(","))
			{
				GUILayout.Space(12.0f * yScale);
				ctgUIHelper.GUILayoutLabel("<color=#ff0000>" + ctgUIHelper.LanguageFilter("Waiting for ship data...") + "</color>\n", ctgUIHelper.normalText);
				GUILayout.Space(8.0f * yScale);
				return false;
			}
		
			if (gt.map.homeLoaded == false)
			{
				waitForMapToGetLoaded = false;
			}
			if (waitForMapToGetLoaded == false)
			{
				GUILayout.Space(12.0f * yScale);
				ctgUIHelper.GUILayoutLabel("<color=#ff0000>" + ctgUIHelper.LanguageFilter("Waiting for ship data...") + "</color>\n", ctgUIHelper.normalText);
				GUILayout.Space(8.0f * yScale);
				return false;
			}
		}



		// With more than one team and no faction chosen, the button is drawn greyed out and its
		// click result is ignored.
		if (gt.numberOfTeams > 1 && selectedFaction < 0)
		{
			// need to select a faction before launching
			Color grayout = Color.white;
			grayout.a = 0.5f;
			GUI.color = grayout;
			GUI.SetNextControlName("btnLaunch");
			ctgUIHelper.GreenButton(buttontext, style, true, containerRect);
			GUI.color = Color.white;
			showGameTypeDescription = true;
		}		
		else
		{
			bool padClick = false;
			// The pad A button counts as a click only while the menu selection is on btnLaunch.
			if (launchMenu[launchMenuIndex] == "btnLaunch")
			{
				if (joystick.AButtonPressed())
				{
					padClick = true;
				}
			}
			GUI.SetNextControlName("btnLaunch");
			// A non-empty localShipResource fires the launch with no click at all, so the upgrade
			// branch clears it to stop the launch from repeating on every frame.
			if (ctgUIHelper.GreenButton(buttontext, style, true, containerRect) || padClick || ctgGlobal.localShipResource != string.Empty)
			{
				if (gt.requiresUpgrade)
				{
					if (IsUpgraded() == false)
					{
						ctgServer.Logger.Log(this.GetType().ToString(), "Requires Upgrade");
						PlayButtonSelect();
						showNeedsUpgrade = true;
						ctgGlobal.localShipResource = string.Empty;
						ctgGlobal.localShipName = string.Empty;
						ctgGlobal.localShipLayout = string.Empty;
						return showGameTypeDescription;
					}					
				}
				options.missionListScrollBar.JumpTo(0);

				joiningPhrase = "Launching";
				ctgGlobal.SetCurrentPlaylist(string.Empty);
				
				// A pending ship name from ctgGlobal replaces shipName once and is then cleared.
				if (ctgGlobal.localShipName != string.Empty)
				{
					shipName = ctgGlobal.localShipName;
					ctgGlobal.localShipName = string.Empty;
				}
				
				if (ctgGlobal.localShipResource != string.Empty)
				{
					// used for straight to drone selection, ignore menu selection
					shipTypeSelected = ctgGlobal.localShipResource;
					ChooseShipType(shipTypeSelected);
					ctgGlobal.localShipResource = string.Empty;
				}
				else
				{
					PlayButtonSelect();
				}
				
				string shipType = ctgGlobal.Get("shipType");
				PlayerPrefs.SetString("shipType", shipType);
				
				// For now, assume any launch means they've been a capitan before
				hasBeenCaptain = 1;
				PlayerPrefs.SetInt("mainMenu_hasBeenCaptain", hasBeenCaptain);
				
				// A name that is already in use stops the launch after shipType and the captain
				// flag are saved, but before the ship name is saved and before any room call.
				if (ShipNameInUse(shipName))
				{
					showShipNameInUse = true;
					return showGameTypeDescription;
				}
				PlayerPrefs.SetString("shipName", shipName);
				
				ctgGlobal.Set("gameType", gt.id);
				ctgGlobal.currentInstance = string.Empty;
				ctgGlobal.SetCurrentPlaylist(string.Empty);
				string roomName = gt.roomName;
				roomGameType = gt;
				bool autoCreate = false;
				// Instance type 2 sets autoCreate, which is passed to CreateRoom if no room in
				// roomList matches the name.
				if (gt.instanceType == 2)		// TL instanced room
				{
					// autocreate it, don't ever join room
					autoCreate = true;
				}
				// For a playlist, the first mission's room and id are used. If FindActivePlaylist
				// returns a non-empty id, the active mission it outputs replaces them.
				if (gt.category == "playlist")
				{
					ctgGlobal.SetCurrentPlaylist(gt.id);
					ctgGameType mission = gt.GetPlaylistGameType(0);
					if (mission != null)
					{
						roomName = mission.roomName;
						ctgGlobal.Set("gameType", mission.id);
					}

					// find active mission in playlist
					string active = FindActivePlaylist(ctgGlobal.GetCurrentPlaylist(), out mission);
					if (active != string.Empty)
					{
						roomName = mission.roomName;
						ctgGlobal.Set("gameType", mission.id);
					}
				}
				// Private rooms and instance types 1 and 2 have their base name replaced by
				// RoomPrefix() + "GUID". A map game type replaces this name again just below.
				if (privateRoom == true || gt.instanceType == 1 || gt.instanceType == 2)
				{
					// private rooms always get a fake/different room name
					// so that even if someone guesses a private room name
					// they can't join it
					roomName = version.RoomPrefix() + "GUID";
				}
				if (gt.useMap)
				{
					// The literal "GUID" instance id is turned into a new unique id, which is
					// stored in currentInstance and becomes part of the room name.
					if (instance_id == "GUID")
					{
						instance_id = System.Guid.NewGuid().ToString();
					}
					ctgGlobal.currentInstance = instance_id;

					string team = string.Empty;
					if (gt.teamType == "race")
					{
						SetFactionByRace();
					}

					if (gt.teamNameList != null && gt.teamNameList.Length > 0)
					{
						// An out-of-range faction is reset to 0 before it is used to index
						// teamNameList.
						if (selectedFaction < 0 || selectedFaction >= gt.teamNameList.Length)
						{
							selectedFaction = 0;
						}
						team = gt.teamNameList[selectedFaction];
					}

					ctgLocation startLoc = gt.map.GetStartLocation(team);

					ctgGlobal.currentCoords = startLoc.coords;
					// For map game types, the start location's roomPrefix replaces the room name
					// entirely, and the start coords are stored globally.
					roomName = startLoc.roomPrefix;
				}
				else
				{
					// Non-map names get an extra '|'. For example, a base name R with no instance
					// and no playlist becomes "R|||", while a map prefix P with instance abc
					// becomes "P|abc|".
					roomName += "|";
				}
				roomName += "|" + ctgGlobal.currentInstance;
				roomName += "|" + ctgGlobal.GetCurrentPlaylist();
				
				bool createNewRoom = true;
				// An exact match in roomList means the room already exists and is joined;
				// otherwise a new room is created.
				foreach (RoomInfo currentRoomInfo in roomList)
				{
					if (currentRoomInfo.name == roomName)
					{
						createNewRoom = false;
						break;
					}
				}
				if (createNewRoom)
				{
					CreateRoom(roomName, autoCreate);
				}
				else
				{
					JoinRoom(roomName);
				}
			}
		}
		return showGameTypeDescription;
	}

	/// <summary>
	/// Clears focus from any field by moving keyboard focus to the control named mainMenuDummy.
	/// </summary>
	private void UnFocus()
	{
		FocusControl("mainMenuDummy");
	}

	/// <summary>
	/// Shows the first-time captain message. Pressing OK saves hasBeenCaptain to PlayerPrefs, so
	/// the message does not come back, and clears drawingHelp.
	/// </summary>
	private void DrawHelp()
	{
		UIHelper.MessageResults result;
		
		result = ctgUIHelper.Message(ctgUIHelper.LanguageFilter("First time as Captain?\nChoose a Solo ship to get the hang of the controls."), true, ctgUIHelper.LanguageFilter("OK"), string.Empty);
		if (result == UIHelper.MessageResults.OK)
		{
			hasBeenCaptain = 1;	// don't show "first time" message again
			PlayerPrefs.SetInt("mainMenu_hasBeenCaptain", hasBeenCaptain);
			drawingHelp = false;
			PlayButtonPress();
		}
	}		

	/// <summary>
	/// Works like DrawHelp, but for the low-resolution notice, and stores hasSeenLowRes instead.
	/// </summary>
	private void DrawLowRes()
	{
		UIHelper.MessageResults result;
		
		result = ctgUIHelper.Message(ctgUIHelper.LanguageFilter("Your screen is lower than 720p.\nGo to Options->Graphics->UI Scaling if the UI does not fit."), true, ctgUIHelper.LanguageFilter("OK"), string.Empty);
		if (result == UIHelper.MessageResults.OK)
		{
			hasSeenLowRes = 1;
			PlayerPrefs.SetInt("mainMenu_hasSeenLowRes", hasSeenLowRes);
			drawingHelp = false;
			PlayButtonPress();
		}
	}

	/// <summary>
	/// Works like DrawHelp, but for the controller notice, and stores hasSeenController instead.
	/// </summary>
	private void DrawController()
	{
		UIHelper.MessageResults result;
		
		result = ctgUIHelper.Message(ctgUIHelper.LanguageFilter("Looks like you have a joystick/controller.\nGo to Options->Controls to enable it."), true, ctgUIHelper.LanguageFilter("OK"), string.Empty);
		if (result == UIHelper.MessageResults.OK)
		{
			hasSeenController = 1;
			PlayerPrefs.SetInt("mainMenu_hasSeenController", hasSeenController);
			drawingHelp = false;
			PlayButtonPress();
		}
	}
	
	/// <summary>
	/// Draws the modal login popup in one of three modes: drawingLogin, drawingExtraLogin, or
	/// signup when neither is set. The OK button sends the typed fields to gs in the way that mode
	/// needs. Joystick navigation moves through the control names in btnLoginScreenListCurrent.
	/// </summary>
	private void DrawLoginScreen()
	{
		justClickedSignupLogin = false;

		ctgUIHelper.BlackOut(0.5f);
		
		float popupW = 950f * xScale;
		float popupH = 950f * yScale;
		float fieldWidth = 450f * xScale;
		if (drawingSignup)
		{
			popupH = 1150f * yScale;
		}
		// This check comes after the signup check, so extra login's 800 height wins if both flags
		// are set.
		if (drawingExtraLogin)
		{
			popupH = 800f * yScale;
		}

		Texture2D texture = ctgUIHelper.roundRectGrid;
		Color alteredColor = ctgUIHelper.colorBlue;
		GUIStyle headingStyle = ctgUIHelper.normalTextCentered;
		GUIStyle subHeadingStyle = ctgUIHelper.normalTextCentered;
		
		// background image
		Color boxColor = ctgUIHelper.colorBlue;
		boxColor.a = 0.8f;
		Rect guiRect = new Rect(Screen.width / 2 - popupW / 2, Screen.height / 2 - popupH / 2, popupW, popupH);
		GUI.color = boxColor;
		GUI.DrawTexture(guiRect, texture);
		GUI.color = Color.white;
		
		GUILayout.BeginArea(guiRect);
		
		GUILayout.Space(40.0f * yScale);
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		if (drawingLogin)
		{
			ctgUIHelper.GUILayoutLabel("Login", ctgUIHelper.largeHeading);
			btnLoginScreenListCurrent = btnLoginScreenListLogin;
		}
		else if (drawingExtraLogin)
		{
			string loginHeading = "Login";
			if (currentSelectedGameType != null)
			{
				if (currentSelectedGameType.loginHeading != string.Empty)
				{
					loginHeading = currentSelectedGameType.loginHeading;
				}
			}
			ctgUIHelper.GUILayoutLabel(loginHeading, ctgUIHelper.largeHeading);
			btnLoginScreenListCurrent = btnLoginScreenListLogin;
		}
		else
		{
			ctgUIHelper.GUILayoutLabel("Signup", ctgUIHelper.largeHeading);
			btnLoginScreenListCurrent = btnLoginScreenListSignup;
		}
		// Switching to a mode with fewer buttons could leave the selection index past the end, so
		// it is clamped to the last entry.
		if (btnLoginScreenListIndex >= btnLoginScreenListCurrent.Length)
		{
			btnLoginScreenListIndex = btnLoginScreenListCurrent.Length - 1;
		}
		
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		
		GUILayout.Space(60.0f * yScale);
		
		// These are reset on every frame that the popup is drawn.
		clickedJoin = false;
		shipCount = -1;
		GUIStyle guiStyleCentered = ctgUIHelper.smallHeadingCentered;
		if (drawingLogin)
		{
			ctgUIHelper.GUILayoutLabel("Username or Email", guiStyleCentered);
		}
		else if (drawingExtraLogin)
		{
			ctgUIHelper.GUILayoutLabel("Username", guiStyleCentered);
		}
		else
		{
			ctgUIHelper.GUILayoutLabel("Username", guiStyleCentered);
		}
		GUILayout.Space(20.0f * yScale);
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		// When isOuya is set, each field is drawn through ButtonTextField and follows the joystick
		// selection. Otherwise a normal named text field is drawn.
		if (ctgGlobal.isOuya)
		{
			// IButtonTextField button doesn't have text field
			// so display a real text field at a lower resolution
			// only when the user clicks do we change it to a button
	
			txtLogin = ButtonTextField(txtLogin, "btnTxtLogin", btnLoginScreenListCurrent[btnLoginScreenListIndex], fieldWidth, false, guiRect);
		}
		else
		{
			txtLogin = TextField(txtLogin, ctgUIHelper.largeTextField, 500.0f * xScale, guiRect, "txtLogin", false);
		}
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();


		if (drawingSignup)
		{
			GUILayout.Space(60.0f * yScale);
			ctgUIHelper.GUILayoutLabel("Email Address", guiStyleCentered);
			GUILayout.Space(20.0f * yScale);
			GUILayout.BeginHorizontal();
			GUILayout.FlexibleSpace();
			if (ctgGlobal.isOuya)
			{
				txtEmail = ButtonTextField(txtEmail, "btnTxtEmail", btnLoginScreenListCurrent[btnLoginScreenListIndex], fieldWidth, false, guiRect);
			}
			else
			{
				txtEmail = TextField(txtEmail, ctgUIHelper.largeTextField, 500.0f * xScale, guiRect, "txtEmail", false);
			}
			GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();
		}
		
		GUILayout.Space(60.0f * yScale);
		ctgUIHelper.GUILayoutLabel("Password", guiStyleCentered);
		GUILayout.Space(20.0f * yScale);
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		if (ctgGlobal.isOuya)
		{
			txtPassword = ButtonTextField(txtPassword, "btnTxtPassword", btnLoginScreenListCurrent[btnLoginScreenListIndex], fieldWidth, true, guiRect);
		}
		else
		{
			txtPassword = TextField(txtPassword, ctgUIHelper.largeTextField, 500.0f * xScale, guiRect, "txtLoginPassword", true);
		}
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		
		firstPass = false;
		bool padClick = false;
		// The remember-me row is left out for extra login, which does not use rememberMe.
		// ToggleHelper returns the value unchanged unless isOuya is set.
		if (drawingExtraLogin == false)
		{
			GUILayout.Space(80.0f * yScale);
			GUILayout.BeginHorizontal();
			GUILayout.FlexibleSpace();
			rememberMe = ctgUIHelper.Toggle(rememberMe, guiRect);
			GUILayout.Space(10.0f * xScale);
			ctgUIHelper.GUILayoutLabel("<color=#888888>remember me</color>", ctgUIHelper.normalTextRegular);
			GUILayout.Space(20.0f * xScale);

			rememberMe = ToggleHelper(rememberMe, "btnTxtLoginRemember", btnLoginScreenListCurrent[btnLoginScreenListIndex], 0.0f, guiRect);

			GUILayout.FlexibleSpace();

			GUILayout.EndHorizontal();
		}
		

		GUILayout.FlexibleSpace();
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		padClick = false;
		if (btnLoginScreenListCurrent[btnLoginScreenListIndex] == "btnTxtLoginCancel")
		{
			if (joystick.AButtonPressed())
			{
				padClick = true;
			}
		}
		GUI.SetNextControlName("btnTxtLoginCancel");
		// Cancel fires on a click, on pad A while Cancel is selected, or on pad B anywhere, and
		// then clears all three mode flags.
		if (ctgUIHelper.RedButton("Cancel", ctgUIHelper.smallButtonOff, true, guiRect) || padClick || joystick.BButtonPressed())
		{
			drawingLogin = false;
			drawingSignup = false;
			drawingExtraLogin = false;
			justClickedSignupLogin = false;
			shipPassword = string.Empty;
			PlayButtonSelect();
		}
		GUILayout.Space(40.0f * xScale);

		if (drawingLogin || drawingExtraLogin)
		{

			padClick = false;
			if (btnLoginScreenListCurrent[btnLoginScreenListIndex] == "btnTxtLoginOK")
			{
				if (joystick.AButtonPressed())
				{
					padClick = true;
				}
			}
			// The Login and Signup buttons share the control name btnTxtLoginOK, so one joystick
			// list entry selects whichever of them is shown.
			GUI.SetNextControlName("btnTxtLoginOK");
			if (ctgUIHelper.GreenButton("Login", ctgUIHelper.smallButtonOff, true, guiRect) || padClick)
			{
				justClickedSignupLogin = true;
				drawingLogin = false;
				drawingSignup = false;
				shipPassword = string.Empty;
				

				if (drawingExtraLogin)
				{
					// this type of login only grabs your stats from the website
					// the game login is embedded in the playlist data, so you can
					// login to webpage as captain without losing your game username 
					if (currentSelectedGameType != null)
					{
						// The username is saved under a key built from the game type id. Clearing
						// homeLoaded keeps DrawLaunchButton showing "Waiting for ship data..."
						// until the map loads again.
						PlayerPrefs.SetString(currentSelectedGameType.id + "_txtLogin", txtLogin);
						currentSelectedGameType.map.homeLoaded = false;
						gs.WebAPILogin(txtLogin, txtPassword, "captain");
					}
					drawingExtraLogin = false;
				}
				else
				{
					// treat page like a webpage but snag login key
					gs.RequestLogin(txtLogin, txtPassword, rememberMe);		// only game login saves new login key back to game server
				}
				PlayButtonSelect();
			}
		}
		else
		{

			padClick = false;
			if (btnLoginScreenListCurrent[btnLoginScreenListIndex] == "btnTxtLoginOK")
			{
				if (joystick.AButtonPressed())
				{
					padClick = true;
				}
			}
			GUI.SetNextControlName("btnTxtLoginOK");
			if (ctgUIHelper.GreenButton("Signup", ctgUIHelper.smallButtonOff, true, guiRect) || padClick)
			{
				justClickedSignupLogin = true;
				drawingLogin = false;
				drawingSignup = false;
				shipPassword = string.Empty;
				gs.RequestSignup(txtLogin, txtEmail, txtPassword, rememberMe);
				PlayButtonSelect();
			}
		}
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		GUILayout.Space(40.0f * yScale);

		GUILayout.EndArea();


		// Joystick movement is read after drawing, and the updated index takes effect on the next
		// frame.
		btnLoginScreenListIndex = ctgUIHelper.HandleJoystick(btnLoginScreenListIndex, btnLoginScreenListCurrent);
	}

	/// <summary>
	/// When isOuya is not set, returns b unchanged and draws nothing. When it is set, draws a
	/// Toggle button that flips b on a click, or on pad A while controlName is the current
	/// selection, and then adds postSpace of spacing.
	/// </summary>
	private bool ToggleHelper(bool b, string controlName, string currentSelected, float postSpace, Rect containerRect)
	{
		if (!ctgGlobal.isOuya)
		{
			return b;
		}
		bool padClick = false;
		if (currentSelected == controlName)
		{
			if (joystick.AButtonPressed())
			{
				padClick = true;
			}
		}
		GUI.SetNextControlName(controlName);
		if (ctgUIHelper.BlueButton("Toggle", ctgUIHelper.superSmallButtonOff, true, containerRect) || padClick)
		{
			b = b == false;
		}
		// shrink the space after toggle because we lose the checkmark
		GUILayout.Space(postSpace);

		return b;
	}
}

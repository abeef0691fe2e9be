/*
 * Part of the main menu scene that turns a player's join or create choice into network calls and
 * global session state. JoinRoom and CreateRoom check the connection and the player name, use the
 * joining flag to ignore repeat presses, then pass the room name to ctgNet. CreateRoom first
 * builds a unique name when one is needed. DoJoining stores the chosen console, team, game type,
 * ship and password in ctgGlobal and splits the room name into coordinates, instance and playlist.
 * It may request sector data from the web API before setting clickedJoin.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class ctgMainMenu : ctgScene
{

	private enum MenuState {Begin, MainScreen, PickGameType, PickShipType};

	//======================================================================================================
	// Process gameType, selected by the user. the coordinates state that were
	// pre-selected, shipType, consoleName and teamName operations with the menu engine.
	//======================================================================================================
	private void DoJoining(string consoleName, string teamName, ctgGameType gameType, string roomName, string shipType, string hashedPassword)
	{
		roomGameType = gameType;
		SetupCustom(gameType);
		gameType.pendingCustomJSON = string.Empty;
		tempPasswordStatus = 0;
		joiningPhrase = "Joining";
		ctgGlobal.Set("consoleName", consoleName.ToLower());
		ctgGlobal.Set("teamName", teamName);
		ctgGlobal.Set("gameType",gameType.id);
		ctgGlobal.Set("roomName", roomName);

		ctgServer.Logger.Log (GetType().ToString(), "ShipType: " + shipType);

		ctgGlobal.Set ("shipType", shipType);

		ctgGlobal.Set ("hashedPassword", hashedPassword);
		// Clearing the warp, mission, coordinates, instance and playlist first keeps values from
		// an earlier join when this room name lacks those parts.
		ctgGlobal.ClearWarp();
		ctgGlobal.currentMissionInfo = string.Empty;

        ctgGlobal.currentCoords = string.Empty;
        ctgGlobal.currentInstance = string.Empty;
        ctgGlobal.SetCurrentPlaylist(string.Empty);

		if (gameType.id != string.Empty)
		{
			// Custom details go to gs only when the game type has both an id and custom JSON.
			if (gameType.customJSON != string.Empty)
			{
				gs.SetDetails(gameType.id, gameType.customJSON);
			}
		}

		//add coordinates
		string[] items = roomName.Split('|');
        // Room names are '|'-separated, with part 1 the coordinates, part 2 the instance and part
        // 3 the playlist. For example, "R|3,4|7" sets coordinates "3,4" and instance "7" and
        // leaves the playlist empty.
        if (items.Length > 1)
        {
            ctgGlobal.currentCoords = items[1];
        }

        //add instance
        if (items.Length > 2)
        {
            ctgGlobal.currentInstance = items[2];
        }

        if (items.Length > 3)
        {
            // this is a specified playlist.
            ctgGlobal.SetCurrentPlaylist(items[3]);
        }

        ctgServer.Logger.Log(GetType().ToString(), "Joining instance: " + ctgGlobal.currentInstance + " coordinates: " + ctgGlobal.currentCoords + " playlist: " + ctgGlobal.GetCurrentPlaylist());

		if (gameType.useMap)
		{
			if (gameType.map != null)
            { 

				if (gameType.map.useWebAPI)
				{

					// The sector request is sent only while webAPIOverTimeLeft is zero. Setting it
					// to webAPIOverTime afterwards makes later joins skip the request while it
					// stays nonzero.
					if (webAPIOverTimeLeft == 0)
					{

						string[] temp = ctgGlobal.currentCoords.Split(',');
						// Coordinates need both x and y. With fewer parts the method returns
						// before clickedJoin is set, so the join is not marked as clicked.
						if(temp.Length < 2)
						{
							return;
						}
							
						gameType.map.homeLoaded = false;

						// The login call comes before the SectorInformation query, which sends the
						// x and y from the coordinates.
						gs.WebAPIQLogin(teamName, consoleName.ToLower());
						gs.WebAPI("SectorInformation", teamName, null, "&x=" + temp[0] + "&y=" + temp[1] + "&console=" + consoleName.ToLower() + "&loginname=" + gs.userName);
						webAPIOverTimeLeft = webAPIOverTime;
					}
				}

			}
		}

		clickedJoin = true;
	}

	private void PlayButtonPress()
	{
		ctgGlobal.PlayButtonPress();
	}

	private void PlayButtonSelect()
	{
		ctgGlobal.PlayButtonSelect();
	}

	private void JoinRoom(string roomName)
	{
		string consoleName = ctgGlobal.Get("consoleName");
		ctgServer.Logger.Log (GetType().ToString(), "Joining " + roomName + " with console name: " + consoleName);
		string hsName = ctgNetworkController.GetPlayerName();

		if(!ctgNetworkController.IsConnected())
		{
			joining = false;
			return;
		}
		else if(NameInUse(hsName))
		{
			showNameInUse = true;
			joining = false;
			return;
		}

		// The connection and name checks run before this guard so they reset joining. Repeat
		// presses while a join is pending are ignored.
		if(joining == true)
		{
			return;
		}
		joining = true;

		// This is the same thing as clicking the Play button
		PlayButtonPress();
		ctgNet.JoinRoom(roomName);
	}

	private void CreateRoom(string roomName, bool unlisted)
	{
		string hsName = ctgNetworkController.GetPlayerName();

		if(!ctgNetworkController.IsConnected())
		{
			joining = false;
			return;
		}
		else if(NameInUse(hsName))
		{
			showNameInUse = true;
			joining = false;
			return;
		}

		if(joining == true)
		{
			return;
		}
		joining = true;

		// This is the same thing as clicking the Play button
		PlayButtonPress();
		// An empty name becomes prefix + player name + "_" + GUID. A name starting with prefix +
		// "GUID|" has that marker replaced and keeps its tail. For example, with prefix P,
		// "PGUID|3,4" becomes "P<name>_<guid>|3,4".
		string guidRoomName = version.RoomPrefix() + "GUID|";
		if (roomName == string.Empty)
		{
			roomName = version.RoomPrefix() + hsName + "_" + Guid.NewGuid().ToString();
		}

		else
		if (roomName.StartsWith(guidRoomName))
		{
			roomName = roomName.Replace(guidRoomName, version.RoomPrefix() + hsName + "_" + Guid.NewGuid().ToString() + "|");
		}
		   
		ctgNet.CreateRoom(roomName,unlisted);
	}

	// isUpgraded checks to see if we're upgraded
	private bool IsUpgraded()
	{
		// Practice and LAN sessions count as upgraded without asking ctgGlobal.
		if (ctgNet.networkSystem == ctgNetworkController.NetworkSystem.Practice)
		{
			return true;
		}
		if (ctgNet.networkSystem == ctgNetworkController.NetworkSystem.LAN)
		{
			return true;
		}
		return ctgGlobal.IsUpgraded();
	}

	//the query string of the page url is decoded,
	//parsed and returned in a dictionary collection
	public static Dictionary<string, string> GetQueryParams()
	{
		string theURL = Application.srcValue;
		
		// Returns an empty dictionary when the URL has no '?' or ends with it.
		if (theURL == string.Empty || theURL == null || theURL.IndexOf("?") == -1
			||
			theURL.IndexOf("?") == (theURL.Length - 1))
		{
			return new Dictionary<string, string>();
		}
		
		theURL = theURL.Substring(theURL.IndexOf("?")+1);
		
		return ParseQueryString(theURL);
	}
	
	public static Dictionary<string, string> ParseQueryString(string query)
	{
		Dictionary<string, string> result = new Dictionary<string, string>();
		// For example, "a=1&b" gives a="1" and b="". Only the text between the first and second
		// '=' is kept as the value. A repeated name makes Dictionary.Add throw.
		string[] nameAndValuePairArray = query.Split ('&');
		
		for (int index = 0; index < nameAndValuePairArray.Length; index++) 
		{
			string[] nameAndValuePair = nameAndValuePairArray[index].Split ('=');
			string decodedName = WWW.UnEscapeURL(nameAndValuePair[0]);
			string decodedValue = nameAndValuePair.Length > 1 ? WWW.UnEscapeURL(nameAndValuePair[1]) : string.Empty;
			result.Add(decodedName, decodedValue);
		}
		
		return result;
	}
	
	//======================================================================================================
	// TryQueryString - web player only
	//======================================================================================================
	private void TryQueryString()
    {
        // Both paths only mark the query string as tried, and no parameters are read here.
        if (Application.isWebPlayer == false)
        {
            triedQueryString = true;
            return;
        }
        triedQueryString = true;
        return;
    }

	bool ShowControls()
	{
		// Controls are hidden on mobile devices and on Ouya.
		if (ctgGlobalVariables.IsMobileDevice())
		{
			return false;
		}

		if (ctgGlobal.isOuya)
		{
			return false;
		}

		return true;
	}

	bool AskFeedback()
	{
		// Feedback is asked only of logged-in, non-guest players who are not on Ouya.
		if (gs.isGuest)
		{
			return false;
		}

		if (!gs.IsLoggedIn())
		{
			return false;
		}

		if (ctgGlobal.isOuya)
		{
			return false;
		}

		return true;
	}
}

/*
 * Holds one location's saved settings and offers static helpers to decide which team owns it.
 * Ownership starts from the location's race, and a captured owner stored as a name-value pair may
 * replace it; that pair's key is built from the game type and the coords.
 */
using UnityEngine;
using System.Xml.XPath;
using System.Collections.Generic;

public class ctgLocation
{
    // Saved to file
    public string title = string.Empty;
    public string coords;
    public int sceneNumber = -1;
    public string roomPrefix;
    public Color ambientLight = new Color(0.4f, 0.4f, 0.4f, 1f);
    public string startForTeamName = string.Empty;
    public string race = string.Empty;
    public string locationType = string.Empty;
    public int universeSeed;
    public int asteroidSeed;
    public int locationStatus;
    public Color fogColor = new Color(0f, 0f, 0f, 1f);
    public Color cameraColor = new Color(0f, 0f, 0f, 1f);
    public float fogStart;
    public float fogEnd;
    public string attachEffect = string.Empty;
    public int forceSkyBox;
    public string note = string.Empty;
    public string startupAction = string.Empty;
    public string capture = string.Empty;
    public float spawnDistance = 0;
    public bool useSpawnPoints;
    public bool respawn = false;
	public string planet = string.Empty;
	public string sun = string.Empty;
    public string customActionInfoText = string.Empty;
    public string customActionButtonText = string.Empty;
    public string cluster = string.Empty;
    public List<object> sceneObjects;
    public List<object> startupObjects;

	public static string GetCaptureVariableName(ctgGameType currentGameType, ctgLocation location)
	{
		// The key is the game type id, a pipe, the coords name, then _CaptureOwner; an id X and
		// coords name Y give "X|Y_CaptureOwner".
		return currentGameType.id + "|" + ctgGameType.CoordsName(location.coords) + "_CaptureOwner";
	}
	
	/// <summary>
	/// A stored capture owner replaces race only when capture is non-empty and the stored value is
	/// non-empty. The faction name None gives -1; any other name gives whatever FindTeamNum returns
	/// for it.
	/// </summary>
	public static int GetOwnerFaction(ctgGameType currentGameType, ctgLocation location, ctgClientController clientController)
	{
		string factionName = location.race;
		
		if (location.capture != string.Empty)
		{
			string variableName = ctgLocation.GetCaptureVariableName(currentGameType, location);
			string takenRace = clientController.GetNVPValue(variableName);
			
			if (takenRace != string.Empty)
			{
				factionName = takenRace;
			}
		}
		
		if (factionName == "None")
		{
			return -1;
		}

		int ownerFaction = currentGameType.FindTeamNum(factionName);

		return ownerFaction;
	}
}

/*
 * Builds a grid map of locations from JSON, which comes from a Resources text asset, a parsed
 * dictionary or a bare list of location entries. All three constructors end in ParseMapList. It
 * turns each entry into a ctgLocation keyed by its coords string and sizes width and height from
 * the largest coordinates. Later calls read and edit that one dictionary: lookups, merging in
 * updated locations, trimming to one location and picking a team's start location through a chain
 * of fallbacks.
 */
using System.Collections.Generic;
using UnityEngine;

public class ctgMap {
  public enum MapType : int { grid }

  private Dictionary <string, object> mapDictionary;
  private Dictionary <string, ctgLocation> locationDictionary;

  public int width = 5;
  public int height = 5;
  public bool useWebAPI;
  public bool hasLocationTitles;
  public bool hasCapture;
  public bool homeLoaded = true;

  /// <summary>
  /// Map also handles PVE Locations
  /// </summary>

  public MapType mapType = MapType.grid;

  public ctgMap (string roomPrefix, string mapName) {
    // A ".txt" suffix is stripped, so "level.txt" loads Resources path "json/level"; if no such
    // asset exists, f is null and f.text throws.
    TextAsset f = (TextAsset)Resources.Load ("json/" + mapName.Replace (".txt", string.Empty));
    ParseMapDict (roomPrefix, ctgGlobalVariables.GetDictionaryFromJson (f.text));
  }

  public ctgMap (string roomPrefix, Dictionary <string, object> dict) {
    width = 5;
    height = 5;
    ParseMapDict (roomPrefix, dict);
  }


  public ctgMap (string roomPrefix, List <object> locationList) {
    // The list form reads no top-level keys, so useWebAPI and mapType keep their defaults (false,
    // grid).
    ParseMapList (roomPrefix, locationList);
  }


  // Locations //

  public int TotalLocations () {
    // Returns 0 before any parse. With useWebAPI set and fewer than two locations it returns the
    // fixed 1000 instead of the count, e.g. one location gives 1000.
    if (locationDictionary == null) {
      return 0;
    }
    if (useWebAPI && locationDictionary.Count < 2) {
      return 1000;
    }
    return locationDictionary.Count;
  }


  // "locations": [ { "coords": "0,0", "startForTeam": "Human", "locationStatus": 1, "title": "Center Planet", "ambientLight": "075A8EFF","sceneObjects": [{ "objectType": "planet", "coords": "5839.0,534.0,-2731.0", "code": "planet-earth", "scale": "1800"} ]  },...

  private void ParseMapDict (string roomPrefix, Dictionary <string, object> dict) {
    // Size resets to 5x5 before parsing, so a map whose entries give no usable coords stays 5 by
    // 5.
    mapDictionary = dict;
    width = 5;
    height = 5;

    string t = ctgGameType.GetString (mapDictionary, "mapType").ToLower ();
    mapType = MapType.grid;
    if (t == "grid") {
      mapType = MapType.grid;
    }

    useWebAPI = ctgGameType.GetBool (mapDictionary, "useWebAPI", false);

    List<object> locationList = ctgGameType.GetList (mapDictionary, "locations");
    ParseMapList (roomPrefix, locationList);
  }

  private void ParseMapList (string roomPrefix, List <object> locationList) {
    // Each parse starts a fresh dictionary, dropping any earlier locations.
    locationDictionary = new Dictionary<string, ctgLocation> ();
    /*      
            "coords": "0,0",  // [x],[y]
            "race": "Human", // optional
            "locationType": "Outpost", // optional
            "locationStatus": 0, // 0-complete, 1-started, -1-locked
            "title": "Center Planet", // Name
            "ambientLight": "0x075A8EFF", // A hex value for the lighting color
            "startForTeam": "Human", // User for pve scenarios to determine the starting location; "any"
            "sceneNumber": 1, // if there is a scene number
            "sceneObjects": [ // World Items
                { "objectType": "planet", "code": "planet-earth", "scale": "1800", "coords": "5839.0,534.0,-2731.0" }
            ],
  */

    int largestX = 0;
    // These hold one more than the highest column and row seen, i.e. column and row counts:
    // entries "0,0" and "2,1" give 3 and 2.
    int largestY = 0;
    hasLocationTitles = false;

    for (var i = 0; i < locationList.Count; i++) {
      var locationNode = locationList [i];
      Dictionary<string, object> dic = ctgGlobalVariables.GetDictionaryFromJsonObject (locationNode);

      string coords = ctgGameType.GetString (dic, "coords");

      // Coords without a comma throw at coordArray[1]; the catch skips only the size update, and
      // the location is still added under that coords string.
      try {
        string[] coordArray = coords.Split (','); // = 0,0
        int tryCol = ctgGlobalVariables.CheckInt (coordArray [0]) + 1;
        int tryRow = ctgGlobalVariables.CheckInt (coordArray [1]) + 1;
        if (tryCol > largestX) {
          largestX = tryCol;
        }
        if (tryRow > largestY) {
          largestY = tryRow;
        }
      } catch {
      }

      ctgLocation newLocation = new ctgLocation ();
      newLocation.coords = coords;
      newLocation.title = ctgGameType.GetString (dic, "title");
      if (newLocation.title != string.Empty) {
        hasLocationTitles = true;
      }
      newLocation.locationStatus = ctgGameType.GetInt (dic, "locationStatus");
      newLocation.universeSeed = ctgGameType.GetInt (dic, "universeSeed");
      newLocation.asteroidSeed = ctgGameType.GetInt (dic, "asteroidSeed");
      newLocation.startForTeamName = ctgGameType.GetString (dic, "startForTeam");
      // Gives each location its own room name, e.g. prefix "lobby" and coords "1,2" give
      // "lobby|1,2".
      newLocation.roomPrefix = roomPrefix + "|" + coords;
      newLocation.sceneObjects = ctgGameType.GetList (dic, "sceneObjects");
      newLocation.startupObjects = ctgGameType.GetList (dic, "startupObjects");

      newLocation.race = ctgGameType.GetString (dic, "race");
      newLocation.locationType = ctgGameType.GetString (dic, "locationType");
      newLocation.cluster = ctgGameType.GetString (dic, "cluster");
      newLocation.attachEffect = ctgGameType.GetString (dic, "attachEffect");
      newLocation.forceSkyBox = ctgGameType.GetInt (dic, "forceSkyBox");


      newLocation.fogStart = ctgGameType.GetFloat (dic, "fogStart");
      newLocation.fogEnd = ctgGameType.GetFloat (dic, "fogEnd");
      newLocation.spawnDistance = ctgGameType.GetFloat (dic, "spawnDistance");
      newLocation.useSpawnPoints = ctgGameType.GetBool (dic, "useSpawnPoints", false);
      newLocation.respawn = ctgGameType.GetBool (dic, "respawn", false);
      newLocation.startupAction = ctgGameType.GetString (dic, "action");
      newLocation.capture = ctgGameType.GetString (dic, "capture");
      if (newLocation.capture != string.Empty) {
        hasCapture = true;
      }

      newLocation.planet = ctgGameType.GetString (dic, "planet");
      newLocation.sun = ctgGameType.GetString (dic, "sun");
      newLocation.customActionInfoText = ctgGameType.GetString (dic, "customActionInfoText");
      newLocation.customActionButtonText = ctgGameType.GetString (dic, "customActionButtonText");

      string fogColor = ctgGameType.GetString (dic, "fogColor");
      if (fogColor != string.Empty) {
        newLocation.fogColor = UIHelper.HexToColor (fogColor);
      }

      string cameraColor = ctgGameType.GetString (dic, "cameraColor");
      if (cameraColor != string.Empty) {
        newLocation.cameraColor = UIHelper.HexToColor (cameraColor);
      }

      string sn = ctgGameType.GetString (dic, "sceneNumber");
      if (sn != string.Empty) {
        newLocation.sceneNumber = ctgGlobalVariables.CheckInt (sn);
      }

      string ambient = ctgGameType.GetString (dic, "ambientLight");
      if (ambient != string.Empty) {
        newLocation.ambientLight = UIHelper.HexToColor (ambient);
      }

      // Duplicate coords make Add throw ArgumentException, ending the parse before width and
      // height are set.
      locationDictionary.Add (coords, newLocation);
    }

    // Size can shrink below the default: a map whose largest column is 1 ends 2 wide.
    if (largestX > 0) {
      width = largestX;
    }
    if (largestY > 0) {
      height = largestY;
    }
  }

  public Dictionary<string, ctgLocation> GetLocationDictionary () {
    return locationDictionary;
  }

  /// <summary>
  /// Merges by each location's own coords field, not its key in newDict; an existing entry is
  /// removed first so Add replaces it instead of throwing.
  /// </summary>
  public void UpdateLocations (Dictionary<string, ctgLocation> newDict) {
    foreach (ctgLocation loc in newDict.Values) {
      if (locationDictionary.ContainsKey (loc.coords)) {
        locationDictionary.Remove (loc.coords);
      }

      Debug.Log ("Adding Location: " + loc.coords);
      locationDictionary.Add (loc.coords, loc);
    }
  }


  public ctgLocation FindLocation (string coords) {
    if (!locationDictionary.ContainsKey (coords)) {
      return null;
    }
    return locationDictionary [coords];
  }

  /// <summary>
  /// Returns the first location, in enumeration order, matching both race and locationType; failing
  /// that, it looks up locationType as a coords key, which gives null unless a location is keyed by
  /// that string.
  /// </summary>
  public ctgLocation FindLocation (string race, string locationType) {
    foreach (ctgLocation loc in locationDictionary.Values) {
      if (loc.locationType != locationType) {
        continue;
      }
      if (loc.race != race) {
        continue;
      }
      return loc;
    }
    return FindLocation (locationType);
  }

  public void ClearAllBut (string coords) {
    if (locationDictionary == null) {
      return;
    }
    // Keys are gathered first because removing while enumerating Values throws
    // InvalidOperationException; coords not on the map remove every location.
    List<string> removeList = new List<string> ();
    foreach (ctgLocation loc in locationDictionary.Values) {
      if (loc.coords == coords) {
        continue;
      }
      removeList.Add (loc.coords);
    }
    if (removeList.Count <= 0) {
      return;
    }
    foreach (string a in removeList) {
      ctgServer.Logger.Log (GetType ().ToString (), "Removing: " + a);
      locationDictionary.Remove (a);
    }
  }

  /// <summary>
  /// Unknown strings pass through unchanged; RaceNameForColor inverts this mapping, so "Davul"
  /// gives "Red" and back, and it also maps "Ship" to "Human".
  /// </summary>
  public static string ColorNameForRace (string s) {
    if (s == "Human") {
      return "White";
    }
    if (s == "Zurna") {
      return "Yellow";
    }
    if (s == "Davul") {
      return "Red";
    }
    if (s == "Santoor") {
      return "Green";
    }
    if (s == "Udu") {
      return "Blue";
    }
    if (s == "Hive") {
      return "Alien";
    }
    return s;
  }

  public static string RaceNameForColor (string s) {
    if (s == "White" || s == "Ship") {
      return "Human";
    }
    if (s == "Yellow") {
      return "Zurna";
    }
    if (s == "Red") {
      return "Davul";
    }
    if (s == "Green") {
      return "Santoor";
    }
    if (s == "Blue") {
      return "Udu";
    }
    if (s == "Alien") {
      return "Hive";
    }
    return s;
  }

  public ctgLocation GetStartLocation (string teamName) {
    // Tries in order: a location whose startForTeamName equals the team or its color name ("Udu"
    // matches "Udu" or "Blue"), then the first marked any/all, then the first present coords in a
    // 5x5 scan. Only after those does it fall back to the first enumerated location, or null on an
    // empty map. An empty teamName skips the first step.
    ctgServer.Logger.Log (GetType ().ToString (), "Getting Start Location for: " + teamName);
    string colorName = ColorNameForRace (teamName);

    if (teamName != string.Empty) {
      foreach (ctgLocation loc in locationDictionary.Values) {
        if (loc.startForTeamName == teamName) {
          return loc;
        }
        if (loc.startForTeamName == colorName) {
          return loc;
        }
      }
    }

    ctgLocation primaryLocation = null;
    foreach (ctgLocation loc in locationDictionary.Values) {
      if (primaryLocation == null) {
        primaryLocation = loc;
      }
      // The match is case-insensitive and trimmed, so " Any " counts.
      string s = loc.startForTeamName.ToLower ().Trim ();
      if (s == "any" || s == "all") {
        return loc;
      }
    }

    // Scans row by row, x inside y, so "1,0" wins over "0,1".
    for (var y = 0; y < 5; y++) {
      for (var x = 0; x < 5; x++) {
        ctgLocation loc = FindLocation (x.ToString () + "," + y.ToString ());
        if (loc != null) {
          return loc;
        }
      }
    }

    if (locationDictionary.Count == 1) {
      return primaryLocation;
    }

    ctgLocation defLocation = FindLocation ("0,0");
    if (defLocation == null) {
      return primaryLocation;
    }

    return defLocation;
  }
}

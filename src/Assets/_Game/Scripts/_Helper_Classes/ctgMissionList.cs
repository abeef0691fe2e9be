/*
 * Loads a mission file from Resources and turns each entry of its "root" list into a ctgMission,
 * in file order; FindMission then looks missions up by key.
 */
using System.Collections.Generic;
using UnityEngine;

public class ctgMissionList {
  private Dictionary<string, object> fileData;
  private List<object> rootNode;

  public List<ctgMission> missionList;

  public ctgMissionList (string fileName) {
    // A ".txt" suffix is dropped, so "missions.txt" loads "json/missions"; if the asset is
    // missing, f.text throws.
    TextAsset f = (TextAsset)Resources.Load ("json/" + fileName.Replace (".txt", string.Empty));
    fileData = ctgGlobalVariables.GetDictionaryFromJson (f.text);
    rootNode = ctgGameType.GetList (fileData, "root");
    missionList = new List<ctgMission> ();
    
    for (var i = 0; i < rootNode.Count; i++) {
      var locationNode = rootNode [i];
      Dictionary<string, object> dic = ctgGlobalVariables.GetDictionaryFromJsonObject (locationNode);

      ctgMission m = new ctgMission ();
      // sortOrder is the entry's position in the file, counting from 0.
      m.sortOrder = i;
      m.key = ctgGameType.GetString (dic, "key");
      m.name = ctgGameType.GetString (dic, "name");
      m.description = ctgGameType.GetString (dic, "description");
      m.location = ctgGameType.GetString (dic, "location");
      m.objective = ctgGameType.GetString (dic, "objective");
      m.requiresObjectTag = ctgGameType.GetString (dic, "requiresObjectTag");
      m.failOnTagDeath = ctgGameType.GetString (dic, "failOnTagDeath");
      m.startupObjects = ctgGameType.GetList (dic, "startupObjects");
      m.updateObjects = ctgGameType.GetList (dic, "updateObjects");
      m.requiresUpgrade = ctgGameType.GetBool (dic, "requiresUpgrade", false);
      m.failOnPlayerDeath = ctgGameType.GetBool (dic, "failOnPlayerDeath", false);
      missionList.Add (m);
    }
  }

  /// <summary>
  /// Linear scan for the first mission with that key, or null; a later mission with a duplicate key
  /// is never returned.
  /// </summary>
  public ctgMission FindMission (string missionKey) {
    foreach (ctgMission m in missionList) {
      if (m.key == missionKey) {
        return m;
      }
    }

    return null;
  }
}

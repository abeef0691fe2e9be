/*
 * Holds one mission's settings and checks it against game events. CanStart needs a tagged object.
 * CreateStartupObjects and PeriodicUpdate spawn entries through ctgGameType.ParseObject with the
 * mission GUID. IsComplete, PeriodicUpdate and IsFailure decide the outcome from message prefixes,
 * sender tags and the count of live mission AI.
 */
using System.Collections.Generic;
using UnityEngine;

public class ctgMission {
  public string key = string.Empty;
  public string name = string.Empty;
  public string description = string.Empty;
  public string location = string.Empty;
  public string objective = string.Empty;
  public string requiresObjectTag = string.Empty;
  public string failOnTagDeath = string.Empty;
  public int sortOrder;
  public bool requiresUpgrade;
  public bool failOnPlayerDeath;
  public List <object> startupObjects;
  public List <object> updateObjects;
  public int updateObjectsIfUnder = 4;

  public ctgMission () {
  }

  public bool CanStart () {
    if (requiresObjectTag != string.Empty) {
      GameObject go = GameObject.FindGameObjectWithTag (requiresObjectTag);
      if (go == null) {
        return false;
      }
    }
    return true;
  }

  public void CreateStartupObjects (string currentMissionInfo) {
    // Uses the ctgMissionData comma format, so m[1] is the GUID: "intro,abc123" gives "abc123";
    // with any startup entries, at least two fields are needed.
    string[] m = currentMissionInfo.Split (',');
    for (var i = 0; i < startupObjects.Count; i++) {
      var startupNode = startupObjects [i];
      Dictionary<string, object> dic = ctgGlobalVariables.GetDictionaryFromJsonObject (startupNode);
      ctgGameType.ParseObject (dic, m [1]);
    }
  }

  public bool IsComplete (ctgMissionData missionData, string sender, string senderTag, string msg) {
    if (objective == "aially_av" && senderTag == "AIAlly" && msg.StartsWith ("a|v")) {
      // mission = First Contact
      // npc has destroyed enemy ai in area
      return true;
    }
    return false;
  }

  /// <summary>
  /// Counts AI carrying this missionGUID. While fewer than updateObjectsIfUnder remain, every call
  /// re-parses all updateObjects: with 3 left and the default 4, the whole list spawns each call.
  /// The count is taken before spawning, so one call can spawn and also report destroymissionai
  /// complete.
  /// </summary>
  public bool PeriodicUpdate (GameObject[] aiList, string missionGUID) {
    int missionParty = 0;
    for (var i = 0; i < aiList.Length; i++) {
      ctgInterface ai = aiList [i].GetComponent<ctgInterface> ();
      if (ai == null) {
        continue;
      }
      if (ai.missionGUID == string.Empty) {
        continue;
      }
      if (ai.missionGUID != missionGUID) {
        continue;
      }
      missionParty++;
    }

    if (updateObjects != null && updateObjects.Count > 0) {
      if (missionParty < updateObjectsIfUnder) {
        for (var i = 0; i < updateObjects.Count; i++) {
          var updateNode = updateObjects [i];
          Dictionary<string, object> dic = ctgGlobalVariables.GetDictionaryFromJsonObject (updateNode);
          ctgGameType.ParseObject (dic, missionGUID);
        }
      }
    }

    if (objective == "destroymissionai" && missionParty <= 0) {
      // DestroyMissionAI = all of the mission guided ai are destroyed
      return true;
    }

    return false;
  }

  public bool IsFailure (ctgMissionData missionData, string sender, string senderTag, string msg) {
    // The first matching check wins: an "a|d" message from the failOnTagDeath tag, then the
    // LocalPlayer checks below.
    if (failOnTagDeath != string.Empty) {
      if (senderTag == failOnTagDeath && msg.StartsWith ("a|d")) {
        // mission = A Cleaner World
        // CommunityNPC was destroyed by the player
        return true;
      }
    }
    if (senderTag == "LocalPlayer") {
      if (msg.StartsWith ("b|s") && missionData.missionStatus == "started") {
        // the player has left the security zone too soon
        return true;
      }
      if (failOnPlayerDeath) {
        if (msg.StartsWith ("a|d")) { // destroyed
          return true;
        } else if (msg.StartsWith ("a|a|a")) {
          // player abandoned the mission
          return true;
        }
      }
    }
    return false;
  }
}

/// <summary>
/// Splits a comma-separated mission string by position into key, GUID, name, coords and status,
/// leaving missing trailing fields empty. ToString rejoins them in that order, so a comma inside a
/// value shifts every later field.
/// </summary>
public class ctgMissionData {
  public string missionKey = string.Empty;
  public string missionGUID = string.Empty;
  public string missionName = string.Empty;
  public string missionCoords = string.Empty;
  public string missionStatus = string.Empty;

  public ctgMissionData (string currentMissionInfo) {
    string[] arr = currentMissionInfo.Split (',');
    if (arr == null) {
      return;
    }

    if (arr.Length > 0) {
      missionKey = arr [0];
    }
    if (arr.Length > 1) {
      missionGUID = arr [1];
    }
    if (arr.Length > 2) {
      missionName = arr [2];
    }
    if (arr.Length > 3) {
      missionCoords = arr [3];
    }
    if (arr.Length > 4) {
      missionStatus = arr [4];
    }
  }

  public override string ToString () {
    return missionKey + "," + missionGUID + "," + missionName + "," + missionCoords + "," + missionStatus;
  }
}

using UnityEngine;
using System.Collections.Generic;

public class ctgSteamManager : MonoBehaviour {
	public enum AppCode { UpgradeDLC, TrioDLC }

	public List<string> pendingErrors = new List<string>();

	public static ctgSteamManager GetSceneSteamManager () {
		GameObject go = ctgSceneController.GetSceneControllerGameObject();
		if (go == null) {
			return null;
		}
		return go.GetComponent<ctgSteamManager>();
	}

	// Steam is not on these machines.
	public bool SteamIsRunning () {
		return false;
	}

	public void ShowStoreOverlay (AppCode appCode) {
		pendingErrors.Add("Steam is not running: cannot show the store for " + appCode.ToString() + ".");
	}

	// Steam's overlay browser is not here: the page opens in the system's browser.
	public void OpenURL (string url) {
		Application.OpenURL(url);
	}
}

using UnityEngine;

public class ctgSlowMo : MonoBehaviour {
	// Use this for initialization
	void Awake () {
		// Registers this object through ctgGlobalVariables.SloMoObject in Awake, so it is done
		// before any Start runs.
		ctgGlobalVariables.SloMoObject(this.gameObject);
	}
}

using UnityEngine;

public class dalvevikSlowMo : MonoBehaviour {
	// Use this for initialization
	void Awake () {
		dalvevikGlobalVariables.SloMoObject(this.gameObject);
	}
}

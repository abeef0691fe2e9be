/*
 * Marks a spawn point as blocked while a collider is inside its trigger. Every lifecycle callback,
 * and any single trigger exit, sets isOK back to true.
 */
using UnityEngine;

public class ctgSpawningPoint : MonoBehaviour {
	public bool isOK = true;
	public bool debugTrigger;

	void Awake () {
		isOK = true;
	}
	
	// Use this for initialization
	void Start () {
		isOK = true;
	}
	
	void OnEnable () { 
		isOK = true;
	} 
	void OnDisable () { 
		isOK = true;
	} 
	void OnTriggerEnter (Collider other) { 
		isOK = false;
		if (debugTrigger) {
			ctgServer.Logger.Log (GetType().ToString(), name + " trigger: " + other.gameObject.name); 
		}
	} 
	void OnTriggerExit (Collider other) { 
		isOK = true;
	} 
	
}

/*
 * Runs only on the network master. Every four seconds it collects all objects tagged with one of
 * the '|' separated tags in ctgAI.allTheGoodGuys, plus "AIEnemy". It casts a ray toward each one,
 * and when the first solid hit belongs to that object, it logs the hit and sends "a|i" through the
 * object's interface.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ctgInstantDeath : MonoBehaviour {

	float countdownToExtinctionLeft;
	float countdownToExtinction = 4f;
	
	List<GameObject> targetList;
	
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {

		if (ctgNetworkController.IsMaster() == false) {
			return;
		}
		
		// The countdown starts at 0, so the first check runs on the master's first Update; the
		// clamp keeps the value between 0 and 4.
		countdownToExtinctionLeft = Mathf.Clamp(countdownToExtinctionLeft-Time.deltaTime, 0f, countdownToExtinction);
		if (countdownToExtinctionLeft == 0f) {
			
			countdownToExtinctionLeft = countdownToExtinction;
			
			BuildTargetList();
			CheckTargetList();
		}
				
	}
	
	private void BuildTargetList() {
		
		string targetsS = ctgAI.allTheGoodGuys + "|AIEnemy";
		string[] tags = targetsS.Split('|');
		
		targetList = new List<GameObject>();
		foreach (string tag in tags) {
			
			GameObject[] targets = GameObject.FindGameObjectsWithTag(tag);
			if (targets == null) {
				continue;
			}
			
			if (targets.Length == 0) {
				continue;
			}
			
			targetList.AddRange(targets);
		}
	}
	
	private void CheckTargetList() {
		
		if (targetList == null) {
			return;
		}
		
		if (targetList.Count == 0) {
			return;
		}
		
		foreach (GameObject target in targetList) {
			
			TryToKill(target);
			
		}
		
	}
	
	private void TryToKill(GameObject go) {
		
		if (go == null) {
			return;
		}
		
		RaycastHit ray;
		Vector3 dir = go.transform.position - transform.position;
		// The ray is 200000 units long and limited to the shared raycasting layers. If anything
		// else is hit first, the root comparison below fails and nothing is sent.
		if (Physics.Raycast(transform.position, dir, out ray, 200000f, ctgGlobalVariables.layersForRayCasting)) {

            // A trigger or a "Proximity" collider that is hit first ends the attempt; the ray does
            // not continue past it.
            if (ray.collider.isTrigger) {
				return;
			}

            if (ray.collider.name.StartsWith("Proximity")) {
                return;
            }


			GameObject rootLook = ctgShipComponent.GetRoot(ray);
			if (rootLook == go) {
				ctgServer.Logger.Log(GetType().ToString(), name + ": Pew! Pew! Pew!");
				ctgInterface ifRootLook = rootLook.GetComponent<ctgInterface>();
				if (ifRootLook != null) {
					ifRootLook.SendData("a|i");
				}
			}
			
		}
		
	}

}

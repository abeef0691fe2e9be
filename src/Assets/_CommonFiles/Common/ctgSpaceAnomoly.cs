/*
 * Drives an unmanned object that uses its child hacks and weapons at random intervals. Start
 * collects the ctgHack and ctgWeapon components in its children and gives each one its own
 * countdown. Update runs only when offline or when this client is master, and it only ticks the
 * countdowns of items that are not cooling down. When a hack's countdown expires, the hack picks a
 * random object with one of the listed tags. It needs that object's stats and interface, and
 * checks that the hack can activate, see the target and reach it, before starting one of three
 * hack types. When a weapon's countdown expires, it sends a fire message with the weapon's index
 * through this object's interface.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ctgSpaceAnomoly : MonoBehaviour {
	private ctgHack[] hacks;
	public float[] hackDelays;
	/// <summary>
	/// Tags joined by '|'; GameObjectsByTagList splits them and queries each tag separately.
	/// </summary>
	private string findByTag = "LocalPlayer" +
		"|EnemyPlayer" +
		"|AllyPlayer" +
		"|AIAlly" +
		"|AIEnemy" +
		"|PVPPlayer" +
		"|NOPVPPlayer" +
		"|Team0Player" +
		"|Team1Player" +
		"|Team2Player" +
		"|Team3Player" +
		"|Team4Player" +
		"";

	private ctgWeapon[] weapons;
	public float[] weaponDelays;

	private int hackCount;
	private int weaponCount;
	private ctgStats stats;
	private ctgInterface targetInterface;

	/// <summary>
	/// StartHack receives one of these, chosen uniformly at random for each hack start.
	/// </summary>
	private string[] hackTypes = new string[]{"e","w","s"};
	// Use this for initialization
	void Start () {
		stats = GetComponent<ctgStats>();
		targetInterface = GetComponent<ctgInterface>();
		hacks = GetComponentsInChildren<ctgHack>();
		// Each item gets its own first delay: 15–30 seconds for hacks and 10–30 for weapons, so
		// they do not all fire together.
		if (hacks != null) {
			hackCount = hacks.Length;
			hackDelays = new float[hackCount];
			for (int j=0; j<hackCount; j++) {
				hackDelays[j] = UnityEngine.Random.Range(15f,30f);
			}
		}
		weapons = GetComponentsInChildren<ctgWeapon>();
		if (weapons != null) {
			weaponCount = weapons.Length;
			weaponDelays = new float[weaponCount];
			for (int j=0; j<weaponCount; j++) {
				weaponDelays[j] = UnityEngine.Random.Range(10f,30f);
			}
		}

	}
	
	// Update is called once per frame
	void Update () {
		if (!IControlThis ()) {
			return;
		}
		UseHacks ();
		UseWeapons ();	
	}

	void UseHacks(){
		if (hackCount <= 0) {
			return;
		}
		for (int i=0;i<hackCount;i++){
			ctgHack hack = hacks[i];
			// The countdown is paused while the hack is cooling down.
			if (hack.coolDownLeft > 0){
				continue;
			}
			// Clamping at zero makes the exact == 0 test below reliable once the delay runs out.
			hackDelays[i] = Mathf.Clamp(hackDelays[i] - Time.deltaTime,0f,90f);
			if (hackDelays[i] == 0) {
				// The delay is reset before the target checks, so a failed attempt waits another
				// 5–15 seconds instead of retrying every frame.
				hackDelays[i] = UnityEngine.Random.Range(5f,15f);
				GameObject targetObject = PickTarget();
				if (targetObject == null) {
					continue;
				}
				ctgStats targetStats = targetObject.GetComponent<ctgStats>();
				if (targetStats == null) {
					continue;
				}
				// This local hides the field of the same name; here it is used only to require
				// that the target has an interface.
				ctgInterface targetInterface = targetObject.GetComponent<ctgInterface>();
				if (targetInterface == null) {
					continue;
				}

				hack.SetTargetObject(targetObject);
				if (!hack.CanActivate()) {
					continue;
				}
				if (!hack.CanSeeTarget()) {
					continue;
				}
				Vector3 theirPos = Vector3.zero;
				// Targets farther away than the hack's calculated range are skipped for this
				// round.
				float dist = ctgStats.GetDistanceFromStats(targetObject,targetStats, transform.position,out theirPos);
				float rng = hack.CalculatedRange();
				if (rng < dist) {
					continue;
				}
				int randHack = UnityEngine.Random.Range(0,hackTypes.Length);
				string hackType = hackTypes[randHack];
				hack.StartHack(targetObject, hackType, i);
			}
		}

	}

	void UseWeapons(){
		if (weaponCount <= 0) {
			return;
		}
		for (int i=0;i<weaponCount;i++){
			ctgWeapon weapon = weapons[i];
			if (weapon.coolDownLeft > 0){
				continue;
			}
			weaponDelays[i] = Mathf.Clamp(weaponDelays[i] - Time.deltaTime,0f,90f);
			if (weaponDelays[i] == 0) {
				weaponDelays[i] = UnityEngine.Random.Range(10f,20f);
				// Weapons need no target here: the fire command goes through this object's own
				// interface, with the weapon index sent as a float.
				targetInterface.SendData("w","f",(float)i);
			}
		}
	}

	private GameObject PickTarget(){

		GameObject[] objects = GameObjectsByTagList(findByTag);
		if (objects == null) {
			return null;
		}
		if (objects.Length <1) {
			return null;
		}
		// Picks uniformly from the combined list, so an object with a tag that appears more than
		// once in the list would be more likely to be chosen.
		int randObj = UnityEngine.Random.Range(0,objects.Length);
		return objects[randObj];
	}

	public GameObject[] GameObjectsByTagList(string tagList){
		List<GameObject> rl = new List<GameObject>();
		// Returns null for an empty list; otherwise returns an array, which may be empty, of every
		// object found for any of the tags.
		if (tagList == string.Empty) {
			return null;
		}
		string[] tags = tagList.Split('|');
		foreach (string aTag in tags) {
			GameObject[] foundEnemys = GameObject.FindGameObjectsWithTag (aTag);
			if (foundEnemys == null) {
				continue;
			}
			if (foundEnemys.Length==0){
				continue;
			}
			rl.AddRange(foundEnemys);
		}
		return rl.ToArray();

	}

	/// <summary>
	/// Offline play, or being the network master, gives this client authority to act.
	/// </summary>
	public bool IControlThis() {
		if (!ctgNetworkController.IsConnected()) {
			return true;
		}
		if (ctgNetworkController.IsMaster()) {
			return true;
		}
		return false;
	}
}

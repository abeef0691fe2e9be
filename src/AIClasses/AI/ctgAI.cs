/*
 * Update counts down thinkTimeLeft and calls Think every thinkTime seconds, then Act on every
 * frame. Think uses CheckTarget to keep, drop or find a target and then picks a state. Act turns
 * that state into engine ("e") and weapon ("w") messages on the ship's ctgInterface. Changes to
 * the state, the override and the target go out as "i|" messages. IgnoreTarget is the one rule for
 * whom not to fight, and it is used by FindTarget, by retaliation and by IsEnemy. Subclasses
 * replace Act and reuse Steer and FireAtTarget; Initialize must run first, so several entry points
 * call it on demand.
 */
using UnityEngine;
using System;

// The ships' AI: finds a target by tag or name, decides a state and flies the ship
// through the same engine and weapon messages a player's helm and tactical send.
// Only the client that controls the ship runs it; the others mirror its state ("i|" messages).
public class ctgAI : MonoBehaviour {
	/// <summary>
	/// States travel as their int value in "x|" and "s|" messages, so reordering these members
	/// changes the numbers that are sent.
	/// </summary>
	public enum State { Default, Idle, Wander, Creep, Attack, Ignore }
	public enum AILevel { Level1 = 1, Level2, Level3, Level4, Level5, Level6, Level7, Level8 }
	public enum TargetPreference { Closest }
	public enum ctgFaction { Vtran = 0, Nimbus = 1 }

	/// <summary>
	/// A pipe-separated tag list that HuntedTags returns for any AI without its own findByTag that
	/// is not tagged AIAlly.
	/// </summary>
	public static string allTheGoodGuys = "LocalPlayer|EnemyPlayer|AllyPlayer|PVPPlayer|NOPVPPlayer|Team0Player|Team1Player|Team2Player|Team3Player|Team4Player";

	/// <summary>
	/// Act follows state; whenever stateOverride is not Default, Think replaces state with it.
	/// </summary>
	public State state = State.Default;
	public State stateOverride = State.Default;
	public TargetPreference targetPreference = TargetPreference.Closest;
	public GameObject targetObject;
	public ctgInterface targetInterface;
	public bool dontAttack;
	public bool useAIControllerTargeting;
	public bool avoidObstacles = true;
	public bool changeTargetIfAttacked = true;

	/// <summary>
	/// Seconds between Think calls; Initialize starts the first countdown at a random point between
	/// 0 and this value, which spreads AIs that spawn together over different frames.
	/// </summary>
	public float thinkTime = 0.5f;
	public float wanderRadius = 3000f;
	public float wanderSpeed = 0.3f;
	public float creepSpeed = 0.4f;
	public float attackSpeed = 1f;
	/// <summary>
	/// A waypoint or wander point counts as reached once the ship is closer than this.
	/// </summary>
	public float arriveDistance = 200f;
	/// <summary>
	/// Length of the forward ray in AvoidObstacles.
	/// </summary>
	public float lookAhead = 600f;

	protected ctgStats stats;
	protected ctgNetworkProperties ctgNetProp;
	protected bool initialized;
	protected string ignorePrefix = string.Empty;
	protected Vector3 homePosition;

	private string findByTag = string.Empty;
	private string findByTargetName = string.Empty;
	private float thinkTimeLeft;
	/// <summary>
	/// While true, CheckTarget does not replace the target with FindTarget's choice. It is set by
	/// retaliation and UpdateTarget, and cleared when the target becomes null or hidden.
	/// </summary>
	private bool targetLocked;
	/// <summary>
	/// The attacker ID seen at the last think; retaliation happens only when stats reports a
	/// different ID, so one attacker does not re-lock the target on every think.
	/// </summary>
	private string lastAttacker = string.Empty;
	private ctgStats targetStats;
	private ctgInterface targetObjectInterface;
	/// <summary>
	/// The last target announced with "o|"; SendTarget compares against it so the same target is
	/// not sent twice.
	/// </summary>
	private GameObject lastSentTarget;
	private Vector3 wanderPoint;
	private bool hasWanderPoint;
	/// <summary>
	/// Starts at -1 so the first Steer always sends thrust, even 0: |0 - (-1)| = 1 is more than
	/// 0.01.
	/// </summary>
	private float lastThrust = -1f;

	#region Statics
	/// <summary>
	/// Trimmed and case-insensitive; "sleep" means Ignore and "follow" means Creep. Example: "
	/// Follow " gives Creep, and null or an unknown word gives Default.
	/// </summary>
	public static State StateFromString(string s) {
		if (s == null) {
			return State.Default;
		}
		string l = s.Trim().ToLower();
		if (l == "ignore" || l == "sleep") {
			return State.Ignore;
		}
		if (l == "creep" || l == "follow") {
			return State.Creep;
		}
		if (l == "attack") {
			return State.Attack;
		}
		if (l == "wander") {
			return State.Wander;
		}
		if (l == "idle") {
			return State.Idle;
		}
		return State.Default;
	}

	public static string GetRace(string shipType) {
		if (shipType == null) {
			return string.Empty;
		}
		return ctgGlobalVariables.ColorToRace(shipType);
	}

	public static string GetRace(GameObject go) {
		if (go == null) {
			return string.Empty;
		}
		ctgInterface iface = go.GetComponent<ctgInterface>();
		// The resource name is used when one is set; otherwise the race comes from the object's
		// own name.
		if (iface != null && iface.originalResourceName != string.Empty) {
			return GetRace(iface.originalResourceName);
		}
		return GetRace(go.name);
	}

	// true when "me" should leave "target" alone: itself, nothing to hit, same race prefix,
	// its own creation or creator, the same faction or team, or a player it may not fight
	public static bool IgnoreTarget(ctgNetworkProperties ctgNetProp, ctgTeam myTeam, GameObject me, ctgStats myStats, ctgInterface myInterface, string ignorePrefix, GameObject target) {
		// The order matters: a target without ctgStats or objectName is skipped, but one with
		// stats and no ctgInterface counts as fair game before any faction or team check runs.
		if (target == null || target == me) {
			return true;
		}
		ctgStats theirStats = target.GetComponent<ctgStats>();
		if (theirStats == null || string.IsNullOrEmpty(theirStats.objectName)) {
			return true;
		}
		// Two objects with the same objectName count as the same ship.
		if (myStats != null && theirStats.objectName == myStats.objectName) {
			return true;
		}
		if (!string.IsNullOrEmpty(ignorePrefix) && target.name.StartsWith(ignorePrefix)) {
			return true;
		}
		ctgInterface theirInterface = target.GetComponent<ctgInterface>();
		if (theirInterface == null) {
			return false;
		}
		if (myInterface != null) {
			string myID = myInterface.GetObjectName();
			// The target was created by me, for example my own mine.
			if (theirInterface.createdByTeam != string.Empty && theirInterface.createdByTeam == myID) {
				return true;
			}
			if (myInterface.createdByTeam != string.Empty) {
				if (myInterface.createdByTeam == theirStats.ObjectID() || myInterface.createdByTeam == theirInterface.createdByTeam) {
					return true;
				}
			}
			// A negative currentFaction turns off the faction match.
			if (myInterface.currentFaction >= 0 && theirInterface.currentFaction == myInterface.currentFaction) {
				return true;
			}
		}
		if (ctgNetProp == null) {
			return false;
		}
		// Every caller in this file passes null, so the team is looked up by objectName here.
		if (myTeam == null && myStats != null) {
			myTeam = ctgTeam.FindTeam(ctgNetProp, myStats.objectName);
		}
		// If either ship has no team in the room properties, the answer is false, so the target
		// may be attacked.
		if (myTeam == null) {
			return false;
		}
		ctgTeam theirTeam = ctgTeam.FindTeam(ctgNetProp, theirStats.objectName);
		if (theirTeam == null) {
			return false;
		}
		if (theirTeam.teamName == myTeam.teamName) {
			return true;
		}
		if (myTeam.faction >= 0 && theirTeam.faction == myTeam.faction) {
			return true;
		}
		// Only ships of different teams and factions, both with pvp on, reach false here.
		if (!myTeam.pvp || !theirTeam.pvp) {
			return true;
		}
		return false;
	}
	#endregion

	#region Setup
	public virtual void Initialize() {
		targetInterface = GetComponent<ctgInterface>();
		stats = GetComponent<ctgStats>();
		ctgNetProp = ctgNetworkProperties.GetSceneNetworkProperties();
		homePosition = transform.position;
		thinkTimeLeft = UnityEngine.Random.Range(0f, thinkTime);
		initialized = true;
	}

	void Start() {
		if (!initialized) {
			Initialize();
		}
	}

	public void SetFindByTag(string s) {
		findByTag = (s == null) ? string.Empty : s.Trim();
	}

	public string GetFindByTag() {
		return findByTag;
	}

	public void SetFindByTargetName(string s) {
		findByTargetName = (s == null) ? string.Empty : s.Trim();
	}

	public void SetIgnorePrefix(string s) {
		ignorePrefix = (s == null) ? string.Empty : s;
	}

	public bool IControlThis() {
		if (targetInterface == null) {
			targetInterface = GetComponent<ctgInterface>();
		}
		if (targetInterface == null) {
			// With no ctgInterface, the ship is controlled offline or by the master client.
			return !ctgNetworkController.IsConnected() || ctgNetworkController.IsMaster();
		}
		return targetInterface.IControlThis();
	}
	#endregion

	#region State
	// a hard state from the game master, a script or a spawn: kept until set back to Default,
	// which hands the ship back to its own judgement
	public void SetStateOverride(State newState) {
		stateOverride = newState;
		state = newState;
		if (newState == State.Ignore) {
			targetObject = null;
			targetLocked = false;
		}
		// A zero countdown makes the next Update run Think at once.
		thinkTimeLeft = 0f;
		if (IControlThis()) {
			SendAI("x|" + ((int)newState).ToString());
		}
	}

	public void SetNewState(State newState) {
		state = newState;
		ctgServer.Logger.Log(GetType().ToString(), name + ": " + newState.ToString() + ((targetObject != null) ? " " + targetObject.name : string.Empty));
		if (IControlThis()) {
			SendAI("s|" + ((int)newState).ToString());
		}
	}

	// a target given from outside (game master, script): held until it is gone or released
	public void UpdateTarget() {
		// A null target unlocks, so CheckTarget is free to search again.
		targetLocked = (targetObject != null);
		UpdateFromTargetObject();
		SendTarget();
	}

	public void UpdateFromTargetObject() {
		targetStats = null;
		targetObjectInterface = null;
		if (targetObject != null) {
			targetStats = targetObject.GetComponent<ctgStats>();
			targetObjectInterface = targetObject.GetComponent<ctgInterface>();
		}
	}

	// tells the other clients everything they mirror of this AI
	public void StatsUpdate() {
		// Settings, override, state, then target. Clearing lastSentTarget makes SendTarget resend
		// the current target even though it has not changed.
		SendAI("a|" + (dontAttack ? "1" : "0") + "|" + (useAIControllerTargeting ? "1" : "0"));
		SendAI("x|" + ((int)stateOverride).ToString());
		SendAI("s|" + ((int)state).ToString());
		lastSentTarget = null;
		SendTarget();
	}

	void SendAI(string msg) {
		if (targetInterface == null) {
			return;
		}
		targetInterface.SendData("i|" + msg);
	}

	void SendTarget() {
		if (targetObject == lastSentTarget) {
			return;
		}
		lastSentTarget = targetObject;
		// A cleared target still updates lastSentTarget, but no message is sent for it.
		if (targetObject == null) {
			return;
		}
		ctgStats s = targetObject.GetComponent<ctgStats>();
		if (s != null && IControlThis()) {
			SendAI("o|" + s.ObjectID());
		}
	}
	#endregion

	#region Update
	void Update() {
		if (!initialized) {
			Initialize();
		}
		// An AI without an interface or stats does nothing, even on the controlling client.
		if (targetInterface == null || stats == null) {
			return;
		}
		if (!IControlThis()) {
			return;
		}
		thinkTimeLeft -= Time.deltaTime;
		if (thinkTimeLeft <= 0f) {
			thinkTimeLeft = thinkTime;
			Think();
		}
		Act();
	}

	protected virtual void Think() {
		bool attacked = CheckTarget();

		// Precedence: override, then staying in Ignore unless newly attacked, then no target
		// (Idle, or Wander when a waypoint exists), then dontAttack (Creep), then Attack.
		// SetNewState is called only on a change, so "s|" is not repeated.
		State next = state;
		if (stateOverride != State.Default) {
			next = stateOverride;
		}
		else if (state == State.Ignore && !attacked) {
			next = State.Ignore;
		}
		else if (targetObject == null) {
			next = State.Idle;
			// A zero waypoint means the ship has none.
			if (stats.GetWaypoint() != Vector3.zero) {
				next = State.Wander;
			}
		}
		else if (dontAttack) {
			next = State.Creep;
		}
		else {
			next = State.Attack;
		}

		if (next != state) {
			SetNewState(next);
		}
	}

	// keeps, drops or finds the target; true when someone new attacked us
	bool CheckTarget() {
		bool attacked = false;

		if (targetObject != null && IsHidden(targetObject)) {
			targetObject = null;
		}
		if (targetObject == null) {
			targetLocked = false;
		}

		// Returning here leaves lastAttacker unchanged, so a hit taken under an Ignore override is
		// answered after the override is lifted, provided the ID differs from the last one seen.
		if (stateOverride == State.Ignore) {
			targetObject = null;
			return false;
		}

		string attacker = stats.lastObjectIDThatAttackedMe;
		if (attacker != lastAttacker) {
			lastAttacker = attacker;
			// An empty attacker ID still updates lastAttacker but starts no retaliation.
			if (changeTargetIfAttacked && attacker != string.Empty) {
				GameObject go = ctgInterface.FindByObjectID(attacker);
				if (go != null && IsHunted(go.tag) && !IgnoreTarget(ctgNetProp, null, gameObject, stats, targetInterface, ignorePrefix, go)) {
					targetObject = go;
					targetLocked = true;
					attacked = true;
				}
			}
		}

		// With useAIControllerTargeting set, the target is left exactly as it was set from
		// outside.
		if (!targetLocked && !useAIControllerTargeting) {
			targetObject = FindTarget();
		}

		// The cached stats and interface are refreshed on every think, because the target may have
		// changed above.
		UpdateFromTargetObject();
		SendTarget();
		return attacked;
	}

	bool IsHidden(GameObject go) {
		ctgInterface iface = go.GetComponent<ctgInterface>();
		if (iface == null) {
			return false;
		}
		// The target counts as hidden when ShipConsole.DoubleCheckCloak says so for this ship's
		// name and the target's cloak state.
		return ShipConsole.DoubleCheckCloak(targetInterface.GetObjectName(), iface.IsCloaked(), iface);
	}

	// the tags this AI hunts: its own list, or without one the other side (the players; for an ally the enemy AI)
	string HuntedTags() {
		if (findByTag != string.Empty) {
			return findByTag;
		}
		if (gameObject.tag == "AIAlly") {
			return "AIEnemy";
		}
		return allTheGoodGuys;
	}

	// fire from one of its own kind (a stray beam) is not returned
	protected bool IsHunted(string tag) {
		foreach (string t in HuntedTags().Split('|')) {
			// Tags must match exactly after trimming; for example, an AIAlly's default list hunts
			// only "AIEnemy".
			if (t.Trim() == tag) {
				return true;
			}
		}
		return false;
	}

	// what a mine or a jammer acts on, once its proximity detector has met it: an enemy, unless it is told to ignore
	protected bool ActsOn(GameObject go) {
		if (!initialized) {
			Initialize();
		}
		return state != State.Ignore && IsEnemy(go);
	}

	// for what a ship lays (a mine, a jammer): something it hunts that its maker may fight
	protected bool IsEnemy(GameObject go) {
		if (go == null || go == gameObject || !IsHunted(go.tag)) {
			return false;
		}
		GameObject judge = gameObject;
		ctgStats judgeStats = stats;
		ctgInterface judgeInterface = targetInterface;
		// Something that was laid is judged as its creator, so a mine spares its maker's team. If
		// the creator is not found, the mine judges as itself.
		if (targetInterface.createdByTeam != string.Empty) {
			GameObject creator = ctgInterface.FindByObjectID(targetInterface.createdByTeam);
			if (creator != null) {
				judge = creator;
				judgeStats = creator.GetComponent<ctgStats>();
				judgeInterface = creator.GetComponent<ctgInterface>();
			}
		}
		return !IgnoreTarget(ctgNetProp, null, judge, judgeStats, judgeInterface, ignorePrefix, go);
	}

	// the named target if it can be had, otherwise the closest of the tagged objects
	protected GameObject FindTarget() {
		if (findByTargetName != string.Empty) {
			// The named target is used if it is found, visible and not ignored; otherwise the
			// search falls back to the closest tagged object.
			GameObject named = ctgInterface.FindByObjectID(findByTargetName);
			if (named != null && !IsHidden(named) && !IgnoreTarget(ctgNetProp, null, gameObject, stats, targetInterface, ignorePrefix, named)) {
				return named;
			}
		}
		GameObject best = null;
		float bestDistance = float.MaxValue;
		string[] tags = HuntedTags().Split('|');
		foreach (string t in tags) {
			string tag = t.Trim();
			// Skips empty entries, for example those left by a trailing '|'.
			if (tag == string.Empty) {
				continue;
			}
			GameObject[] found = GameObject.FindGameObjectsWithTag(tag);
			if (found == null) {
				continue;
			}
			foreach (GameObject go in found) {
				if (go == null || IsHidden(go)) {
					continue;
				}
				if (IgnoreTarget(ctgNetProp, null, gameObject, stats, targetInterface, ignorePrefix, go)) {
					continue;
				}
				Vector3 closest;
				// Ties keep the first object found; tags are searched in list order.
				float d = ctgStats.GetDistanceFromStats(go, transform.position, out closest);
				if (d < bestDistance) {
					bestDistance = d;
					best = go;
				}
			}
		}
		return best;
	}

	protected virtual void Act() {
		if (state == State.Ignore) {
			Steer(Vector3.zero, 0f);
			return;
		}
		if (state == State.Wander) {
			Wander();
			return;
		}
		// Idle or Default with a target: the ship holds still but still fires unless dontAttack is
		// set.
		if (targetObject == null || state == State.Idle || state == State.Default) {
			Steer(Vector3.zero, 0f);
			if (targetObject != null && !dontAttack) {
				FireAtTarget();
			}
			return;
		}

		float distance = TargetDistance();
		float range = WeaponRange();
		Vector3 turn = TurnToward(targetObject.transform.position);
		// When a turn axis is at full deflection, the target is 30° or more off the nose and
		// thrust drops to 30%. Example: a target 45° to the right gives yaw 45/30 = 1.5, clamped
		// to 1, so facing is 0.3.
		float facing = (Mathf.Abs(turn.x) >= 1f || Mathf.Abs(turn.y) >= 1f) ? 0.3f : 1f;

		if (state == State.Creep) {
			float keep = range;
			// With no weapon range, the keep distance is 0, so the ship creeps until it reaches
			// the target.
			if (keep <= 0f) {
				keep = 0f;
			}
			float thrust = (distance > keep) ? creepSpeed * facing : 0f;
			Steer(turn, thrust);
			return;
		}

		// Attack: close to weapon range, ease in, hold at half of it; fire what can see the target
		float attackThrust = attackSpeed * facing;
		// Example with range 1000: beyond 800 full attackSpeed, between 500 and 800 thrust 0.2,
		// under 500 a stop; everything is scaled by facing. A range of 0 never slows the ship.
		if (range > 0f && distance < range * 0.8f) {
			attackThrust = 0.2f * facing;
		}
		if (range > 0f && distance < range * 0.5f) {
			attackThrust = 0f;
		}
		Steer(turn, attackThrust);
		if (!dontAttack) {
			FireAtTarget();
		}
	}

	void Wander() {
		Vector3 waypoint = stats.GetWaypoint();
		if (waypoint != Vector3.zero) {
			if (Vector3.Distance(transform.position, waypoint) < arriveDistance) {
				// When the waypoint is reached, its action runs if stats allow it; when there is
				// no next waypoint, the ship stops.
				if (stats.CanRunWaypointAction()) {
					targetInterface.RemoteSendData("a|w|a");
				}
				if (!stats.NextWaypoint()) {
					Steer(Vector3.zero, 0f);
					return;
				}
				waypoint = stats.GetWaypoint();
			}
			Steer(TurnToward(waypoint), wanderSpeed);
			return;
		}
		if (!hasWanderPoint || Vector3.Distance(transform.position, wanderPoint) < arriveDistance) {
			// A random point in a box around the home position, with a quarter of the vertical
			// spread. A new point is chosen only when the old one is reached.
			wanderPoint = homePosition + new Vector3(UnityEngine.Random.Range(-wanderRadius, wanderRadius), UnityEngine.Random.Range(-wanderRadius, wanderRadius) * 0.25f, UnityEngine.Random.Range(-wanderRadius, wanderRadius));
			hasWanderPoint = true;
		}
		Steer(TurnToward(wanderPoint), wanderSpeed);
	}
	#endregion

	#region Flying
	// turn: x yaw, y pitch (positive noses down), z roll, as the helm sends them (each frame, it stays
	// on the ship); thrust 0..1, sent to the others only when it changes
	protected void Steer(Vector3 turn, float thrust) {
		// A ship without an engine gets neither turn nor thrust messages.
		if (targetInterface.GetTheEngine() == null) {
			return;
		}
		// Avoidance applies only while the ship is moving.
		if (avoidObstacles && thrust > 0f) {
			turn = AvoidObstacles(turn);
		}
		targetInterface.SendData("e", "t", turn.x, turn.y, turn.z);
		if (Mathf.Abs(thrust - lastThrust) > 0.01f) {
			lastThrust = thrust;
			targetInterface.SendData("e", "f", thrust);
		}
	}

	protected Vector3 TurnToward(Vector3 point) {
		// The turn works in the ship's local space, with full deflection at 30°. Example: a point
		// 15° to the left gives x = -0.5, and a point 10° above gives y about -0.33.
		Vector3 local = transform.InverseTransformDirection(point - transform.position);
		if (local == Vector3.zero) {
			return Vector3.zero;
		}
		float flat = new Vector2(local.x, local.z).magnitude;
		float yaw = Mathf.Atan2(local.x, local.z) * Mathf.Rad2Deg;
		float pitch = Mathf.Atan2(local.y, flat) * Mathf.Rad2Deg;
		return new Vector3(Mathf.Clamp(yaw / 30f, -1f, 1f), Mathf.Clamp(-pitch / 30f, -1f, 1f), 0f);
	}

	// something else straight ahead: veer off to starboard
	Vector3 AvoidObstacles(Vector3 turn) {
		// The first solid hit that is neither this ship nor the target forces full yaw to
		// starboard and keeps pitch and roll.
		RaycastHit[] hits = Physics.RaycastAll(transform.position, transform.forward, lookAhead, ctgGlobalVariables.layersForRayCasting);
		if (hits == null) {
			return turn;
		}
		foreach (RaycastHit hit in hits) {
			if (hit.collider == null || hit.collider.isTrigger) {
				continue;
			}
			GameObject root = hit.collider.transform.root.gameObject;
			if (root == gameObject || root == targetObject) {
				continue;
			}
			return new Vector3(1f, turn.y, turn.z);
		}
		return turn;
	}

	float TargetDistance() {
		Vector3 closest;
		// With stats, distance comes from ctgStats.GetDistance; without them, it is measured
		// between the two transforms.
		if (targetStats == null) {
			return Vector3.Distance(transform.position, targetObject.transform.position);
		}
		return targetStats.GetDistance(transform.position, out closest);
	}

	float WeaponRange() {
		ctgWeapon[] weapons = targetInterface.GetWeapons();
		float range = 0f;
		if (weapons == null) {
			return range;
		}
		foreach (ctgWeapon w in weapons) {
			// The longest CalculatedRange among weapons other than SelfDestruct and None, or 0 if
			// there are none.
			if (w == null || w.weaponType == ctgWeapon.WeaponType.SelfDestruct || w.weaponType == ctgWeapon.WeaponType.None) {
				continue;
			}
			range = Mathf.Max(range, w.CalculatedRange());
		}
		return range;
	}
	#endregion

	#region Firing
	// aims every weapon at the target and fires those ready and able to see it
	protected void FireAtTarget() {
		// Needs the components that UpdateFromTargetObject cached; without them, nothing is fired.
		if (targetObject == null || targetStats == null || targetObjectInterface == null) {
			return;
		}
		ctgWeapon[] weapons = targetInterface.GetWeapons();
		if (weapons == null) {
			return;
		}
		string id = targetStats.ObjectID();
		for (int i = 0; i < weapons.Length; i++) {
			ctgWeapon w = weapons[i];
			if (w == null || w.weaponType == ctgWeapon.WeaponType.SelfDestruct) {
				continue;
			}
			// A weapon is retargeted only when it points elsewhere, and it fires by its index in
			// GetWeapons.
			if (w.GetTargetObject() != targetObject) {
				targetInterface.SendData("w", "t", i, id);
			}
			if (w.CanFire() && w.CanSeeTarget()) {
				targetInterface.SendData("w", "f", i, id);
			}
		}
	}

	public void FirePrimary() {
		FireWeapon(0);
	}

	public void FireSecondary() {
		FireWeapon(1);
	}

	void FireWeapon(int which) {
		if (!initialized) {
			Initialize();
		}
		ctgWeapon[] weapons = targetInterface.GetWeapons();
		if (weapons == null || which >= weapons.Length) {
			return;
		}
		// Without a target carrying ctgStats, the weapon fires with an empty ID.
		string id = string.Empty;
		if (targetObject != null) {
			ctgStats s = targetObject.GetComponent<ctgStats>();
			if (s != null) {
				id = s.ObjectID();
			}
		}
		targetInterface.SendData("w", "f", which, id);
	}
	#endregion
}

/*
 * Keeps each client's copy of a ship in step with the client that flies it. On the flying side,
 * Update sends the transform and turret angles on a timer. On the other clients, RPCSyncTransform
 * passes them to SetPlayerPos and SetPlayerRot, which record a start, a target and a zeroed
 * progress that Update then advances every frame. Turret angles are sent and applied only once
 * SetTurrets has given the array.
 */
using System.Globalization;
using UnityEngine;

// The network sync of a ship. The client flying it (imFlying, set by ctgInterface) sends position,
// rotation and turret angles to the others through RPCs; the others ease their copy toward what
// arrives: WithBuffer plays each update back over one send interval, WithoutBuffer chases the latest,
// dontlerp jumps straight to it. SendUpdate sends the ship's place once ("a|p", "a|r") through ctgInterface.
public class ctgNetworkObject : MonoBehaviour {
	public enum UpdateSystem { WithBuffer, WithoutBuffer }

	public ctgInterface targetInterface;
	public PhotonView pv;
	public bool useRPCSync;
	public bool imFlying;
	public bool dontlerp;
	public UpdateSystem updateSystem = UpdateSystem.WithBuffer;
	public float sendsPerSecond = 10f;
	public float lerpSpeed = 10f;

	private ctgTurretController[] turrets;
	/// <summary>
	/// Starts at zero, so the first frame with a connection sends at once.
	/// </summary>
	private float sendTimeLeft;
	/// <summary>
	/// False until the first update arrives, so Update leaves a fresh copy where it was placed.
	/// </summary>
	private bool hasPos;
	private bool hasRot;
	private Vector3 fromPos;
	private Vector3 toPos;
	private Quaternion fromRot = Quaternion.identity;
	private Quaternion toRot = Quaternion.identity;
	private float posT;
	private float rotT;

	public void SetTurrets(ctgTurretController[] turrets) {
		this.turrets = turrets;
	}

	public void SetPlayerPos(float x, float y, float z) {
		// The start is the current place, not the old target, so an update that cuts in mid-ease
		// carries on smoothly from there.
		fromPos = transform.position;
		toPos = new Vector3(x, y, z);
		posT = 0f;
		hasPos = true;
		if (dontlerp) {
			transform.position = toPos;
		}
	}

	public void SetPlayerRot(float x, float y, float z, float w) {
		fromRot = transform.rotation;
		toRot = new Quaternion(x, y, z, w);
		rotT = 0f;
		hasRot = true;
		if (dontlerp) {
			transform.rotation = toRot;
		}
	}

	public void SendUpdate() {
		if (targetInterface == null) {
			return;
		}
		Vector3 p = transform.position;
		Quaternion r = transform.rotation;
		targetInterface.SendData("a", "p", p.x, p.y, p.z);
		targetInterface.SendData("a", "r", r.x, r.y, r.z, r.w);
	}

	void Update() {
		if (imFlying) {
			if (pv == null || !ctgNetworkController.IsConnected()) {
				return;
			}
			sendTimeLeft -= Time.deltaTime;
			if (sendTimeLeft <= 0f) {
				sendTimeLeft = 1f / sendsPerSecond;
				Vector3 p = transform.position;
				Quaternion r = transform.rotation;
				pv.RPC("RPCSyncTransform", PhotonTargets.Others, p.x, p.y, p.z, r.x, r.y, r.z, r.w, TurretInfo());
			}
			return;
		}
		if (dontlerp) {
			return;
		}
		float dt = Time.deltaTime;
		if (hasPos) {
			if (updateSystem == UpdateSystem.WithBuffer) {
				// At 10 sends a second and 0.02 s frames, posT grows by 0.2 a frame and reaches
				// the target after 5 frames (0.1 s, one send interval); the clamp holds it there
				// until the next update.
				posT = Mathf.Clamp01(posT + dt * sendsPerSecond);
				transform.position = Vector3.Lerp(fromPos, toPos, posT);
			}
			else {
				// Each frame covers lerpSpeed × dt of what is left, e.g. 10 × 0.02 = 20%, so the
				// copy nears the target without landing on it unless that factor clamps to 1.
				transform.position = Vector3.Lerp(transform.position, toPos, Mathf.Clamp01(lerpSpeed * dt));
			}
		}
		if (hasRot) {
			if (updateSystem == UpdateSystem.WithBuffer) {
				rotT = Mathf.Clamp01(rotT + dt * sendsPerSecond);
				transform.rotation = Quaternion.Slerp(fromRot, toRot, rotT);
			}
			else {
				transform.rotation = Quaternion.Slerp(transform.rotation, toRot, Mathf.Clamp01(lerpSpeed * dt));
			}
		}
	}

	// "yaw,pitch;yaw,pitch;..." for every turret
	string TurretInfo() {
		if (turrets == null) {
			return string.Empty;
		}
		string s = string.Empty;
		for (int i = 0; i < turrets.Length; i++) {
			Vector3 v = turrets[i].GetInfo();
			if (i > 0) {
				s += ";";
			}
			// Invariant culture keeps the decimal point a dot, so "," and ";" stay free as
			// separators.
			s += v.y.ToString(CultureInfo.InvariantCulture) + "," + v.x.ToString(CultureInfo.InvariantCulture);
		}
		return s;
	}

	[PunRPC]
	public void RPCSyncTransform(float px, float py, float pz, float rx, float ry, float rz, float rw, string turretInfo) {
		SetPlayerPos(px, py, pz);
		SetPlayerRot(rx, ry, rz, rw);
		if (turrets == null || turretInfo == string.Empty) {
			return;
		}
		string[] list = turretInfo.Split(';');
		// Entries beyond the shorter of the list and the turrets are ignored.
		for (int i = 0; i < list.Length && i < turrets.Length; i++) {
			string[] yawPitch = list[i].Split(',');
			if (yawPitch.Length < 2) {
				continue;
			}
			// Pitch goes back into x and yaw into y, undoing the order TurretInfo writes.
			turrets[i].SetInfo(new Vector3(ctgGlobalVariables.CheckFloat(yawPitch[1], CultureInfo.InvariantCulture), ctgGlobalVariables.CheckFloat(yawPitch[0], CultureInfo.InvariantCulture), 0f));
		}
	}
}

using UnityEngine;

// A jammer: holds its place and jams the weapon locks ("w|j|seconds") of every enemy
// that comes into the range of its ctgProximityDetector, again whenever the jam runs low.
public class ctgAIJammer : ctgAI {
	public float jamTime = 10f;

	protected override void Act() {
		Steer(Vector3.zero, 0f);
	}

	public void EnteredProximity(GameObject go, ctgStats theirStats, ctgInterface theirInterface) {
		Jam(go, theirInterface);
	}

	public void StayedInProximity(GameObject go, ctgStats theirStats, ctgInterface theirInterface) {
		Jam(go, theirInterface);
	}

	void Jam(GameObject go, ctgInterface theirInterface) {
		if (!ActsOn(go)) {
			return;
		}
		ctgWeapon[] weapons = theirInterface.GetWeapons();
		if (weapons == null || weapons.Length == 0) {
			return;
		}
		if (weapons[0].jamTimeLeft > 1f) {
			return;
		}
		ctgServer.Logger.Log(GetType().ToString(), name + " jams " + go.name);
		theirInterface.RemoteSendData("w|j|" + jamTime.ToString());
	}
}

using UnityEngine;

// A mine: holds its place and detonates ("a|a|a": splash damage and death) when an enemy
// comes into the range of its ctgProximityDetector.
public class ctgAIMine : ctgAI {
	private bool detonated;

	protected override void Act() {
		Steer(Vector3.zero, 0f);
	}

	public void EnteredProximity(GameObject go, ctgStats theirStats, ctgInterface theirInterface) {
		Detonate(go, theirInterface);
	}

	public void StayedInProximity(GameObject go, ctgStats theirStats, ctgInterface theirInterface) {
		Detonate(go, theirInterface);
	}

	void Detonate(GameObject go, ctgInterface theirInterface) {
		if (detonated || !ActsOn(go)) {
			return;
		}
		detonated = true;
		targetObject = go;
		ctgServer.Logger.Log(GetType().ToString(), name + " detonates at " + go.name);
		targetInterface.SendData("a|a|a");
	}
}

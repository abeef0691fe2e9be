// Stand-in for the LightningBolt effect script (a flickering bolt drawn from a mount to a target): keeps its ends and whether it is on, draws nothing.
using UnityEngine;

public class LightningBolt : MonoBehaviour {
	public Transform startTransform;
	public Transform target;
	public Vector3 targetPos;
	public bool isOn;

	// With no target transform the bolt ends at targetPos.
	public void TurnOn (Transform start, Transform end) {
		startTransform = start;
		target = end;
		isOn = true;
	}

	public void TurnOff () {
		isOn = false;
	}
}

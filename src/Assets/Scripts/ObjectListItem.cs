using UnityEngine;

// One row of the ship console's object list: the object, its parts, its name and its distance
// from the ship (cloaked objects, which the ship may not see, sort last).
public class ObjectListItem {
	public GameObject gameObject;
	public ctgStats stats;
	public ctgInterface iface;
	public ctgAI ai;
	public string objectName;
	public float distance;

	public ObjectListItem(string shipName, Vector3 pos, GameObject go) {
		gameObject = go;
		stats = go.GetComponent<ctgStats>();
		iface = go.GetComponent<ctgInterface>();
		ai = go.GetComponent<ctgAI>();
		objectName = string.Empty;
		distance = float.MaxValue;

		if (stats == null) {
			return;
		}
		if (stats.objectName != null) {
			objectName = stats.objectName;
		}
		if (iface != null && ShipConsole.DoubleCheckCloak(shipName, iface.IsCloaked(), iface)) {
			return;
		}
		Vector3 closest;
		distance = stats.GetDistance(pos, out closest);
	}
}

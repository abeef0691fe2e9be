// Stand-in for the LocatorHUD script (an on-screen arrow pointing at its object): Locate() works out where the arrow's tip goes, nothing is drawn.
using UnityEngine;

public class LocatorHUD : MonoBehaviour {
	public Vector2 arrowTip;
	public Color arrowColor = Color.white;

	public void SetupForArrow (Color color) {
		arrowColor = color;
	}

	// The object's point on the main camera's screen (GUI coordinates, y down), brought to the screen's edge
	// along the line from the centre when it lies off screen or behind the camera.
	public void Locate () {
		Camera cam = Camera.main;
		if (cam == null) return;
		Vector3 p = cam.WorldToScreenPoint(transform.position);
		float cx = cam.pixelWidth / 2f;
		float cy = cam.pixelHeight / 2f;
		float dx = p.x - cx;
		float dy = p.y - cy;
		if (p.z < 0f) {
			dx = -dx;
			dy = -dy;
		}
		float scale = Mathf.Max(Mathf.Abs(dx) / cx, Mathf.Abs(dy) / cy);
		if ((scale > 1f || p.z < 0f) && scale > 0f) {
			dx /= scale;
			dy /= scale;
		}
		arrowTip = new Vector2(cx + dx, cy - dy);
	}
}

using UnityEngine;

// The background camera ("_spaceCamera"): the menu turns it slowly round the scene.
public class ctgSpaceCamera : MonoBehaviour {
	public enum Mode { Still, Rotate }

	public Mode mode = Mode.Still;
	public float rotateSpeed = 2.0f; // degrees per second

	public static void SetSceneSpaceCameraMode (Mode mode) {
		GameObject go = GameObject.Find("_spaceCamera");
		if (go == null) {
			return;
		}
		ctgSpaceCamera spaceCamera = go.GetComponent<ctgSpaceCamera>();
		if (spaceCamera == null) {
			return;
		}
		spaceCamera.mode = mode;
	}

	void Update () {
		if (mode == Mode.Rotate) {
			transform.Rotate(0.0f, rotateSpeed * Time.deltaTime, 0.0f);
		}
	}
}

/*
 * Reads the saved chase speed, anti-aliasing and bloom choices at Start, then every LateUpdate
 * works out a goal pose from the chosen mount, may swing it around the followed ship and turn it
 * toward that ship, and eases the real camera toward that pose. Each setter writes its PlayerPrefs
 * key as it applies the value, so the choice is read back on the next Start. Position and rotation
 * always take the same speed, because every path that sets one sets the other.
 */
using UnityEngine;

// The main camera's chase rig: follows the camera mount the ship console chose (SetObservingTransform),
// easing in position and rotation at posSpeed / rotSpeed per second (100 locks it on). The player can
// swing it around the ship (FreeRotate) until the view is reset. Anti-aliasing and bloom are options.
public class ctgCamera : MonoBehaviour {
	/// <summary>
	/// The fraction of the remaining gap closed per second: at 2 and 60 frames a second each frame
	/// moves 2/60, about 0.033 of the way.
	/// </summary>
	public float posSpeed = 2f;
	public float rotSpeed = 2f;
	public bool bloom;

	private Transform followTarget;
	private Transform observingTransform;
	private bool lookAtTarget;
	private bool lookForwards = true;
	private Quaternion freeRotation = Quaternion.identity;

	void Start() {
		// The inspector value is the fallback, so with no saved preference the speed stays as set
		// on the component.
		float speed = PlayerPrefs.GetFloat("chaseCamSpeed", posSpeed);
		posSpeed = speed;
		rotSpeed = speed;
		SetAntiAlias(PlayerPrefs.GetInt("cameraAntiAlias", 0));
		SetBloom(PlayerPrefs.GetInt("cameraBloom", 0));
	}

	public void SetAntiAlias(int value) {
		PlayerPrefs.SetInt("cameraAntiAlias", value);
		// Only 1 turns on 4x multisampling and any other value turns it off; QualitySettings is
		// global, so this applies to every camera.
		QualitySettings.antiAliasing = (value == 1) ? 4 : 0;
	}

	public void SetBloom(int value) {
		PlayerPrefs.SetInt("cameraBloom", value);
		bloom = (value == 1);
	}

	public void UpdateChaseCamSpeed(float speed) {
		PlayerPrefs.SetFloat("chaseCamSpeed", speed);
		posSpeed = speed;
		rotSpeed = speed;
	}

	public void SetObservingTransform(Transform followTarget, Transform observingTransform, bool lookAtTarget, bool lookForwards) {
		this.followTarget = followTarget;
		this.observingTransform = observingTransform;
		this.lookAtTarget = lookAtTarget;
		this.lookForwards = lookForwards;
		// A locked-on camera jumps to the new mount at once instead of waiting for the next
		// LateUpdate.
		if (observingTransform != null && posSpeed >= 100f) {
			transform.position = observingTransform.position;
			transform.rotation = observingTransform.rotation;
		}
	}

	// yaw and pitch in degrees, around the ship being watched
	public void FreeRotate(float yaw, float pitch) {
		// Yaw is multiplied on the left, so it turns about world up. Pitch is multiplied on the
		// right, so it turns about the rotation's own x axis. The pitch is negated before that
		// turn.
		freeRotation = Quaternion.Euler(0f, yaw, 0f) * freeRotation * Quaternion.Euler(-pitch, 0f, 0f);
	}

	public Quaternion FreeCameraQuaternion() {
		return freeRotation;
	}

	public void ResetFreeCamera() {
		freeRotation = Quaternion.identity;
	}

	void LateUpdate() {
		if (observingTransform == null) {
			return;
		}

		Vector3 desiredPos = observingTransform.position;
		Quaternion desiredRot = observingTransform.rotation;
		// Keeps the mount's facing but drops its roll, rebuilding the up direction from world up.
		if (!lookForwards) {
			desiredRot = Quaternion.LookRotation(observingTransform.forward, Vector3.up);
		}

		if (followTarget != null) {
			// The mount's offset from the ship is rotated. For example, an offset of (0,0,-10)
			// turned by 180 degrees of yaw becomes (0,0,10), in front of the ship.
			if (freeRotation != Quaternion.identity) {
				desiredPos = followTarget.position + freeRotation * (desiredPos - followTarget.position);
			}
			if (lookAtTarget || freeRotation != Quaternion.identity) {
				Vector3 toTarget = followTarget.position - desiredPos;
				// LookRotation cannot use a zero direction, so when the mount sits exactly on the
				// ship the mount's own rotation is kept.
				if (toTarget != Vector3.zero) {
					desiredRot = Quaternion.LookRotation(toTarget, observingTransform.up);
				}
			}
		}

		if (posSpeed >= 100f) {
			transform.position = desiredPos;
		}
		else {
			// The factor is clamped so a long frame cannot overshoot: at speed 2 with a 0.6 s
			// frame, 1.2 becomes 1 and the camera lands on the goal.
			transform.position = Vector3.Lerp(transform.position, desiredPos, Mathf.Clamp01(posSpeed * Time.deltaTime));
		}
		if (rotSpeed >= 100f) {
			transform.rotation = desiredRot;
		}
		else {
			transform.rotation = Quaternion.Slerp(transform.rotation, desiredRot, Mathf.Clamp01(rotSpeed * Time.deltaTime));
		}
	}
}

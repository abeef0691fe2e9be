/*
 * Spins the object each frame by rotateSpeed degrees per second on each axis, but only on the
 * network master and only when rotateSpeed is non-zero.
 */
using UnityEngine;

public class ctgOutpost : MonoBehaviour {
  private bool initialized;
  public Vector3 rotateSpeed;

  private void Initialize () {
    initialized = true;
  }

  private void Update () {
    if (!initialized) {
      Initialize ();
    }

    if (rotateSpeed == Vector3.zero) {
      return;
    }

    if (!ctgNetworkController.IsMaster ()) {
      return;
    }

    float delta = Time.deltaTime;
    transform.Rotate (delta * rotateSpeed.x, delta * rotateSpeed.y, delta * rotateSpeed.z);
  }
}

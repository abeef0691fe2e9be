/*
 * Aims a turret by yawing this transform and pitching the TurretGunContainer child within limits,
 * and can copy this transform's local rotation onto a TurretView child. Both children are looked
 * up on the first Update, and Turn relies on that having run. GetInfo and SetInfo carry the two
 * angles as a Vector3, with pitch in x and yaw in y.
 */
using UnityEngine;

public class ctgTurretController : MonoBehaviour
{
	private bool initialized;

	private float turnSpeed = 2f;

	private Transform turretView;

	private Transform turretGunContainer;

	public float bottomAngle = 10f;

	public float topAngle = 10f;

	public bool rotateTurretView;

	public bool useLocalCoordinatesForTurretView;

	private void Initialize()
	{
		this.turretView = base.transform.FindChild("TurretView");
		this.turretGunContainer = base.transform.FindChild("TurretGunContainer");
		this.initialized = true;
	}

	public void Turn(float x, float y, float z)
	{
		base.transform.Rotate(0f, x * this.turnSpeed, 0f);
		this.turretGunContainer.Rotate(y * this.turnSpeed, 0f, 0f);
		Vector3 localEulerAngles = this.turretGunContainer.localEulerAngles;
		// Euler x comes back in the range 0–360. Values up to 180 are capped at bottomAngle, and
		// values above 180 may go no lower than 360 - topAngle, so with topAngle 10 a value of 340
		// becomes 350.
		if (localEulerAngles.x <= 180f)
		{
			if (localEulerAngles.x > this.bottomAngle)
			{
				localEulerAngles.x = this.bottomAngle;
			}
		}
		else if (localEulerAngles.x < 360f - this.topAngle)
		{
			localEulerAngles.x = 360f - this.topAngle;
		}
		this.turretGunContainer.localEulerAngles = localEulerAngles;
	}

	private void Update()
	{
		if (!this.initialized)
		{
			this.Initialize();
		}
		if (this.rotateTurretView)
		{
			this.turretView.localRotation = base.transform.localRotation;
		}
	}

	public Vector3 GetInfo()
	{
		Vector3 zero = Vector3.zero;
		if (this.turretGunContainer == null)
		{
			zero.x = 0f;
		}
		else
		{
			zero.x = this.turretGunContainer.localEulerAngles.x;
		}
		zero.y = base.transform.localEulerAngles.y;
		return zero;
	}

	public void SetInfo(Vector3 v)
	{
		// Rebuilds both rotations from scratch, so the other axes are zeroed and v.z is ignored.
		Vector3 zero = Vector3.zero;
		zero.y = v.y;
		base.transform.localEulerAngles = zero;
		Vector3 zero2 = Vector3.zero;
		zero2.x = v.x;
		if (this.turretGunContainer != null)
		{
			this.turretGunContainer.localEulerAngles = zero2;
		}
	}
}

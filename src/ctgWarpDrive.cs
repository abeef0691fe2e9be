/*
 * Runs a warp in three states. StartWarp enters Charging and starts the timeForScan countdown, and
 * when that reaches zero the working client sends "b|j". Jump enters Warping: it strips the ship's
 * physics down, saves hull, distress timer and score to globals, and pushes the ship forward. Half
 * a second into Warping, a fake warp sends "a|v" and disables the component, while a real warp on
 * a client aboard sets the global warpSequenceActivated flag and skips further updates. WarpIn
 * plays the arrival sound and starts the cooldown.
 */
using UnityEngine;

public class ctgWarpDrive : ctgShipComponent
{
	public enum WarpDriveState
	{
		None,
		Charging,
		Warping
	}

	/// <summary>
	/// Set when the charge completes and kept until the cooldown reaches zero.
	/// </summary>
	private bool itWorked;

	private bool working;

	private Material mat;

	private MeshRenderer mr;

	private float materialAnimate = 1f;

	public Material testMaterial;

	public float textureAnimate = 2f;

	public float spinSpeed = 100f;

	public AudioClip sndWarpIn;

	private Vector3 posAtWarp = Vector3.zero;

	/// <summary>
	/// Test mode: StartWarp skips the control check, indestructibility and global flags, and
	/// HandleUpdate ends the warp itself.
	/// </summary>
	private bool fakeWarp;

	public ctgWarpDrive.WarpDriveState warpDriveState;

	private float totalTimeAtWarp;

	public void Clear()
	{
		this.working = false;
		this.itWorked = false;
	}

	public override void Initialize()
	{
		base.LoadBasics();
		this.mr = base.GetComponentInChildren<MeshRenderer>();
		if (this.mr != null)
		{
			this.mat = new Material(this.mr.material);
			this.mr.material = this.mat;
		}
		this.termRange = string.Empty;
		this.termCoolDown = string.Empty;
		this.termStrength = string.Empty;
		this.SetupField();
		this.initialized = true;
	}

	private void SetupField()
	{
		Transform transform = base.FindShieldFullTransform();
		if (transform == null)
		{
			return;
		}
		Transform transform2 = base.transform.FindChild("WarpField");
		transform2.localEulerAngles = new Vector3(-90f, 0f, 0f);
		transform2.localPosition = transform.localPosition;
		// The field is tilted -90 degrees on x, so its y and z scales come from the shield's z and
		// y; a 20x30x40 shield gives 30x50x40.
		transform2.localScale = new Vector3(transform.localScale.x + 10f, transform.localScale.z + 10f, transform.localScale.y + 10f);
	}

	private void DisplayField()
	{
		if (this.timeForScanLeft <= 0f)
		{
			if (this.mr != null)
			{
				this.mr.enabled = false;
			}
			this.materialAnimate = 1f;
			return;
		}
		if (this.mr != null)
		{
			this.mr.enabled = true;
		}
		// The texture's y scale grows by textureAnimate per second while the model spins at
		// spinSpeed degrees per second.
		this.materialAnimate += this.textureAnimate * Time.deltaTime;
		if (this.mr != null)
		{
			this.mat.mainTextureScale = new Vector2(1f, this.materialAnimate);
			this.mr.transform.Rotate(0f, Time.deltaTime * this.spinSpeed, 0f);
		}
	}

	public override void HandleUpdate()
	{
		if (this.warpDriveState == ctgWarpDrive.WarpDriveState.Warping)
		{
			this.totalTimeAtWarp += Time.deltaTime;
			// After 0.5 s of warp, a client aboard returns every frame before base.HandleUpdate,
			// so the charge and field logic no longer run there; other clients on a real warp fall
			// through.
			if (this.totalTimeAtWarp > 0.5f)
			{
				if (this.fakeWarp)
				{
					this.parentInterface.SendData("a|v");
					this.warpDriveState = ctgWarpDrive.WarpDriveState.None;
					this.totalTimeAtWarp = 0f;
					base.enabled = false;
					return;
				}
				if (this.parentInterface.ImAboardThisShip())
				{
					if (!ctgGlobal.warpSequenceActivated)
					{
						ctgServer.Logger.Log(base.GetType().ToString(), "(HandleUpdate) Warp Sequence Activated");
						ctgGlobal.warpSequenceActivated = true;
						return;
					}
					return;
				}
			}
		}
		if (this.testComponent)
		{
			this.fakeWarp = true;
			this.StartWarp();
			this.testComponent = false;
		}
		base.HandleUpdate();
		if (this.testMaterial != null)
		{
			if (this.mr != null)
			{
				this.mat = new Material(this.testMaterial);
				this.mr.material = this.mat;
			}
			this.testMaterial = null;
		}
		if (this.timeForScanLeft > 0f)
		{
			// A hack during the charge cancels it, returns the state to None and starts the full
			// cooldown.
			if (this.hackLengthLeft > 0f)
			{
				this.timeForScanLeft = 0f;
				this.itWorked = false;
				this.working = false;
				this.warpDriveState = ctgWarpDrive.WarpDriveState.None;
				this.coolDownLeft = this.coolDown;
				this.DisplayField();
				base.EffectOff();
				return;
			}
			this.timeForScanLeft = Mathf.Clamp(this.timeForScanLeft - Time.deltaTime, 0f, this.timeForScan);
			if (this.working)
			{
				// Only a client that set working in StartWarp sends the jump message.
				if (this.timeForScanLeft == 0f)
				{
					this.itWorked = true;
					this.working = false;
					this.parentInterface.SendData("b|j");
				}
			}
		}
		if (this.coolDownLeft == 0f && this.itWorked)
		{
			this.itWorked = false;
			this.working = false;
		}
		this.DisplayField();
	}

	public void StartWarp()
	{
		this.totalTimeAtWarp = 0f;
		this.warpDriveState = ctgWarpDrive.WarpDriveState.Charging;
		this.timeForScanLeft = this.timeForScan;
		if (this.fakeWarp)
		{
			this.working = true;
			base.PlaySoundEffect(this.extraSound);
			return;
		}
		// Outside test mode only the controlling client sets working, but the sound and the
		// indestructible flag apply on every client.
		if (this.parentInterface.IControlThis())
		{
			this.working = true;
			ctgServer.Logger.Log(base.GetType().ToString(), "I'm doing the work apparently");
		}
		base.PlaySoundEffect(this.extraSound);
		ctgStats stats = this.parentInterface.GetStats();
		stats.indestructible = true;
		if (this.parentInterface.ImAboardThisShip() && !ctgGlobal.warpSequenceStarted)
		{
			ctgServer.Logger.Log(base.GetType().ToString(), "(StartWarp) Warp Sequence Started");
			ctgGlobal.warpSequenceStarted = true;
		}
	}

	public void WarpIn()
	{
		base.PlaySoundEffect(this.sndWarpIn);
		this.coolDownLeft = this.coolDown;
	}

	public void Jump()
	{
		this.totalTimeAtWarp = 0f;
		this.warpDriveState = ctgWarpDrive.WarpDriveState.Warping;
		if (this.parentInterface.ImFlyingThisCrazyThing())
		{
			ctgCollectible.DetachFromMe(this.parentInterface.gameObject);
		}
		ctgStats stats = this.parentInterface.GetStats();
		stats.indestructible = true;
		this.posAtWarp = stats.transform.position;
		// All child colliders are turned off and the rigidbody gets no drag and a mass of 0.01, so
		// the 10000 forward force below produces a very large speed.
		Collider[] componentsInChildren = stats.GetComponentsInChildren<Collider>();
		for (int i = 0; i < componentsInChildren.Length; i++)
		{
			Collider collider = componentsInChildren[i];
			collider.enabled = false;
		}
		stats.rigidbody.freezeRotation = true;
		stats.rigidbody.drag = 0f;
		stats.rigidbody.mass = 0.01f;
		// Hull, distress timer and score are copied to globals before the jump.
		ctgGlobal.distressCallbeforeJump = stats.distressCallTimeLeft;
		ctgGlobal.hullBeforeJump = stats.healthCurrent;
		ctgNetworkController sceneNetworkController = ctgNetworkController.GetSceneNetworkController();
		sceneNetworkController.SaveScoreBeforeWarp();
		stats.rigidbody.AddForce(stats.transform.forward * 10000f);
		base.EffectOn();
	}

	public void FakeWarp()
	{
		// Same entry point as the testComponent path in HandleUpdate.
		this.fakeWarp = true;
		this.StartWarp();
		this.testComponent = false;
	}
}

/*
 * Drives a ship teleport that charges for timeForScan seconds and then moves the parent ship
 * either forward along its own z axis or to a clear point above the origin. On the console side,
 * Draw shows the status and the distance buttons, and ConsoleActivate sends the chosen distance as
 * a "p|t" message. StartTeleport begins the charge, and HandleUpdate counts it down and calls
 * DoTeleport when it reaches zero. The working and teleportWorked flags link these steps, and
 * Clear, a hack or the end of the cooldown resets them.
 */
using System.Collections.Generic;
using UnityEngine;

public class ctgTeleport : ctgShipComponent
{
	public enum TeleportType
	{
		Normal,
		GoToZero
	}

	/// <summary>
	/// Selectable jump distances; Initialize may overwrite or double these entries in place.
	/// </summary>
	private float[] distances = new float[]
	{
		2500f,
		5000f
	};

	/// <summary>
	/// Distances offered while boosted; GetDistances picks between the two tables.
	/// </summary>
	private float[] boostedDistances = new float[]
	{
		5000f,
		10000f
	};

	/// <summary>
	/// Set once the Trio doubling has been applied, so running Initialize again does not double the
	/// tables a second time.
	/// </summary>
	private bool trioBoost;

	/// <summary>
	/// True from the moment the jump fires until the cooldown reaches zero.
	/// </summary>
	private bool teleportWorked;

	/// <summary>
	/// Index into whichever table GetDistances returns; Initialize clamps it to the table length.
	/// </summary>
	public int currentSelection = 1;

	private bool working;

	public float desiredDistance;

	public Vector3 newPos = Vector3.zero;

	private Material mat;

	private MeshRenderer mr;

	/// <summary>
	/// Texture scale of the field effect; it grows during the charge and resets to 1 when idle.
	/// </summary>
	private float materialAnimate = 1f;

	public Material testMaterial;

	public ctgTeleport.TeleportType teleportType;

	public void Clear()
	{
		this.working = false;
		this.teleportWorked = false;
	}

	public bool IsBlink()
	{
		return this.componentName == "Blink" || this.componentName == "Quick Teleport" || this.componentName == "Instant Teleport";
	}

	public override void Initialize()
	{
		base.LoadBasics();
		// Blink variants start on the first entry and raise it to 5000, so both entries reach
		// 5000.
		if (this.IsBlink())
		{
			this.currentSelection = 0;
			this.distances[0] = 5000f;
		}
		// Non-blink teleports on a Trio interface get every entry doubled: 2500/5000 become
		// 5000/10000, and the boosted 5000/10000 become 10000/20000.
		if (!this.IsBlink() && !this.trioBoost && this.parentInterface.interfaceType == ctgInterface.InterfaceType.Trio)
		{
			this.trioBoost = true;
			for (int i = 0; i < this.distances.Length; i++)
			{
				this.distances[i] *= 2f;
				this.boostedDistances[i] *= 2f;
			}
		}
		if (this.currentSelection >= this.distances.Length)
		{
			this.currentSelection = this.distances.Length - 1;
		}
		this.mr = base.GetComponentInChildren<MeshRenderer>();
		if (this.mr != null)
		{
			// Keeps its own copy in mat so that DisplayField's texture scaling changes only this
			// renderer.
			this.mat = new Material(this.mr.material);
			this.mr.material = this.mat;
		}
		this.termRange = string.Empty;
		this.termStrength = "distance";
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
		Transform transform2 = base.transform.FindChild("TeleportField");
		if (transform2 == null)
		{
			return;
		}
		transform2.localEulerAngles = new Vector3(0f, 0f, 0f);
		transform2.localPosition = transform.localPosition;
		// The field sits at the shield's local position and is 5 units larger on each axis, so a
		// 20x20x40 shield gives a 25x25x45 field.
		transform2.localScale = new Vector3(transform.localScale.x + 5f, transform.localScale.y + 5f, transform.localScale.z + 5f);
	}

	private void DisplayField()
	{
		// With no charge running, the field is hidden and its scale reset, so the next charge
		// starts again from 1.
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
		// Grows by 0.5 per second, so after a 2-second charge the texture scale is 2.
		this.materialAnimate += 0.5f * Time.deltaTime;
		if (this.mat != null)
		{
			this.mat.mainTextureScale = new Vector2(this.materialAnimate, this.materialAnimate);
		}
	}

	public override void HandleUpdate()
	{
		base.HandleUpdate();
		// Assigning testMaterial swaps the field material once, and then the slot is cleared.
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
			// A hack cancels a charge outright, clearing the timer, both flags and the field
			// effect.
			if (this.hackLengthLeft > 0f)
			{
				this.timeForScanLeft = 0f;
				this.working = false;
				this.teleportWorked = false;
				this.DisplayField();
				base.EffectOff();
				return;
			}
			// The clamp makes the timer land on exactly 0, and the equality check below relies on
			// that to fire the jump once.
			this.timeForScanLeft = Mathf.Clamp(this.timeForScanLeft - Time.deltaTime, 0f, this.timeForScan);
			if (this.working)
			{
				if (this.timeForScanLeft == 0f)
				{
					this.teleportWorked = true;
					this.working = false;
					this.DoTeleport();
				}
			}
		}
		// Once the cooldown has run out after a jump, the component is ready for the next one.
		if (this.coolDownLeft == 0f && this.teleportWorked)
		{
			this.teleportWorked = false;
			this.working = false;
		}
		this.DisplayField();
	}

	public void StartTeleport()
	{
		this.timeForScanLeft = this.timeForScan;
		this.working = true;
		base.PlaySoundEffect(this.extraSound);
	}

	private void DoTeleport()
	{
		// Target point desiredDistance ahead of the ship in its own frame; for example, 5000 gives
		// local (0,0,5000), which is then turned into world space.
		Vector3 position = this.parentInterface.transform.TransformPoint(new Vector3(0f, 0f, this.desiredDistance));
		// Only the client for which ImFlyingThisCrazyThing is true moves the ship, but EffectOn
		// still runs on every caller.
		if (this.parentInterface.ImFlyingThisCrazyThing())
		{
			ctgCollectible.DetachFromMe(this.parentInterface.gameObject);
			if (this.teleportType == ctgTeleport.TeleportType.Normal)
			{
				this.parentInterface.transform.position = position;
			}
			else if (this.teleportType == ctgTeleport.TeleportType.GoToZero)
			{
				// GoToZero ignores the distance. It starts at the origin, or 2000 up if the
				// SpaceStation-tagged object sits at the origin. It then checks up to five times
				// for a 400-radius sphere free of colliders, rising 1000 each time the check is
				// blocked. With the station at the origin and three blocked checks, the ship lands
				// at y 5000.
				position = Vector3.zero;
				GameObject gameObject = GameObject.FindGameObjectWithTag("SpaceStation");
				if (gameObject != null && gameObject.transform.position == Vector3.zero)
				{
					position.y = 2000f;
				}
				for (int i = 0; i < 5; i++)
				{
					if (Physics.CheckSphere(position, 400f))
					{
						position.y += 1000f;
					}
					else
					{
						break;
					}
				}
				this.parentInterface.transform.position = position;
			}
		}
		base.EffectOn();
	}

	public float[] GetDistances()
	{
		// The boosted table is used under a permanent boost or when the engineering boost is
		// exactly 2.
		if (this.GetPermaBoost() || this.engBoostStrength == 2f)
		{
			return this.boostedDistances;
		}
		return this.distances;
	}

	public override void ConsoleActivate(ctgInterface targetInterface, int which)
	{
		if (targetInterface == null)
		{
			return;
		}
		float[] distances = this.GetDistances();
		targetInterface.console.PlayButtonPress();
		// The message carries the slot and the selected distance, for example "p|t|0|5000" for
		// slot 0 with 5000 selected.
		string data = "p|t|" + which + "|" + distances[this.currentSelection];
		targetInterface.SendData(data);
	}

	public override bool Draw(ctgInterface targetInterface, int which, float xScale, float yScale, int buttonID)
	{
		if (!this.initialized)
		{
			this.Initialize();
		}
		if (this.ctgUIHelper == null)
		{
			return false;
		}
		string left = "Teleport";
		string accept = "Jump";
		string line = string.Empty;
		if (this.IsBlink())
		{
			accept = "Blink";
		}
		float[] distances = this.GetDistances();
		// Status is checked in this order: hacked, charging (seconds left to one decimal), cooling
		// down, then zero efficiency. The button can be used only when none of these applies.
		if (this.hackLengthLeft > 0f)
		{
			accept = "Disabled";
			this.canUse = false;
		}
		else if (this.timeForScanLeft > 0f)
		{
			accept = this.timeForScanLeft.ToString("0.0") + "s";
			this.canUse = false;
		}
		else if (this.coolDownLeft > 0f)
		{
			accept = this.CoolDownLeft();
			this.canUse = false;
		}
		else if (this.Effeciency() <= 0f)
		{
			this.canUse = false;
			accept = "Disabled";
		}
		else
		{
			this.canUse = true;
		}
		List<SubButton> list = null;
		// Blink variants show no distance picker. Each sub-button click is handled before its
		// entry is built, so the highlight matches the click in the same frame.
		if (distances.Length > 1 && !this.IsBlink())
		{
			list = new List<SubButton>();
			for (int i = 0; i < distances.Length; i++)
			{
				string buttonName = "buttonid_" + buttonID.ToString() + "_sub0_" + i.ToString();
				if (this.uiBuilder.InputDown(buttonName, true))
				{
					this.SelectByNumber(targetInterface, i);
				}
				SubButton item = new SubButton();
				item.id = i.ToString();
				item.text = distances[i].ToString("0");
				item.active = false;
				if (this.currentSelection == i)
				{
					item.active = true;
				}
				list.Add(item);
			}
		}
		string title = this.GetSubText();
		this.uiBuilder.DisplayFunction(0, ctgUIBuilder.FunctionType.Default, this.canUse, "componentButtonID_" + buttonID.ToString(), left, accept, title, line, list, string.Empty, null);
		if (this.uiBuilder.InputDown("buttonid_" + buttonID.ToString(), true) && this.canUse)
		{
			this.ConsoleActivate(targetInterface, which);
		}
		return true;
	}

	private void SelectByNumber(ctgInterface targetInterface, int i)
	{
		if (this.currentSelection == i)
		{
			return;
		}
		targetInterface.console.PlayButtonPress();
		this.currentSelection = i;
	}

	public void DrawTeleportSettings(ctgInterface targetInterface, float xScale, float yScale, Rect containerRect, bool alignRight)
	{
		float[] distances = this.GetDistances();
		GUIStyle prefabForeStyle = this.ctgUIHelper.superSmallButtonOffWide;
		GUIStyle style = this.ctgUIHelper.superSmallButtonOnWide;
		GUILayout.BeginHorizontal(new GUILayoutOption[0]);
		if (alignRight)
		{
			GUILayout.FlexibleSpace();
		}
		// IMGUI alternative to the sub-buttons: the selected distance is drawn in the "on" style
		// and clicking it does nothing, while clicking any other distance selects it.
		for (int i = 0; i < distances.Length; i++)
		{
			string text = distances[i].ToString("0");
			GUILayout.Space(10f * xScale);
			if (this.currentSelection == i)
			{
				this.ctgUIHelper.GreenButton(text, style, true, containerRect);
			}
			else if (this.ctgUIHelper.GreenButton(text, prefabForeStyle, true, containerRect))
			{
				targetInterface.console.PlayButtonPress();
				this.currentSelection = i;
			}
		}
		if (!alignRight)
		{
			GUILayout.FlexibleSpace();
		}
		GUILayout.EndHorizontal();
	}
}

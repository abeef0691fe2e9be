/*
 * Applies a push or pull to a targeted object through a line-rendered beam. ConsoleActivate sends
 * the request with the target's object ID and posts Science log lines to both ships. EffectOn sets
 * up the beam, HandleUpdate animates it each frame, and CheckBeamHit ends the effect when
 * BeamCheck finds nothing. Meanwhile FixedUpdate sends the hit object a velocity change scaled by
 * the component's strengths and divided by the object's mass. The sign of polarity picks the
 * direction, and both the Draw sub-buttons and DrawTractorBeamSettings only flip that sign.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ctgTractorBeam : ctgShipComponent
{
	public float force = 100f;

	private LineRenderer lineRenderer;

	private Color c;

	private Material beamMaterial;

	public bool testEffect;

	/// <summary>
	/// Multiplies the direction from mount to target in FixedUpdate, so -1 pulls and 1 pushes; it
	/// starts at pull.
	/// </summary>
	public float polarity = -1f;

	/// <summary>
	/// Sub-button labels by index: 0 is Push (polarity 1) and 1 is Pull (polarity -1).
	/// </summary>
	private string optionNames = "Push|Pull";

	/// <summary>
	/// Sign of the alpha change per frame: 1 fades the beam in and -1 fades it out.
	/// </summary>
	private float dir = 1f;

	/// <summary>
	/// Per-second changes to the beam texture scale, which scroll the beam pattern.
	/// </summary>
	private float beamTextureChangeX = -20f;

	private float beamTextureChangeY = 0.1f;

	private float closeDistance = 200f;

	public override void Initialize()
	{
		base.LoadBasics();
		this.termStrength = "force";
		this.InitBeam();
		this.initialized = true;
	}

	private void InitBeam()
	{
		// The beam colour starts as white at alpha 0.2.
		this.c = new Color(1f, 1f, 1f, 0.2f);
		this.dir = 1f;
		this.lineRenderer = base.GetComponent<LineRenderer>();
		if (this.lineRenderer == null)
		{
			return;
		}
		this.lineRenderer.enabled = false;
		// Uses its own material copy so the texture-scale scrolling affects only this beam.
		this.beamMaterial = new Material(this.lineRenderer.material);
		this.lineRenderer.material = this.beamMaterial;
	}

	public override void HandleUpdate()
	{
		base.HandleUpdate();
		// While the effect lasts, the beam is redrawn and hit-tested every frame; otherwise it is
		// hidden.
		if (this.effectTimeLeft > 0f)
		{
			this.AnimateBeam();
		}
		else
		{
			this.lineRenderer.enabled = false;
		}
	}

	private void AnimateBeam()
	{
		if (this.lineRenderer == null)
		{
			return;
		}
		// The start point follows the mount each frame because the ship moves.
		this.lineRenderer.SetPosition(0, this.currentMountTransform.position);
		// With changes of -20 and 0.1, the x scale drops by 20 and the y scale rises by 0.1 for
		// each second of effect.
		Vector2 mainTextureScale = new Vector2(this.beamMaterial.mainTextureScale.x + this.beamTextureChangeX * Time.deltaTime, this.beamMaterial.mainTextureScale.y + this.beamTextureChangeY * Time.deltaTime);
		this.beamMaterial.mainTextureScale = mainTextureScale;
		this.lineRenderer.enabled = true;
		this.CheckBeamHit();
		if (this.effectTimeLeft <= 0f)
		{
			this.lineRenderer.enabled = false;
		}
	}

	public override bool CanSeeTarget()
	{
		return this.CanSeeTargetWithMounts();
	}

	private void CheckBeamHit()
	{
		Vector3 vector = Vector3.zero;
		// A negative result means nothing was hit, which ends the effect at once; otherwise vector
		// holds the hit point where the beam ends.
		int num = this.BeamCheck(out vector);
		if (num < 0)
		{
			base.EffectOff();
			return;
		}
		this.lineRenderer.SetPosition(0, this.currentMountTransform.position);
		this.lineRenderer.SetPosition(1, vector);
		// The beam fades in until less than a third of effectTime remains, then fades out; with
		// effectTime 3, the turn comes once less than 1 second is left. Alpha moves by
		// deltaTime/effectTime each frame.
		if (this.effectTimeLeft < this.effectTime / 3f)
		{
			this.dir = -1f;
		}
		this.c.a += this.dir * (Time.deltaTime / this.effectTime);
		this.lineRenderer.SetColors(this.c, this.c);
		this.lineRenderer.enabled = true;
	}

	/// <summary>
	/// With no object, the ray runs along the mount's forward axis; otherwise it is the
	/// unnormalised offset from this component to the object.
	/// </summary>
	private Vector3 GetRayDirecton(GameObject go)
	{
		if (go == null)
		{
			return this.currentMountTransform.forward;
		}
		return go.transform.position - base.transform.position;
	}

	private void FixedUpdate()
	{
		// Force is applied only while the component is activated and hitData is set.
		if (!base.IsActivated())
		{
			return;
		}
		if (!this.hitData)
		{
			return;
		}
		GameObject gameObject = null;
		// The catch leaves gameObject null when the last hit has no usable rigidbody.
		try
		{
			gameObject = this.lastBeamHit.rigidbody.gameObject;
		}
		catch
		{
		}
		ctgInterface objectInterface = ctgInterface.GetObjectInterface(gameObject);
		if (objectInterface == null)
		{
			return;
		}
		// Only the client for which IControlThis is true sends the velocity message.
		if (!this.parentInterface.IControlThis())
		{
			return;
		}
		// A mass below 1, or a zero mass, counts as 1, so light objects get no more than the base
		// amount.
		float num = 1f;
		if (this.lastBeamHit.rigidbody.mass > 0f)
		{
			num = this.lastBeamHit.rigidbody.mass;
		}
		if (num < 1f)
		{
			num = 1f;
		}
		Vector3 position = this.currentMountTransform.position;
		Vector3 position2 = objectInterface.transform.position;
		Vector3 a = position2 - position;
		// Velocity change = force × efficiency × engineering, external and config boosts × unit
		// direction × polarity ÷ mass. With force 100, all factors at 1 and a mass of 4, that is
		// 25 units toward the mount when pulling.
		Vector3 vector = this.force * this.Effeciency() * this.engBoostStrength * this.exBoostStrength * this.configStrength * a.normalized * this.polarity / num;
		objectInterface.SendData("r", "v", vector.x, vector.y, vector.z);
	}

	public override void EffectOn()
	{
		// Each activation starts fresh: no hit yet, the beam drawn at full CalculatedRange along
		// the mount's forward axis, alpha at 0.2 fading in, and the texture scale reset.
		this.hitData = false;
		this.lineRenderer.SetPosition(0, this.currentMountTransform.position);
		this.lineRenderer.SetPosition(1, this.currentMountTransform.TransformPoint(0f, 0f, this.CalculatedRange()));
		this.c.a = 0.2f;
		this.dir = 1f;
		this.lineRenderer.SetColors(this.c, this.c);
		this.beamMaterial.mainTextureScale = new Vector2(1f, 1f);
		base.EffectOn();
	}

	public override void EffectOff()
	{
		this.hitData = false;
		base.EffectOff();
	}

	public override bool CanActivate()
	{
		// Activation is blocked by a running cooldown, effect or charge, damage of 95 or more, a
		// missing target, or a cloaked or phased target; after those, line of sight through the
		// mounts decides.
		if (this.coolDownLeft > 0f)
		{
			return false;
		}
		if (this.effectTimeLeft > 0f)
		{
			return false;
		}
		if (this.timeForScanLeft > 0f)
		{
			return false;
		}
		if (this.damagedFactor >= 95f)
		{
			return false;
		}
		if (this.timeForScanLeft > 0f)
		{
			return false;
		}
		if (this.targetObject == null)
		{
			return false;
		}
		if (this.targetObjectInterface != null)
		{
			bool flag = this.targetObjectInterface.IsCloaked();
			if (flag)
			{
				return false;
			}
			bool flag2 = this.targetObjectInterface.IsPhased();
			if (flag2)
			{
				return false;
			}
		}
		return this.CanSeeTarget();
	}

	public override void ConsoleActivate(ctgInterface targetInterface, int which)
	{
		if (targetInterface == null)
		{
			return;
		}
		targetInterface.console.PlayButtonPress();
		// The button press sound plays even when there is no target.
		if (this.targetObject == null)
		{
			return;
		}
		if (this.targetObjectStats != null)
		{
			// "i" marks a pull and "o" a push; the same letter follows "r" in the request and
			// appears in both log lines.
			string text = "i";
			if (this.polarity > 0f)
			{
				text = "o";
			}
			// Request to the console's ship, carrying the mode letter, the slot and the target's
			// object ID.
			targetInterface.SendData("r", text, which, this.targetObjectStats.ObjectID());
			targetInterface.SendData(string.Concat(new object[]
			{
				"l",
				"|",
				"Science",
				"|",
				"r",
				text,
				"|",
				this.targetObjectStats.ObjectID()
			}));
			if (this.targetObjectInterface != null)
			{
				// The target receives a "u"-prefixed Science log line that names this ship.
				this.targetObjectInterface.SendData(string.Concat(new string[]
				{
					"l",
					"|",
					"Science",
					"|",
					"u",
					text,
					"|",
					targetInterface.console.GetShipName()
				}));
			}
		}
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
		string left = "Tractor Beam";
		string rightNotActive = "Pull";
		string line = string.Empty;
		if (this.polarity > 0f)
		{
			rightNotActive = "Push";
		}
		// Label priority: no target or no line of sight shows N/A; a running effect shows its
		// seconds left; any other block shows the cooldown; a cloaked target shows N/A.
		if (this.targetObject == null)
		{
			rightNotActive = "N/A";
			this.canUse = false;
		}
		else if (!this.CanSeeTarget())
		{
			rightNotActive = "N/A";
			this.canUse = false;
		}
		else if (!this.CanActivate())
		{
			if (this.effectTimeLeft > 0f)
			{
				left = "Tractor Beam";
				rightNotActive = this.effectTimeLeft.ToString("0.0") + "s";
			}
			else
			{
				rightNotActive = this.CoolDownLeft();
			}
			this.canUse = false;
		}
		else
		{
			bool flag = false;
			if (this.targetObjectInterface != null)
			{
				flag = this.targetObjectInterface.IsCloaked();
			}
			if (flag)
			{
				rightNotActive = "N/A";
				this.canUse = false;
			}
			else
			{
				this.canUse = true;
			}
		}
		string[] array = this.optionNames.Split(new char[]
		{
			'|'
		});
		List<SubButton> list = null;
		if (array.Length > 1)
		{
			list = new List<SubButton>();
			for (int i = 0; i < array.Length; i++)
			{
				string buttonName = "buttonid_" + buttonID.ToString() + "_sub0_" + i.ToString();
				if (this.uiBuilder.InputDown(buttonName, true))
				{
					this.SelectByNumber(targetInterface, i);
				}
				SubButton item = new SubButton();
				item.id = i.ToString();
				item.text = array[i];
				item.active = false;
				// The highlight follows polarity, using the same index mapping as optionNames.
				if (this.polarity == 1f && i == 0)
				{
					item.active = true;
				}
				if (this.polarity == -1f && i == 1)
				{
					item.active = true;
				}
				list.Add(item);
			}
		}
		string title = this.GetSubText();
		this.uiBuilder.DisplayFunction(0, ctgUIBuilder.FunctionType.Default, this.canUse, "componentButtonID_" + buttonID.ToString(), left, rightNotActive, title, line, list, string.Empty, null);
		if (this.uiBuilder.InputDown("buttonid_" + buttonID.ToString(), true) && this.canUse)
		{
			this.ConsoleActivate(targetInterface, which);
		}
		return true;
	}

	private void SelectByNumber(ctgInterface targetInterface, int i)
	{
		// Index 1 selects pull (-1) and any other index selects push (1); reselecting the current
		// polarity plays no sound.
		float num = 1f;
		if (i == 1)
		{
			num = -1f;
		}
		if (this.polarity == num)
		{
			return;
		}
		targetInterface.console.PlayButtonPress();
		this.polarity = num;
	}

	public void DrawTractorBeamSettings(ctgInterface targetInterface, float xScale, float yScale, Rect containerRect, bool alignRight)
	{
		GUIStyle prefabForeStyle = this.ctgUIHelper.superSmallButtonOffWide;
		GUIStyle style = this.ctgUIHelper.superSmallButtonOnWide;
		GUILayout.BeginHorizontal(new GUILayoutOption[0]);
		if (alignRight)
		{
			GUILayout.FlexibleSpace();
		}
		// IMGUI alternative: the active side is drawn in the "on" style and does nothing when
		// clicked, while clicking the other side switches polarity.
		if (this.polarity > 0f)
		{
			if (this.ctgUIHelper.RedButton("Pull", prefabForeStyle, true, containerRect))
			{
				targetInterface.console.PlayButtonPress();
				this.polarity = -1f;
			}
			GUILayout.Space(10f * xScale);
			this.ctgUIHelper.GreenButton("Push", style, true, containerRect);
		}
		else
		{
			this.ctgUIHelper.RedButton("Pull", style, true, containerRect);
			GUILayout.Space(10f * xScale);
			if (this.ctgUIHelper.GreenButton("Push", prefabForeStyle, true, containerRect))
			{
				targetInterface.console.PlayButtonPress();
				this.polarity = 1f;
			}
		}
		if (!alignRight)
		{
			GUILayout.FlexibleSpace();
		}
		GUILayout.EndHorizontal();
	}
}

/*
 * Beam component that sends shield strength to, or drains it from, a target that has shields, with
 * polarity 1 sending and -1 draining. ConsoleActivate only sends an "i" or "o" message with the
 * target's ID through the interface. While the effect time runs, HandleUpdate animates the beam
 * and CheckBeamHit stops the effect when the beam hits nothing. Each physics step, FixedUpdate
 * sends a signed amount to the hit object's interface if this side controls the ship, and adds it
 * to transferTotal.
 */
using UnityEngine;
using System.Collections.Generic;

public class ctgShieldTransfer : ctgShipComponent
{
	private LineRenderer lineRenderer;
	private Color c;
	private Material beamMaterial;
	/// <summary>
	/// Direction of the alpha change: 1 fades the beam in and -1 fades it out.
	/// </summary>
	private float dir = 1f;
	private float beamTextureChangeX = -20f;
	private float beamTextureChangeY = 0.1f;
	
	public bool testEffect = false;
	public float factor = 1f;
	public float polarity = -1f;
	/// <summary>
	/// Sub-button labels. Index 0 selects polarity 1 and index 1 selects -1 in SelectByNumber.
	/// </summary>
	private string optionNames = "Send|Drain";
	/// <summary>
	/// Running sum of the amounts sent, signed by polarity.
	/// </summary>
	public float transferTotal = 0f;

	Vector3 direction = Vector3.forward;
		
	float closeDistance = 200f;
	
	public override void Initialize ()
	{
		LoadBasics();
		InitBeam();
		initialized = true;
	}

	private void InitBeam()
	{
		c = new Color(1f, 1f, 1f, 0.2f);
		dir = 1f;
		
		lineRenderer = GetComponent<LineRenderer>();
		if (null == lineRenderer)
		{
			return;
		}
		lineRenderer.enabled = false;
	    // Copying the material lets this beam change its tiling alone. Without a LineRenderer, the
	    // method returns early and beamMaterial stays unset.
	    beamMaterial = new Material(lineRenderer.material);
	    lineRenderer.material = beamMaterial;
	}

	public override void HandleUpdate ()
	{
		base.HandleUpdate();
		
		if (effectTimeLeft > 0f)
		{
			AnimateBeam();
		}
		else
		{
			lineRenderer.enabled = false;
		}
	}
	
	void AnimateBeam()
	{
		if (lineRenderer == null)
		{
			return;
		}
		lineRenderer.SetPosition(0, currentMountTransform.position);
		
		// Each second the tiling x shrinks by 20 and y grows by 0.1. EffectOn resets it to (1, 1).
		Vector2 newTextureScale = new Vector2(beamMaterial.mainTextureScale.x + beamTextureChangeX * Time.deltaTime, beamMaterial.mainTextureScale.y + beamTextureChangeY * Time.deltaTime);
		beamMaterial.mainTextureScale = newTextureScale;
		
		lineRenderer.enabled = true;
		CheckBeamHit();
		
		if (effectTimeLeft <= 0f)
		{
			lineRenderer.enabled = false;
		}
	}
	
	public override bool CanSeeTarget()
	{
		return CanSeeTargetWithMounts();
	}
	
	private void CheckBeamHit()
	{
		Vector3 hp = Vector3.zero;
		// A negative result means the beam hit nothing, so the effect stops. Otherwise the beam
		// end moves to the hit point.
		int h = BeamCheck(out hp);
		if (h < 0)
		{
			EffectOff();
			return;
		}
			
		lineRenderer.SetPosition(1, hp);

		// Alpha rises at 1/effectTime per second until the last third of the effect, then falls.
		// With effectTime 3 it goes from 0.2 to about 0.87 over 2 s, then back to about 0.53.
		if (effectTimeLeft < effectTime / 3f)
		{
			dir = -1f;
		}
		c.a += dir * (Time.deltaTime / effectTime);
		lineRenderer.SetColors(c, c);
	
		lineRenderer.enabled = true;
	}
		
	private Vector3 GetRayDirecton(GameObject go)
	{
		if (null == go)
		{
			return currentMountTransform.forward;
		}
		return go.transform.position - transform.position;
	}

	void FixedUpdate()
	{
		if (!IsActivated())
		{
			return;
		}
		
		if (!hitData)
		{
			return;
		}
		
		if (lastBeamHit.collider == null)
		{
			return;
		}
		
		ctgInterface healingInterface = ctgInterface.GetObjectInterface(lastBeamHit.collider.gameObject);
		if (healingInterface == null)
		{
			return;
		}
		
		if (!parentInterface.IControlThis())
		{
			return;
		}
		
		// Per step the amount is factor × fixed timestep × polarity × efficiency. With factor 1, a
		// 0.02 s step, efficiency 1 and polarity -1, the amount is -0.02.
		float fac = factor * Time.fixedDeltaTime * polarity * Effeciency();
		transferTotal += fac;
		healingInterface.SendData("m", "s", parentInterface.GetObjectName(), fac);
	}
	
	public override void EffectOn()
	{
		hitData = false;
		
		lineRenderer.SetPosition(0, currentMountTransform.position);
		// The beam first runs straight ahead of the mount at full range, until CheckBeamHit moves
		// its end to the hit point.
		lineRenderer.SetPosition(1, currentMountTransform.TransformPoint(0f, 0f, CalculatedRange()));
		
		c.a = .2f;
		dir = 1f;
		lineRenderer.SetColors(c, c);
		
		beamMaterial.mainTextureScale = new Vector2(1f, 1f);
		
		base.EffectOn();
	}
	
	public override void EffectOff()
	{
		hitData = false;
		
		base.EffectOff();

	}

	public override bool CanInterfaceWithTarget(out string effect)
	{
		// effect is set before the null checks, so callers get a label even when false is
		// returned.
		if (polarity > 0f)
		{
			effect = "send";
		}
		else
		{
			effect = "drain";
		}
		
		if (targetObject == null)
		{
			return false;
		}
		if (targetObjectInterface == null)
		{
			return false;
		}
		return targetObjectInterface.HasShields();
	}

	public override void ConsoleActivate(ctgInterface targetInterface, int which)
	{
		if (null == targetInterface)
		{
			return;
		}
		targetInterface.console.PlayButtonPress();

		if (null == targetObject)
		{
			return;
		}
		if (null != targetObjectStats)
		{
			// "i" asks to drain and "o" asks to send.
			string st = "i";
			if (polarity > 0f)
			{
				st = "o";
			}
			targetInterface.SendData("m", st, which, targetObjectStats.ObjectID());
		}
	}

	/// <summary>
	/// Refuses while cooling down, while running or scanning, or at damagedFactor 95 or more. It
	/// also refuses when the target is missing, cloaked, phased, without shields or out of sight.
	/// </summary>
	public override bool CanActivate()
	{
		if (coolDownLeft > 0f)
		{
			return false;
		}
		if (effectTimeLeft > 0f)
		{
			return false;
		}
		if (timeForScanLeft > 0f)
		{
			return false;
		}
		if (damagedFactor >= 95f)
		{
			return false;
		}
		if (timeForScanLeft > 0f)
		{
			return false;
		}
		if (null == targetObject)
		{
			return false;
		}
		if (null == targetObjectInterface)
		{
			return false;
		}
		bool t = targetObjectInterface.IsCloaked();
		if (t)
		{
			return false;
		}
		bool p = targetObjectInterface.IsPhased();
		if (p)
		{
			return false;
		}
		
		string dummy = string.Empty;
		bool i = CanInterfaceWithTarget(out dummy);
		if (!i)
		{
			return false;
		}
	
		if (!CanSeeTarget())
		{
			return false;
		}

		return true;
	}
	/// <summary>
	/// Picks the status text. It shows N/A when there is no target, no line of sight or no shields.
	/// It shows the remaining effect seconds or the cooldown while activation is blocked. Otherwise
	/// it shows the Send or Drain label with canUse true.
	/// </summary>
	public override bool Draw(ctgInterface targetInterface, int which, float xScale, float yScale, int buttonID)
	{
		if (!initialized)
		{
			Initialize();
		}

		if (null == ctgUIHelper)
		{
			return false;
		}

		Color c = ctgUIHelper.colorBlue;
		string s = "Shield Transfer";
		string s2 = "Drain";
		string s3 = string.Empty;
		if (polarity > 0f)
		{
			s2 = "Send";
		}
		Color c2 = ctgUIHelper.colorGreen;

		bool i = false;
		string st = string.Empty;
		
		bool t = false;
		if (null != targetObjectInterface)
		{
			t = targetObjectInterface.IsCloaked();
			i = CanInterfaceWithTarget(out st);
		}
		
		if (null == targetObject)
		{
			c2 = new Color(0.3f, 0.3f, 0.3f, 1f);
			s2 = "N/A";
			canUse = false;
		}
		else if (!CanSeeTarget())
		{
			c2 = new Color(0.3f, 0.3f, 0.3f, 1f);
			s2 = "N/A";
			canUse = false;
		}
		else if (!i)
		{
			c2 = new Color(0.3f, 0.3f, 0.3f, 1f);
			s2 = "N/A";
			canUse = false;
		}
		else
		{
			if (!CanActivate())
			{
				c2 = new Color(0.3f, 0.3f, 0.3f, 1f);
				if (effectTimeLeft > 0f)
				{
					s = "Shield Transfer";
					s2 = effectTimeLeft.ToString("0.0") + "s";
				}
				else
				{
					s2 = CoolDownLeft();
				}
				canUse = false;
			}
			else
			{
				bool cl = false;
				if (null != targetObjectInterface)
				{
					cl = targetObjectInterface.IsCloaked();
				}
				if (cl)
				{
					c2 = new Color(0.3f, 0.3f, 0.3f, 1f);
					s2 = "N/A";
					canUse = false;
				}
				else
				{
					canUse = true;
				}
			}
		}
	
		// The sub-button matching the current polarity is shown active, and pressing a sub-button
		// calls SelectByNumber.
		string []l = optionNames.Split(new char[] { '|' });
		List<SubButton> subButtons = null;
		if (l.Length > 1)
		{
			subButtons = new List<SubButton>();
			for (int i2=0;i2<l.Length;i2++)
			{
				string u = "buttonid_" + buttonID.ToString() + "_sub0_" + i2.ToString();
				if (uiBuilder.InputDown(u))
				{	
					SelectByNumber(targetInterface, i2);
				}

				SubButton sb = new SubButton();
				sb.id = i2.ToString();
				sb.text = l[i2];
				sb.active = false;
				if (polarity == 1f && i2 == 0)
				{
					sb.active = true;
				}
				if (polarity == -1f && i2 == 1)
				{
					sb.active = true;
				}
				subButtons.Add(sb);
			}
		}
		string btn1 = GetSubText();
		uiBuilder.DisplayFunction(0, ctgUIBuilder.FunctionType.Default, canUse, "componentButtonID_" + buttonID.ToString(), s, s2, btn1, s3, subButtons);

		// The main button activates only if canUse was set above.
		if (uiBuilder.InputDown("buttonid_" + buttonID.ToString()))
		{
			if (canUse)
			{
				ConsoleActivate(targetInterface, which);
			}
		}

		return true;
	}
	
	/// <summary>
	/// Index 1 selects drain (-1) and any other index selects send (1). Choosing the option already
	/// active does nothing and plays no sound.
	/// </summary>
	void SelectByNumber(ctgInterface targetInterface, int i)
	{
		float np = 1f;

		if (i == 1)
		{
			np = -1f;
		}
				
		if (polarity == np)
		{
			return;
		}
		
		targetInterface.console.PlayButtonPress();
		polarity = np;
	}
}

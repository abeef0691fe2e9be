/*
 * Models a ship shield split into segments, each with a health value in one array that the segment
 * objects share. Initialize loads basics, picks a random frequency, builds segments from child
 * objects, then fills every health slot with shieldMax. The segments and health array must exist
 * before HandleUpdate, AbsorbDamage or recharge run. Each frame HandleUpdate counts down any
 * pending frequency change, updates segments, then recharges once the post-hit delay has expired.
 * Health can also be written to and read from a comma string whose first value is the focused
 * segment.
 */
using UnityEngine;

public class ctgShield : ctgShipComponent
{
	/// <summary>
	/// Random picks use Random.Range(0, shieldFrequencies), so with 5 the frequencies run 0 to 4.
	/// </summary>
	public static int shieldFrequencies = 5;
	public int shieldFrequency;
	public float shieldMax = 20f;
	float rechargeTimeWhenHit = 15f;
	float rechargePerSecond = 0.1f;
	/// <summary>
	/// Seconds left before recharge resumes; AbsorbDamage resets it and RechargeShields counts it
	/// down.
	/// </summary>
	float rechargeTimeWhenHitLeft = 0f;
	public float absorbFactor = 1f;
	public bool activated = true;
	public float freqChangeMultiplier = 1.0f;
	float timeToChangeFrequency = 15f;
	public float timeToChangeFrequencyLeft = 0f;
	/// <summary>
	/// -1 means no frequency change is pending.
	/// </summary>
	public int nextShieldFrequency = -1;
	
	ctgShieldSegment[] shieldSegments;
	/// <summary>
	/// The same array is handed to every segment in SetupSegments, so segments read health values
	/// written here.
	/// </summary>
	float []shieldSegmentHealth;
	string []shieldSegmentNames;
	
	/// <summary>
	/// Index of the focused segment, which gets double absorb strength and double recharge.
	/// </summary>
	public int shieldFocus = 0;
	public bool hasIgnoredAsteroids = false;

	/// <summary>
	/// True when the last hit passed through because it matched the shield frequency.
	/// </summary>
	public bool foundShieldFreq = false;
	
	public ctgShieldSegment[] GetShieldSegments()
	{
		return shieldSegments;
	}
	
	public string []GetSegmentNames()
	{
		return shieldSegmentNames;
	}
	public float []GetSegmentHealth()
	{
		return shieldSegmentHealth;
	}

	public override void Initialize ()
	{

		if (componentName == string.Empty)
		{
			componentName = "Shield";
		}
		
		LoadBasics();
		shieldFrequency = Random.Range(0, shieldFrequencies);
		
		termRange = string.Empty;
		termStrength = "absorb";
		termCoolDown = "recharge";
		
		SetupSegments();
		SetHealth();
		initialized = true;
	}
	
	/// <summary>
	/// Display names come from child object names: "Shield-" is removed, only text after the last
	/// dash is kept when that dash is not first, and Left/Right become Port/Starboard. For example
	/// "Shield-Front-Left" becomes "Front-Left", then "Left", then "Port".
	/// </summary>
	void SetupSegments()
	{
		shieldSegments = GetComponentsInChildren<ctgShieldSegment>();
		shieldSegmentNames = new string[shieldSegments.Length];
		shieldSegmentHealth = new float[shieldSegments.Length];
		for (int i=0;i<shieldSegments.Length;i++)
		{
			shieldSegments[i].Initialize(this, i, shieldSegmentHealth);
			string s = shieldSegments[i].transform.name.Replace("Shield-", string.Empty);
			int j = s.LastIndexOf("-");
			if (j > 0)
			{
				s = s.Substring(j + 1);
			}
			s = s.Replace("Left", "Port");
			s = s.Replace("Right", "Starboard");
			shieldSegmentNames[i] = s;
		}
	}
	
	public void SetHealth()
	{
		if (shieldSegments == null)
		{
			SetupSegments();
		}
		if (shieldSegments == null)
		{
			return;
		}
		for (int i=0;i<shieldSegments.Length;i++)
		{
			shieldSegmentHealth[i] = shieldMax;
		}
	}
	
	/// <summary>
	/// Reads the format SegmentHealthString writes: value 0 is the focus index and value i+1 goes
	/// to segment i. For "1,20,5.5", focus is 1, segment 0 gets 20 and segment 1 gets 5.5.
	/// </summary>
	public void UpdateFromHealthString(string s)
	{
		string []s2 = s.Split(',');
		if (s2 == null)
		{
			return;
		}
		if (s2.Length <= 0)
		{
			return;
		}
		
		shieldFocus = ctgGlobalVariables.CheckInt(s2[0].Trim());
		for (int i=1;i<s2.Length;i++)
		{
			float f = ctgGlobalVariables.CheckFloat(s2[i].Trim(), System.Globalization.CultureInfo.InvariantCulture);
			shieldSegmentHealth[i-1] = f;
		}
	}

	public string SegmentHealthString()
	{
		string s;
		s = shieldFocus.ToString();
		if (shieldSegmentHealth == null)
		{
			return s;
		}
		if (shieldSegmentHealth.Length <= 0)
		{
			return s;
		}
		for (int i=0;i<shieldSegmentHealth.Length;i++)
		{
			// s always starts with the focus value here, so a comma goes before every health
			// value.
			if (s != string.Empty)
			{
				s += ",";
			}
			s += shieldSegmentHealth[i].ToString(System.Globalization.CultureInfo.InvariantCulture);
		}
		return s;
	}
	
	/// <summary>
	/// Runs once and makes physics ignore collisions between each segment collider and the first
	/// MeshCollider under each object tagged Asteroid. If an exception stops the scan, the flag is
	/// still set.
	/// </summary>
	void IgnoreAsteroids()
	{
		if (hasIgnoredAsteroids)
		{
			return;
		}
		
		try // prevent crash if asteroid gets deleted
		{
			GameObject[] g = GameObject.FindGameObjectsWithTag("Asteroid");
			if (g != null)
			{
				for (int i=0;i<g.Length;i++)
				{	
					GameObject go = g[i];
					if (go == null)
					{
						continue;
					}
					MeshCollider mc = go.GetComponentInChildren<MeshCollider>();
					if (mc == null)
					{
						continue;
					}
					for (int j=0;j<shieldSegments.Length;j++)
					{
						shieldSegments[j].IgnoreCollider(mc);
					}
				}
			}
		}
		catch
		{
		}

		hasIgnoredAsteroids = true;
	}

	public override void HandleUpdate ()
	{
		base.HandleUpdate();
		// The countdown drops by deltaTime times freqChangeMultiplier, and the new frequency
		// applies once it reaches zero. Without a delay, the switch happens on the next update
		// unless an earlier countdown is still running.
		if (nextShieldFrequency >= 0)
		{
			timeToChangeFrequencyLeft = Mathf.Clamp(timeToChangeFrequencyLeft - Time.deltaTime * freqChangeMultiplier, 0f, timeToChangeFrequency);
			if (timeToChangeFrequencyLeft <= 0f)
			{
				shieldFrequency = nextShieldFrequency;
				nextShieldFrequency = -1;
			}
		}
		for (int i=0;i<shieldSegments.Length;i++)
		{
			shieldSegments[i].HandleUpdate();
		}
		RechargeShields();
	}
	
	/// <summary>
	/// Draws random frequencies until one differs from the current one. It sends that value through
	/// the parent interface, with "f" for delayed or "n" for immediate, instead of setting it here.
	/// </summary>
	public void ModulateShield(bool useDelay)
	{
		int nf = shieldFrequency;
		int cf = Random.Range(0, shieldFrequencies);
		while (cf == nf)
		{
			cf = Random.Range(0, shieldFrequencies);
		}
		string s = "f";
		if (!useDelay)
		{
			s = "n";
		}
		
		parentInterface.SendData("s", s, componentName, (float)cf);
	}
	
	public void SetFocus(int f)
	{
		shieldFocus = f;
		// Shows the focused segment for a tenth of its display time, e.g. 0.2 s with the default 2
		// s.
		ctgShieldSegment css = shieldSegments[f];
		css.timeToDisplayShieldsLeft = css.timeToDisplayShields * 0.1f;
	}

	public void SetNextFrequency(int f, bool useDelay)
	{
		foundShieldFreq = false;
		nextShieldFrequency = f;
		if (useDelay)
		{
			timeToChangeFrequencyLeft = timeToChangeFrequency;
		}
	}
	
	/// <summary>
	/// The doubling for the focused segment and the doubling for a deactivated shield do not stack.
	/// With every multiplier at 1, a focused segment gains 0.2 per second.
	/// </summary>
	public float CalculatedRechargePerSecond(int segmentNumber)
	{
		float hf = 1f;
		if (!activated)
		{
			hf = 2f;
		}
		if (segmentNumber == shieldFocus)
		{
			hf = 2f;
		}
		return Effeciency() * rechargePerSecond * hf * engBoostCoolDown * exBoostCoolDown * configCoolDown;
	}
	
	public float CalculatedAbsorb(int segmentNumber)
	{
		float af = 1f;
		if (segmentNumber == shieldFocus)
		{
			af = 2f;
		}
		return Effeciency() * absorbFactor * af * engBoostStrength * exBoostStrength * configStrength;
	}
	
	public static string ShieldFrequency(int f)
	{
		// Frequencies map to letters by character code: 0 gives "A" and 4 gives "E".
		return string.Empty + System.Convert.ToChar(f + 65);
	}
	
	/// <summary>
	/// Splits |amount| evenly over the segments. A negative amount drains non-empty segments and
	/// returns the positive total removed. A positive amount fills segments below max and returns
	/// the total added as a negative. Because of clamping, the result can be smaller than |amount|.
	/// Example: with health 20, 1 and 0, shieldMax 20 and amount -6, each segment loses up to 2, so
	/// 2+1 is removed and 3 is returned.
	/// </summary>
	public float ShieldTransferSplit(float amount)
	{
		if (shieldSegments == null)
		{
			return 0f;
		}
		int l = shieldSegments.Length;
		if (l <= 0)
		{
			return 0f;
		}
		float af = Mathf.Abs(amount);
		float fs = af / l;
		float moved = 0f;
	
		if (amount < 0f)
		{
			for (int i=0;i<l;i++)
			{
				float s = shieldSegmentHealth[i];
				if (s <= 0f)
				{
					continue;
				}
				s = Mathf.Clamp(s - fs, 0f, shieldMax);
				moved += shieldSegmentHealth[i] - s;
				shieldSegmentHealth[i] = s;
			}
			return moved;
		}
	
		if (amount > 0f)
		{
			for (int i=0;i<l;i++)
			{
				float s = shieldSegmentHealth[i];
				if (s >= shieldMax)
				{
					continue;
				}
				s = Mathf.Clamp(s + fs, 0f, shieldMax);
				moved += s - shieldSegmentHealth[i];
				shieldSegmentHealth[i] = s;
			}
			return -moved;
		}
		
		return 0f;
	}
	
	public float ShieldTransfer(float amount)
	{
		return ShieldTransferSplit(amount);
	}
	
	/// <summary>
	/// Compares against object names, not display names. When nothing matches, it returns 0 and
	/// leaves segmentName empty.
	/// </summary>
	public int SegmentByName(string s, out string segmentName)	
	{
		segmentName = string.Empty;
		for (int i=0;i<shieldSegments.Length;i++)
		{
			if (s == shieldSegments[i].name)
			{
				segmentName = shieldSegmentNames[i];
				return i;
			}
		}
		return 0;
	}

	public float AbsorbDamage(int segmentNumber, float damage, int freq)
	{
		if (float.IsNaN(damage))
		{
			Debug.LogError("Damage IsNaN");
			return 0f;
		}
		
		if (damage == 0f)
		{
			return damage;
		}
		
		if (!activated)
		{
			return damage;
		}
		
		if (shieldSegmentHealth[segmentNumber] <= 0f)
		{
			return damage;
		}
	
		// A hit on the shield's own frequency passes through whole. A negative freq never matches.
		if (freq >= 0 && freq == shieldFrequency)
		{
			foundShieldFreq = true;
			return damage;
		}
		foundShieldFreq = false;
		
		float strength = CalculatedAbsorb(segmentNumber);
		if (strength <= 0f)
		{
			return damage;
		}
		
		// Every absorbed hit restarts the recharge delay.
		rechargeTimeWhenHitLeft = rechargeTimeWhenHit;
		ctgShieldSegment css = shieldSegments[segmentNumber];
		float oldHealth = shieldSegmentHealth[segmentNumber];
		// Above health 1 the segment is shown, and the sound plays only when the segment was not
		// already showing.
		if (oldHealth > 1f)
		{
			if (css.timeToDisplayShieldsLeft <= 0f)
			{
				PlayActivateSound();
			}
			css.timeToDisplayShieldsLeft = css.timeToDisplayShields;
		}

		// Health falls by damage / strength, and the damage beyond oldHealth × strength passes
		// through. Example: health 5, strength 2, damage 14 leaves health 0 and 4 passes through.
		// With damage 8, health is 1 and 0 passes through.
		shieldSegmentHealth[segmentNumber] = Mathf.Clamp(shieldSegmentHealth[segmentNumber] - damage * (1f / strength), 0f, shieldMax);
	
		if (oldHealth * strength > damage)
		{
			return 0f;
		}
	
		return damage - oldHealth * strength;
	}
	
	
	/// <summary>
	/// Higher efficiency and cooldown multipliers shorten the post-hit delay. Only once the delay
	/// reaches zero does each segment regain health at its own rate, clamped to shieldMax.
	/// </summary>
	void RechargeShields()
	{
		float hf = Effeciency();
		rechargeTimeWhenHitLeft = Mathf.Clamp(rechargeTimeWhenHitLeft - Time.deltaTime * hf * engBoostCoolDown * exBoostCoolDown * configCoolDown, 0f, rechargeTimeWhenHit);
		if (rechargeTimeWhenHitLeft > 0f)
		{
			return;
		}

		for (int i=0;i<shieldSegments.Length;i++)
		{
			shieldSegmentHealth[i] = Mathf.Clamp(shieldSegmentHealth[i] + Time.deltaTime * CalculatedRechargePerSecond(i), 0f, shieldMax);
		}
	}
}

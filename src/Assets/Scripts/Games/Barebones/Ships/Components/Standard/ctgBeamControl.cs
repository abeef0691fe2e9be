/*
 * Draws a beam with the LineRenderer on the same object. Callers set its ends with UpdateStartPos
 * and UpdateEndPos, Fire shows it at full beamColor, and Update fades its alpha to zero over
 * effectTime and then hides it through Stop.
 */
using UnityEngine;

// A beam weapon's ray: the LineRenderer beside it, drawn from the mount to where the beam ends
// and fading out over the weapon's effect time.
public class ctgBeamControl : MonoBehaviour {
	public Color beamColor = Color.white;

	private LineRenderer lineRenderer;
	private Vector3 startPos;
	private Vector3 endPos;
	private float effectTime = 1f;
	private float effectTimeLeft;

	void Awake() {
		LineRenderer lr = Line();
		if (lr != null) {
			lr.enabled = false;
		}
	}

	LineRenderer Line() {
		if (lineRenderer == null) {
			lineRenderer = GetComponent<LineRenderer>();
		}
		return lineRenderer;
	}

	public void UpdateStartPos(Vector3 pos, float effectTime) {
		startPos = pos;
		// Only a positive time replaces the stored one, so effectTime stays above zero and the
		// division in Update never divides by zero.
		if (effectTime > 0f) {
			this.effectTime = effectTime;
		}
		LineRenderer lr = Line();
		if (lr != null) {
			lr.SetPosition(0, pos);
		}
	}

	public void UpdateEndPos(Vector3 pos) {
		endPos = pos;
		LineRenderer lr = Line();
		if (lr != null) {
			lr.SetPosition(1, pos);
		}
	}

	public void Fire() {
		effectTimeLeft = effectTime;
		LineRenderer lr = Line();
		if (lr == null) {
			return;
		}
		lr.SetPosition(0, startPos);
		lr.SetPosition(1, endPos);
		lr.SetColors(beamColor, beamColor);
		lr.enabled = true;
	}

	public void Stop() {
		effectTimeLeft = 0f;
		LineRenderer lr = Line();
		if (lr != null) {
			lr.enabled = false;
		}
	}

	void Update() {
		if (effectTimeLeft <= 0f) {
			return;
		}
		effectTimeLeft = Mathf.Clamp(effectTimeLeft - Time.deltaTime, 0f, effectTime);
		LineRenderer lr = Line();
		if (lr != null) {
			Color c = beamColor;
			// The alpha follows the share of time left. With effectTime 2 and 0.5 s gone, 1.5 / 2
			// keeps 75% of beamColor's alpha.
			c.a = beamColor.a * (effectTimeLeft / effectTime);
			lr.SetColors(c, c);
		}
		if (effectTimeLeft <= 0f) {
			Stop();
		}
	}
}

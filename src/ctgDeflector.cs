/*
 * Drives a shield-like effect whose first child holds a mesh and a collider. Both stay disabled
 * until EffectOn and are disabled again by EffectOff. While the effect runs, the child spins and
 * is scaled to the component's range, enlarged 1.5 times when the engineering range boost is above
 * 1.
 */
using UnityEngine;

public class ctgDeflector : ctgShipComponent {
	
	private MeshRenderer mr;
	private Transform child;
	private Collider childCollider;
	public float collisionFudge = 0.25f;
	public override void Initialize() {
		
		LoadBasics();
		
		// The first child must carry both the collider and the MeshRenderer.
		child = transform.Children()[0];
		childCollider = child.collider;
		mr = child.GetComponent<MeshRenderer>();
		childCollider.enabled = false;
		mr.enabled = false;
		
		termRange = "size";
		termStrength = string.Empty;
		initialized = true;
	}
	
	public override void HandleUpdate() {
		base.HandleUpdate();
		
		if (effectTimeLeft > 0) {
			
			float rangeBoost = 1.0f;
			// The boost is a flat 1.5, not proportional. For example, range 4 with engBoostRange
			// 1.2 gives scale 6.
			if (engBoostRange > 1.0f) {
				rangeBoost = 1.5f;
			}
			
			try {
				// Spins at -270 degrees per second around Y, which is three quarters of a turn
				// each second.
				child.Rotate(0,-270*Time.deltaTime,0);
			}
			catch (System.Exception ex) {
			}
			
			try {
				child.localScale = new Vector3(range*rangeBoost,range*rangeBoost,range*rangeBoost);
			}
			catch (System.Exception ex) {
			}
		}
	}
	
	public override void EffectOn() {
		base.EffectOn();
		// Sets the unboosted scale. HandleUpdate applies the boost from the next frame on.
		child.localScale = new Vector3(range,range,range);
		mr.enabled = true;
		childCollider.enabled = true;
	}
	
	public override void EffectOff() {
		base.EffectOff();
		mr.enabled = false;
		childCollider.enabled = false;
	}
}

/*
 * When another collider enters its trigger, or it collides with something, it looks for a
 * ctgInterface on the other collider's rigidbody object. If that interface reports it controls the
 * object, it sends it "a|i". Trigger colliders, colliders named "Proximity…" and colliders without
 * a rigidbody are ignored.
 */
using System;
using UnityEngine;

public class ctgInstantDeathTouch : MonoBehaviour {

	void OnTriggerEnter(Collider other) {
		
		KillByCollider(other);
		
	}
	
	void OnCollisionEnter(Collision collision) {
		
		ContactPoint contact = collision.contacts[0];
		
		Collider theirCollider = contact.otherCollider;
		Collider myCollider = contact.thisCollider;
		
		// Overwrites both values assigned just above, taking them from the first contact only.
		OutColliders(contact, out myCollider, out theirCollider);
		
		KillByCollider(theirCollider);
	}
	
	/// <summary>
	/// Kills the by collider.
	/// </summary>
	/// <param name="theirCollider">Their collider.</param>
	private void KillByCollider(Collider theirCollider) {
		
		if (theirCollider.attachedRigidbody == null) {
			return;
		}

        if (theirCollider.name.StartsWith("Proximity"))
        {
            return;
        }

		if (theirCollider.isTrigger) {
			return;
		}
		
		ctgInterface theirInterface = theirCollider.attachedRigidbody.gameObject.GetComponent<ctgInterface>();
		if (theirInterface == null) {
			return;
		}
		
		
		// The log line is written even when the message is not sent because this side does not
		// control the object.
		ctgServer.Logger.Log(GetType().ToString(), name + " killed " + theirInterface.GetObjectName());
		
		if (theirInterface.IControlThis()) {
			theirInterface.SendData("a|i");
		}
		
	}
	
	/// <summary>
	/// Outs the colliders.
	/// </summary>
	/// <param name="cp">Cp.</param>
	/// <param name="myCollider">My collider.</param>
	/// <param name="theirCollider">Their collider.</param>
	private void OutColliders(ContactPoint cp, out Collider myCollider, out Collider theirCollider) {
		
		myCollider = cp.thisCollider;
		theirCollider = cp.otherCollider;
		// Unity may report the contact from either side, so the two colliders are swapped when
		// thisCollider does not share this object's root, and theirCollider always ends up as the
		// other party.
		if (myCollider.transform.root != transform.root) {
			myCollider = cp.otherCollider;
			theirCollider = cp.thisCollider;
		}
		
	}
}

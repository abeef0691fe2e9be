/*
 * Spawns a spherical trigger that pulls nearby rigidbodies toward its centre for a limited time.
 * Setup must be called after spawning: it binds the owning ctgInterface, scales the sphere to half
 * of distance, gives the renderer its own material and works out how fast the tint should fade.
 * Each Update shrinks the sphere, fades the tint alpha and counts down timeToLive, then destroys
 * the object. Trigger enter and stay events go through HandleTrigger, which accepts only colliders
 * named "CenterTrigger". It pushes projectiles in a random direction and pulls other objects that
 * are in range, are not the owner, and report that this side controls them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ctgGravityWell : MonoBehaviour {

	private Material mat;
	private MeshRenderer mr;

	public float distance = 3000f;
	public bool debug = false;
	public float stepPerSecond = 1f;

	private Transform parentTransform;
	private ctgInterface parentInterface;
	private string parentTag = string.Empty;
	private string parentObjectID = string.Empty;
	private string parentObjectName = string.Empty;
	private string createdByObjectName = string.Empty;
	private int faction = 0;

	public float timeToLive = 10f;
	private float alphaStep = 1f;
	public float force = 1000f;
	
	private Dictionary<string, ctgStats> objectList = new Dictionary<string, ctgStats>();
	
	// Use this for initialization
	public void Setup (ctgInterface parentInterface) {
		try {

            this.parentInterface = parentInterface;

            if (parentInterface == null)
            {
                return;
            }

			faction = parentInterface.currentFaction;
			
			if (parentInterface == null) {
				return;
			}
			parentTransform = parentInterface.transform;
			
			parentObjectName = parentInterface.GetObjectName();
			createdByObjectName = parentInterface.createdByTeam;
			parentTag = parentInterface.GetTag();
			parentObjectID = parentInterface.ObjectID();
				
			// With the default distance of 3000, the scale starts at 1500 on every axis, and
			// Update shrinks it from there.
			transform.localScale = new Vector3(distance / 2f, distance / 2f, distance / 2f);
		} catch {
			Destroy(gameObject);
		}
		
		mr = GetComponent<MeshRenderer>();
		// Gives this renderer its own copy of the material, so the tint changes below affect only
		// this well.
		mat = new Material(mr.material);
		mr.material = mat;
		
		// Spreads the starting alpha evenly over the lifetime: an alpha of 0.5 with timeToLive 10
		// fades by 0.05 per second and reaches 0 as the timer runs out.
		alphaStep = mat.GetColor("_TintColor").a / timeToLive;
		
		SphereCollider sc = GetComponent<SphereCollider>();
		
		if (sc != null) {
			sc.enabled = true;
			sc.isTrigger = true;
		}

        if (objectList == null) {
            objectList = new Dictionary<string, ctgStats>();
        }
    }

    public void SetSplashColor(Color c)
    {
        mat.SetColor("_TintColor", c);
    }

	// Update is called once per frame
	void Update () {
		
		// Once the timer has run out, no further scaling or fading is done.
		if (timeToLive <= 0f) {
			return;
		}

		float lscale = transform.localScale.x;
		lscale -= stepPerSecond * Time.deltaTime;
		// When the sphere shrinks to 10 or below it jumps back to distance/2, so the shrinking
		// repeats as a pulse; at 1 unit per second from 1500 that takes 1490 seconds.
		if (lscale <= 10f) {
			lscale = distance / 2;
		}
		transform.localScale = new Vector3(lscale, lscale, lscale);
		
		if (mat != null) {
			Color matColor = mat.GetColor("_TintColor");
			matColor.a -= alphaStep * Time.deltaTime;
			mat.SetColor("_TintColor", matColor);
		}
		
		timeToLive -= Time.deltaTime;
		
		if (timeToLive <= 0f) {
			UnityEngine.Object.Destroy(gameObject);
		}
		
	}
	
	void OnTriggerStay(Collider theirCollider) {
        HandleTrigger(theirCollider);
	}
	
	void OnTriggerEnter(Collider theirCollider) {
        HandleTrigger(theirCollider);
	}

    private void HandleTrigger(Collider theirCollider)
    {

        // Colliders whose names start with "Proximity" are ignored before the name check, so only
        // an object's "CenterTrigger" collider is ever handled.
        if (theirCollider.name.StartsWith("Proximity"))
        {
            return;
        }

		if (theirCollider.name != "CenterTrigger") {
			return;
		}
		
		Rigidbody theirRigidBody = theirCollider.attachedRigidbody;
		if (theirRigidBody != null) {
			if (debug) {
				if (theirRigidBody.tag == "Projectile")
                {
                    ctgServer.Logger.Log(GetType().ToString(), theirRigidBody.tag);
                }
			}
			
			ctgProjectile proj = theirRigidBody.GetComponent<ctgProjectile>();
			
			// Projectiles get the force straight away and skip the stats, distance and ownership
			// checks below.
			if (proj != null) {
				AddForce(theirRigidBody, 1f);
				return;
			}
		}
		
		ctgStats theirStats = ctgStats.GetObjectStats(theirCollider.gameObject);
		if (theirStats != null) {
			// An object whose stats name is already a key in objectList is skipped.
			if (objectList.ContainsKey(theirStats.objectName)) {
				return;
			}
			
			if (debug) {
				ctgServer.Logger.Log(GetType().ToString(), "Trigger: " + theirStats.objectName);
			}
		}
		
		if (distance == 0) {
			return;
		}
		
		ctgInterface theirInterface = ctgInterface.GetObjectInterface(theirCollider.gameObject);
		if (theirInterface != null) {
			// The owner is never pulled by its own well.
			if (theirInterface == parentInterface) {
				return;
			}

            // Measures to the nearest point of the other collider's bounds, so a large object
            // counts as in range once its edge is within distance.
            Vector3 closestPoint = theirCollider.ClosestPointOnBounds(transform.position);
            float distToGravWell = Vector3.Distance(transform.position, closestPoint);

			if (distToGravWell > this.distance) {
				return;
			}
			
			if (distToGravWell < 0) {
				distToGravWell = 0;
			}
			
			// Force is applied only when the interface reports it controls the object and a
			// rigidbody is attached.
			if (theirInterface.IControlThis() && theirRigidBody != null) {
				AddForce(theirRigidBody, 1);
			}
		}
	}

	/// <summary>
	/// Adds the force.
	/// </summary>
	/// <param name="theirRigidBody">Their rigid body.</param>
	/// <param name="fudge">Fudge.</param>
	private void AddForce(Rigidbody theirRigidBody, float fudge) {
		
		Vector3 theirPos = theirRigidBody.transform.position;
		Vector3 kPos = transform.position;
		
		// The offset points from the well to the target; negating it in AddForce pulls the target
		// inward. For example, a target at (10,0,0) and a well at the origin give val (1,0,0) and
		// a force of (-1000,0,0).
		Vector3 val = theirPos - kPos;
		
		val.Normalize();
		
		float modForce =  force * fudge;
		
		if (theirRigidBody.tag == "Projectile") {
			// Projectiles get a random unit direction instead, so they are knocked off course
			// rather than drawn in.
			val = UnityEngine.Random.onUnitSphere;
		}
		
		theirRigidBody.AddForce (-val*modForce);
	}

}

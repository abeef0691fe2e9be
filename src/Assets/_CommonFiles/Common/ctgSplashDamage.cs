/*
 * An expanding, fading sphere that pushes and damages what it touches. SetSplashDamage must run
 * first: it copies identity, faction and owner from the parent interface, sets the growth rate so
 * the scale reaches distance within timeToLive, and clones the material so the fade affects only
 * this copy. Update grows the sphere, lowers the tint alpha and destroys the object when its time
 * runs out. Each trigger enter or stay goes through HandleTrigger, which knocks projectiles aside
 * and handles each named stats object once. On the master only, it scales damage by distance and
 * calls SendDamage, unless the target is the parent, a teammate or the creator, or pushForce is
 * set.
 */
using UnityEngine;
using System.Collections.Generic;

public class ctgSplashDamage : MonoBehaviour {
	private Material mat;
	private MeshRenderer mr;

	private float damage = 1f;		//the amount of damage to pass on
	private float distance = 1f;		//the distance of damage
	private float stepPerSecond = 1f;
	public float tumble = 0;		//how much rotational force to add
	private string parentTag = string.Empty;
	private string parentObjectID = string.Empty;
	private string parentObjectName = string.Empty;
	private string createdByObjectName = string.Empty;
	/// <summary>
	/// Nothing here sets this, so every splash lasts one second.
	/// </summary>
	private float timeToLive= 1f;	//lifetime of the effect in seconds
	private float alphaStep = 1f;
	private Transform parentTransform;
	private ctgInterface parentInterface;
	private int faction;
	/// <summary>
	/// Keyed by stats objectName, so each named object is damaged at most once per splash.
	/// </summary>
	private Dictionary<string,ctgStats> objectList = new Dictionary<string, ctgStats>();
	public bool debugSplash = false;
	/// <summary>
	/// When set, the splash follows its parent, scales its push by damage, and never deals damage.
	/// </summary>
	public bool pushForce = false;
	public float force = 1000f;
	
	
	public void SetSplashDamage(ctgInterface parentInterface, float distance, float damage) {
		this.parentInterface = parentInterface;
		faction = parentInterface.currentFaction;
		parentTransform = parentInterface.transform;
		parentObjectName = parentInterface.GetObjectName();
		createdByObjectName = parentInterface.createdByTeam;
		parentTag = parentInterface.GetTag();
		parentObjectID = parentInterface.ObjectID();
		this.distance = distance;
		this.damage = damage;
		transform.localScale = new Vector3 (1f,1f,1f);
		// With distance 10 and timeToLive 1, the scale grows by 10 per second.
		stepPerSecond = (distance / timeToLive);
		mr = GetComponent<MeshRenderer>();
		// Copying the material keeps the alpha fade from changing the shared material used by
		// other renderers.
		mat = new Material(mr.material);
		mr.material = mat;
		// The alpha drops to zero just as the lifetime ends: a starting alpha of 0.5 drops by 0.5
		// per second.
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
	/// <summary>
	/// Needs mat, so SetSplashDamage must have been called first.
	/// </summary>
	public void SetSplashColor(Color c){
		mat.SetColor ("_TintColor", c);
	}

	void Update() {
		if (timeToLive <= 0) {
			return;
		}
		// With zero damage, Update returns before the countdown, so the sphere neither grows nor
		// expires.
		if (damage == 0) {
			return;
		}
		// if splash has a parent, track the parent
		if (pushForce && parentTransform!= null) {
			transform.position = parentTransform.position;
		}

		// If mat is still null, the exception is swallowed and only the countdown below continues.
		try {
			float currScale = transform.localScale.x;
			currScale += (stepPerSecond * Time.deltaTime);
			transform.localScale = new Vector3(currScale,currScale,currScale);
			Color c = mat.GetColor("_TintColor");
			c.a = c.a - (alphaStep * Time.deltaTime); 
			mat.SetColor("_TintColor",c);
		} catch {
			
		}
		timeToLive -= Time.deltaTime;
		if (timeToLive <= 0) {
			Destroy(gameObject);
		}
		
	}
	void OnTriggerStay(Collider theirCollider) {
		HandleTrigger(theirCollider);
	}   
	void OnTriggerEnter(Collider theirCollider) {
		HandleTrigger(theirCollider);
	}   
	void HandleTrigger(Collider theirCollider){
		// Colliders whose names start with "Proximity" never trigger the splash.
		if (theirCollider.name.StartsWith("Proximity")){
			return;
		}
		Rigidbody theirRigidBody = theirCollider.attachedRigidbody;
		if (theirRigidBody != null) {
			if (debugSplash && theirRigidBody.tag == "Projectile") {
				ctgServer.Logger.Log (GetType().ToString(), theirRigidBody.tag); 
			}
			ctgProjectile proj = theirRigidBody.GetComponent<ctgProjectile>();
			// Projectiles are only knocked aside and never go through the damage path.
			if (proj != null) {
				AddForce(theirRigidBody,1f);
				return;
			}
		}
		ctgStats stats = ctgStats.GetObjectStats(theirCollider.gameObject);
		if (stats != null) {
			// Objects already handled are skipped, while objects without stats can be handled
			// again on every stay frame.
			if (objectList.ContainsKey (stats.objectName) ) {
				return;
			}
			if (debugSplash) {
				ctgServer.Logger.Log (GetType().ToString(), "Splash: " + stats.objectName); 
			}
			objectList.Add (stats.objectName,stats);
		}

		if (distance == 0) {
			return;
		}
		if (damage == 0) {
			return;
		}
		ctgInterface theirInterface = ctgInterface.GetObjectInterface(theirCollider.gameObject);
		if (theirInterface != null) {
			// if this is the same, then don't make it hurt yourself...
			if (theirInterface == parentInterface){
				return;
			}

			// Measures from the splash center to the nearest point of the target's bounds, so a
			// center inside those bounds gives zero.
			Vector3 closestInterior = theirCollider.ClosestPointOnBounds(transform.position);
			float distanceToTrigger = Vector3.Distance(transform.position, closestInterior);
			if ( distanceToTrigger > distance) {
				return;
			}
			if (distanceToTrigger < 0) {
				distanceToTrigger = 0;
			}

			// Each client pushes only objects it controls, before the master-only check, so
			// physics applies on the owner's side.
			if (theirInterface.IControlThis()) {
				if (theirRigidBody != null) {
					AddForce(theirRigidBody,1f);			
				}
			}

			// Only the master calculates and sends damage.
			if (!ctgNetworkController.IsMaster()) {
				return;
			}
			
			// Damage falls off linearly: with distance 10, a target 4 away gets ratio 0.6, so 50
			// damage becomes 30.
			float ratio = ((distance - distanceToTrigger) / distance);
			if (ratio <= 0) {
				return;
			}
			float finalDamage = (damage* ratio);
			if (pushForce) {
				return;
			}
			
			
			// A negative faction turns off the teammate check.
			if (faction >= 0) {
				if (theirInterface.currentFaction == faction) {	//this is our teammate... don't hurt them
					if (debugSplash) {
						ctgServer.Logger.Log (GetType().ToString(), "Not hurting my own teammate: " + theirInterface.GetObjectName()); 
					}
					return;
				}
			}
			if (parentObjectName != string.Empty) {
				if (theirInterface.GetObjectName() == parentObjectName) {	//this is our own object,
					if (debugSplash) {
						ctgServer.Logger.Log (GetType().ToString(), "Not hurting my own self." + theirInterface.GetObjectName()); 
					}
					return;
				}
			}
			if (createdByObjectName != string.Empty) {
				if (theirInterface.GetObjectName() == createdByObjectName) {	//this is our own owner,
					if (debugSplash) {
						ctgServer.Logger.Log (GetType().ToString(), "Not hurting my own creator." + theirInterface.GetObjectName()); 
					}
					return;
				}
			}
			SendDamage(theirCollider, finalDamage);	

			return;
		}
	}

	/// <summary>
	/// Applies an impulse pointing from the splash center to the body; projectiles get a random
	/// direction instead. With pushForce set, the force is also scaled by damage: force 1000 and
	/// damage 2 give 2000.
	/// </summary>
	private void AddForce(Rigidbody theirRigidBody, float fudge){
		Vector3 targ = theirRigidBody.transform.position;
		Vector3 orig = transform.position;
		Vector3 toTarget = targ - orig;
		toTarget.Normalize ();
		float actualForce = force * fudge;
		if (pushForce) {
			actualForce = actualForce*damage;
		}
		if (theirRigidBody.tag == "Projectile") {
			toTarget = UnityEngine.Random.onUnitSphere;
		}
		theirRigidBody.AddForce(( toTarget*actualForce),ForceMode.Impulse);	
		if (tumble > 0) {
			Vector3 rand = UnityEngine.Random.onUnitSphere * tumble;
			theirRigidBody.AddTorque(rand,ForceMode.Impulse);	
		}
	}


	private void SendDamage(Collider theirCollider, float finalDamage) {
		if (debugSplash) {
			ctgServer.Logger.Log (GetType().ToString(), "Splash Damage - " + theirCollider.name); 
		}
		
		// Damage to a collider carrying a shield is addressed to "shield-" plus its component
		// name; otherwise it is addressed to the collider's name.
		ctgShield shield = theirCollider.GetComponent<ctgShield>();
		string target = theirCollider.name;
		
		if (shield != null) {
			target = "shield-" + shield.componentName;
		}
		GameObject theirObject = theirCollider.gameObject;
		if (theirObject != null) {
			if (debugSplash) {
				ctgServer.Logger.Log (GetType().ToString(), "Sending splash push"); 
			}
			ctgInterface theirInterface = ctgInterface.GetObjectInterface(theirObject);
			Rigidbody theirRB= theirCollider.attachedRigidbody;
			ctgProjectile proj = theirRB != null ? theirRB.GetComponent<ctgProjectile>() : null;
			if (theirInterface != null || proj != null) {
				// Extra knockback uses the full damage rather than the falloff value, and bodies
				// tagged Station or Asteroid are never pushed.
				if (theirRB != null && theirRB.tag != "Station" && theirRB.tag != "Asteroid") {
					Vector3 theirVector = theirRB.transform.position - transform.position;
					theirVector.Normalize();
					theirRB.AddForce(theirVector * (damage * 300f),ForceMode.Impulse);
				}

			}
			
			if (theirInterface != null) {
				if (debugSplash) {
					ctgServer.Logger.Log (GetType().ToString(), "Sending splash damage"); 
				}
				if (finalDamage > 0 && !pushForce) {
					// Repeats the self check, and also spares objects whose createdByTeam equals
					// the parent's name, meaning objects the parent created.
					if (parentObjectName != string.Empty && theirInterface.GetObjectName() != string.Empty) {
						if (parentObjectName == theirInterface.GetObjectName()) {	//this is our own object,
							return;
						}
						if (parentObjectName == theirInterface.createdByTeam && theirInterface.createdByTeam != string.Empty) {	//this is our own object,
							return;
						}
					}
					// Sends the damage with the parent's ID and tag attached, so the receiver can
					// tell who caused it.
					theirInterface.RemoteSendData(parentObjectID,"d","s",target ,finalDamage, parentTag);
				}
			}
		}
	}

}

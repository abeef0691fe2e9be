/*
 * Drives a fired projectile from launch to removal. SetLauncher computes damage and homing time,
 * and SetupParent stops collisions with the shooter's own colliders. Fire then chooses a target,
 * arms the projectile and pushes it forward. Each physics step raycasts the path moved since the
 * previous step and snaps a fast shot onto what it would pass through, and steers toward the
 * target while the homing window lasts. A hit runs through HandleCollision, which filters out
 * non-targets, then spawns impact objects, sends damage and effects once, creates multi-effect and
 * splash objects and destroys the projectile. Running out of lifetime does the same except damage.
 */
using System.Linq;
using System.Collections.Generic;

public class ctgProjectile : UnityEngine.MonoBehaviour
{
	private ctgAudioController ctgAudio;
	public float fixedDamage; // If non zero, will override damage DPS below, this will be the damage done on a collision
	public float splashDamage; // If non zero the projectile will do splash damage on collision  
	public float splashDistance; // The distance of the splash
	public float force;
	public float lifeTimeInSeconds;
	/// <summary>
	/// Remaining lifetime. It starts at zero and Update calls Timeout at zero, so Fire must run
	/// before the first Update or the projectile is destroyed at once.
	/// </summary>
	private float timeLeft;
	public bool useHoming;
	/// <summary>
	/// The default of 5 holds only if SetLauncher is never called.
	/// </summary>
	private float damage = 5f;
	/// <summary>
	/// Homing in FixedUpdate waits while this is above zero; Update counts it down, clamped to
	/// 0..100.
	/// </summary>
	private float homingDelay;
	private float homingTime = 1.5f;
	/// <summary>
	/// SetLauncher resets this to homingTime; when Update brings it to zero, useHoming is switched
	/// off for good.
	/// </summary>
	private float homingTimeLeft = 1.5f;
	private float rotationSpeed = 100.0f;
	
	public UnityEngine.GameObject multiEffectResource;
	public float multiEffectRange = 3000f;

	/// <summary>
	/// Layer mask for the path raycast; Awake replaces this initial value.
	/// </summary>
	private int layersForRaycast = 2147483647;
	
	private string launcherTag = string.Empty;
	/// <summary>
	/// The launcher's object name marks raycast hits to skip and is the sender in damage messages.
	/// </summary>
	private string launcherObjectID = string.Empty;
	
	public UnityEngine.GameObject hitExplosion;
	public UnityEngine.AudioClip explosionSound;
	private ctgWeapon launcher;
	/// <summary>
	/// HandleCollision ignores every hit until Fire sets this.
	/// </summary>
	public bool armed = false;
	
	UnityEngine.GameObject targetObject;
	ctgInterface targetObjectInterface;
	
	bool targetHasCloak = false;
	
	public UnityEngine.GameObject createOnImpact;
	public UnityEngine.AudioClip launchSound;
	
	private ctgNetworkProperties ctgNetProp;
	
	/// <summary>
	/// EMP is the only type SendEffect acts on, HullDamage changes the damage code in SendDamage,
	/// and Hunter changes targeting and homing duration.
	/// </summary>
	public enum EffectType
	{
		None=0,
		EMP=7,	
		HullDamage=10,
		Hunter=11,
	}
	
	public ctgProjectile.EffectType effectType;
	
	ctgInterface parentInterface;
	ctgStats parentStats;
	
	public bool setcolor = false;
	
	UnityEngine.Vector3 previousPosition;
	UnityEngine.Vector3 startPos = UnityEngine.Vector3.zero;

	private UnityEngine.Rigidbody myRigidbody;

	private UnityEngine.Collider myCollider;
	
	public bool debug = false;
	
	/// <summary>
	/// Makes the cloaked-target check in Update run only once per projectile.
	/// </summary>
	bool hasIgnoredColliders = false;
	
	/// <summary>
	/// Set on the first interface damaged; later SendDamage calls return early, so one projectile
	/// reports at most one hit.
	/// </summary>
	ctgInterface lastHitObjectInterface;

	/// <summary>
	/// Timeout and HandleCollision both call DoSplashDamage; this keeps it to one splash.
	/// </summary>
	bool madeASplash = false;

	public bool debugEffect = false;
	// Use this for initialization
	void Awake()
	{
		myCollider = GetComponentInChildren<UnityEngine.Collider>();
		myRigidbody = rigidbody;
		layersForRaycast = -16777221;
		// Seeds the first FixedUpdate raycast segment with the spawn position.
		previousPosition = transform.position;
		
		startPos = transform.position;
		
		ctgNetProp = ctgNetworkProperties.GetSceneNetworkProperties();		
		ctgGlobalVariables.SloMoObject(gameObject);
	}
	
	public void SetLauncher(ctgWeapon launcher, ctgInterface iface, float dps)
	{
		this.launcher = launcher;
		
		launcherTag = iface.GetTag();
		launcherObjectID = iface.GetObjectName();
		
		// Damage is the product of dps, the three boost strengths and efficiency, e.g. dps 10,
		// engineering boost 1.5, others 1, efficiency 0.8 gives 12.
		float effic = launcher.Effeciency();
		
		//Damage is DPS times the DAMAGE of the ENGINEERING BOOST
		damage = dps * launcher.engBoostStrength * launcher.exBoostStrength * launcher.configStrength * effic;
		
		//mega damage
		if(fixedDamage < 0){
			// A negative fixedDamage zeroes damage, so SendDamage sends effects but no damage
			// message; a positive one replaces the computed value.
			damage = 0;
		}else if(fixedDamage > 0){
			damage = fixedDamage;
		}
		
		// Range boost times efficiency above 1 doubles homing, e.g. 1.5 × 0.8 = 1.2 turns 1.5 s
		// into 3 s.
		if(launcher.engBoostRange * effic > 1){
			homingTime = homingTime * 2;
		}
		
		if (effectType == EffectType.Hunter)
		{
			// Hunter projectiles home for their whole lifetime, overriding any doubling above.
			homingTime = lifeTimeInSeconds;
		}
		
		// Homing countdown restarts from the adjusted homingTime.
		homingTimeLeft = homingTime; 
		
		if (debug)
		{
			ctgServer.Logger.Log(GetType().ToString(),"Damage: " + damage);
		}
		
		if (setcolor)
		{
			// The colour comes from the lowercased name of the firing interface's object.
			string m_type = iface.name.ToLower();
			
			UnityEngine.Color my_color = ctgWeapon.GetColor(m_type);
			
			//this is set to look at all your childer and set their colors appropriately
			ctgWeapon.SetColors(gameObject, my_color);
		}
	}
	
	//Sets a refernce for this to its parent, so it can damage everyhting else *penetrate parent...
	public void SetupParent(ctgStats parentStats, ctgInterface parentInterface)
	{
		this.parentStats = parentStats;
		this.parentInterface = parentInterface;
		
		if (this.parentInterface == null)
		{
			return;
		}
				
		IgnoreColliders(parentInterface, false);
	}
	
	private void IgnoreColliders(ctgInterface iface, bool debug)
	{
		if (iface == null)
		{
			return;
		}
		
		// The collider is looked up again on each call instead of relying on the value cached in
		// Awake.
		myCollider = GetComponentInChildren<UnityEngine.Collider>();		
		UnityEngine.Collider[] shipColliders = iface.GetComponentsInChildren<UnityEngine.Collider>();
		
		foreach(UnityEngine.Collider shipCollider in shipColliders)
		{
			// Disabled ship colliders are skipped.
			if (!shipCollider.enabled)
			{
				continue;
			}
			
			if (debug)
			{
				ctgServer.Logger.Log(GetType().ToString(),"Ignoring: " + shipCollider.name);
			}
			
			// Exceptions from IgnoreCollision are swallowed so one bad collider does not stop the
			// loop.
			try
			{
				UnityEngine.Physics.IgnoreCollision(myCollider, shipCollider);
			}
			catch
			{
			}
		}
	}
	
	void FixedUpdate()
	{
		// Raycasting the distance covered since the last step catches thin colliders a fast
		// projectile could pass between steps.
		UnityEngine.Vector3 dir = transform.position - previousPosition;
		float dist = UnityEngine.Vector3.Distance(transform.position, previousPosition);

		UnityEngine.RaycastHit hit;

		if (UnityEngine.Physics.Raycast(previousPosition, dir, out hit, dist, layersForRaycast))
		{
			bool hitLauncher = false;
			
			if (hit.transform.root != null)
			{
				if (debug)
				{
					ctgServer.Logger.Log(GetType().ToString(), hit.transform.root.tag);
				}
				
				ctgStats stats = ctgStats.GetObjectStats(hit.collider.gameObject);

				if(stats != null)
				{
					// A hit on the launcher leaves the position unchanged; any other hit moves the
					// projectile back onto the hit point.
					if(stats.objectName == launcherObjectID){
						hitLauncher = true;
					}
				}
			}

			if (!hitLauncher)
			{
				transform.position = hit.point;
			}
		}
		
		// Taken after any snap, so the next segment starts from the corrected position.
		previousPosition = transform.position;
		
		if (useHoming && homingDelay <= 0)
		{
			Homing();
		}
	}
	
	public virtual void Fire(UnityEngine.GameObject targetObject)
	{
		// Hunter ignores the passed target and picks the nearest qualifying cloaked enemy from the
		// scene console list; if none is found the target is null and Homing turns homing off.
		if(effectType == EffectType.Hunter)
		{
			this.targetObject = null;
			
			ShipConsole sceneConsole = ShipConsole.GetSceneShipConsole();
			
			if(sceneConsole!=null)
			{
				this.targetObject = FindClosestCloakedTarget(sceneConsole.fullObjectList);
			}
		}else{
			this.targetObject = targetObject;
		}
		
		targetObjectInterface = ctgInterface.GetObjectInterface(this.targetObject);
		
		if (targetObjectInterface != null)
		{
			// Only cloak capability is recorded here; whether the target is cloaked is checked
			// later in Update and Homing.
			targetHasCloak = targetObjectInterface.HasCloak();
		}
		
		armed = true;
		
		// Cached for the explosion sound in HandleCollision, which needs Fire to have run first.
		ctgAudio = ctgAudioController.GetSceneAudioController();
		
		timeLeft = lifeTimeInSeconds;
		
		float forceMod = force;
		
		// A single push along forward; Homing re-applies this force after each turn.
		myRigidbody.AddForce(transform.forward * forceMod);
	}
	
	public virtual void Update()
	{
		homingDelay = UnityEngine.Mathf.Clamp(homingDelay - UnityEngine.Time.deltaTime, 0, 100);
		
		homingTimeLeft = UnityEngine.Mathf.Clamp(homingTimeLeft - UnityEngine.Time.deltaTime, 0, homingTime);
		
		if(useHoming && homingTimeLeft <= 0){
			useHoming = false;
		}
		
		timeLeft = UnityEngine.Mathf.Clamp(timeLeft - UnityEngine.Time.deltaTime, 0, lifeTimeInSeconds);
		
		// Clamping guarantees timeLeft reaches exactly zero, so this equality test triggers
		// Timeout.
		if(timeLeft == 0){
			Timeout();
		}
		
		if (targetHasCloak)
		{
			if(!hasIgnoredColliders)
			{
				// Set before the cloak test, so a target that cloaks only after the first Update
				// is never ignored.
				hasIgnoredColliders = true;
				
				if(targetObjectInterface != null)
				{
					if(targetObjectInterface.IsCloaked())
					{
						// Only a cloaked target whose cloak text starts with "Phas" has its
						// colliders ignored.
						if (targetObjectInterface.cloakText.StartsWith("Phas"))
						{
							IgnoreColliders(targetObjectInterface, true);
						}
					}
				}
			}
		}
	}
	
	public virtual void Timeout()
	{
		// Expiry runs the same impact, multi-effect and splash steps as a hit, but sends no
		// damage.
		Impact(transform.position);
		
		DoMultiEffect();
		
		DoSplashDamage();
		
		UnityEngine.Object.Destroy(gameObject);
	}
	
	private void DoMultiEffect()
	{
		if (multiEffectResource == null)
		{
			return;
		}
		
		// Spawned at the projectile's final position and rotation and given the shooter's
		// interface and multiEffectRange, 3000 by default.
		UnityEngine.GameObject mv = (UnityEngine.GameObject) UnityEngine.Object.Instantiate(multiEffectResource, transform.position, transform.rotation);
		ctgMultiEffect me = mv.GetComponent<ctgMultiEffect>();
		
		if(me == null){
			return;
		}
		
		me.attachToParent = false;
		me.SetMultiEffect(parentInterface, multiEffectRange);
	}
	
	//audit which collider is mine
	private void OutColliders(UnityEngine.ContactPoint cp, out UnityEngine.Collider myCollider, out UnityEngine.Collider theirCollider)
	{
		myCollider = cp.thisCollider;
		theirCollider = cp.otherCollider;
		
		// Swaps the pair when thisCollider belongs to another root, so the first out value is the
		// projectile's own collider.
		if (myCollider.transform.root != transform.root)
		{
			myCollider = cp.otherCollider;
			theirCollider = cp.thisCollider;
		}
	}
	
	void OnCollisionEnter( UnityEngine.Collision collision)
	{
		// Only the first contact point is used.
		UnityEngine.ContactPoint contact = collision.contacts[0];
		
		UnityEngine.Collider myCollider = contact.thisCollider;
		UnityEngine.Collider theirCollider = contact.otherCollider;

		OutColliders(contact, out myCollider, out theirCollider);

		UnityEngine.Vector3 hitPos = collision.contacts[0].point;
		HandleCollision(theirCollider, hitPos);
	}
	
	public void HandleCollision(UnityEngine.Collider theirCollider, UnityEngine.Vector3 hitPos)
	{
		if (debug)
		{
			ctgServer.Logger.Log(GetType().ToString(), theirCollider.tag);
			ctgServer.Logger.Log(GetType().ToString(), theirCollider.transform.root.name);
		}
		
		if (!armed)
		{
			return;
		}
		
		if (theirCollider.tag == "Respawn")
		{
			//we hit soething in the sandbox
			return;
		}
		
		//trigger or normal
		if (theirCollider.isTrigger)
		{
			//if it was a trigger, but not a shield?
			if (theirCollider.GetComponent<ctgShieldSegment>() == null)
			{
				// Triggers are ignored unless they carry a shield segment, so shield segments
				// still stop the shot.
				return;
			}
		}
		
		// Colliders named with a "proximity" prefix, in any case, never count as hits.
		if (theirCollider.name.ToLower().StartsWith("proximity"))
		{
			return;
		}

		ctgInterface theirInterface = ctgInterface.GetObjectInterface(theirCollider.gameObject);
		
		if (theirInterface != null)
		{
			// Hits on the firing ship are ignored; this needs parentInterface from SetupParent.
			if(theirInterface.ObjectID() == parentInterface.ObjectID())
			{
				return;
			}
			
			// A phased target lets the shot pass: the projectile is destroyed with no explosion,
			// damage or splash.
			if (theirInterface.IsPhased())
			{
				UnityEngine.Physics.IgnoreCollision(myCollider, theirCollider);
				transform.Translate(transform.forward * 100);
				rigidbody.AddForce(transform.forward * force);
				UnityEngine.Object.Destroy(gameObject);
				
				useHoming = false;
				return;
			}
		}
		
		useHoming = false;
		
		// Stops physics moving the projectile further while the impact is processed.
		myRigidbody.isKinematic = true;
		
		if (hitExplosion != null)
		{
			UnityEngine.GameObject explo = (UnityEngine.GameObject) UnityEngine.Object.Instantiate(hitExplosion, hitPos, transform.rotation);
			ctgAudio.PlaySoundEffect(explosionSound, transform);
		}
		
		Impact(hitPos);
		
		// Any error while sending damage is swallowed so the multi-effect, splash and destroy
		// still happen.
		try
		{
			SendDamage(theirCollider);
		}
		catch
		{
		}
		
		DoMultiEffect();
		
		DoSplashDamage();
		
		UnityEngine.Object.Destroy(gameObject);
	}

	private void Impact( UnityEngine.Vector3 pos)
	{
		if (createOnImpact != null)
		{
			UnityEngine.GameObject pp = (UnityEngine.GameObject) UnityEngine.Object.Instantiate(createOnImpact, pos, transform.rotation);
			
			// A gravity well created on impact is told which interface created it.
			ctgGravityWell gs = pp.GetComponent<ctgGravityWell>();
			
			if(gs != null)
			{
				gs.Setup(parentInterface);
			}
		}
	}
	
	private void SendDamage(UnityEngine.Collider theirCollider)
	{
		if (lastHitObjectInterface != null)
		{
			return;
		}
		
		// Damage is sent only where the launcher's parent interface reports IControlThis.
		if (!launcher.parentInterface.IControlThis())
		{
			return;
		}
		
		string hitObjectName = theirCollider.name;
		
		ctgShield s = theirCollider.GetComponent<ctgShield>();
		
		if (s != null)
		{
			// Shield hits are reported as "shield-" plus the shield's component name rather than
			// the collider name.
			hitObjectName = "shield-" + s.componentName;	
		}
		
		// Targets whose name starts with "Ram-" receive neither damage nor effects.
		if (hitObjectName.StartsWith("Ram-"))
		{
			return;
		}
 		
		UnityEngine.GameObject theirObject = theirCollider.gameObject;
		
		//Sends damage
		if (theirObject != null)
		{
			ctgInterface theirInterface = ctgInterface.GetObjectInterface(theirObject);

			if (theirInterface != null)
			{
				// Recorded before the damage check, so even a zero-damage projectile registers
				// only one hit.
				lastHitObjectInterface = theirInterface;
				
				if	(damage > 0)
				{
					if(debug)
					{
						UnityEngine.Debug.Log("Sending Damage: " + damage + " Collider: " + hitObjectName);
					}
					
					// "p" by default and "s" for HullDamage; the message carries launcher ID, this
					// code, target name, amount and launcher tag.
					string damageType = "p";
					
					if (effectType == EffectType.HullDamage)
					{
						damageType = "s";
					}
					
					theirInterface.RemoteSendData(launcherObjectID, "d", damageType, hitObjectName, damage, launcherTag);
				}
				
				// Effects are sent even when damage is zero.
				SendEffect(theirCollider);
			}
		}
	}

	//seeker method adjusts projectile position by turning towards and translating
	private void Homing()
	{
		if (targetObject == null)
		{
			useHoming = false;
			return;
		}
		
		if (targetHasCloak)
		{
			// Homing stops for good once the cloak-capable target is cloaked, except for Hunter
			// projectiles.
			if (effectType != EffectType.Hunter)
			{		
				if(targetObjectInterface != null)
				{
					if(targetObjectInterface.IsCloaked())
					{
						useHoming = false;
						return;
					}
				}	
			}
		}
		
		UnityEngine.Vector3 targetPos = targetObject.transform.position;
		
		float target_dist = UnityEngine.Vector3.Distance(transform.position, targetPos);
		
			TurnTowards(targetPos);
		
		if (rigidbody == null)
		{
			return;
		}
		
		//Velocity is lost in the turn so re add velocity based on the turned rotation...		
		rigidbody.velocity = UnityEngine.Vector3.zero;
		// The launch force is applied again along the new heading, so speed is kept after each
		// turn.
		float forceMod = force;
		rigidbody.AddForce(transform.forward * forceMod);
	}

	private void TurnTowards(UnityEngine.Vector3 targetPosition)
	{
		UnityEngine.Vector3 relativeOppPos = targetPosition - transform.position;
		UnityEngine.Quaternion destRot = UnityEngine.Quaternion.LookRotation(relativeOppPos);
		// Slerp clamps t to 1, so with a 0.02 s physics step t = 0.02 × 100 = 2 and the projectile
		// faces the target fully each step.
		rigidbody.rotation = UnityEngine.Quaternion.Slerp(rigidbody.rotation, destRot, UnityEngine.Time.fixedDeltaTime * rotationSpeed);
	}
	
	private void DoSplashDamage()
	{
		if (splashDamage == 0)
		{
			return;
		}
		
		// Both splashDamage and splashDistance must be nonzero for a splash.
		if (splashDistance == 0)
		{
			return;
		}
		
		if (madeASplash)
		{
			return;
		}
		
		madeASplash = true;
		
		ctgServer.Logger.Log(GetType().ToString(),"Instantiating Splash Damage");		
		
		// The splash prefab is loaded by a resource path from ctgGlobalVariables and placed at the
		// projectile.
		UnityEngine.GameObject newSplash = (UnityEngine.GameObject) UnityEngine.Object.Instantiate(UnityEngine.Resources.Load(ctgGlobalVariables.resourceEnvironmentSplashDamage), transform.position, transform.rotation);
		newSplash.transform.position = transform.position;
		newSplash.transform.rotation = transform.rotation;
		
		ctgSplashDamage splash = newSplash.GetComponent<ctgSplashDamage>();
		
		// A prefab without ctgSplashDamage is destroyed straight away.
		if(splash == null)
		{
			ctgServer.Logger.Log(GetType().ToString(),"splashDamageObject had no SplashDamage Script");
			UnityEngine.Object.Destroy(newSplash);
			return;
		}
		
		splash.SetSplashDamage(parentInterface, splashDistance, splashDamage);
		
		// Shooters whose originalResourceName starts with "Red-" get a translucent red splash with
		// alpha 0.1.
		if(parentInterface.originalResourceName.StartsWith("Red-"))
		{
			UnityEngine.Color redTransparent = new UnityEngine.Color(1f,0f,0f,0.1f);
			
			splash.SetSplashColor(redTransparent);
		}
	}
	
	private void SendEffect(UnityEngine.Collider theirCollider)
	{
		if (debugEffect)
		{
			ctgServer.Logger.Log(GetType().ToString(),"Send Effect - " + theirCollider.name);
		}
		
		ctgShield s = theirCollider.GetComponent<ctgShield>();
		
		string hitObjectName = theirCollider.name;
		
		if (s != null)
		{
			hitObjectName = "shield-" + s.componentName;	
		}
		
		bool isEnemy = false;
		bool isDAT = false;
		
		UnityEngine.GameObject theirObject = theirCollider.gameObject;
		
		if(theirObject != null)
		{
			ctgInterface theirInterface = ctgInterface.GetObjectInterface(theirObject);
			
			if(theirInterface != null)
			{
				// EffectEnemy decides whether the shooter counts as hostile to the target; EMP
				// only affects enemies.
				isEnemy = ctgGlobalVariables.EffectEnemy(parentInterface, theirInterface);

				if (theirInterface.gameObject.name.Contains("Thing-"))
				{
					isDAT = true;	
				}
				
				if (debugEffect)
				{
					ctgServer.Logger.Log(GetType().ToString(),parentInterface.GetObjectName() + "splash " + theirInterface.GetObjectName() + " - isEnemy: " + isEnemy + " - isDAT: " + isDAT);
				}
				
				if(effectType != EffectType.None)
				{
					if(effectType == EffectType.EMP)
					{
						if(isEnemy)
						{
							// EMP sends three fixed messages that differ only in the third field:
							// w, e and s.
							theirInterface.RemoteSendData("n|k|w|-1");
							theirInterface.RemoteSendData("n|k|e|-1");
							theirInterface.RemoteSendData("n|k|s|-1");
						}
					}else if(effectType == EffectType.Hunter)
					{
						
					}else if(effectType == EffectType.HullDamage)
					{
					
					}
				}				
			}
		}
	}
	
	public UnityEngine.GameObject FindClosestCloakedTarget(List<UnityEngine.GameObject> list)
	{
		if (list == null)
		{
			return null;
		}
		
	    UnityEngine.Vector3 position = transform.position;
	
		List<UnityEngine.GameObject> withCloaks = new List<UnityEngine.GameObject>();
		List<float> withCloaksDist = new List<float>();
			
	    for (int i = 0; i < list.Count; i++)
		{
			UnityEngine.GameObject item = list[i];
			
			if (item == null)
			{
				continue;
			}
			
			ctgInterface iface2 = item.GetComponent<ctgInterface>();
			
			if (iface2 == null)
			{
				continue;
			}
			
			// Only objects with an invisible cloak that are currently cloaked, not excluded by
			// IgnoreTarget and counted as enemies qualify.
			if (!iface2.HasInvisibleCloak())
			{
				continue;
			}
			
			if (!iface2.IsCloaked())
			{
				continue;
			}
			
			if (ctgAI.IgnoreTarget(ctgNetProp, null, parentInterface.gameObject, parentStats, parentInterface, string.Empty, item))
			{
				continue;
			}
			
			if (!ctgGlobalVariables.EffectEnemy(parentInterface, iface2))
			{
				continue;
			}
			
			if (debug)
			{
				UnityEngine.Debug.Log("Adding: " + iface2.GetStats().objectName + " to list.");
			}
			
			withCloaks.Add(item);
			
		    float curDistance = UnityEngine.Vector3.Distance(position, item.transform.position);
			
			// Distances are stored at the same index as their object in withCloaks.
			withCloaksDist.Add(curDistance);
	    }
		
		if (withCloaks.Count <= 0)
		{
			return null;
		}
		
		//find the closest
		UnityEngine.GameObject closest = withCloaks.ElementAt(0);
	    float distance = float.MaxValue;
		
		for(int i=0;i<withCloaksDist.Count;i++)
		{
			float curDist = withCloaksDist[i];

			// Strict less-than keeps the earliest of equal distances, e.g. distances 40, 25, 25
			// select the second object.
			if (curDist < distance)
			{
	            distance = curDist;
	            closest = withCloaks[i];
	        }
		}
		
		if (debug)
		{
			UnityEngine.Debug.Log("Chose Target: " + closest.GetComponent<ctgStats>().objectName);
		}
		
	    return closest;		
	}
}

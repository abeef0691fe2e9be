/// <summary>
/// Ship component that, when its effect turns on, spawns the push-force prefab at the current
/// mount. It sets pushForce on that prefab's ctgSplashDamage before handing over the boosted radius
/// and strength.
/// </summary>
public class ctgPushForce : ctgShipComponent
{
	private UnityEngine.MeshRenderer mr;
	private UnityEngine.Transform child;
	private UnityEngine.Collider childCollider;
	
	private UnityEngine.Material mat;
	public float collisionFudge = 2f;
	
	private float texAnimate = 1f;
	
	// Use this for initialization
	public override void Initialize()
	{
		LoadBasics();
		
		termStrength = "force";
		initialized = true;
	}
	
	// Update is called once per frame
	public override void HandleUpdate()
	{
		base.HandleUpdate();

		if(effectTimeLeft > 0){
		}
	}
	
	public override void EffectOn()
	{
		base.EffectOn();
		
		UnityEngine.GameObject mv = (UnityEngine.GameObject) UnityEngine.Object.Instantiate(UnityEngine.Resources.Load(ctgGlobalVariables.resourceEnvironmentPushForce), currentMountTransform.position, currentMountTransform.rotation);
		ctgSplashDamage sd = mv.GetComponent<ctgSplashDamage>();
		
		sd.pushForce = true;
		
		// Range and dps are each scaled by the engineering, ex and config values, e.g. range 100
		// with engineering 1.2 and the others 1 gives 120.
		sd.SetSplashDamage(parentInterface, range * engBoostRange * exBoostRange * configRange, (dps * engBoostStrength * exBoostStrength * configStrength));
	}
	
	public override void EffectOff()
	{
		base.EffectOff();
	}
}

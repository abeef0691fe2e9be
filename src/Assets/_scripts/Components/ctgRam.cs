/// <summary>
/// Ship component that shows a ram mesh and enables its collider only while the effect is on.
/// Initialize prepares the first child transform's renderer, collider and material. HandleUpdate
/// animates the texture scale and spins the child while effect time remains.
/// </summary>
public class ctgRam : ctgShipComponent
{
	private UnityEngine.MeshRenderer mr;
	private UnityEngine.Transform child;
	private UnityEngine.Collider childCollider;
	
	private UnityEngine.Material mat;
	public float collisionFudge = 2f;
	public float texSpeed = 0.5f;
	
	private float texAnimate = 1f;
	
	public UnityEngine.Vector3 ramRotate = UnityEngine.Vector3.zero;
	
	public bool animateTexture = true;
	
	// Use this for initialization
	public override void Initialize()
	{
		LoadBasics();

		//currently only have to setup once!
		child = transform.Children()[0];
		childCollider = child.collider;
		mr = child.GetComponent<UnityEngine.MeshRenderer>();
		// A copy of the material is assigned so scaling its texture affects only this ram.
		mat = new UnityEngine.Material(mr.material);
		mr.material = mat;
		// The ram stays hidden and non-colliding until EffectOn.
		childCollider.enabled = false;
		mr.enabled = false;
		
		initialized = true;
	}
	
	// Update is called once per frame
	public override void HandleUpdate()
	{
		base.HandleUpdate();

		if(effectTimeLeft > 0){
			if(animateTexture){
				// Texture scale grows linearly, e.g. texSpeed 0.5 over 2 s takes it from 1 to 2.
				texAnimate += texSpeed * UnityEngine.Time.deltaTime;
				mat.mainTextureScale = new UnityEngine.Vector2(texAnimate, texAnimate);
			}
			
			if(ramRotate != UnityEngine.Vector3.zero && child != null){
				// ramRotate is in degrees per second around each axis.
				child.transform.Rotate( ramRotate * UnityEngine.Time.deltaTime);
			}
		}
	}
	
	public override void EffectOn()
	{
		base.EffectOn();
		
		// Each activation restarts the texture scale at 1.
		texAnimate = 1f;
		
		//enable the child
		mr.enabled = true;
		childCollider.enabled = true;
	}
	
	public override void EffectOff()
	{
		base.EffectOff();
		
		// Hiding the renderer and disabling the collider returns the ram to its Initialize state.
		mr.enabled = false;
		childCollider.enabled = false;		
	}
}

/// <summary>
/// Passes trigger hits from a child collider to the parent projectile's HandleCollision, using the
/// child's position as the hit point. It then pushes the other rigidbody with force/200, e.g. 1000
/// gives 5.
/// </summary>
public class ctgProjectileTrigger : UnityEngine.MonoBehaviour
{
	ctgProjectile myParentProjectile;
	
	// Use this for initialization
	void Start()
	{
		myParentProjectile = transform.parent.GetComponent<ctgProjectile>();
	}
	
	void OnTriggerEnter(UnityEngine.Collider theirCollider)
	{
		if (theirCollider.tag == "Respawn")
		{
			//we hit soething in the sandbox
			return;
		}
		
		UnityEngine.Vector3 hitPos = transform.position;
		
		transform.parent.GetComponent<ctgProjectile>().HandleCollision(theirCollider, hitPos);
		
		UnityEngine.Rigidbody rb = theirCollider.attachedRigidbody;
		
		if (rb != null)
		{
			// Impulse mode applies the whole push at once.
			rb.AddForce(transform.forward * (myParentProjectile.force / 200), UnityEngine.ForceMode.Impulse);
		}
	}
}

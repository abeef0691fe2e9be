public class dalvevikProjectileTrigger : UnityEngine.MonoBehaviour
{
	dalvevikProjectile myParentProjectile;
	
	// Use this for initialization
	void Start()
	{
		myParentProjectile = transform.parent.GetComponent<dalvevikProjectile>();
	}
	
	void OnTriggerEnter(UnityEngine.Collider theirCollider)
	{
		if (theirCollider.tag == "Respawn")
		{
			//we hit soething in the sandbox
			return;
		}
		
		UnityEngine.Vector3 hitPos = transform.position;
		
		transform.parent.GetComponent<dalvevikProjectile>().HandleCollision(theirCollider, hitPos);
		
		UnityEngine.Rigidbody rb = theirCollider.attachedRigidbody;
		
		if (rb != null)
		{
			rb.AddForce(transform.forward * (myParentProjectile.force / 200), UnityEngine.ForceMode.Impulse);
		}
	}
}

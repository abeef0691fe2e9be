/*
 * Drives one shield segment's collider and visual from the parent shield and the shared health
 * array given in Initialize. The collider is on only while the shield is activated and this
 * segment has health left. The renderer shows while the display timer runs, and the texture scale
 * grows each frame.
 */
using UnityEngine;

public class ctgShieldSegment : MonoBehaviour
{
	MeshRenderer meshRenderer;
	MeshCollider meshCollider;
    Material shieldMaterial;
	ctgShield parentShield;
	public float timeToDisplayShields = 2f;
	public float timeToDisplayShieldsLeft = 0f;
	float shieldAnimate = 1f;
	int index;
	float []shieldSegmentHealth;
	
	public void Initialize (ctgShield parentShield, int index, float []shieldSegmentHealth)
	{
		this.index = index;
		this.parentShield = parentShield;
		this.shieldSegmentHealth = shieldSegmentHealth;
		meshRenderer = GetComponent<MeshRenderer> ();
        // Each segment gets its own material copy, so its texture scale changes without touching
        // other renderers.
        shieldMaterial = new Material(meshRenderer.material);
        meshRenderer.material = shieldMaterial;
        meshRenderer.enabled = false;
		meshCollider = GetComponent<MeshCollider> ();
		meshCollider.enabled = false;
	}
	
	public void IgnoreCollider(MeshCollider mc)
	{
		Physics.IgnoreCollision(meshCollider, mc);
	}

	public void HandleUpdate ()
	{
		if (!parentShield.activated)
		{
			meshCollider.enabled = false;
		}
		else if (shieldSegmentHealth[index] <= 0f)
		{
			meshCollider.enabled = false;
		}
		else
		{
			meshCollider.enabled = true;
		}
		
		// While visible, the texture scale grows by 0.5 per second, and it resets to 1 when
		// hidden. After a full 2 s display it reaches 2.
		timeToDisplayShieldsLeft = Mathf.Clamp(timeToDisplayShieldsLeft - Time.deltaTime, 0f, timeToDisplayShields);
		if (timeToDisplayShieldsLeft <= 0f)
		{
			meshRenderer.enabled = false;
			shieldAnimate = 1f;
		}
		else
		{
			meshRenderer.enabled = true;
			shieldAnimate += 0.5f * Time.deltaTime;
			shieldMaterial.mainTextureScale = new Vector2(shieldAnimate, shieldAnimate);
		}
	}
}

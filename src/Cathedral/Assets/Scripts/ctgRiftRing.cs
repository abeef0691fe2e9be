/*
 * Trigger ring that plays a sound and, 0.1 seconds later, pushes any rigidbody except its own
 * parent along that body's forward direction.
 */
using UnityEngine;
using System.Collections;

public class ctgRiftRing : MonoBehaviour
{
	private ctgGlobalVariables ctgGlobal = null;
	private ctgAudioController ctgAudio = null;

	public float riftForce = 20000;
	public AudioClip riftSound;

	private bool initialized = false;

	private void Initialize()
	{
		ctgGlobal = ctgGlobalVariables.GetSceneGlobalVariables();
		ctgAudio = ctgAudioController.GetSceneAudioController();

		// Turns off the first light found under the parent, once, during lazy initialization.
		if (transform.parent != null)
		{
			Transform parent = transform.parent;
			if (parent != null)
			{
				Light light = parent.GetComponentInChildren<Light>();
				if (light != null)
				{
					light.enabled = false;
				}
			}
		}

		initialized = true;
	}

	// Use this for initialization
	void Start ()
	{
		if (! initialized)
			Initialize();
	}

	// Update is called once per frame
	void Update ()
	{
		if (! initialized)
			Initialize();
	}

	void OnTriggerEnter(Collider other)
	{
		if (other.attachedRigidbody == null)
			return;

		// Objects that are the ring's parent are ignored.
		if (other.gameObject == transform.parent.gameObject)
		{
			return;
		}

		ctgAudio.PlaySoundEffect(riftSound, transform.position);

		StartCoroutine(PushPushPush(other.attachedRigidbody));
	}

	/// <summary>
	/// The short delay runs before the push, and the body is checked again in case it was destroyed
	/// meanwhile.
	/// </summary>
	IEnumerator PushPushPush(Rigidbody r)
	{
		yield return new WaitForSeconds(0.1f);

		if (r != null)
		{
			// Multiplying by mass makes the velocity change riftForce whatever the mass. For
			// example, mass 2 gives an impulse of 40000 and a speed change of 20000 along forward.
			r.AddForce(r.transform.forward * riftForce * r.mass, ForceMode.Impulse);
		}
	}
}

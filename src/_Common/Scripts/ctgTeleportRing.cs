/*
 * Colors a teleport ring from its parent's name and moves any rigidbody that touches its trigger
 * to every other station ring of the same color. A 2-second cooldown, counted down each frame,
 * stops a ring from firing again right away. The receiving ring's cooldown is set too, so an
 * arriving body is not sent straight back.
 */
using UnityEngine;
using System.Collections;

public class ctgTeleportRing : MonoBehaviour 
{
    private ctgGlobalVariables ctgGlobal;
    private ctgAudioController ctgAudio;
    public AudioClip effectSound;

    private Color color = Color.white;

    private bool initialized = false;

    private float teleTimeLeft = 0;
    private float teleTime = 2;
    
    /// <summary>
    /// The parent name without its "TeleportRing-" prefix and "(Clone)" suffix is passed to
    /// UIHelper.GetWordColor. The resulting color tints the light and particles, and Teleport
    /// matches rings by it.
    /// </summary>
    private void Initialize()
    {
        this.ctgGlobal = ctgGlobalVariables.GetSceneGlobalVariables();
        this.ctgAudio = ctgAudioController.GetSceneAudioController();

        string word = transform.parent.name;
        string colorHex = UIHelper.GetWordColor(word.Replace("TeleportRing-", string.Empty).Replace("(Clone)", string.Empty).Trim());

        color = UIHelper.HexToColor(colorHex);

        Light l = transform.parent.GetComponentInChildren<Light>();

        if (l != null)
        {
            l.color = color;
        }

        // we need another material, because the ring is in two Geometries

        ParticleSystem ps = transform.parent.GetComponentInChildren<ParticleSystem>();
        Material baseMat = ps.renderer.material;
        Material newMat = new Material(baseMat);

        newMat.SetColor("_TintColor", color);
        newMat.color = color;

        ps.renderer.material = newMat;

        initialized = true;
    }

    // Use this for initialization
    void Start () 
    {
        if (initialized == false)
        {
            Initialize();
        }
	}
	
	// Update is called once per frame
	void Update () 
    {
        if (initialized == false)
        {
            Initialize();
        }

        // The cooldown falls by frame time and is clamped between 0 and 2 seconds.
        teleTimeLeft = Mathf.Clamp(teleTimeLeft - Time.deltaTime, 0, teleTime);
	}

    void OnTriggerEnter(Collider other)
    {
        HandleIt(other);
    }
    void OnTriggerStay(Collider other)
    {
        HandleIt(other);
    }

    void HandleIt(Collider other)
    {
        ctgServer.Logger.Log(GetType().ToString(), other.name);
        ctgServer.Logger.Log(GetType().ToString(), other.transform.root.name);

        if (teleTimeLeft > 0)
        {
            return;
        }

        // The sound plays before the rigidbody check, so any collider arriving while the cooldown
        // is at zero sounds the ring even if nothing is moved.
        ctgAudio.PlaySoundEffect(effectSound, transform.position);

        if (other.attachedRigidbody == null)
        {
            return;
        }

        teleTimeLeft = teleTime;
        StartCoroutine(Teleport(other.attachedRigidbody));
    }

    IEnumerator Teleport(Rigidbody r)
    {
        // After the 0.1-second wait the body is checked again, because a destroyed Unity object
        // compares equal to null.
        yield return new WaitForSeconds(0.1f);

        if (r != null)
        {
            GameObject[] list = GameObject.FindGameObjectsWithTag("SpaceStation");
            foreach (GameObject go in list)
            {
                if (go == transform.parent.gameObject)
                {
                    continue;
                }
                ctgTeleportRing tr = go.GetComponentInChildren<ctgTeleportRing>();
                if (tr == null)
                {
                    continue;
                }

                // Colors must match exactly. Each matching ring receives the body in turn, so with
                // several matches the body ends at the last one found.
                if (tr.color != this.color)
                {
                    continue;
                }

                tr.TakeIt(r);
            }
        }
    }
    public void TakeIt(Rigidbody r)
    {
        // Starting the receiving ring's cooldown stops OnTriggerEnter or OnTriggerStay there from
        // teleporting the body back at once.
        teleTimeLeft = teleTime;
        r.gameObject.transform.position = transform.position;
    }

}

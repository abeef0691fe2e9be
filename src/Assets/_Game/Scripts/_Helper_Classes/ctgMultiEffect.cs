/*
 * Runs a one-shot area effect sphere around a parent object. SetMultiEffect must run first: it
 * copies the material, sets the grow and fade rates and makes the collider a trigger, and Update
 * fails on a null material without it. Each frame the sphere grows, fades and may spin or follow
 * the parent, until timeToLive runs out and it is destroyed. Each object is handled once. On the
 * network master, objects in range get messages chosen by effectType and enemy status.
 */
using System.Collections.Generic;
using UnityEngine;

public class ctgMultiEffect : MonoBehaviour {
  /// <summary>
  /// Names of objects already handled, so Enter and Stay act on each object at most once.
  /// </summary>
  private Dictionary<string, ctgStats> objectList = new Dictionary<string, ctgStats> ();
  private float distance = 1f;

  public enum EffectType : int {
    None,
    CloakDisrupt,
    Jam,
    EngineBoost,
    Repair,
    WeaponBoost,
    ShieldBoost,
    EMP,
    DATBoost
  }

  private Material mat;
  private MeshRenderer mr;
  private float alphaStep = 1f;
  private float stepPerSecond = 1f;
  private string parentTag = string.Empty;
  private string parentObjectID = string.Empty;
  private Transform parentTransform;
  private ctgInterface parentInterface;

  public float timeToLive = 1f;
  public EffectType effectType = EffectType.None;
  public Vector3 rotationPerSecond = Vector3.zero;
  public bool attachToParent;
  public bool debugSplash;

  /// <summary>
  /// distance is both the splash radius and the growth over the lifetime: distance 20 with
  /// timeToLive 2 grows scale 10 per second from 1 to about 21. Rates use timeToLive as it is at
  /// call time.
  /// </summary>
  public void SetMultiEffect (ctgInterface parentInterface, float distance) {
    this.distance = distance;
    this.parentInterface = parentInterface;
    parentTransform = parentInterface.transform;
    parentTag = parentInterface.GetTag ();
    parentObjectID = parentInterface.ObjectID ();

    transform.localScale = new Vector3 (1f, 1f, 1f);
    stepPerSecond = distance / timeToLive;

    mr = GetComponent<MeshRenderer> ();
    // Fades its own copy so other renderers sharing the source material are unchanged.
    mat = new Material (mr.material);
    mr.material = mat;

    // Alpha drops linearly to about zero at the end, e.g. 0.5 over 2 s falls 0.25 per second.
    alphaStep = mat.GetColor ("_TintColor").a / timeToLive;

    SphereCollider sc = GetComponent<SphereCollider> ();
    if (sc != null) {
      sc.enabled = true;
      sc.isTrigger = true;
    }

    if (objectList == null) {
      objectList = new Dictionary<string, ctgStats> ();
    }

    // if local effect (engine boost) then notify from caster's side
    if (effectType == EffectType.EngineBoost) {
      // HandleTrigger skips the parent itself, so for these four types the caster gets here the
      // same message SendEffect sends to allies.
      this.parentInterface.RemoteSendData ("n|k|e|1");
    } else if (effectType == EffectType.WeaponBoost) {
      this.parentInterface.RemoteSendData ("n|k|w|1");
    } else if (effectType == EffectType.ShieldBoost) {
      this.parentInterface.RemoteSendData ("n|k|s|1");
    } else if (effectType == EffectType.Repair) {
      this.parentInterface.RemoteSendData ("n|r|r|0|10");
    }
  }

  private void Update () {
    // A timeToLive of zero or less stops growth, fading and the self-destroy below.
    if (timeToLive <= 0f) {
      return;
    }

    if (attachToParent && parentTransform != null) {
      transform.position = parentTransform.position;
    }

    if (rotationPerSecond != Vector3.zero) {
      transform.Rotate (rotationPerSecond * Time.deltaTime);
    }

    float step = transform.localScale.x;
    step += stepPerSecond * Time.deltaTime;
    transform.localScale = new Vector3 (step, step, step);

    Color c = mat.GetColor ("_TintColor");
    c.a -= alphaStep * Time.deltaTime;
    mat.SetColor ("_TintColor", c);

    timeToLive -= Time.deltaTime;
    if (timeToLive <= 0f) {
      Destroy (gameObject);
    }
  }

  private void OnTriggerStay (Collider theirCollider) {
    HandleTrigger (theirCollider);
  }

  private void OnTriggerEnter (Collider theirCollider) {
    HandleTrigger (theirCollider);
  }

  private void HandleTrigger (Collider theirCollider) {
    if (theirCollider.name.StartsWith ("Proximity")) {
      return; // ignore Mine Proximity
    }

    ctgStats stats = ctgStats.GetObjectStats (theirCollider.gameObject);
    if (stats == null) {
      return;
    }
    // Objects are recorded before the range, parent and master checks, so one out of reach at
    // first contact, or met on a non-master, is never handled again.
    if (objectList.ContainsKey (stats.objectName)) {
      return; // already affected by my radius
    }
    objectList.Add (stats.objectName, stats);

    if (distance == 0f) {
      // no splash
      return;
    }

    if (debugSplash) {
      ctgServer.Logger.Log (GetType ().ToString (), "Splash: " + stats.objectName);
    }

    ctgInterface inter = ctgInterface.GetObjectInterface (theirCollider.gameObject);
    if (inter != null) {
      if (inter == parentInterface) {
        return;
      }
      Vector3 closestPoint = theirCollider.ClosestPointOnBounds (transform.position);
      float dist = Vector3.Distance (transform.position, closestPoint);
      // Measured from the centre to the nearest point of their bounds, so a large object counts
      // once any edge is within distance.
      if (dist > distance) {
        return; // out of range
      }
      if (dist < 0f) {
        dist = 0f;
      }

      Rigidbody r = theirCollider.attachedRigidbody;
      if (inter.IControlThis () && r != null) {
        Vector3 d = r.transform.position; // Location
        Vector3 p = transform.position; // Explosion point
        Vector3 direction = d - p; /// direction of hit
        direction.Normalize (); // unit flat direction
      }

      // Only the master sends effect messages; other clients just show the sphere.
      if (!ctgNetworkController.IsMaster ()) {
        return;
      }

      SendEffect (theirCollider);
    }

  }

  private void SendEffect (Collider theirCollider) {
    if (debugSplash) {
      ctgServer.Logger.Log (GetType ().ToString (), "Splash Effect - " + theirCollider.name);
    }

    ctgShield shield = theirCollider.GetComponent<ctgShield> ();
    // mountName is read only by CloakDisrupt.
    string mountName = theirCollider.name;
    if (shield != null) {
      mountName = "shield-" + shield.componentName;
    }

    bool isEnemy = false;
    bool isDAT = false;

    if (theirCollider != null) {
      GameObject go = theirCollider.gameObject;
      if (go != null) {
        ctgInterface inter = ctgInterface.GetObjectInterface (go);
        if (inter != null) {
          isEnemy = ctgGlobalVariables.EffectEnemy (parentInterface, inter);

          // isDAT matters only to DATBoost.
          if (inter.gameObject.name.Contains ("Thing-")) {
            isDAT = true;
          }

          if (debugSplash) {
            ctgServer.Logger.Log (GetType ().ToString (), parentInterface.GetObjectName () + "splash " + inter.GetObjectName () + " - isEnemy: " + isEnemy.ToString () + " - isDAT: " + isDAT.ToString ());
          }

          // CloakDisrupt, Jam and EMP reach only enemies; EngineBoost, WeaponBoost, ShieldBoost
          // and Repair reach only non-enemies, and DATBoost also needs isDAT.
          if (effectType == EffectType.None) {
            return;
          } else if (effectType == EffectType.CloakDisrupt) {
            if (isEnemy) {
              inter.RemoteSendData (parentObjectID, "q", "k", mountName, 0f, parentTag);
            }
          } else if (effectType == EffectType.Jam) {
            if (isEnemy) {
              inter.RemoteSendData ("w|j|10");
            }
          } else if (effectType == EffectType.EngineBoost) {
            if (!isEnemy) {
              inter.RemoteSendData ("n|k|e|1");
            }
          } else if (effectType == EffectType.WeaponBoost) {
            if (!isEnemy) {
              inter.RemoteSendData ("n|k|w|1");
            }
          } else if (effectType == EffectType.ShieldBoost) {
            if (!isEnemy) {
              inter.RemoteSendData ("n|k|s|1");
            }
          } else if (effectType == EffectType.Repair) {
            if (!isEnemy) {
              inter.RemoteSendData ("n|r|r|0|10");
            }
          } else if (effectType == EffectType.EMP) {
            if (isEnemy) {
              inter.RemoteSendData ("n|k|w|-1");
              inter.RemoteSendData ("n|k|e|-1");
              inter.RemoteSendData ("n|k|s|-1");
            }
          } else if (effectType == EffectType.DATBoost) {
            if (!isEnemy && isDAT) {
              inter.RemoteSendData ("n|k|w|1|20");
              inter.RemoteSendData ("n|k|e|1|20");
              inter.RemoteSendData ("n|k|s|1|20");
            }
          }
        }
      }
    }

  }


}

/*
 * Filters objects touching this trigger and passes qualifying ones to an attached mine and/or
 * jammer, as EnteredProximity on entry and StayedInProximity while they stay. Rejected colliders
 * are excluded with Physics.IgnoreCollision so they stop reaching this collider. Each forwarded
 * contact restarts a cooldown that throttles stay events.
 */
using UnityEngine;

public class ctgProximityDetector : MonoBehaviour {
  private float triggerSleep = 0.5f;
  private float triggerSleepLeft = 0f;
  private Collider myCollider;

  public ctgInterface parentInterface; // The Root Gameobject that Instantiated me
  public ctgAIMine mine;
  public ctgAIJammer jammer;
  public bool debugProximity = false;
  public bool requiresControl = true;

  private void Start () {
    myCollider = GetComponent<Collider> ();
  }

  private void Update () {
    // Counts the cooldown down, clamped to 0..triggerSleep: 0.5 becomes 0.3 after 0.2 s.
    triggerSleepLeft = Mathf.Clamp (triggerSleepLeft - Time.deltaTime, 0f, triggerSleep);
  }

  private void OnTriggerEnter (Collider theirCollider) {
    HandleProximity (theirCollider, 0);
  }

  private void OnTriggerStay (Collider theirCollider) {
    // Only stay events wait for the cooldown; enter events are always handled.
    if (triggerSleepLeft > 0f) {
      return;
    }
    HandleProximity (theirCollider, 1);
  }

  private void HandleProximity (Collider theirCollider, int what) {
    if (debugProximity) {
      ctgServer.Logger.Log (GetType ().ToString (), "HandleProximity");
    }

    if (parentInterface == null) {
      return;
    }

    // Acts only where this client controls the parent, unless requiresControl is false.
    if (!parentInterface.IControlThis () && requiresControl) {
      return;
    }

    // The root's tag decides, so a child collider is judged by its whole object.
    string theirTag = theirCollider.transform.root.tag;
    if (Ignore (theirTag)) {
      IgnoreCollider (theirCollider);
      return;
    }

    if (debugProximity) {
      ctgServer.Logger.Log (GetType ().ToString (), theirCollider.transform.root.name);
    }

    ctgStats stats = ctgStats.GetObjectStats (theirCollider.gameObject);
    if (stats == null) {
      IgnoreCollider (theirCollider);
      return;
    }

    // A trap's creator is matched against the other object's ObjectID, so the creator never sets
    // off its own trap.
    if (parentInterface.createdByTeam != string.Empty) {
      // If this gameobject is owned by someone (trap)
      if (parentInterface.createdByTeam == stats.ObjectID ()) {
        IgnoreCollider (theirCollider);
        return; // my trap collided with me
      }
    }

    ctgInterface inter = ctgInterface.GetObjectInterface (theirCollider.gameObject);
    if (inter == null) {
      IgnoreCollider (theirCollider);
      return;
    }
    if (inter.createdByTeam != string.Empty) {
      // If this gameobject is owned by someone (trap)
      if (inter.createdByTeam == parentInterface.createdByTeam) {
        IgnoreCollider (theirCollider);
        return; // my teammate's wmd colliding with me
      }
    }

    // Restarts only after every filter passes, so rejected colliders never delay real contacts.
    triggerSleepLeft = triggerSleep;

    if (debugProximity) {
      ctgServer.Logger.Log (GetType ().ToString (), stats.objectName + " proximity detected!");
    }

    // what is 0 for enter and 1 for stay; when a mine and a jammer are both set, each gets the
    // call.
    if (mine != null) {
      if (what == 0) {
        mine.EnteredProximity (stats.gameObject, stats, inter);
      }
      if (what == 1) {
        mine.StayedInProximity (stats.gameObject, stats, inter);
      }
    }
    if (jammer != null) {
      if (what == 0) {
        jammer.EnteredProximity (stats.gameObject, stats, inter);
      }
      if (what == 1) {
        jammer.StayedInProximity (stats.gameObject, stats, inter);
      }
    }
  }

  private bool Ignore (string theirTag) {
    // Case-sensitive substring match, so "LocalPlayer" passes through "Player".
    if (!theirTag.Contains ("Player") && !theirTag.Contains ("Enemy") && !theirTag.Contains ("Ally")) {
      return true;
    }
    return false;
  }

  private void IgnoreCollider (Collider theirCollider) {
    if (myCollider == null || theirCollider == null) {
      return;
    }

    try {
      Physics.IgnoreCollision (myCollider, theirCollider);
    } catch {
      // ignore
    }
  }

}

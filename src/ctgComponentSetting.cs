/*
 * Holds one component's settings as public fields with default values and no behaviour, so a
 * reader sees these defaults for anything it does not set, e.g. console "captain", range 1, scale
 * Vector3.one and -1 for arc and timeForLock.
 */
using UnityEngine;

//-----------------------------------------------------------------
//
// Class ctgComponentSetting
//
public class ctgComponentSetting
{
    public bool mountCycle = false;

    public string resourceName = string.Empty;
    
    public int index = 0;

    public string name = string.Empty;
    public string console = "captain";
    public string mount = string.Empty;

    
    public float health = 0.0f;
    public float range = 1.0f;
    public float strength = 1.0f;
    public float cooldown = 1.0f;
    public float dps = 1.0f;
    public float duration = 1.0f;
    public float arc = -1f;
    public float timeForLock = -1f;

    public string color = string.Empty;

    public string subList = string.Empty;
    public string cooldownSubList = string.Empty;
    public string dpsSubList = string.Empty;

    public Vector3 position = Vector3.zero;
    public Quaternion rotation = Quaternion.identity;
    public Vector3 scale = Vector3.one;
}

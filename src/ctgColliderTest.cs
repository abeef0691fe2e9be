/*
 * Writes a line to ctgServer.Logger for every collision and trigger contact this object takes part
 * in, naming both objects; the Stay callbacks log again on each physics step for as long as the
 * contact lasts. Start and Update are empty.
 */
using UnityEngine;

//-----------------------------------------------------------------
//
// Class ctgColliderTest
//
public class ctgColliderTest : MonoBehaviour
{
    //-----------------------------------------------------------------
    //
    // Start
    //
    void Start()
    {
    
    }
    
    //-----------------------------------------------------------------
    //
    // Update
    //
    void Update()
    {
    
    }

    // OnCollisionEnter
    //
    void OnCollisionEnter(Collision collision)
    {
        ctgServer.Logger.Log(GetType().ToString(), this.name + " collided with " + collision.gameObject.name);
    }

    // OnCollisionStay
    //
    void OnCollisionStay(Collision collision)
    {
        // Repeats each physics step during contact, so long contacts produce many identical lines.
        ctgServer.Logger.Log(GetType().ToString(), this.name + " collided with " + collision.gameObject.name);
    }

    // OnTriggerEnter
    //
    void OnTriggerEnter(Collider collider)
    {
        ctgServer.Logger.Log(GetType().ToString(), this.name + " trigger with " + collider.gameObject.name );
    }

    // OnTriggerStay
    //
    void OnTriggerStay(Collider collider)
    {
        ctgServer.Logger.Log(GetType().ToString(), this.name + " trigger with " + collider.gameObject.name );
    }
}

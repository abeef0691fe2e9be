using UnityEngine;

//-----------------------------------------------------------------
//
// Class dalvevikColliderTest
//
public class dalvevikColliderTest : MonoBehaviour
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
        dalvevikServer.Logger.Log(GetType().ToString(), this.name + " collided with " + collision.gameObject.name);
    }

    // OnCollisionStay
    //
    void OnCollisionStay(Collision collision)
    {
        dalvevikServer.Logger.Log(GetType().ToString(), this.name + " collided with " + collision.gameObject.name);
    }

    // OnTriggerEnter
    //
    void OnTriggerEnter(Collider collider)
    {
        dalvevikServer.Logger.Log(GetType().ToString(), this.name + " trigger with " + collider.gameObject.name );
    }

    // OnTriggerStay
    //
    void OnTriggerStay(Collider collider)
    {
        dalvevikServer.Logger.Log(GetType().ToString(), this.name + " trigger with " + collider.gameObject.name );
    }
}

/*
 * Forwards this object's trigger enter, stay and exit callbacks to another object by SendMessage,
 * under the same method names.
 */
using UnityEngine;

public class TriggerDelegate : MonoBehaviour
{
    public GameObject target;
    void OnTriggerEnter( Collider collider )
    {
        if( target != null )
        {
            // DontRequireReceiver lets a target lacking the method ignore the call, and a null
            // target skips forwarding.
            target.SendMessage("OnTriggerEnter", collider, SendMessageOptions.DontRequireReceiver );
        }
    }

    void OnTriggerStay( Collider collider )
    {
        if( target != null )
        {
            target.SendMessage("OnTriggerStay", collider, SendMessageOptions.DontRequireReceiver );
        }
    }

    void OnTriggerExit( Collider collider )
    {
        if( target != null )
        {
            target.SendMessage("OnTriggerExit", collider, SendMessageOptions.DontRequireReceiver );
        }
    }
}

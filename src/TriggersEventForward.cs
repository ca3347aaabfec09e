/*
 * Re-raises trigger enter, stay and exit as serializable UnityEvents that carry the collider, so
 * listeners can be assigned in the Inspector.
 */
using UnityEngine;
using UnityEngine.Events;

public class TriggersEventForward : MonoBehaviour
{
    [System.Serializable]
    public class TriggerEvent : UnityEvent<Collider>
    {
        
    }

    public TriggerEvent onEnter;
    public TriggerEvent onExit;
    public TriggerEvent onStay;

    void OnTriggerEnter( Collider collider )
    {
        // A null event skips the call instead of throwing.
        if ( onEnter != null )
        {
            onEnter.Invoke( collider );
        }
    }

    void OnTriggerStay( Collider collider )
    {
        if (onStay != null)
        {
            onStay.Invoke(collider);
        }
    }

    void OnTriggerExit(Collider collider)
    {
        if (onExit != null)
        {
            onExit.Invoke(collider);
        }
    }
}

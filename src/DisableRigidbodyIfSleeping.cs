/*
 * Lets physics pieces fall until they settle and then freezes them. Start gives each Rigidbody the
 * configured sleep threshold, OnAwakeObjects makes the bodies dynamic, turns their colliders on
 * and re-enables this component, and Update turns each sleeping body kinematic with its collider
 * off.
 */
using UnityEngine;

public class DisableRigidbodyIfSleeping : MonoBehaviour
{
    public Rigidbody[] rigidBodies;
    public float sleepingTresholds;
    public bool detachFromParent;
    public Transform newParent;

    Collider[] colliders;

    /// <summary>
    /// Filled lazily because OnAwakeObjects can run before Start; entry i holds the Collider on
    /// rigidBodies[i], so every body needs one.
    /// </summary>
    void CacheColliders()
    {
        if (rigidBodies != null && colliders == null)
        {
            colliders = new Collider[rigidBodies.Length];
            for (var i = 0; i < rigidBodies.Length; i++)
            {
                colliders[i] = rigidBodies[i].GetComponent<Collider>();
            }
        }
        
    }
    void Start()
    {
        CacheColliders();

        for (int i = 0; i < rigidBodies.Length; i++)
        {
            rigidBodies[i].sleepThreshold = sleepingTresholds;
        }
        
    }

    public void OnAwakeObjects()
    {
        CacheColliders();

        for (int i = 0; i < rigidBodies.Length; i++)
        {
            rigidBodies[i].isKinematic = false;
            colliders[i].enabled = true;
            rigidBodies[i].WakeUp();
            if (detachFromParent)
            {
                rigidBodies[i].transform.parent = newParent;
            }
        }

        enabled = true;
    }

    // Update is called once per frame
    void Update()
    {
        int numInactive = 0;

        for (int i = 0; i < rigidBodies.Length; i++)
        {
            if (rigidBodies[i].isKinematic)
            {
                numInactive++;
                continue;
            }

            if (rigidBodies[i].IsSleeping())
            {
                rigidBodies[i].isKinematic = true;
                colliders[i].enabled = false;
                numInactive++;
            }
        }

        // With every body kinematic, disabling the component stops Update until OnAwakeObjects
        // wakes the pieces again.
        if (numInactive == rigidBodies.Length)
        {
            enabled = false;
        }
    }
}

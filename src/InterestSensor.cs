/*
 * Finds visible interest objects and nearby enemies with physics queries spread across a timed
 * cycle. Each time sensePeriod runs out, Update resets a step counter and then runs at most one
 * query per frame: the interest scan on the first frame and the enemy check on the next. It then
 * idles until the timer expires again. While interest checking is off, each cycle starts at the
 * enemy check. The scan rebuilds visibleObjects, which GetNearest, hasInterests and
 * numVisibleInterests read until the next scan.
 */
using System;
using Invector;
using System.Collections.Generic;
using UnityEngine;

public class InterestSensor : MonoBehaviour
{
    List<AriannaInterestObject> visibleObjects;

    public float radius = 15f; 
    public float enemySenseRadius = 5f;
    public LayerMask layerMask;
    public LayerMask obstacleMask;
    public LayerMask enemyMask;
    public float raycastOffset;     // Offset for the center of the raycast
    public float sensePeriod;    // Time in easch cycle to look for interests
    /// <summary>
    /// Fixed buffer of 16 for the non-allocating overlap, so at most 16 colliders are examined per
    /// scan.
    /// </summary>
    Collider[] results;

    Transform cachedTransform;

    float timer = 0.0f;     // Time counter
    /// <summary>
    /// Step 0 runs the interest scan, 1 the enemy check, and 2 or more does nothing until the timer
    /// resets it.
    /// </summary>
    int step = 0;           // Sensing cycle step
    bool checkInterests;

    void Start()
    {
        visibleObjects = new List<AriannaInterestObject>(4);
        results = new Collider[16];
        cachedTransform = transform;
        checkInterests = true;   // Start looking for interests
    }

    void OnDisable()
    {
        visibleObjects.Clear();
        enemyDetected = false;
    }

    public bool hasInterests
    {
        get { return enabled && visibleObjects.Count > 0; }
    }

    /// <summary>
    /// Returns true if there are any enemies in range
    /// </summary>
    public bool enemyDetected { get; private set; }  

    /// <summary>
    /// Number of visible interest point this frame
    /// </summary>
    public int numVisibleInterests
    {
        get
        {
            return visibleObjects.Count;
        }
    }

    public void EnableInterests(bool enableInterest)
    {
        // XOR is true only when the requested state differs from the current one. Repeating the
        // same value keeps the list; a real change empties it so old results are not reported. The
        // new state takes effect at the next timer reset.
        if (checkInterests ^ enableInterest)
        {
            checkInterests = enableInterest;
            visibleObjects.Clear();
        }
    }

    /// <summary>
    /// Returns the nearest visible interest. Null if none
    /// </summary>
    public AriannaInterestObject GetNearest()
    {
        if (!enabled)
        {
            return null;
        }

        if (visibleObjects.Count == 0)
        {
            return null;
        }

        // Distances are compared squared on the horizontal plane, with y zeroed. Offsets (3,10,4)
        // and (0,0,6) give 25 and 36, so the first wins. Ties keep the earlier entry.
        float distance = float.MaxValue;
        int index = -1;
        Vector3 myPosition = cachedTransform.position;
        for (int i = 0; i < visibleObjects.Count; ++i)
        {
            Vector3 offset = visibleObjects[i].cachedTransform.position - cachedTransform.position;
            offset.y = 0;
            float d = Vector3.SqrMagnitude(offset);
            if (d < distance)
            {
                distance = d;
                index = i;
            }
        }

        return visibleObjects[index];
    }

    /// <summary>
    /// Forcefully removes an interest from the list
    /// </summary>
    public void RemoveInterest(AriannaInterestObject interest)
    {
        visibleObjects.Remove(interest);
    }

    void Update()
    {
        // The countdown is topped up by whole periods so that long frames keep the cycle aligned.
        // With sensePeriod 0.5 and the timer at -0.7, two additions give 0.3.
        timer -= Time.deltaTime;

        if (timer <= 0)
        {
            while (timer < 0)
            {
                timer += sensePeriod;
            }

            // The scan runs again only when interest checking is on. Otherwise the cycle starts at
            // the enemy check and visibleObjects stays as it was.
            if (checkInterests)
            {
                step = 0;
            }
            else 
            {
                step = 1;
            }
        }

        if (step == 0)
        {
            SearchInterests();
            step++;
        }
        else if (step == 1)
        {
            DetectEnemies();
            step++;
        }
    }

    void SearchInterests()
    {
        Vector3 center = cachedTransform.position;
        center.y += raycastOffset; // Scan at the offset height
        // Cleared before querying, so each scan replaces the previous set rather than adding to
        // it.
        visibleObjects.Clear();
        // QueryTriggerInteraction.Collide includes trigger colliders on layerMask.
        int num = Physics.OverlapSphereNonAlloc(center, radius, results, layerMask, QueryTriggerInteraction.Collide);
        for (int i = 0; i < num; ++i)
        {
            // A candidate needs an enabled collider, the Interest tag, and an enabled
            // AriannaInterestObject on the same object.
            if (!results[i].enabled)
            {
                continue;
            }

            if (!results[i].CompareTag("Interest"))
            {
                continue;
            }

            var ai = results[i].GetComponent<AriannaInterestObject>();
            if (ai == null || !ai.enabled)
                continue;

            // Raycast to check visibility
            Vector3 dest = results[i].bounds.center;
            Vector3 dir = dest - center;
            dir.Normalize();

            RaycastHit hit;
            // The ray aims at the collider's bounds center and reaches no farther than radius. It
            // counts as visible if nothing on obstacleMask is hit, or if the first hit carries the
            // Interest tag, even when that is a different interest.
            bool didHit = Physics.Raycast(center, dir, out hit, radius, obstacleMask);
            if (!didHit || hit.collider.CompareTag("Interest"))
            {
                // No obstacles in direct sight
                visibleObjects.Add(ai);
            }
        }
    }

    void DetectEnemies()
    {
        // Checks from the pivot rather than the offset center, ignores triggers, and records only
        // whether any collider on enemyMask is in range.
        enemyDetected = Physics.CheckSphere(transform.position, enemySenseRadius, enemyMask, QueryTriggerInteraction.Ignore);
    }
}

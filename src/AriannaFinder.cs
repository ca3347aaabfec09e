/*
 * Draws a particle line along a navmesh route from the player to a target, which is a given
 * position, the current nav point or the nearest HpSource-tagged object. Every static method goes
 * through the single instance stored in Start, so Start must run before any static call. ShowPath
 * builds the route, gives the raised corners to the line emitter and starts a coroutine that plays
 * sound and particles. It then waits for the emitter to be disabled. The shared finished flag
 * gates new requests and backs IsPathShown and the CanShow checks.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.AI;

using System.Collections.Generic;

public class AriannaFinder : MonoBehaviour
{
    /// <summary>
    /// Passed to the line emitter together with the corners in UpdatePath.
    /// </summary>
    public float pathLen;
    public int maxVertices;
    /// <summary>
    /// Height added to every path corner before the corners reach the line emitter.
    /// </summary>
    public float yOffset;

    /// <summary>
    /// True while no effect is running. It is the inverse of IsPathShown and blocks ShowPath while
    /// false.
    /// </summary>
    bool finished;
    NavMeshPath path;

    [SerializeField] ParticleSystem pSystem;
    [SerializeField] AudioSource audioSource;
    [SerializeField] ParticleLines lineEmitter;

    /// <summary>
    /// The one instance the static methods act on; it is assigned in Start.
    /// </summary>
    static AriannaFinder instance;

    void Start()
    {
        path = new NavMeshPath();
        finished = true;
        instance = this;
    }

    [Header("Ranges")]
    public float minSunRayDist = 4.0f;
    public float minAriannaDist = 4.0f;

    /// <summary>
    /// Returns false and does nothing while an effect runs. Otherwise it rebuilds the route, starts
    /// the coroutine by name and returns true. tolerance sets the navmesh sampling radius, which
    /// never goes below 5.
    /// </summary>
    public static bool ShowPath(Vector3 playerPosition, Vector3 ariannaPosition, float tolerance)
    {
        if (instance.finished)
        {
            instance.UpdatePath(playerPosition, ariannaPosition, tolerance);
            instance.StartCoroutine("PlayParticleEffect");
            return true;
        }

        return false;
    }

    /// <summary>
    /// Uses a fixed tolerance of 20. Returns false when no HpSource object exists or when ShowPath
    /// refuses.
    /// </summary>
    public static bool ShowPathToSunray(Transform other)
    {
        Transform target = GetNeareastSunray(other);
        if(target != null)
        {
            return ShowPath(other.position, target.position, 20f);
        }

        return false;
    }

    public static bool IsPathShown()
    {
        return !instance.finished;
    }

    /// <summary>
    /// Measures true 3D distance. With minSunRayDist 4, a source exactly 4 units away gives false,
    /// because the test is strictly greater.
    /// </summary>
    public static bool CanShowPathToSunray(Transform other)
    {
        if (IsPathShown())  return false;

        Transform target = GetNeareastSunray(other);
        if (target != null)
        {
            return Vector3.Distance(target.position, other.position) > instance.minSunRayDist;
        }

        return false;
    }

    public static bool CanShowPathToArianna(Transform companion, Transform reference)
    {
        return !IsPathShown()
            && Vector3.Distance(companion.position, reference.position) > instance.minAriannaDist;
    }

    /// <summary>
    /// Yields one frame before clearing finished, so finished stays true until the coroutine
    /// resumes. It then waits each frame until lineEmitter.enabled turns false, and only then stops
    /// the particles and reopens the gate.
    /// </summary>
    IEnumerator PlayParticleEffect()
    {
        yield return null;

        finished = false;

        audioSource.Play();
        lineEmitter.Apply(pSystem);
        pSystem.Play();

        while(lineEmitter.enabled)
        {
            yield return null;
        }

        instance.pSystem.Stop();

        finished = true;
    }

    /// <summary>
    /// Stops only the particles. finished is still reset by the coroutine once the emitter is
    /// disabled.
    /// </summary>
    public static void HidePath()
    {
        instance.pSystem.Stop();
    }

    /// <summary>
    /// Picks the endpoint in order: the current nav point replaces the given end if one exists. The
    /// end is then dropped onto Ground up to 100 units below, then snapped to the navmesh within
    /// max(5, tolerance). For example, tolerance 2 samples within 5 and tolerance 20 samples within
    /// 20.
    /// </summary>
    void UpdatePath(Vector3 playerPosition, Vector3 endPosition, float tolerance)
    {
        var pathToTarget = NavPoint.GetCurrentNavPoint();
        if (pathToTarget != null)
        {
            endPosition = pathToTarget.transform.position;
        }

        if (Physics.Raycast(endPosition, Vector3.down, out RaycastHit groundHit, 100f, LayerMask.GetMask("Ground")))
        {
            endPosition = groundHit.point;
        }

        // Cleared first so that a failed sample passes no corners instead of the previous route.
        path.ClearCorners();
        if (NavMesh.SamplePosition(endPosition, out NavMeshHit hit, Mathf.Max(5f, tolerance), NavMesh.AllAreas))
        {
            NavMesh.CalculatePath(playerPosition, hit.position, NavMesh.AllAreas, path);
        }
        else
        {
            dbg.LogError("Unable to find point on navMesh");
        }

        // Lifts every corner by yOffset so the line floats above the ground. corners is a copy,
        // so the lifted copy is the one passed on.
        Vector3[] corners = path.corners;
        for(int i = 0;i < corners.Length; i++)
        {
            Vector3 p = corners[i];
            p.y += yOffset;
            corners[i] = p;
        }

        lineEmitter.UpdateLine(corners, pathLen);
    }

    /// <summary>
    /// Scans every HpSource-tagged object and compares squared distances. Returns null when none
    /// exist; on equal distances the first one found wins.
    /// </summary>
    public static Transform GetNeareastSunray(Transform other)
    {
        GameObject[] sunrays = GameObject.FindGameObjectsWithTag("HpSource");
        float maxDist = float.MaxValue;
        Transform ret = null;

        foreach(var g in sunrays)
        {
            Transform t = g.transform;
            float d = (t.position - other.position).sqrMagnitude;
            if (d < maxDist)
            {
                maxDist = d;
                ret = t;
            }
        }

        return ret;
    }
}

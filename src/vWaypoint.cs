/*
 * Gives a patrol position from this waypoint's sub-points, chosen at random or by index, or the
 * waypoint's own position when no sub-point fits.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class vWaypoint : vPoint
{
    public List<vPoint> subPoints;
    public bool randomPatrolPoint;
    public SphereCollider sphereCollider;
    public Vector3 GetRandomSubPoint()
    {
        // The upper bound is exclusive, so index runs from 0 to Count - 1; with an empty list it
        // is 0 and GetSubPoint returns the waypoint's position.
        int index = UnityEngine.Random.Range(0, subPoints.Count);
        return GetSubPoint(index);
    }
    public Vector3 GetSubPoint(int index)
    {
        if (subPoints != null && subPoints.Count > 0 && index < subPoints.Count)
        {
            return subPoints[index].position;
        }
        else
        {
            return transform.position;
        }

    }
}

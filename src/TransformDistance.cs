/*
 * Euclidean distance between two points, taken as the length of a minus b.
 */
using UnityEngine;

struct TransformDistance : IDistance<Vector3>
{
    public float Distance( Vector3 a, Vector3 b )
    {
        Vector3 d = a;
        d.x -= b.x;
        d.y -= b.y;
        d.z -= b.z;
        return d.magnitude;
    }
}

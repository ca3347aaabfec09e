// Stand-in for Invector's vPoint: a patrol point with a radius, a stay time and a visitor limit.
using System.Collections.Generic;
using UnityEngine;

public class vPoint : MonoBehaviour
{
    public bool isValid = true;
    public float areaRadius = 1f;
    public float timeToStay = 0f;
    public int maxVisitors = 1;

    readonly List<Transform> visitors = new List<Transform>();

    public Vector3 position { get { return transform.position; } }

    public bool CanEnter(Transform visitor)
    {
        return isValid && (visitors.Contains(visitor) || visitors.Count < maxVisitors);
    }

    public bool IsOnWay(Transform visitor)
    {
        return visitors.Contains(visitor);
    }

    public void Enter(Transform visitor)
    {
        if (!visitors.Contains(visitor))
        {
            visitors.Add(visitor);
        }
    }

    public void Exit(Transform visitor)
    {
        visitors.Remove(visitor);
    }
}

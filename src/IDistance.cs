using UnityEngine;

/// <summary>
/// Metric used by VpTree: between two items, and between an item and a point.
/// </summary>
public interface IDistance<T>
{
    float Distance(T a, T b);
    float Distance(T a, Vector3 b);
}

/*
 * Bundles a position, a rotation and a hit name into one object; the parameterless constructor
 * leaves hitName null.
 */
using UnityEngine;

public class HittEffectInfo
{
    public Vector3 position;
    public Quaternion rotation;
    public string hitName;
    public HittEffectInfo() { hitName = null; }
    public HittEffectInfo(Vector3 position, Quaternion rotation, string hitName = "")
    {
        this.position = position;
        this.rotation = rotation;
        this.hitName = hitName;
    }
}

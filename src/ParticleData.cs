/*
 * Plain data for one particle: position, rotation, color, size and lifetime.
 */
using UnityEngine;

public class ParticleData
{
    public Vector3 position;
    public Vector3 rotation;
    public Color color;
    public float size;
    public float lifeTime;
}

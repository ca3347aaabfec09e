/*
 * Base component that turns path corners into something a particle system uses.
 */
using UnityEngine;

public abstract class ParticleLines : MonoBehaviour
{
    public abstract void UpdateLine(Vector3[] corners, float pathLen);
    public abstract void Apply(ParticleSystem particleSystem);
}

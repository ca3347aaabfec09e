/*
 * Abstract base for components that rotate a projectile toward a target; Start caches the
 * transform for subclasses to read.
 */
using UnityEngine;

public abstract class AimingHelper : MonoBehaviour
{
    protected Transform cachedTransform;

    protected virtual void Start()
    {
        cachedTransform = transform;
    }

    public abstract void AimToTarget(vProjectile arrow);
    public abstract bool CanAimToTarget(Vector3 direction, float distance);
}

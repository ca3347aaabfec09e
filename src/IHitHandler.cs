using UnityEngine;

/// <summary>
/// A character that takes hits from weapons, projectiles and traps.
/// </summary>
public interface IHitHandler
{
    void TakeDamage(Damage damage);
    void KnockdownForce(Vector3 forceDirection);
}

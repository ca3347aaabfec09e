using UnityEngine;

/// <summary>
/// Put on objects a boss spawns: once the owner enemy is dead, the object goes back to the pool
/// (or is destroyed when it was not pooled). Objects spawned without an owner stay.
/// </summary>
public class DestroySpawnedOnBossDead : MonoBehaviour
{
    [HideInInspector]
    public Enemy enemyOwner;

    void Update()
    {
        // A destroyed owner compares equal to null and counts as dead too.
        if (!ReferenceEquals(enemyOwner, null) && (enemyOwner == null || enemyOwner.IsDead()))
        {
            // Cleared first so a pooled instance handed out again starts without an owner.
            enemyOwner = null;
            ObjectPoolSystem.DestroyGameObject(gameObject);
        }
    }
}

/*
 * Spawns up to spawnCount dementors at its own transform, one at a time: a new one is requested
 * only when none it spawned is alive. It stays disabled until enabled by other code, turns itself
 * off when no spawner exists or spawning is blocked, and resets its counts on OnRespawn.
 */
using UnityEngine;

public class DementorSpawnPoint : Respawnable, IDememtorSpawner
{
    public int spawnCount;
    [Tooltip("Initial spawn delay after activation")]
    public float spawnFirstDelay;

    private int totalSpawned;
    private int active;

    void Awake()
    {
        active = 0;
        totalSpawned = 0;
        enabled = false;
    }

    void LateUpdate()
    {
        var spawner = DementorSpawnerAroundObject.instance;

        if (spawner != null && spawner.canSpawnDementors)
        {
            if (active == 0 &&  totalSpawned < spawnCount)
            {
                // Only an accepted spawn counts toward spawnCount.
                if (spawner.Spawn(spawnFirstDelay, transform, this))
                {
                    ++active;
                    ++totalSpawned;
                }
            }
        }
        else
        {
            enabled = false;
        }
    }

    public override void OnRespawn()
    {
        enabled = false;

        totalSpawned = 0;
        active = 0;
    }

    public void OnDementorSpawned()
    {
    }

    public void OnDementorDead()
    {
        // The guard keeps the count from going below zero when a death is reported more than once.
        if (active > 0)
        {
            --active;
        }
    }
}

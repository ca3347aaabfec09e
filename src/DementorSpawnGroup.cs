/*
 * Spawns dementors at a shuffled list of points through DementorSpawnerAroundObject, one attempt
 * per spawnInterval, while capping how many are alive at once and in total. It starts disabled.
 * Once enabled, LateUpdate counts time, spawns when under both caps, and disables itself after
 * maxToSpawn. Dementors report back through IDememtorSpawner, so activeDementors drops on each
 * death; OnRespawn clears all counters.
 */
using UnityEngine;

public interface IDememtorSpawner
{
    void OnDementorSpawned();
    void OnDementorDead();
}

public class DementorSpawnGroup : Respawnable, IDememtorSpawner
{
    public Transform[] spawnPoints;
    public float spawnDelay;
    public float spawnInterval;
    public int maxActiveDementor;
    public int maxToSpawn;

    private int totalSpawned;
    private int activeDementors;
    private float respawnTimer;

    void Awake()
    {
        activeDementors = 0;
        totalSpawned = 0;
        respawnTimer = 0f;
        enabled = false;
        RandomUtils.Shuffle(spawnPoints);
    }

    void LateUpdate()
    {
        if (DementorSpawnerAroundObject.instance.canSpawnDementors)
        {
            // At a cap, the timer stays full, so a spawn happens in the frame a slot frees.
            if (respawnTimer < spawnInterval)
            {
                respawnTimer += Time.deltaTime;
            }
            else if (activeDementors < maxActiveDementor && totalSpawned < maxToSpawn)
            {
                Spawn();
            }
        }
    }

    void OnDisable()
    {
        respawnTimer = 0f;
    }

    public override void OnRespawn()
    {
        enabled = false;

        activeDementors = 0;
        totalSpawned = 0;
        respawnTimer = 0f;
    }

    void Spawn()
    {
        // The timer resets even when the spawner refuses, so a refused attempt waits a full
        // interval before retrying.
        respawnTimer = 0f;
        // Points are cycled in shuffled order; with 3 points, the fourth spawn reuses the first.
        var point = spawnPoints[totalSpawned % spawnPoints.Length];
        bool didSpawn = DementorSpawnerAroundObject.instance.Spawn(spawnDelay, point, this);

        if (didSpawn)
        {
            ++totalSpawned;
            ++activeDementors;

            if (totalSpawned >= maxToSpawn)
            {
                enabled = false;
            }
        }
    }

    public void OnDementorSpawned()
    {
    }

    public void OnDementorDead()
    {
        if (activeDementors > 0)
        {
            --activeDementors;
        }
    }
}

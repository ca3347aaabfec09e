/*
 * Keeps a pack of dementors around a companion character. Each frame, Update checks whether
 * spawning is allowed. Once the player has stayed beyond playerDistanceToActivate for
 * activationDelay seconds, and the companion is outside its safe area, SpawnAround scans the
 * NavMesh in a ring around the companion and queues numToSpawn delayed spawns. Every spawn runs as
 * a coroutine tracked by a CoroTask, so Deactivate can stop pending ones and report each as dead
 * to its spawner. numSpawned counts the dementors this spawner owns; it blocks new waves while
 * above zero. instance is assigned in Start, so the static registration helpers need Start to have
 * run.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.AI;
using System.Collections.Generic;

public class DementorSpawnerAroundObject : Respawnable, IDememtorSpawner
{
    /// <summary>
    /// Assigned in Start, so when several spawners exist the last one started wins;
    /// RegisterDementor and UnregisterDementor always go through it.
    /// </summary>
    public static DementorSpawnerAroundObject instance { get; set; }

    /// <summary>
    /// When left unassigned, Start resolves this from the object tagged CompanionAI. Its
    /// companionDistance, safe-area check and jail and death flags drive activation.
    /// </summary>
    public Arianna targetObject;
    /// <summary>
    /// Compared with the target's companionDistance; at or beyond this distance the activation
    /// timer runs.
    /// </summary>
    public float playerDistanceToActivate;
    /// <summary>
    /// Used three ways: ScanArea casts rays twice this long, unobstructed spawns sit at this
    /// distance, and SpawnCoro snaps positions to the NavMesh within this radius.
    /// </summary>
    public float spawnRadius;
    public float activationDelay;
    /// <summary>
    /// Wait in seconds before each dementor of a wave appears; every dementor of a wave shares the
    /// same wait.
    /// </summary>
    public float spawnDelay;
    public int numToSpawn;
    public GameObject[] prefabs;
    public GameObject particles;
    // the number of ray casts used to find all free positions around the dementor to spawn
    public int rayCastPoints;

    // timer used to activate the dementor
    private float activationTimer = 0;
    // holds the results for the raycasts
    private NavMeshHit[] hits;
    // holds the position where to spawn the dementor
    private List<Vector3> spawnPositions;
    private UnityEngine.Events.UnityAction onDeadAction;

    private bool triggered;
    /// <summary>
    /// Set to numToSpawn by each wave and lowered by OnDementorDead, never below zero; Update
    /// starts a new wave only when it is zero.
    /// </summary>
    private int numSpawned;

    private int mask;

    // hold references to all spawned dementors
    private List<Dementor> dementors;

    /// <summary>
    /// SpawnCoro removes its own task when it finishes or fails, so only unfinished spawns stay
    /// here for Deactivate to stop.
    /// </summary>
    private List<CoroTask> spawnCoroutines;

    private ProgressionData progressionData;

    public void OnDementorSpawned()
    {

    }

    public void OnDementorDead()
    {
        // Keeps the count at zero when more deaths are reported than dementors counted.
        if (numSpawned > 0)
        {
            numSpawned--;
        }
    }

    public int numDementorsAround { get { return numSpawned; } }


    public static void RegisterDementor(Dementor dementor)
    {
        instance.dementors.Add(dementor);
    }

    public static void UnregisterDementor(Dementor dementor)
    {
        instance.dementors.Remove(dementor);
    }


    /// <summary>
    /// Pending spawns are stopped before the live dementors are removed, which leaves numSpawned at
    /// zero so a new wave can arm.
    /// </summary>
    public override void OnRespawn()
    {
        Deactivate();
        DestroyAllDementors();
    }

    public bool canSpawnDementors
    {
        get; private set;
    }


    public bool enableSpawn
    {
        get; set;
    }


    private bool CanSpawn()
    {
        // Needs the flag, a target that is neither jailed nor dead, and a progression object that
        // allows dementors. SpawnCoro checks this again just before instantiating.
        return this.enableSpawn && !(targetObject.InJail | targetObject.isDead) && GameController.instance.Progression != null && GameController.instance.Progression.CanSpawnDementor; 
    }


    /// <summary>
    /// Passes each registered dementor's GameObject to ObjectPoolSystem.DestroyGameObject with zero
    /// delay, then empties the list and the count; no Vanish runs here.
    /// </summary>
    public void DestroyAllDementors()
    {
        for (int i = 0; i < dementors.Count; ++i)
        {
            // destroy the GameObject of the dementor
            ObjectPoolSystem.DestroyGameObject(dementors[i].gameObject, 0);
        }
        dementors.Clear();
        numSpawned = 0;
    }

    /// <summary>
    /// Lets each dementor run its own Vanish, then empties the list and the count no matter what
    /// Vanish does.
    /// </summary>
    public void VanishAllDementors()
    {
        for (int i = 0; i < dementors.Count; ++i)
        {
            dementors[i].Vanish();
        }
        dementors.Clear();
        numSpawned = 0;
    }

    /// <summary>
    /// Spawns one dementor at the given transform's pose on behalf of another spawner, leaving
    /// numSpawned untouched; that spawner gets OnDementorDead if the spawn is later cancelled or
    /// fails.
    /// </summary>
    public bool Spawn(float delay, Transform spanwPoint, IDememtorSpawner spawner)
    {
        if (CanSpawn())
        {
            InternalSpawnDementor(delay, spanwPoint.position, spanwPoint.rotation, spawner);
            return true;
        }
        else
        {
            Debug.LogWarning("Unable to spawn dementor. Spawn disabled");
            return false;
        }
    }

	// Use this for initialization
	void Start ()
    {
        DementorSpawnerAroundObject.instance = this;

        // ScanArea writes one entry per ray into hits, so rayCastPoints must not grow after Start.
        hits = new NavMeshHit[rayCastPoints];
        spawnCoroutines = new List<CoroTask>(numToSpawn);
        spawnPositions = new List<Vector3>(rayCastPoints);
        dementors = new List<Dementor>(32);
        enableSpawn = true;
        if (targetObject == null)
        {
            targetObject = GameObject.FindGameObjectWithTag("CompanionAI").GetComponent<Arianna>();
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Refreshed every frame for readers of canSpawnDementors. While spawning is not allowed,
        // Deactivate cancels any pending spawns each frame.
        canSpawnDementors = CanSpawn();

        float playerDistance = targetObject.companionDistance;

        if (canSpawnDementors)
        {
            // no need to count the timer as the dementors are around
            if (playerDistance < playerDistanceToActivate || numSpawned > 0)
            {
                // reset the dementor activation timer
                activationTimer = 0;
            }
            else if(numSpawned == 0)
            {
                activationTimer += Time.deltaTime;
                // Example: with activationDelay 3, the player must stay far enough away for more
                // than 3 seconds with no dementors out. The wave starts only on a frame when the
                // companion is outside its safe area; until then the timer keeps growing.
                if (activationTimer > activationDelay && targetObject.OutsideSafeArea())
                {
                    SpawnAround();
                }
            }
        }
        else
        {
            Deactivate();
        }
    }

    /// <summary>
    /// Cancels every pending spawn and resets the timer; dementors already spawned are left alone.
    /// </summary>
    void Deactivate()
    {
        // reset the dementor activation timer
        activationTimer = 0;

        // stop any unused spawn coroutine
        if (spawnCoroutines.Count > 0)
        {
            for (int i = 0; i < spawnCoroutines.Count; ++i)
            {
                StopCoroutine(spawnCoroutines[i].coro);
                if(spawnCoroutines[i].spawner != null)
                {
                    // Each cancelled spawn is reported as a death, so the owning spawner's count
                    // drops by one.
                    spawnCoroutines[i].spawner.OnDementorDead();
                }
            }
            spawnCoroutines.Clear();
        }
    }

    void ScanArea()
    {
        // perform raycast to get the position where to spawn the dementors

        float angle = 0.0f;
        // Rays are spread evenly around the target; for example, 8 rays give steps of 45 degrees,
        // each reaching twice spawnRadius.
        float angleStep = (Mathf.PI * 2.0f) / rayCastPoints;
        float distance = spawnRadius * 2.0f;
        Vector3 origin = targetObject.cachedTransform.position;

        spawnPositions.Clear();

        for (int i = 0; i < rayCastPoints; ++i)
        {
            Vector3 dir;
            dir.x = Mathf.Cos(angle);
            dir.y = 0.0f;
            dir.z = Mathf.Sin(angle);

            Vector3 direction = dir * distance;
            
            if(NavMesh.Raycast(origin, origin + direction, out hits[i], NavMesh.AllAreas))
            {
                // A blocked ray gives a point 0.3 short of the hit only when the hit is farther
                // than 1 unit away; closer hits give no position at all.
                if (hits[i].distance > 1.0f)
                {
                    // spawn non penetrating the obstacle
                    spawnPositions.Add(origin + dir * (hits[i].distance - 0.3f));
                }
            }
            else
            {
                // spawn without penetrating the object
                spawnPositions.Add(origin + dir * spawnRadius);
            }

            angle += angleStep;
        }

        // cannot get any spawn position? Spawn above the companion
        if (spawnPositions.Count < 1)
        {
            spawnPositions.Add(targetObject.cachedTransform.position);
        }
    }

    void SpawnAround()
    {
        ScanArea();
        //spawn positions
        for (int i = 0; i < numToSpawn; ++i)
        {
            // Points are picked at random with replacement, so several dementors can share one;
            // each dementor is turned to face the target.
            Vector3 oSpawnPos = spawnPositions[Random.Range(0, spawnPositions.Count)];
            Vector3 oDir = targetObject.cachedTransform.position - oSpawnPos;
            Quaternion oRotation = Quaternion.LookRotation(oDir);

            InternalSpawnDementor(spawnDelay, oSpawnPos, oRotation, this);
        }

        // Counted at once, before any coroutine has spawned; failed or cancelled spawns lower the
        // count later through OnDementorDead.
        numSpawned = numToSpawn;
        targetObject.OnDementorSpawn(numToSpawn);
    }

    void InternalSpawnDementor(float delay, Vector3 position, Quaternion rotation, IDememtorSpawner spawner)
    {
        CoroTask oTask = new CoroTask();
        oTask.delay = delay;
        oTask.spawned = false;
        oTask.position = position;
        oTask.rotation = rotation;
        oTask.spawner = spawner;
        // The task keeps its own enumerator so that Deactivate can stop exactly this coroutine.
        oTask.coro = SpawnCoro(oTask);

        spawnCoroutines.Add(oTask);

        StartCoroutine(oTask.coro);
    }


    /// <summary>
    /// Waits out the delay, snaps to the NavMesh, shows particles and waits for end of frame. It
    /// then instantiates a random prefab only if spawning is still allowed. Every failure path
    /// reports a death, and each path removes the task.
    /// </summary>
    IEnumerator SpawnCoro(CoroTask task)
    {
        if (!task.spawned)
        {
            yield return new WaitForSeconds(task.delay);

            task.spawned = true;
        }

        NavMeshHit hit;
        // -1 is the all-areas mask; when no NavMesh point lies within spawnRadius, this spawn is
        // aborted.
        if (!NavMesh.SamplePosition(task.position, out hit, spawnRadius, -1))
        {
            Debug.LogError("Invalid spawn position. Unable to spawn dementor");
            if (task.spawner != null)
            {
                task.spawner.OnDementorDead();
            }
            spawnCoroutines.Remove(task);
            yield break;
        }
        task.position = hit.position;

        if (particles)
        {
            ObjectPoolSystem.InstantiateGameObject(particles, task.position, task.rotation);
        }
        
        // the object spawning needs to be delayed at the end of frame
        yield return new WaitForEndOfFrame();

        // Conditions may have changed during the two waits, so spawning is checked again here.
        if (CanSpawn())
        {
            // randomly select which dementor to use
            GameObject dementorPrefab = prefabs[Random.Range(0, prefabs.Length)];

            // instantiate at a position 
            GameObject oDementorGameObject = ObjectPoolSystem.InstantiateGameObject(
                dementorPrefab,
                task.position,
                task.rotation
                );
            Dementor dementor = oDementorGameObject.GetComponent<Dementor>();

            // The new dementor is linked to the spawner that requested it.
            dementor.spawner = task.spawner;
        }
        else 
        {
            if (task.spawner != null)
            {
                task.spawner.OnDementorDead();
            }
        }

        spawnCoroutines.Remove(task);
    }


    /// <summary>
    /// Data for one pending spawn. spawned marks that the delay has passed, so a coroutine run
    /// again on the same task skips the wait.
    /// </summary>
    public class CoroTask
    {
        public bool spawned;
        public float delay;
        public Vector3 position;
        public Quaternion rotation;
        public IDememtorSpawner spawner;
        
        public IEnumerator coro;
    }
}

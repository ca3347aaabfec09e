/*
 * Spawns one pooled fireball at the spawn point's position and rotation when something enters or
 * stays in the trigger, at most once per delay seconds. The coroutine holds the spawning flag for
 * the whole delay, so trigger events during it do nothing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SpawnFireball : MonoBehaviour {

    public float spawnQuantity;
    public GameObject spawnLoopElement;
    public GameObject spawnPoints;
    public float delay;
    bool spawning = false;

    void OnTriggerEnter(Collider other)
    {
        // Start Coroutine
        StartSpawnFireball();

    }

    void OnTriggerStay(Collider other)
    {
        // Start Coroutine
        StartSpawnFireball();
    }

    public void StartSpawnFireball()
    {
        if (!spawning)
        {
            StartCoroutine(SpawnLoopCoroutine());
        }
    }

    IEnumerator SpawnLoopCoroutine()
    {
        spawning = true;

        ObjectPoolSystem.InstantiateGameObject(spawnLoopElement, spawnPoints.transform.position, spawnPoints.transform.rotation, null);
        yield return new WaitForSeconds(delay);

        // Clearing the flag after the wait lets the next stay event spawn again, so a body that
        // stays inside gets a fireball about every delay seconds.
        spawning = false;
       
    }
    

}

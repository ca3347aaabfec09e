/*
 * Drives an enemy's summon attacks. StartSpawnAI shows the spawn effects and activates a fixed set
 * of objects once. StartSpawnLoopAI makes the enemy immune through SendMessage and starts a
 * coroutine that spawns pooled copies of one prefab at random spawn points, one every delay
 * seconds. When the loop ends, the coroutine sets the "SpawnDone" animator trigger, hides the
 * effects and lifts the immunity.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SpawnAttackAI_effect : MonoBehaviour {

    [Header("Spawn OneTime Only")]
    public GameObject[] spawnsOnceElements;

    [Header ("Spawn Loop")]
    public float spawnQuantity;
    public GameObject spawnLoopElement;
    public GameObject[] spawnPoints;
    public float delay;

    // Effetto Spawn
    public ParticleSystem particleEffect;
    public GameObject spawnEffect;
    public Transform pivotEffect;

    public bool destroySpawnedOnDead;

    Animator animatorEnemy;


    /// <summary>
    /// Index of the spawn point chosen for the current iteration of the loop.
    /// </summary>
    int random;

    // Use this for initialization
    void Start () {
        animatorEnemy = GetComponent<Animator>();
    }

    public void StartSpawnAI()
    {
        if (spawnEffect != null)
        {
           if(!spawnEffect.activeSelf)
            { 
            spawnEffect.SetActive(true);
            }
        }

        if (particleEffect != null)
        {
            if (!particleEffect.isPlaying)
            {
                particleEffect.Play();
            }
        }

        for (int i=0; i < spawnsOnceElements.Length; i++)
        {
            spawnsOnceElements[i].SetActive(true);
        }
    }

    public void StartSpawnLoopAI()
    {
        if (spawnEffect != null)
        {
            if (!spawnEffect.activeSelf)
            {
                // The effect object and the particles are moved to pivotEffect only in the loop
                // variant, and only when they are not already showing.
                spawnEffect.transform.position = pivotEffect.position;
                spawnEffect.SetActive(true);
            }
        }

        if (particleEffect != null)
        {
            if (!particleEffect.isPlaying)
            {
                particleEffect.transform.position = pivotEffect.position;
                particleEffect.Play();
            }
        }

        //Imune
        gameObject.SendMessage("SetImmunity");
        
        StartCoroutine(SpawnLoopCoroutine());
    }

    IEnumerator SpawnLoopCoroutine()
    {
        // spawnQuantity is a float, so a fractional value rounds up. For example, 2.5 runs for i =
        // 0, 1 and 2, which gives three spawns.
        for (int i = 0; i < spawnQuantity; i++ )
        {
            if(spawnPoints.Length == 1)
            {
                random = 0;
            }
            else
            {
                random = Random.Range(0, spawnPoints.Length);
            }

            GameObject go = ObjectPoolSystem.InstantiateGameObject(spawnLoopElement, spawnPoints[random].transform.position, spawnPoints[random].transform.rotation);
            // set the enemy owner so that the object knows when to destroy
            DestroySpawnedOnBossDead spawnedObject = go.GetComponent<DestroySpawnedOnBossDead>();
            if(spawnedObject!=null)
            {
                // Records this enemy as the spawned object's owner when the object carries a
                // DestroySpawnedOnBossDead component.
                spawnedObject.enemyOwner = GetComponent<Enemy>();
            }

            yield return new WaitForSeconds(delay);
        }

        // These final steps run only if the loop finishes. Stopping the coroutine earlier, for
        // example by disabling the object, skips the trigger and the ResetImmunity message.
        animatorEnemy.SetTrigger("SpawnDone");
        if (spawnEffect != null)
        {
            if (spawnEffect.activeSelf)
            {
                spawnEffect.SetActive(false);
            }
        }

        if (particleEffect != null)
        {
            particleEffect.Stop();
        }

        // remove Imune
        gameObject.SendMessage("ResetImmunity");
    }
}

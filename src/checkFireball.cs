/*
 * Spawns a pooled fireball at origin when any collider enters or stays in the trigger and can also
 * play an Interactor. With ricercante set, it passes the collider to the fireball through
 * AssignAttractor, the method ParticleMagnet provides.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class checkFireball : MonoBehaviour
{
    public float delay;
    
    bool isShooting;

    public GameObject fireball;
    public Transform origin;
    public Interactor interactorToPlay;
    public bool ricercante;

    void OnTriggerEnter(Collider other)
    {
        StartFireball(other);

    }

    void OnTriggerStay(Collider other)
    {
        StartFireball(other);

    }

    public void StartFireball(Collider other)
    {
        if (!isShooting)
        {
            isShooting = true;

            if (interactorToPlay != null)
            {
                interactorToPlay.Play();
            }

            GameObject tempGO = ObjectPoolSystem.InstantiateGameObject(fireball, origin.position, origin.rotation, null);
            if (ricercante)
            {
                tempGO.SendMessage("AssignAttractor", (Collider)other);
            }
            // Only a positive delay clears isShooting later, so the shooter fires again every
            // delay seconds while something stays inside; otherwise it fires a single time.
            if (delay > 0)
            {
                StartCoroutine(ExecuteAfterTime());
            }
        }
    }

    IEnumerator ExecuteAfterTime()
    {
        yield return new WaitForSeconds(delay);
        isShooting = false;
    }
}

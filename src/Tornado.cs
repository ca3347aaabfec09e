/*
 * Removes a tornado in two steps. Destroy hides its objects and stops every particle system under
 * particle at once. After delayBeforeDeactivate seconds it deactivates the whole object, giving
 * the stopped particles time to fade out.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Tornado : MonoBehaviour {

    public GameObject objects;
    public GameObject particle;
    public float delayBeforeDeactivate = 2;

    public void Destroy()
    {
        StartCoroutine(DestroyCoroutine());
    }

	IEnumerator DestroyCoroutine() {
        objects.SetActive(false);

        ParticleSystem[] tornadoParticle = particle.GetComponentsInChildren<ParticleSystem>();
        foreach (ParticleSystem particle in tornadoParticle)
        {
            particle.Stop();
        }

        yield return new WaitForSeconds(delayBeforeDeactivate);

        gameObject.SetActive(false);
    }
}

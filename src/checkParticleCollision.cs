/*
 * Hides a trap at Start and, when its particles hit an object with any listed tag, moves the trap
 * there and shows it.
 */
using UnityEngine;

public class checkParticleCollision : MonoBehaviour
{
    public string[] tagsToDetect;
    public GameObject trappola;
    ParticleSystem particle;

    void Start()
    {
        trappola.SetActive(false);
    }

    void OnParticleCollision(GameObject other)
    {
        CheckTags(other);
        // Runs on every hit, tagged or not, and returns this object to the pool after 3.5 seconds.
        DestroyObject();
    }

    void CheckTags(GameObject other)
    {
        for (int i = 0; i < tagsToDetect.Length; i++)
        {
            if (other.gameObject.CompareTag(tagsToDetect[i]))
            {
                trappola.transform.position = other.transform.position;
                trappola.SetActive(true);
            }
        }
    }

    void DestroyObject()
    {
        ObjectPoolSystem.DestroyGameObject(gameObject, 3.5f);
    }
}

/*
 * Swaps an intact object for its broken version when a collider with the chosen tag enters the
 * trigger, then plays effects, reveals an optional hidden item and saves. SetDestroyed does only
 * the state change: it disables the trigger, wakes the physics pieces through
 * DisableRigidbodyIfSleeping and swaps the two objects, while SetNormal shows the intact object
 * again. The hint particle plays only while a hidden item is assigned.
 */
using UnityEngine;
using UnityEngine.Events;

public class DestructibleItem : MonoBehaviour
{
    public string tagToDetect;
    public GameObject item, itemDestroyed, hiddenItem;
    public ParticleSystem hiddenParticleHint, particle;
    public CullableAudioSource sfx;
    public SaveObject saveObject;
    [SerializeField] DisableRigidbodyIfSleeping[] objectsToDisable;
    public Collider trigger;

    void Start()
    {
        if (hiddenItem != null && hiddenParticleHint != null && !hiddenParticleHint.isPlaying)
        {
            hiddenParticleHint.Play();
        }
        else if (hiddenItem == null && hiddenParticleHint != null && hiddenParticleHint.isPlaying)
        {
            hiddenParticleHint.Stop();
        }

    }

    void OnTriggerEnter(Collider other)
    {
        // Once itemDestroyed is active, later entries are ignored, so the object breaks a single
        // time.
        if (!itemDestroyed.activeSelf && other.gameObject.CompareTag(tagToDetect))
        {
            OnEnterAction();
        }
    }

    public void SetNormal()
    {
        item.SetActive(true);
        itemDestroyed.SetActive(false);
        if (hiddenItem != null && hiddenParticleHint != null && !hiddenParticleHint.isPlaying)
        {
            hiddenParticleHint.Play();
        }
    }

    public void SetDestroyed()
    {
        trigger.enabled = false;

        for (int i = 0; i < objectsToDisable.Length; i++)
        {
            objectsToDisable[i].OnAwakeObjects();
        }

        itemDestroyed.SetActive(true);
        item.SetActive(false);
    }

    void OnEnterAction()
    {
        SetDestroyed();

        if (particle != null)
        {
            particle.Play();
        }
        if (sfx != null)
        {
            sfx.Play();
        }

        if (hiddenItem != null)
        {
            // The hint stops as soon as the hidden item is shown.
            hiddenItem.SetActive(true);
            if (hiddenParticleHint != null)
            {
                hiddenParticleHint.Stop();
            }
        }

        if (saveObject != null)
        {
            saveObject.SaveWithContext();
        }
    }
}

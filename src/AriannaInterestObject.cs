/*
 * Base for objects the companion character reacts to, with the reaction supplied by StartInteract
 * in subclasses. When the companion's collider enters, the interaction runs at once unless
 * interactWhenArrived defers it to OnReachedCenter; either way the object then disables itself and
 * its collider. Its saved state is an int: -1 for an inactive object, 0 for still usable, 1 for
 * used.
 */
using System;
using UnityEngine;

public abstract class AriannaInterestObject : SaveObject
{
    [NonSerialized]
    public Transform cachedTransform;
    public bool interactWhenArrived;
    public bool disableObjectIfUsed;
    public Collider objectCollider;

    void Awake()
    {
        cachedTransform = transform;
    }

    public virtual Vector3 GetNearestAnchor(Arianna arianna)
    {
        return cachedTransform.position;
    }

    public void OnReachedCenter(Arianna arianna)
    {
        if(enabled && interactWhenArrived) {
            StartInteract(arianna);
            arianna.InteractWithInterest(this);
            DisableInteraction();
        }
    }

    public void DisableInteraction()
    {
        enabled = false;
        objectCollider.enabled = false;
    }

    protected void TriggerEnterDelegate(Arianna arianna)
    {
        // No interaction while IsHandByHand or forceFollow is set on the companion.
        if(arianna.IsHandByHand || arianna.forceFollow)
            return;
        if(!interactWhenArrived) {
            StartInteract(arianna);
            arianna.InteractWithInterest(this);
            DisableInteraction();
            SaveWithContext();
        }
    }

    public abstract void StartInteract(Arianna arianna);

    void OnTriggerEnter(Collider other)
    {
        if(!enabled || !other.CompareTag("CompanionAI"))
            return;
        TriggerEnterDelegate(other.GetComponent<Arianna>());
    }

    public override void Load(SaveDataContext context)
    {
        int state = 0;
        // Without a key nothing is loaded and the object keeps its scene state.
        if(string.IsNullOrEmpty(key))
            return;
        if(context.gameData.LoadInt(key, ref state)) {
            // A used object (1) is hidden instead of merely disabled when disableObjectIfUsed is
            // set.
            if(state == -1 || (disableObjectIfUsed && state == 1)) {
                gameObject.SetActive(false);
            } else if(state == 0) {
                gameObject.SetActive(true);
                enabled = true;
            } else if(state == 1) {
                DisableInteraction();
            }
        }
    }

    protected override void SaveWithContext(SaveDataContext context)
    {
        int status;

        if(string.IsNullOrEmpty(key))
            return;

        if(gameObject.activeSelf) {
            if(!enabled)
                status = 1;
            else
                status = 0;
        } else {
            status = -1;
        }
        context.gameData.SetObject(key, status);
    }
}

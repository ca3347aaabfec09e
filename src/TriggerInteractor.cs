/*
 * Starts an interactor when the tagged objects are inside the trigger. The component records the
 * Unity layer of each collider reported inside as a bit in a mask. The TagsCollection decides
 * whether any, or all, of its layers are present. A match plays the interactor unless it is
 * already playing. With onlyOnce, the first match disables this component and its collider.
 */
using UnityEngine;

public class TriggerInteractor : MonoBehaviour
{
    public Interactor interactor;           //pulsante o macro che avvia l'animazione o il dialogo
    public TagsCollection tags;             //nomi tag che attivano il pulsante
    public bool onlyOnce;                   //attiva 1 volta sola
    public bool allTagsInside;              //tutti i personaggi devono entrare nel trigger

    /// <summary>
    /// One bit per layer, 0 to 31, of colliders seen inside.
    /// </summary>
    private int layerMask;

    void OnTriggerStay(Collider other)  
    {
        if (!isActiveAndEnabled)
            return;

        // Stay rechecks every physics step, so while the condition holds the interactor is played
        // again each time it finishes, unless onlyOnce is set.
        layerMask |= 1 << other.gameObject.layer;
        CheckAction();
    }

    void OnTriggerEnter(Collider other)
    { 
        if (!isActiveAndEnabled)
            return;

        layerMask |= 1 << other.gameObject.layer;
        CheckAction();
    }

    void OnTriggerExit(Collider other)
    { 
        if (!isActiveAndEnabled)
            return;

        // Bits are per layer, so one of two colliders on the same layer leaving clears the bit
        // until the next Stay restores it.
        layerMask &= ~(1 << other.gameObject.layer);
    }

    void CheckAction()
    {
        bool atLeastOne = false;
        if (allTagsInside)
        {
            atLeastOne = tags.AllLayersSet(layerMask);
        }
        else
        {
            atLeastOne = tags.AnyLayerSet(layerMask);
        }

        if (atLeastOne)
        {
            if (!interactor.isPlaying)
                interactor.Play();

            // Disarms even when the interactor was already playing and was not started by this
            // call.
            if (onlyOnce)
            {
                enabled = false;
                GetComponent<Collider>().enabled = false;
            }
        }
    }
}

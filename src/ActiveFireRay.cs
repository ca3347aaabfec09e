/*
 * Shows a fire ray effect and plays its sound while a collider on a layer in the tag collection is
 * inside the trigger. On exit it hides the effect and stops the sound. The trigger callbacks keep
 * a bitmask of the layers seen, and CheckAction tests that mask against the collection.
 */
using UnityEngine;

public class ActiveFireRay : MonoBehaviour
{
    public EffectSettings gameObjectTarget;
    public TagsCollection tags;

    public AudioSource sfx;

    int layerMask;

    private void OnTriggerStay(Collider other)
    {
        if(!isActiveAndEnabled)
        {
            return;
        }

        // Each layer has one bit: a collider on layer 8 sets 1 << 8 = 256.
        layerMask |= (1 << other.gameObject.layer);
        CheckAction();
    }

    private void OnTriggerEnter(Collider other)
    {
        if (!isActiveAndEnabled)
        {
            return;
        }

        layerMask |= (1 << other.gameObject.layer);
        CheckAction();
    }

    private void OnTriggerExit(Collider other)
    {
        if (!isActiveAndEnabled)
        {
            return;
        }

        // Exit clears the leaving collider's layer bit. Another collider on the same layer that is
        // still inside sets the bit again on its next stay event and shows the effect again.
        layerMask &= ~(1 << other.gameObject.layer);
        if (gameObjectTarget.IsVisible)
        {
            gameObjectTarget.IsVisible = false;
            sfx.Stop();
        }
    }

    private void CheckAction()
    {
        bool result = false;
        result = tags.AnyLayerSet(layerMask);
        if (result)
        {
            gameObjectTarget.IsVisible = true;
            // The sound starts only when it is not already playing, so stay events do not restart it.
            if (!sfx.isPlaying) sfx.Play();
        }
    }

}

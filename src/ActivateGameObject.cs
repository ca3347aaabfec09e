/*
 * Switches a target object on while colliders on matching layers occupy this trigger, and off when
 * they leave. FixedUpdate clears a layer bitmask, OnTriggerStay ORs in each staying collider's
 * layer, and LateUpdate tests the mask against the tag collection.
 */
using UnityEngine;

public class ActivateGameObject : MonoBehaviour {
    public GameObject gameObjectTarget;
    public TagsCollection tags;
    public bool onlyOnce;
    public float delayLoop;
    public bool allTagsInside;
    private int layerMask;
    private bool activated;

    void OnDisable()
    {
        // Keeps a queued Activate from firing after this component is disabled.
        CancelInvoke("Activate");
    }

    void OnTriggerStay(Collider other)
    {
        if (!isActiveAndEnabled)
            return;
        // A collider on layer 8 adds 1 << 8 = 256 to the mask.
        layerMask |= 1 << other.gameObject.layer;
    }

    void FixedUpdate()
    {
        // Runs before the step's trigger callbacks, so the mask reflects only the latest physics
        // step.
        layerMask = 0;
    }

    void LateUpdate()
    {
        CheckActions();
    }

    void CheckActions()
    {
        // An empty trigger deactivates the target at once and drops any pending delayed Activate.
        if (layerMask == 0) {
            activated = false;
        }
        else {
            if (allTagsInside) {
                activated = tags.AllLayersSet(layerMask);
            }
            else {
                activated = tags.AnyLayerSet(layerMask);
            }
        }

        if (!activated)
            CancelInvoke("Activate");

        if (activated) {
            if (!gameObjectTarget.activeSelf) {
                // With a delay, a single Invoke is kept queued until the target turns active.
                if (delayLoop > 0) {
                    if (!IsInvoking("Activate"))
                        Invoke("Activate", delayLoop);
                }
                else
                    Activate();
            }
        }
        else if (gameObjectTarget.activeSelf) {
            gameObjectTarget.SetActive(false);
        }
    }

    void Activate()
    {
        if (!gameObjectTarget.activeSelf)
            gameObjectTarget.SetActive(true);
        if (onlyOnce) {
            // Disabling the collider as well stops further trigger callbacks after the first
            // activation.
            enabled = false;
            GetComponent<Collider>().enabled = false;
        }
    }
}

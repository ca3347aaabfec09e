/*
 * Tracks the interactables whose triggers the character is inside and runs at most one interaction
 * at a time. OnTriggerEnter files each interactable into a manual or an automatic list; every
 * LateUpdate advances the current interaction, starts and polls automatic ones in range, then
 * rebuilds inRange from the manual list. GetClosestTrigger and UpdateLookAt read inRange, so
 * between LateUpdates they see the previous frame's result. StartInteraction and
 * StopCurrentInteractable set and undo immunity, movement lock and enemy collisions.
 */
using Invector;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Basic character interactor, listen OnTrigger for Interactables and manage the current state of interaction
/// </summary>
public class CharacterInteraction : MonoBehaviour
{
    List<Interactable> interactables;
    List<Interactable> autoInteractables;
    List<Interactable> inRange;
    List<Interactable> autoActionActivated;
    vCharacter character;
    Transform lookatTarget;
    float headIkWeight;
    Interactable interactionHandler;
    [Header("Head IK")]
    public float weightSpeed;
    public float headWeight;
    public float bodyWeight;
    Transform cachedTransform;

    void Start()
    {
        // The lists exist only after Start; OnTriggerEnter's null check on character keeps it from
        // using them earlier.
        interactables = new List<Interactable>(8);
        autoInteractables = new List<Interactable>(8);
        inRange = new List<Interactable>(8);
        autoActionActivated = new List<Interactable>(8);
        character = GetComponent<vCharacter>();
        cachedTransform = transform;
    }

    public bool inInteraction
    {
        get
        {
            // Unity's object-to-bool conversion: false when no handler is set or it has been
            // destroyed.
            return interactionHandler;
        }
    }

    public void OnDead()
    {
        interactables.Clear();
        inRange.Clear();
        autoInteractables.Clear();
    }

    /// <summary>
    /// Start the interaction with target interactable
    /// </summary>
    public bool StartInteraction(Interactable interactable)
    {
        if (interactable == null)
            return false;
        if (inInteraction)
            return false;
        // The interactable may refuse, leaving this state unchanged.
        if (!interactable.StartInteraction(character))
            return false;
        interactionHandler = interactable;
        // StopCurrentInteractable resets immunity under the same check, so interruptable must not
        // change while the interaction runs.
        if (!interactable.interruptable)
        {
            character.SetImmunity();
            if(character.isPlayer)
                character.companionCharacter.SetImmunity();
        }
        character.lockMovement = true;
        character.DisableEnemyCollisions();
        return true;
    }

    /// <summary>
    /// End the current interaction
    /// </summary>
    public void StopInteraction()
    {
        if (interactionHandler != null)
            StopCurrentInteractable();
        character.EnableEnemyCollisions();
    }

    public InteractObject CurrentInteractor()
    {
        if (interactionHandler != null)
            return interactionHandler.current;
        return null;
    }

    public Interactable CurrentInteractable()
    {
        return interactionHandler;
    }

    /// <summary>
    /// The Closest interactable from the character in range
    /// </summary>
    public Interactable GetClosestTrigger()
    {
        if (character.IsAlive)
        {
            var index = GetClosestTriggerIndex();
            if (index >= 0)
                return inRange[index];
        }
        return null;
    }

    public int GetClosestTriggerIndex()
    {
        if (inRange.Count == 0)
            return -1;
        // A single entry is returned without measuring distance.
        if (inRange.Count == 1)
            return 0;
        int closestIndex = -1;
        float closestDist = float.PositiveInfinity;
        for (int i = 0; i < inRange.Count; i++)
        {
            // Destroyed entries are skipped; if every entry is destroyed the result is -1.
            if (inRange[i])
            {
                // Squared distance keeps the ordering without a square root: 2 and 3 units compare
                // as 4 and 9.
                float dist = Vector3.SqrMagnitude(inRange[i].cachedTransform.position - cachedTransform.position);
                if(dist < closestDist)
                {
                    closestIndex = i;
                    closestDist = dist;
                }
            }
        }
        return closestIndex;
    }

    public void UpdateLookAt()
    {
        int index = GetClosestTriggerIndex();
        if (index >= 0)
        {
            if (inRange[index].lookAt)
            {
                lookatTarget = inRange[index].cachedTransform;
                // With weightSpeed 2 at 50 frames per second the weight rises 0.04 a frame and
                // reaches 1 after 25 frames.
                headIkWeight = Mathf.Clamp(headIkWeight + weightSpeed * Time.deltaTime, 0f, 1);
            }
            else
            {
                lookatTarget = null;
                headIkWeight = Mathf.Clamp(headIkWeight - weightSpeed * Time.deltaTime, 0, 1);
            }
        }
        else
        {
            // With nothing in range lookatTarget keeps its last value while the weight fades.
            headIkWeight = Mathf.Clamp(headIkWeight - weightSpeed * Time.deltaTime, 0, 1);
        }
        character.SetLookAtTarget(lookatTarget);
    }

    void LateUpdate()
    {
        inRange.Clear();
        if (interactionHandler != null)
        {
            if (!interactionHandler.UpdateInteraction())
                StopCurrentInteractable();
        }
        // Iterates backwards so RemoveAt does not shift entries still to be visited.
        for (int i = autoInteractables.Count - 1; i >= 0; i--)
        {
            if (autoInteractables[i] != null && autoInteractables[i].IsInRange(character) && !autoInteractables[i].inInteraction)
            {
                // Started auto interactions move to autoActionActivated and leave
                // autoInteractables, so a new trigger entry is needed to fire them again.
                autoActionActivated.Add(autoInteractables[i]);
                autoInteractables[i].StartInteraction(character);
                autoInteractables.RemoveAt(i);
            }
        }
        for (int i = autoActionActivated.Count - 1; i >= 0; i--)
        {
            autoActionActivated[i].UpdateInteraction();
            // Polled every frame until the interactable reports it is no longer in interaction.
            if (!autoActionActivated[i].inInteraction)
                autoActionActivated.RemoveAt(i);
        }
        for (int i = 0; i < interactables.Count; i++)
        {
            if (interactables[i] != null && interactables[i].IsInRange(character))
                inRange.Add(interactables[i]);
        }
    }

    void StopCurrentInteractable()
    {
        if (!interactionHandler.interruptable)
        {
            character.ResetImmunity(); 
            if (character.isPlayer)
                character.companionCharacter.ResetImmunity();
        }
        // A disabled or inactive interactable is dropped so it is not offered again.
        if (!interactionHandler.isActiveAndEnabled)
            interactables.Remove(interactionHandler);
        interactionHandler.EndInteraction();
        // A reaction that cannot be interrupted goes on: it is polled with the auto actions until
        // it ends and saves.
        if (interactionHandler.inInteraction)
            autoActionActivated.Add(interactionHandler);
        interactionHandler = null;
        character.lockMovement = false;
        character.EnableEnemyCollisions();
    }

    void OnTriggerEnter(Collider c)
    {
        var interactable = c.GetComponent<Interactable>();
        if (character == null || character.isDead || interactable == null || !interactable.enabled || interactable.inInteraction)
            return;

        if (interactable.autoAction)
        {
            // Contains guards against duplicates when an object has several colliders or
            // re-enters.
            if (!autoInteractables.Contains(interactable))
                autoInteractables.Add(interactable);
        }
        else if (!interactables.Contains(interactable))
            interactables.Add(interactable);
    }

    void OnTriggerExit(Collider c)
    {
        var interactable = c.GetComponent<Interactable>();
        if (interactable != null)
        {
            // The list is chosen by the current autoAction flag, so changing it while inside
            // leaves the entry in the other list.
            if (interactable.autoAction)
                autoInteractables.Remove(interactable);
            else
                interactables.Remove(interactable);
        }
    }
}

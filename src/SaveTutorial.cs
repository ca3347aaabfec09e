using UnityEngine;

/// <summary>
/// Special case save component to handle the tutorial.
/// </summary>
public class SaveTutorial : SaveObject
{
    public Interactable interactable;

    /// <summary>
    /// Load the saved data from game data and restore interactable state.
    /// </summary>
    /// <param name="context"></param>
    public override void Load(SaveDataContext context)
    {
        InteractableState interactableState = context.gameData.GetObject<InteractableState>(key, null);
        if (interactableState != null)
        {
            Restore(interactableState);
        }
    }

    /// <summary>
    /// Save the save data in game data
    /// </summary>
    /// <param name="context"></param>
    protected override void SaveWithContext(SaveDataContext context)
    {
        InteractableState interactableState = context.gameData.GetObject<InteractableState>(key, null);

        // if it doesn't exist, crate it
        if (interactableState == null)
        {
            interactableState = context.factory.Create<InteractableState>();
            context.gameData.SetObject(key, interactableState);
        }

        // Encoding: -1 inactive object, 0 interactable enabled, 1 interaction disabled; Restore
        // decodes the same values.
        SaveInteractableState(interactableState);
    }

    /// <summary>
    /// Save the interactable state on the game data state.
    /// </summary>
    /// <param name="interactableState"></param>
    private void SaveInteractableState(InteractableState interactableState)
    {
        interactableState.numActivation = interactable.activationsCount;

        // An inactive object takes priority over the interactable's enabled flag.
        if(!gameObject.activeSelf)
        {
            interactableState.state = -1;
        }
        else if (interactable.enabled)
        {
            interactableState.state = 0;
        }
        else
        {
            interactableState.state = 1;
        }
    }

    /// <summary>
    /// Restore data state object for interactable.
    /// </summary>
    /// <param name="interactableState"></param>
    private void Restore(InteractableState interactableState)
    {
        // The activation count is restored for every state, including unknown ones.
        interactable.activationsCount = interactableState.numActivation;

        if(interactableState.state == -1)
        {
            gameObject.SetActive(false);
        }
        else if(interactableState.state == 0)
        {
            gameObject.SetActive(true);
            interactable.enabled = true;
        }
        else if(interactableState.state == 1)
        {
            // State 1 does not reactivate the object; it keeps its current active state.
            interactable.DisableInteraction();
        }
        else
        {
            // An unknown state is only logged, leaving the object as it is.
            dbg.LogErrorFormat("Unknown state {0} for interactable {1}", interactableState.state, key);
        }
    }
}

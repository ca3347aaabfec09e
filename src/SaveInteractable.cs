/*
 * Persists an interactable's activation count, along with whether it is inactive, enabled or
 * disabled, in an InteractableState object under the object's key. A SaveObjectsState on the same
 * GameObject is loaded and saved along with it, so dependent objects follow the interactable.
 * While dirtyFlag is set, saving is skipped entirely. SetDirty passes the flag on to the
 * dependents.
 */
using UnityEngine;

public class SaveInteractable : SaveObject
{

	public Interactable interactable;

    public override void Load(SaveDataContext context)
	{
        InteractableState state = context.gameData.GetObject<InteractableState>(key, null);
        
        if(state!=null)
        {
            // The activation count is restored before the active and enabled changes below.
            interactable.activationsCount = state.numActivation;
            if( state.state == STATE.INACTIVE)
            {
                interactable.gameObject.SetActive(false);
            }
            else if( state.state == STATE.ENABLED)
            {
                interactable.gameObject.SetActive(true);
                interactable.enabled = true;
            }
            else if(state.state == STATE.DISABLED)
            {
                // DISABLED only disables interaction; the GameObject's active flag is left as it
                // is.
                interactable.DisableInteraction();
            }
            else
            {
                dbg.LogErrorFormat("Unknown state {0} for interactable {1}", state.objectsState, key);
            }

            // Dependents are loaded only when a saved state for this interactable exists.
            SaveObjectsState objSave = base.GetComponent<SaveObjectsState>();
            if (objSave != null)
            {
                objSave.Load(context);
            }
        }
    }

    protected override void SaveWithContext(SaveDataContext context)
	{
        // While dirty, neither this state nor the dependents' states are written.
        if (!dirtyFlag)
        {
            InteractableState state = context.gameData.GetObject<InteractableState>(key, null);

            if (state == null)
            {
                state = context.factory.Create<InteractableState>();
                context.gameData.SetObject(key, state);
            }

            state.numActivation = interactable.activationsCount;
            if (!interactable.gameObject.activeSelf)
            {
                state.state = STATE.INACTIVE;
            }
            else
            {
                if (interactable.enabled == true)
                {
                    state.state = STATE.ENABLED;
                }
                else
                {
                    state.state = STATE.DISABLED;
                }
            }

            SaveObjectsState objSave = base.GetComponent<SaveObjectsState>();
            if (objSave != null)
            {
                objSave.Save(context);
            }
        }
    }

    /// <summary>
    /// Clearing the flag makes SaveObjectsState save each dependent at once.
    /// </summary>
    public void SetDirty(bool dirty)
    {
        dirtyFlag = dirty;
        SaveObjectsState objSave = base.GetComponent<SaveObjectsState>();
        if (objSave != null)
        {
            objSave.SetDirty(dirty);
        }
    }

    protected override string InternalWarnings()
    {
        if (interactable == null)
        {
            return "Must set interactable field";
        }

        return "Remember to assign any dependent object and to set on them the correct SaveObject in case you want to store complex/custom object state";
    }

}

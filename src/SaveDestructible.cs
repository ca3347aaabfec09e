/*
 * Persists a destructible item as INACTIVE, NORMAL or DESTROYED in a DestructibleState object
 * stored under this object's key. Save decides the state from whether the item's own GameObject is
 * active and whether its itemDestroyed object is active. Load reactivates the item and calls
 * SetNormal or SetDestroyed to match.
 */
using UnityEngine;

public class SaveDestructible : SaveObject
{
    public DestructibleItem destructible;

    public override void Load(SaveDataContext context)
    {
        DestructibleState state = context.gameData.GetObject<DestructibleState>(key, null);

        // With no saved state, or with a state value not handled below, the item keeps its scene
        // setup.
        if(state != null)
        {
            if(state.state == STATE.INACTIVE )
            {
                destructible.gameObject.SetActive(false);
            }
            else if(state.state == STATE.NORMAL)
            {
                destructible.gameObject.SetActive(true);
                destructible.SetNormal();

            }
            else if(state.state == STATE.DESTROYED)
            {
                destructible.gameObject.SetActive(true);
                destructible.SetDestroyed();
            }
            

        }
    }

    protected override void SaveWithContext(SaveDataContext context)
    {
        DestructibleState state = context.gameData.GetObject<DestructibleState>(key, null);

        // A DestructibleState is created and stored under the key only the first time; later saves
        // update the fields of the state object fetched here.
        if (state == null)
        {
            state = context.factory.Create<DestructibleState>();
            context.gameData.SetObject(key, state);
        }

        if (!destructible.gameObject.activeSelf)
        {
            state.state = STATE.INACTIVE;
        }
        else
        {
            // The item counts as destroyed exactly when its itemDestroyed object is active.
            if(!destructible.itemDestroyed.activeSelf)
            {
                state.state = STATE.NORMAL;
            }
            else
            {
                state.state = STATE.DESTROYED;
            }
        }

    }
    /// <summary>
    /// The first check returns early, so the hidden item is only looked at when the destructible
    /// reference is set.
    /// </summary>
    protected override string InternalWarnings()
    {
        if(destructible == null)
        {
            return "You must set the reference to the destructible item";
        }
        // A hidden item without a SaveObject component triggers the reminder; if it has one, an
        // empty string is returned.
        if (destructible.hiddenItem != null)
        {
            var saveHiddenItem = destructible.hiddenItem.GetComponent<SaveObject>();

            if (saveHiddenItem == null)
            {
                return "Remember to set the correct save object to hidden item";
            }
        }
        return string.Empty;
    }
}

using UnityEngine;
using System;

/// <summary>
/// helper for single thread
/// </summary>
public struct WorkGuard
{
    /// <summary>
    /// This is a struct, so copying it copies the lock state. It must stay a field that is used in
    /// place, or the lock has no effect.
    /// </summary>
    private bool locked;

    /// <summary>
    /// is the guard locked
    /// </summary>
    public bool isLocked
    {
        set{ locked = value; }
        get{ return locked; }
    }

    /// <summary>
    /// lock the guard
    /// </summary>
    /// <returns></returns>
    public bool Lock()
    {
        // Lock returns false when the guard is already held, which is how calls made during a save
        // or load are skipped.
        if (!locked)
        {
            locked = true;
            return true;
        }
        return false;
    }

    /// <summary>
    /// unlock the guard
    /// </summary>
    public void Unlock()
    {
        locked = false;
    }
}

/// <summary>
/// Saveable Object
/// </summary>
/// <remarks>
/// this is used to create you can save and load for independent objects in the world.
/// The implementersmust implement the SaveWithContext and the Load(SaveDataContext) to handle saving
/// and loading their data
/// </remarks>
public abstract class SaveObject
    : MonoBehaviour
    , ISaveable
{
    /// <summary>
    /// Key used for identifying save data value. should be unique
    /// </summary>
    public string key;

    /// <summary>
    /// we do a load on start up on the object such as chests and doors
    /// </summary>
    public bool startActive;

    /// <summary>
    /// determines if this should be saved/loaded
    /// </summary>
    public bool dirtyFlag;

    /// <summary>
    /// guard for calling Load and Save
    /// </summary>
    protected WorkGuard guard = new WorkGuard();

    /// <summary>
    /// The save context determines how to save/load the object
    /// </summary>
    /// <param name='context'>
    /// Context.
    /// </param>
    protected abstract void SaveWithContext(SaveDataContext context);

    /// <summary>
    /// loads the object with the context specified
    /// </summary>
    /// <param name="context"></param>
    public abstract void Load(SaveDataContext context);

    /// <summary>
    /// ctor
    /// </summary>
    protected SaveObject()
    {
    }

    /// <summary>
    /// grabs anything it can from the save system
    /// </summary>
    protected virtual void Start()
    {
        // Only objects marked startActive pull their state on Start, while the others wait for an
        // explicit load.
        if(startActive)
        {
            Load();
        }
    }

    /// <summary>
    /// withdraw the amount of data by using the context
    /// </summary>
    /// <param name="context">Context.</param>
    public void LoadOrCreate(SaveDataContext context)
    {
        if (guard.Lock())
        {
            if (context.gameData.HasKey(key))
            {
                Load(context);
            }
            else
            {
                // When no data exists for the key, the object's current state is written, so its
                // first save comes from its state in the scene.
                SaveWithContext(context);
            }
            guard.Unlock();
        }
    }

    /// <summary>
    /// puts the amount of data that is needed into the save file
    /// using the save manager's context
    /// </summary>
    public void SaveWithContext()
    {
        // Checking isLocked is redundant with Lock but makes the early return explicit. Saving is
        // also skipped while a load is running.
        if (GameService.loading || GameService.saveDisabled || guard.isLocked)
            return;

        if (guard.Lock())
        {
            // This routes through Save, so a dirty object writes nothing here.
            Save(GameService.saveManager.context);
            guard.Unlock();
        }
    }

    /// <summary>
    /// withdraw the amount of data by using the save manager's context
    /// </summary>
    public void Load()
    {
        if (GameService.saveDisabled || guard.isLocked || GameService.loading)
            return;

        if (guard.Lock())
        {
            Load(GameService.saveManager.context);
            // After a load the object is clean, so Save will write it again.
            dirtyFlag = false;
            guard.Unlock();
        }
    }

    /// <summary>
    /// save with the given context when the dirty flag is not set
    /// </summary>
    /// <param name="context"></param>
    public void Save(SaveDataContext context)
    {
        // Saving happens only while dirtyFlag is false, so setting the flag holds back this
        // object's writes.
        if (!dirtyFlag)
            SaveWithContext(context);
    }

    /// <summary>
    /// Gets the warnings.
    /// </summary>
    /// <returns>
    /// The warnings.
    /// </returns>
    public string GetWarnings()
    {
        // Must have all fields filled out
        if (string.IsNullOrEmpty(key))
            return "Must set the Key field";
        // This is reached only when a key is set, so subclasses can assume key is not empty.
        return InternalWarnings();
    }

    /// <summary>
    /// inheriters can override this to add more warnings to
    /// GetWarnings by calling base.InternalWarnings() and appending their
    /// own warning or empty string
    /// </summary>
    /// <returns></returns>
    protected virtual string InternalWarnings()
    {
        return string.Empty;
    }
}

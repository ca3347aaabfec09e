using System;

/// <summary>
/// Base class to define general data state of a Game Object.
/// Can be extended to any class type and automatically is serialized
/// with Json.
/// </summary>
public class BaseSaveEntry : IDisposable
{
    /// <summary>
    /// Meaning is set by each save component; SaveTransform, SaveTutorial and SaveWeapon all use -1
    /// for an inactive object and 0 as the default.
    /// </summary>
    public int state = 0;

    /// <summary>
    /// Save entry pool for reflected release at on dispose.
    /// </summary>
    [Newtonsoft.Json.JsonIgnore]
    public ISavePool savePool
    {
        get;
        set;
    }
    
	/// <summary>
    /// Dispose method release object to pool for next elements. 
    /// </summary>
    public void Dispose()
    {
        // Dispose is a no-op without a live pool, so entries made with new, or outliving their
        // pool, can still be disposed.
        if (savePool == null || savePool.IsDisposed)
        {
            // object never created or disposed
            return;
        }

        // After release this instance goes back to the pool and should not be used by the caller.
        savePool.Release(this);
    }
}

/// <summary>
/// Save data for inventory
/// </summary>
public class InventoryData
{
    public string lamp = string.Empty;
    public string[] hands = { string.Empty, string.Empty };
    public string[] back = { string.Empty, string.Empty };
}

/// <summary>
/// Save data for weapons
/// </summary>
public class WeaponData : BaseSaveEntry
{
    public float x = 0.0f;
    public float y = 0.0f;
    public float z = 0.0f;
    public float qx = 0.0f;
    public float qy = 0.0f;
    public float qz = 0.0f;
    /// <summary>
    /// All rotation fields default to 0; SaveWeapon stores identity (qw = 1) when the weapon is not
    /// on the ground.
    /// </summary>
    public float qw = 0.0f;
}

public class TransformState : BaseSaveEntry
{
    public float x = 0;
    public float y = 0;
    public float z = 0;
    public float qx = 0;
    public float qy = 0;
    public float qz = 0;
    public float qw = 0;
}

/// <summary>
/// Save data for multi elements objects.
/// </summary>
public class ObjectsState : BaseSaveEntry
{
    public int[] states;
}

/// <summary>
/// Save data for interactable objects.
/// </summary>
public class InteractableState : BaseSaveEntry
{
    public int numActivation = 0;
    /// <summary>
    /// Null until set; readers must handle a missing array.
    /// </summary>
    public int[] objectsState = null;
}

/// <summary>
/// Save data for doors.
/// </summary>
public class DoorState : BaseSaveEntry
{
    public int animState = 0;
}

/// <summary>
/// Save data for chests.
/// </summary>
public class ChestState : BaseSaveEntry
{
    public int animState = 0;
}

/// <summary>
/// Save data for traps.
/// </summary>
public class TrapState : BaseSaveEntry
{
    public int trapState = 0;
}

/// <summary>
/// Save data for destructibles.
/// </summary>
public class DestructibleState : BaseSaveEntry
{
    public int itemState = 0;
}

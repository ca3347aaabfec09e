using UnityEngine;

/// <summary>
/// ScriptableObject that can be reset.
/// This is mostly used because the Editor keeps it's changes made in Play Mode after you exit Play Mode, this causes problems with testing in Play Mode repeatedly without re-opening Unity.
/// </summary>
public abstract class ResettableScriptableObject : ScriptableObject
{
    /// <summary>
    /// Resets the ScriptableObject to it's default values.
    /// </summary>
    public abstract void Reset();
}

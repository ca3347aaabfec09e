using System;
using UnityEngine;

/// <summary>
/// Activates or deactivates a GameObject at the event's start; rewinding restores its previous
/// state.
/// </summary>
[Serializable]
public class EnableGameObject : TimeLineEvent
{
    public GameObject target;
    public bool active = true;

    bool wasActive;

    public override void OnStart()
    {
        if (target != null)
        {
            wasActive = target.activeSelf;
            target.SetActive(active);
        }
    }

    public override void OnReverse()
    {
        if (target != null)
        {
            target.SetActive(wasActive);
        }
    }
}

using System;
using UnityEngine;

/// <summary>
/// Calls a method by name on the target's scripts at the event's start.
/// </summary>
[Serializable]
public class SendMessageEvent : TimeLineEvent
{
    public GameObject target;
    public string message;

    public override void OnStart()
    {
        if (target != null && !string.IsNullOrEmpty(message))
        {
            target.SendMessage(message, SendMessageOptions.DontRequireReceiver);
        }
    }
}

/*
 * Serializable Unity event that passes the selected UISaveSlot to its listeners.
 */
using System;
using UnityEngine.Events;

[Serializable]
public class OnSelectedEvent : UnityEvent<UISaveSlot>
{
}

using UnityEngine;

/// <summary>
/// A slot on the rig: the bone or child that holds the item, and the item mounted there. A value
/// type, so arrays of slots are written in place.
/// </summary>
public struct MountPoint<T>
{
    public T item;
    public Transform handler;
}

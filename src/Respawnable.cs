/*
 * Abstract component that subclasses give an OnRespawn handler for respawn events.
 */
using UnityEngine;

public abstract class Respawnable : MonoBehaviour,  IRespawnHandler
{
    public abstract void OnRespawn();
}

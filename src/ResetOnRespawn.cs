/*
 * Base component whose subclasses implement OnRespawn to run respawn handling.
 */
using UnityEngine;

public abstract class ResetOnRespawn : MonoBehaviour, IRespawnHandler
{
    public abstract void OnRespawn();
}

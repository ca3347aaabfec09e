/*
 * Base for pooled components whose hooks the pool calls on reuse and release.
 */
using UnityEngine;
public abstract class PoolBehavior : MonoBehaviour
{
    public abstract void OnPoolAwake();
    public abstract void OnPoolRelease();
    
}

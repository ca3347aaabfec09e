/*
 * A plain data holder pairing an Arianna with a cached Transform.
 */
using UnityEngine;

public class AriannaContext
{
    public Arianna arianna;
    public Transform cachedTransform;
}

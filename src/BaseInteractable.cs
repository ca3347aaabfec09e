/*
 * Holds inspector settings for an interaction point: prompt text, input action, automatic
 * triggering, animation match target and activation limit, plus runtime counters; it has no
 * behaviour of its own.
 */
using UnityEngine;

/// <summary>
/// This is a base class to interact with certains interactions
/// </summary>
public class BaseInteractable : MonoBehaviour
{
    [LocalizedText]
    public string           message;
    public bool             continousPress;
    public bool             interruptable;
    [Tooltip("The input action to use")]
    public string           action = "Interact";
    [Tooltip("Automatically execute the action without the need to press a Button")]
    public bool             autoAction;
    [Tooltip("Match target for animation, for example lever, chest, climb")]
    public Transform        matchTarget;
    public bool             lookAt;
    public int              maxActivation;
    public bool             invulnerable;
    public Collider         sphereCollider;

    /// <summary>
    /// Not serialized and not set in this class.
    /// </summary>
    [System.NonSerialized]
    public Transform        cachedTransform;

    /// <summary>
    /// Runtime state kept as properties, which Unity does not serialize.
    /// </summary>
    public int activationsCount { get; set; }

    public bool inInteraction { get; set; }
}

using UnityEngine;

/// <summary>
/// Marks a campfire: the companion counts its safe area as safe only while this component is
/// active and enabled.
/// </summary>
public class Campfire : MonoBehaviour
{
}

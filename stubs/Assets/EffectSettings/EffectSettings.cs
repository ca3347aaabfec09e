// Stand-in for the particle pack's EffectSettings: the visibility flag and target its effect scripts read.
using UnityEngine;

public class EffectSettings : MonoBehaviour
{
    public bool IsVisible = true;
    public GameObject Target;
}

// Stand-in for Unity Standard Assets' image effects (VignetteAndChromaticAberration, Grayscale, BlurOptimized): camera components that keep their settings.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class VignetteAndChromaticAberration : MonoBehaviour
    {
        public float intensity = 0.036f;
        public float blur = 0f;
    }

    public class Grayscale : MonoBehaviour
    {
    }

    public class BlurOptimized : MonoBehaviour
    {
    }
}

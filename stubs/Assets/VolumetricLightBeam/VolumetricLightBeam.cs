// Stand-in for Volumetric Light Beam: the beam component, switched on and off through enabled; nothing is drawn.
using UnityEngine;

namespace VLB
{
    public class VolumetricLightBeam : MonoBehaviour
    {
    }
}

// Stand-in for the Beautify camera effect: the component and its profile asset, keeping the values they are given.
using UnityEngine;

namespace BeautifyEffect
{
    public class Beautify : MonoBehaviour
    {
        public BeautifyProfile profile;
        public bool depthOfFieldAutofocus;
        public Transform depthOfFieldTargetFocus;
        public float brightness = 1f;
    }

    public class BeautifyProfile : ScriptableObject
    {
    }
}

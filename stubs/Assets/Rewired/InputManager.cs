// Stand-in for Rewired's InputManager component (the scene object that hosts Rewired); the input itself is in ReInput.
namespace Rewired
{
    public class InputManager : UnityEngine.MonoBehaviour
    {
    }
}

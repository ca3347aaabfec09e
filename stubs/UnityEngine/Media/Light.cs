// Stand-in for Unity's Light: intensity, range and shadow mode are kept; nothing is lit.
namespace UnityEngine
{
    public enum LightShadows
    {
        None = 0,
        Hard = 1,
        Soft = 2
    }

    public class Light : Behaviour
    {
        public float intensity = 1f;
        public float range = 10f;
        public LightShadows shadows = LightShadows.None;
    }
}

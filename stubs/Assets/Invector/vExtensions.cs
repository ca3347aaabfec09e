// Stand-in for Invector's vExtensions: the one extension the game uses, euler angles mapped to -180..180.
using UnityEngine;

namespace Invector
{
    public static class vExtensions
    {
        public static Vector3 NormalizeAngle(this Vector3 eulerAngle)
        {
            return new Vector3(NormalizeAngle(eulerAngle.x), NormalizeAngle(eulerAngle.y), NormalizeAngle(eulerAngle.z));
        }

        static float NormalizeAngle(float angle)
        {
            angle %= 360f;
            if (angle > 180f) { angle -= 360f; }
            else if (angle < -180f) { angle += 360f; }
            return angle;
        }
    }
}

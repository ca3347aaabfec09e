using UnityEngine;

/// <summary>
/// Fills a caller-owned plane array with a camera's frustum planes.
/// </summary>
public static class GeometryUtilityUser
{
    public static void CalculateFrustumPlanes(Camera camera, ref Plane[] planes)
    {
        GeometryUtility.CalculateFrustumPlanes(camera, planes);
    }
}

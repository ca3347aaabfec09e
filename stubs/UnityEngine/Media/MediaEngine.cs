// Stand-in engine glue for the media module: the static state that StandIn.Engine.Reset must put back.
namespace UnityEngine
{
    internal static class MediaEngine
    {
        internal static void Reset()
        {
            CullingGroup.DisposeAll();
            AudioListener.volume = 1f;
            AudioListener.pause = false;
            GUI.color = Color.white;
            Gizmos.color = Color.white;
            Gizmos.matrix = Matrix4x4.identity;
        }
    }
}

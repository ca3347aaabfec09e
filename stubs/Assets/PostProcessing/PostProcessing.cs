// Stand-in for Unity's Post Processing Stack v1: the camera behaviour and its profile asset, keeping the profile given.
namespace UnityEngine.PostProcessing
{
    public class PostProcessingBehaviour : MonoBehaviour
    {
        public PostProcessingProfile profile;
    }

    public class PostProcessingProfile : ScriptableObject
    {
    }
}

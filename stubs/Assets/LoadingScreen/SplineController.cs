// Stand-in for the LoadingScreen package's SplineController: while enabled, moves its object through the SplineRoot's child nodes over Duration, looping.
using UnityEngine;

namespace LoadingScreen
{
    public class SplineController : MonoBehaviour
    {
        public GameObject SplineRoot;
        public float Duration = 10f;

        float time;

        void Update()
        {
            if (SplineRoot == null || Duration <= 0f)
            {
                return;
            }
            Transform root = SplineRoot.transform;
            int count = root.childCount;
            if (count == 0)
            {
                return;
            }
            time = (time + Time.deltaTime) % Duration;
            // Straight segments between the nodes, each taking an equal share of Duration.
            float along = time / Duration * (count - 1);
            int index = Mathf.Min((int)along, count - 1);
            Vector3 from = root.GetChild(index).position;
            Vector3 to = root.GetChild(Mathf.Min(index + 1, count - 1)).position;
            transform.position = Vector3.Lerp(from, to, along - index);
        }
    }
}

/*
 * Saved editor view of a behavior graph: the focused node, pan offset and zoom.
 */
using UnityEngine;

namespace AI
{
    public class AICanvasState : ScriptableObject
    {
        public AIAction focusedNode;
        public Vector2 panOffset = Vector2.zero;
        public float zoom = 1;
    }
}

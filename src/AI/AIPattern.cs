/*
 * Asset storing a behavior graph's nodes, its root node and the saved editor view.
 */
using UnityEngine;
using System.Collections.Generic;



namespace AI
{
    public class AIPattern : ScriptableObject
    {
        public List<AIAction> actions;
        public AIAction rootNode;
        public AICanvasState canvasState;
    }

}

/*
 * ScriptableObject asset that stores an ordered list of AIAction nodes.
 */
using UnityEngine;
using System.Collections.Generic;

namespace AI
{
        public class AICompositeAction : ScriptableObject
        {
        public List<AIAction> actions;

        void Start()
        {

        }

        void Update()
        {

        }
    }
}

/*
 * Base class for AI graph nodes stored as ScriptableObject assets; a node links to the nodes that
 * follow it through outputs, whose length comes from MaxAllowedOutputs, and keeps rect, inputs and
 * a node size for laying out the graph.
 */
namespace AI
{
    using System.Collections.Generic;
    using UnityEngine;

    public abstract class AIAction : ScriptableObject
    {
        // should return the next node to update
        public abstract AIAction OnUpdate(AIBehavior behavior, float deltaTime);

        //An output
        [HideInInspector]
        public AIAction[] outputs;

        [HideInInspector]
        public Rect rect = new Rect();

        [HideInInspector]
        public List<AIAction> inputs = new List<AIAction>();


        protected AIAction()
            : base()
        {
        }

        /// <summary>
        /// Sets the length of outputs when AIActionFactory creates the node; nodes with more than
        /// one branch override it with a larger count.
        /// </summary>
        public virtual int MaxAllowedOutputs
        {
            get { return 1; }
        }

        public virtual string GetOutputName(int index)
        {
            return index.ToString();
        }

        public virtual string GetID()
        {
            return GetType().Name;
        }

        public virtual void OnStart(AIBehavior behavior)
        {
        }

        public virtual void OnEnd(AIBehavior behavior)
        {
        }

        /// <summary>
        /// By default the interrupted node returns itself as the result.
        /// </summary>
        public virtual AIAction OnInterrupt(AIBehavior behavior)
        {
            return this;
        }

        /// <summary>
        /// Reads the first output slot, so it yields null while that slot is not connected.
        /// </summary>
        protected AIAction NextNode()
        {
            return outputs[0];
        }

        // how long this node can live, override to change
        public virtual float MaxTime
        {
            get { return 0; }
        }

        public virtual float NodeWidth
        {
            get { return 150; }
        }

        public virtual float NodeHeight
        {
            get { return 150; }
        }
    }
}

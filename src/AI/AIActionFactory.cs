/*
 * Creates a node of a given AIAction subclass, sizes its layout rect from NodeWidth and
 * NodeHeight, names it by GetID and allocates MaxAllowedOutputs empty output slots.
 */
namespace AI
{
    using UnityEngine;

    public static class AIActionFactory
    {
        public static AIAction Create(System.Type type)
        {
            AIAction node = ScriptableObject.CreateInstance(type) as AIAction;
            node.rect = new Rect(0, 0, node.NodeWidth, node.NodeHeight);
            node.name = node.GetID();

            node.outputs = new AIAction[node.MaxAllowedOutputs];
            return node;
        }
    }
}

/*
 * Matches GameObjects against a layer mask and a list of tags, and tests layer bitmasks against
 * that mask.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "FallOfLight/TagCollection")]
public class TagsCollection : ScriptableObject
{
    [TagSelector]
    public string[] Tags = new string[]
    {
        "Player",
        "CompanionAI"
    };
    public LayerMask layerMask;

    public bool IsTagInList(GameObject gameObject)
    {
        bool ret = false;
        // The layer check comes first; e.g. layer 8 tests bit 1 << 8 = 256, and a clear bit
        // returns false without comparing any tags.
        if((layerMask.value & (1 << gameObject.layer)) != 0)
        {
            // The loop stops at the first matching tag, because !ret is part of the loop
            // condition.
            for (int i = 0; i < Tags.Length && !ret; ret = gameObject.CompareTag(Tags[i]), i++) { }
        }
        return ret; 
    }

    public bool AnyLayerSet(int layers)
    {
        return (((int)layerMask & layers) != 0);
    }

    /// <summary>
    /// Every bit of layerMask must also be set in layers, e.g. mask 0b0110 with layers 0b1110 gives
    /// true; an empty mask always gives true.
    /// </summary>
    public bool AllLayersSet(int layers)
    {
        return (((int)layerMask & layers) == (int)layerMask);
    }
}

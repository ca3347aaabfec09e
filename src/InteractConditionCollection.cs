/*
 * Gates one InteractObject behind a set of conditions. CheckAllConditions ANDs them in order,
 * stops at the first false one, and flips the result when invert is set.
 */
using System;
using UnityEngine;

[Serializable]
public class InteractConditionCollection
{
    public string description;
    public bool invert;
    [LocalizedText]
    public string customText;
    public InteractObject interactObject;
    public InteractableCondition[] conditions = new InteractableCondition[0];

    public bool CheckAllConditions(Interactable interactable)
    {
        bool flag = true;
        if (this.conditions != null)
        {
            int i = 0;
            while (i < this.conditions.Length && flag)
            {
                flag = this.conditions[i].CheckCondition(interactable);
                i++;
            }
        }
        // A null or empty array yields true, or false when inverted. For example, results true,
        // false with invert set give false ^ true = true.
        return flag ^ this.invert;
    }
}

/*
 * Base asset for interaction conditions; subclasses answer CheckCondition, and Comparison names
 * the relation they test.
 */
using UnityEngine;

public abstract class InteractableCondition : ScriptableObject
{
    public enum Comparison
    {
        Less,
        LessThanEqual,
        Equals,
        NotEquals,
        Greater,
        GreaterThanEqual
    }


	public abstract bool CheckCondition(Interactable interactable);
    
}

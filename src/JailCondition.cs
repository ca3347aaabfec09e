/*
 * Passes when Arianna is inside the jail rooted at jailRootTransform.
 */
using System;
using UnityEngine;

[Serializable]
public class JailCondition : InteractableCondition	
{
	
	public Transform jailRootTransform;
	
	public override bool CheckCondition (Interactable interactable)
	{
		return Arianna.current.InsideJail(jailRootTransform);
		

	}
}

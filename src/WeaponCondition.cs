/*
 * Passes when the melee manager of Teseo.current reports an attack weapon.
 */
using UnityEngine;


public class WeaponCondition : InteractableCondition
{
	public override bool CheckCondition (Interactable interactable)
	{
        Teseo teseo = Teseo.current;

        return teseo.meleeManager.hasAttackWeapon;
	}
}

/// <summary>
/// Passes when Teseo has an attack weapon if checkWeaponsOnly is set, and otherwise when he has any
/// weapons.
/// </summary>
public class HasWeaponCondition : InteractableCondition
{
    public bool checkWeaponsOnly;
	public override bool CheckCondition (Interactable interactable)
	{
        Teseo teseo = Teseo.current;

        if (checkWeaponsOnly)
        {
            return teseo.meleeManager.hasAttackWeapon;
        }
        return teseo.meleeManager.hasWeapons;
    }
}

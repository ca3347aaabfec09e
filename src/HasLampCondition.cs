/// <summary>
/// Passes when Teseo's lantern is in use and holds more than minOil oil.
/// </summary>
public class HasLampCondition : InteractableCondition
{
	public float minOil;
	public override bool CheckCondition (Interactable interactable)
	{
		vMeleeManager meleeManager = Teseo.current.meleeManager;
		
		return meleeManager.useLantern && meleeManager.lantern.oil > minOil;
	}
}

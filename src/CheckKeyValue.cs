/// <summary>
/// Passes when progression reports the key of KeyTypeToCheck as held.
/// </summary>
public class CheckKeyValue : InteractableCondition	
{
	
	public KeysType KeyTypeToCheck;
	
	public override bool CheckCondition (Interactable interactable)
	{
		
		return GameController.instance.Progression.GetKey(KeyTypeToCheck);
	}
	
}

/// <summary>
/// Passes only when Arianna.current exists and her kidnapState equals NOTKIDNAPPED.
/// </summary>
public class AriannaNotKidnapping : InteractableCondition	
{
	public override bool CheckCondition (Interactable interactable)
	{
		if(Arianna.current != null)
			return Arianna.current.kidnapState == Arianna.NOTKIDNAPPED;
		
		return false;
		
	}
	
}

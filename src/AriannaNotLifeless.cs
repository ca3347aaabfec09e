/// <summary>
/// Passes when Arianna exists, is not lifeless and is not kidnapped, with the result XORed with
/// InvertCondition. With no Arianna it returns false even when inverted.
/// </summary>
public class AriannaNotLifeless : InteractableCondition	
{

    public bool InvertCondition;
	public override bool CheckCondition (Interactable interactable)
	{
        if (Arianna.current != null)
        {
            var result = (!Arianna.current.lifeless && Arianna.current.kidnapState == Arianna.NOTKIDNAPPED);

            return result ^ InvertCondition;
        }
           
		return false;
		
	}
	
}

/// <summary>
/// Compares the progression's LightGlobes count with manaThreshold using comparison. For example, 4
/// globes against a threshold of 3 pass Greater and GreaterThanEqual and fail Equals, Less and
/// LessThanEqual.
/// </summary>
public class ManaCondition : InteractableCondition
{

    public Comparison comparison;

    public int manaThreshold;

	public override bool CheckCondition (Interactable interactable) 
	{
			int lightGlobes = GameController.instance.Progression.LightGlobes;

        switch (comparison)
        {
            case Comparison.Equals:
                return lightGlobes == manaThreshold;
            case Comparison.GreaterThanEqual:
                return lightGlobes >= manaThreshold;
            case Comparison.Greater:
                return lightGlobes > manaThreshold;
            case Comparison.Less:
                return lightGlobes < manaThreshold;
            case Comparison.LessThanEqual:
                return lightGlobes <= manaThreshold;
        }
        return false;

    }
}

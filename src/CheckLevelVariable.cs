/// <summary>
/// Compares the level variable named key with value through Compare and maps the sign of the result
/// to comparison. For example, a result of 0 passes Equals, LessThanEqual and GreaterThanEqual and
/// fails NotEquals, Less and Greater.
/// </summary>
public class CheckLevelVariable : InteractableCondition
{
    public string key;
    public VariantValue value;
    public Comparison comparison = Comparison.Equals;
    public override bool CheckCondition(Interactable interactable)
    {
        var result = GameController.instance.GetLevelVariable(key).Compare(value);
        switch (comparison)
        {
            case Comparison.Equals:
                return result == 0;
            case Comparison.NotEquals:
                return result != 0;
            case Comparison.GreaterThanEqual:
                return result >= 0;
            case Comparison.Greater:
                return result > 0;
            case Comparison.Less:
                return result < 0;
            case Comparison.LessThanEqual:
                return result <= 0;
        }

        return false;
    }
}

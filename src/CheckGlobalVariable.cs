/// <summary>
/// Tests a progression value by key. Four keys (DiamondKey, PolygonKey, SquareKey, BlackMedallion)
/// read boolean fields of ProgressionData and only check equality with value.BoolValue, ignoring
/// comparison. Any other key is looked up in data.variables and compared with value, and the sign
/// of the result is matched against comparison: a positive result, for example, passes Greater and
/// GreaterThanEqual and fails Equals.
/// </summary>
public class CheckGlobalVariable : InteractableCondition
{
    public string key;
    public VariantValue value;
    public Comparison comparison = Comparison.Equals;
    public override bool CheckCondition(Interactable interactable)
    {
        ProgressionData data = GameController.instance.Progression;

        switch (key)
        {
            case "DiamondKey":
                return data.DiamondKey == value.BoolValue;

            case "PolygonKey":
                return data.PolygonKey == value.BoolValue;

            case "SquareKey":
                return data.SquareKey == value.BoolValue;

            case "BlackMedallion":
                return data.BlackMedallion == value.BoolValue;

            default:
                break;
        }

        var result = data.variables[key].Compare(this.value);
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

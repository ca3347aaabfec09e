/*
 * Looks up a level variable by name once at Start and then changes it on request. SetVariable
 * writes the field that matches setVariableType, and IncreaseInt and DecreaseInt step the stored
 * int. If the lookup gave no variable, every method does nothing.
 */
using UnityEngine;

public class SetLevelVar : MonoBehaviour
{
    public enum variableType : int { stringValue, boolValue, intValue, floatValue }

    public string LevelVariableName = null;
    public variableType setVariableType;

	/// <summary>
	/// Filled only in Start, so calls made before Start do nothing.
	/// </summary>
	VariantValue LevelVariableToSet = null;

	public string stringValue;
	public bool boolValue;
	public int intValue;
	public float floatValue;
	
	void Start()
	{
		if(LevelVariableName != string.Empty)
			LevelVariableToSet = GameController.instance.GetLevelVariable(LevelVariableName);
		else
			LevelVariableToSet = null;
	}
	
	void SetVariable()
	{
		if(LevelVariableToSet != null)
		{
			// Only the value of the chosen type is written; the other three fields are ignored.
			switch (setVariableType)
            {
                case variableType.stringValue:
                    LevelVariableToSet.StringValue = stringValue;
                    break;
                case variableType.boolValue:
                    LevelVariableToSet.BoolValue = boolValue;
                    break;
                case variableType.intValue:
                    LevelVariableToSet.IntValue = intValue;
                    break;
                case variableType.floatValue:
                    LevelVariableToSet.FloatValue = floatValue;
                    break;
                default:
                    break;
            }
		}
	}
	
	void DecreaseInt()
	{
		// Steps the stored int by one and ignores the intValue field; for example 3 becomes 2.
		// Nothing happens unless the type is intValue.
		if(LevelVariableToSet != null && setVariableType == variableType.intValue)
		{
			LevelVariableToSet.IntValue--;
		}
	}
	
	void IncreaseInt()
	{
		if(LevelVariableToSet != null && setVariableType == variableType.intValue)
		{
			LevelVariableToSet.IntValue++;
		}
	}
}

/*
 * Writes a progression value named by GlobalVariableName. Known names set fixed bool flags on the
 * progression, and any other name is stored in its variables table with value.Value.
 */
using UnityEngine;

public class SetGlobalVar : MonoBehaviour
{
    public string GlobalVariableName = null;
    public VariantValue value;
	
	void SetGlobalVariable()
	{        
		// Matching is exact and case-sensitive, and value is ignored for every named case.
		switch (GlobalVariableName)
		{
		case "DiamondKey":
			GameController.instance.Progression.DiamondKey = true;
            break;
		case "PolygonKey":
			GameController.instance.Progression.PolygonKey = true;
            break;
		case "SquareKey":
			GameController.instance.Progression.SquareKey = true;
            break;
		case "BlackMedallion":
			GameController.instance.Progression.BlackMedallion = true;
            // Besides the flag, the black medallion is activated on the current Teseo.
            Teseo.current.blackMedallion.ActivateMedallion();
            
        break;
            
        case "CanSpawnDementor":
            GameController.instance.Progression.CanSpawnDementor = true;
            break;

        case "DisableSpawnDementor":
            // Clears the same flag that "CanSpawnDementor" sets.
            GameController.instance.Progression.CanSpawnDementor = false;
            break;

        default:
            GameController.instance.Progression.variables.Set(GlobalVariableName, value.Value);
            break;
		}
	}
}

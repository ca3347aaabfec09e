/*
 * Sets the level variable EternalLight1 or EternalLight2 to true, depending on which single flag
 * is enabled.
 */
using UnityEngine;

public class EternalLight : MonoBehaviour
{

    public bool eternalLight1;
    public bool eternalLight2;
    public GameObject finalBoss;
    public Interactor toActivate;

    public void TurnOnEternaLight()
    {
        VariantValue var;

        // When both flags are set, or neither, no variable is written.
        if (eternalLight1 && !eternalLight2)
        {
            var = GameController.instance.GetLevelVariable("EternalLight1");
            var.BoolValue = eternalLight1;
        }

        if (eternalLight2 && !eternalLight1)
        {
            var = GameController.instance.GetLevelVariable("EternalLight2");
            var.BoolValue = eternalLight2;
        }

    }
}

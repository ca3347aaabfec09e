/*
 * Shows at most one of two cape objects, chosen by the Cape level variable when loading: 1 shows
 * cape1, 2 shows cape2, and any other value hides both.
 */
using System;
using UnityEngine;

[Serializable]
public class CharacterCapes
{
    public GameObject cape1;
    public GameObject cape2;

    public void OnLoad()
    {
        VariantValue clothSimulationLevel = GameController.instance.GetLevelVariable("Cape");
        if (clothSimulationLevel.IntValue == 1)
        {
            cape1.SetActive(true);
            cape2.SetActive(false);
        }
        else if(clothSimulationLevel.IntValue == 2)
        {
            cape1.SetActive(false);
            cape2.SetActive(true);
        }
        else
        {
            cape1.SetActive(false);
            cape2.SetActive(false);
        }
    }
}

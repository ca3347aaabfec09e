/*
 * Decides whether the left and right hand slots can be dropped onto the given ground slots. It
 * drops them only when enough ground slots are empty and returns whether they fit.
 */
using UnityEngine;
using UnityEngine.UI;
using Rewired;

public class UIWeaponsContainer : MonoBehaviour
{
	[SerializeField]
	public UIWeaponSlot leftSlot;

	[SerializeField]
	public UIWeaponSlot rightSlot;

    public bool DropWeapons(UIWeaponSlot[] groundSlots)
    {
        int equipableEmptyCount = 0;
        for (int i = 0; i < groundSlots.Length; i++)
        {
            equipableEmptyCount += groundSlots[i].currentMeleeItem == null ? 1 : 0;
        }

        // The same item in both hands needs just one empty ground slot and is dropped once,
        // through the right slot.
        if (this.rightSlot.currentMeleeItem != null && this.leftSlot.currentMeleeItem == this.rightSlot.currentMeleeItem)
		{
			if (equipableEmptyCount >= 1)
			{
                this.rightSlot.Drop(groundSlots);
            }

			return equipableEmptyCount >= 1;
		}
		else
        {
			int weaponsEquiped = 0;
			if (this.leftSlot.currentMeleeItem != null)
			{
				weaponsEquiped++;
			}

            if (this.rightSlot.currentMeleeItem)
            {
				weaponsEquiped++;
			}

            // Both are dropped only when all fit. For example, two different weapons and one empty
            // ground slot drop nothing and return false; with no weapons the result is true.
            if (equipableEmptyCount >= weaponsEquiped)
            {
				this.leftSlot.Drop(groundSlots);
				this.rightSlot.Drop(groundSlots);
			}
            
			return equipableEmptyCount >= weaponsEquiped;
		}
	}
}

/*
 * Passes when Teseo and his companion stand within extraRadius of each other and the companion is
 * neither dead nor jailed.
 */
using UnityEngine;

public class BothPlayerInsideTrigger : InteractableCondition
{
    public float extraRadius = 1.5f;

    public override bool CheckCondition(Interactable interactable)
    {
        Teseo teseo = Teseo.current;

        if (teseo.companion.isDead || teseo.companion.inJail)
            return false;

        var df = (teseo.cachedTransform.position - teseo.companion.cachedTransform.position);

        // Comparing squared lengths avoids a square root; a radius of 1.5 tests against 2.25.
        return df.sqrMagnitude < extraRadius * extraRadius;
    }
}

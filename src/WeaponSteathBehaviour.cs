/*
 * Marks Teseo as sheathing or unsheathing on state enter and picks the Sheath_ID value. Sheathing
 * uses the current move set, otherwise the move set from GetUnsteathingMoveSet. On exit the
 * sheathing flag is cleared only when it is set and weapons are still held.
 */
using UnityEngine;

public class WeaponSteathBehaviour : StateMachineBehaviour {

    public bool sheatWeapon;

    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        Teseo t = animator.GetComponent<Teseo>();
        t.sheatingWeapons = sheatWeapon;
        if (sheatWeapon)
            animator.SetFloat(AnimatorStatics.Sheath_ID, t.meleeManager.MoveSet_ID);
        else
            animator.SetFloat(AnimatorStatics.Sheath_ID, t.meleeManager.GetUnsteathingMoveSet());
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        Teseo t = animator.GetComponent<Teseo>();
        if (t.sheatingWeapons && t.meleeManager.hasWeapons)
            t.sheatingWeapons = false;
    }

}

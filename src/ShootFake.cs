/*
 * On every update of its state, asks the character's ShootFakeIdle to try starting its timeline.
 * The component is looked up once and then cached in the field.
 */
using UnityEngine;

public class ShootFake : StateMachineBehaviour
{

    ShootFakeIdle shootFake;

    override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        OnShootEventStart(animator);
    }

    void OnShootEventStart(Animator animator)
    {
        if (shootFake == null)
            shootFake = animator.GetComponent<ShootFakeIdle>();

        shootFake.shootFake();
    }
}

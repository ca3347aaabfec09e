using UnityEngine;

/// <summary>
/// Animator state behaviour; each enabled flag triggers one effect on the animated object when the
/// state is entered.
/// </summary>
public class BoostAttackAI : StateMachineBehaviour
{
    public bool boost;
    public bool heal;
    public bool specialAttack;
    public bool spawnOnce;
    public bool spawnLoop;
    public bool activateObject;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        //BoostAI, aumenta la velocità del nemico e i danni
        if (boost && !animator.GetBool("Boost"))
        {
            animator.SetBool("Boost", true);
            animator.gameObject.GetComponent<BoostAttackAI_effect>().startBoostAI();
        }

        //HealAI, cura il nemico
        if (heal)
        {
            animator.SetBool("PotionUsed", true);
            animator.gameObject.GetComponent<HealAI_effect>().startBoostAI();
        }

        //SpecialAttackAI, fa partire un attacco speciale
        if (specialAttack)
        {
            animator.gameObject.GetComponent<SpecialAttackAI_effect>().StartSpecialAttack();
        }

        //SpawnAttackAI, fa partire uno spawnCombat
        if (spawnOnce && !animator.GetBool("Spawn"))
        {
            animator.SetBool("Spawn", true);
            animator.gameObject.GetComponent<SpawnAttackAI_effect>().StartSpawnAI();
        }

        //SpawnLoop, fa partire all'infinito uno spawnCombat
        if (spawnLoop)
        {
            animator.gameObject.GetComponent<SpawnAttackAI_effect>().StartSpawnLoopAI();
        }

        //InteractorActivator, fa partire un particleSystem
        if (activateObject && !animator.GetBool("Activate"))
        {
            animator.SetBool("Activate", true);
            animator.gameObject.GetComponent<PlayInteractor>().PlayInteractorStart();
        }
    }
}

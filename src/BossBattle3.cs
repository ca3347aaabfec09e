/*
 * Drives a boss's minion waves through Animator parameters and a level variable that holds the
 * number of living minions. startPhase2Combat plays the phase interactor and makes the first
 * callMinion call, which only raises startPhase2. Later calls reset the count and respawn every
 * minion. CheckMinion sets callMinion once the count has reached zero.
 */
using UnityEngine;

public class BossBattle3 : MonoBehaviour
{
    public Animator animator;

    public int minionCount = 4;
    public int maxRound = 2;

    public Interactor startPhase2;

    public Enemy[] minions;

    /// <summary>
    /// Counts the waves already called; callMinion does nothing once this reaches maxRound.
    /// </summary>
    private int round = 0;
    private VariantValue LevelVariableToSet;

    void Start()
    {
        LevelVariableToSet = GameController.instance.GetLevelVariable("Boss3_minion");
        animator.SetInteger("maxRound", maxRound);
    }

    public void startPhase2Combat()
    {
        startPhase2.Play();
        callMinion();
    }

    public void callMinion()
    {
        if(round < maxRound)
        {
            LevelVariableToSet.IntValue = minionCount;
            for (int i = 0; i < minions.Length; i++) 
            {
                // This flag is still false on the first call from startPhase2Combat, so that call
                // respawns nobody but still uses a round. With maxRound 2, only one wave actually
                // respawns minions.
                if (animator.GetBool("startPhase2"))
                {
                    minions[i].RespawnEnemy();
                    minions[i].OnRespawn();
                }
            }
            if (animator.GetBool("startPhase2") == false)
            {
                animator.SetBool("startPhase2", true);
            }
            animator.SetBool("callMinion", false);
            round++;
        }
        
    }

    public void CheckMinion()
    {
        if(LevelVariableToSet.IntValue > 0)
        {
            animator.SetBool("callMinion", false);
            
        }
        else
        {
            animator.SetBool("callMinion", true);
            
        }
    }

    public void KillAllMinion()
    {
        for (int i = 0; i < minions.Length; i++)
        {
            if (minions[i].currentHealth > 0)
            {
                minions[i].Die();
            }
        }
    }
}

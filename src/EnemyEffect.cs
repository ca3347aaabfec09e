using UnityEngine;

public class EnemyEffect : MonoBehaviour
{
    public ParticleSystem effect;

    public float MoveSetID;

    /// <summary>
    /// Leaves a running particle system alone instead of restarting it.
    /// </summary>
    public void StartEffect()
    {
        if (!effect.isPlaying)
        {
            effect.Play();
        }

        // A MoveSetID of 0 or less leaves the current move set unchanged.
        if (MoveSetID > 0) //Only change the move set if needed
        {
            // Kept on the melee manager, whose move set AgentAI writes to the animator every tick.
            GetComponent<iMeleeManager>().MoveSet_ID = (int)MoveSetID;
        }
    }
}

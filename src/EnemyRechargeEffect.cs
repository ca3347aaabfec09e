/*
 * Drives an enemy's recharge visuals by starting or stopping an optional particle system and
 * showing or hiding an optional effect object, and shuts both off when the enemy on the same
 * object dies.
 */
using UnityEngine;

public class EnemyRechargeEffect : MonoBehaviour{

    public ParticleSystem rechargeParticle;
    public GameObject rechargeEffect;


    void Start()
    {
        // Subscribes to the Enemy on this object so that its death calls ReloadEffectEnd and the
        // effect does not outlive the enemy.
        GetComponent<Enemy>().onDeadEvent += OnKilled;
    }

    /// <summary>
    /// Either reference may be left unassigned; each one is skipped on its own.
    /// </summary>
    public void ReloadEffectStart()
    {
        if (rechargeParticle != null)
        {
            rechargeParticle.Play();
        }

        if(rechargeEffect !=  null)
        {
            rechargeEffect.SetActive(true);
        }
    }

    public void ReloadEffectEnd()
    {
        if (rechargeParticle != null)
        {
            rechargeParticle.Stop();
        }

        if (rechargeEffect != null)
        {
            rechargeEffect.SetActive(false);
        }
    }

    void OnKilled()
    {
        ReloadEffectEnd();
    }
}

/*
 * Runs a three-phase boss fight keyed to a kill counter that other code raises through
 * IncreaseCounter. StartBossFight sets the level variable, blocks dementor spawns and subscribes
 * to the player's death. While battle is on, any trigger enter or stay calls CheckPhase, which
 * runs fire-circle waves at count 1, enables sentinels at count 2 and ends the fight as a win at
 * count 3. Player death ends and resets the fight, then waits for one Respawn event to stop the
 * ambience and play the respawn interactor. battle is toggled rather than set, so the start and
 * end paths check it to keep the death subscription paired.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections;

public class BossBattleTemple : MonoBehaviour
{
    #region Generic

    [Header("Generic")]
    public bool battle;
    /// <summary>
    /// Read by CheckPhase and EndPhase; the values 1, 2 and 3 choose the phase, and any other value
    /// does nothing.
    /// </summary>
    public int counterDead;
    public string bossBattleVar = "BossBattle";

    public Interactor respawnInteractor;

    public AudioSource bossAmbience;
    public Interactor endBattle;
    bool spawned;

    #endregion Generic

    #region Phase2

    [Header("Fase1")]

    [Header("Fase2")]
    public float QuantityPhase2;
    public Interactor[] OriginPhase2;

    public float waitBeforeShootPhase2;
    public float waitAfterShootPhase2;
    public float pauseAfterPhase2;

    Coroutine FireCircleCoroutine;

    #endregion Phase2

    #region Phase3

    [Header("Fase3")]
    public GameObject[] sentinels;
    public GameObject[] sentinelsExplosion;

    #endregion Phase3

    /// <summary>
    /// bossDead switches EndBossFight to the victory path; shooting stops a second fire-circle
    /// coroutine from starting while one runs.
    /// </summary>
    bool bossDead, shooting, startInteractor;

    //Teseo Conditions

    public void StartBossFight()
    {
        GameController.instance.GetLevelVariable(bossBattleVar).BoolValue = true;
        GameController.instance.Progression.CanSpawnDementor = false;
        counterDead = 0;
        // Subscribes only when the battle is off, so a repeated call does not add OnPlayerDead
        // twice; SetBoolBattle then flips battle to true.
        if (!battle)
        {
            Teseo.current.onDeadEvent += OnPlayerDead;
            SetBoolBattle();
        }
    }

    //Common Actions

    public void OnPlayerDead()
    {
        GameController.instance.Progression.CanSpawnDementor = true;
        EndBossFight();
        ResetBattle();
        // OnPlayerRespawn removes this listener itself, so it fires once per death.
        EventDispatcher.AddListener(GameEvent.Respawn, OnPlayerRespawn);
    }

    public void EndBossFight()
    {
        GameController.instance.GetLevelVariable(bossBattleVar).BoolValue = false;
        bossAmbience.GetComponent<FadeInOutAudioSource>().FadeOut();
        // Mirrors StartBossFight: unsubscribes only if the battle was on, and the toggle turns it
        // off.
        if (battle)
        {
            Teseo.current.onDeadEvent -= OnPlayerDead;
            SetBoolBattle();
        }
        // Disabling the sphere collider stops the trigger callbacks, so CheckPhase cannot run
        // again. EndPhase sees a count of 3 here and deactivates the sentinels before the
        // explosions are shown.
        if (bossDead)
        {
            GetComponent<SphereCollider>().enabled = false;
            EndPhase();
            DestroySentinel();
            endBattle.Play();
        }
    }

    public void OnPlayerRespawn()
    {
        EventDispatcher.RemoveListener(GameEvent.Respawn, OnPlayerRespawn);
        if (bossAmbience.isPlaying)
        {
            bossAmbience.Stop();
        }
        if (respawnInteractor != null)
        {
            respawnInteractor.Play();
        }
    }

    public void ResetBattle()
    {
        // EndPhase must run before counterDead is zeroed, because it chooses what to stop from the
        // current count.
        EndPhase();
        counterDead = 0;
    }

    public void SetBoolBattle()
    {
        battle = !battle;
    }

    public void IncreaseCounter()
    {
        counterDead += 1;
    }

    //Phases

    void OnTriggerEnter(Collider other)
    {
        if (battle)
        {
            CheckPhase();
        }
    }

    void OnTriggerStay(Collider other)
    {
        if (battle)
        {
            CheckPhase();
        }
    }

    void CheckPhase()
    {
        // After the fight ends at 3, the checks below see 3 and do nothing.
        if (counterDead == 3)
        {
            bossDead = true;
            EndBossFight();
        }
        // Runs on every trigger stay, but StartCicleFire ignores calls while shooting. Once a wave
        // ends, shooting is false again, so the next callback starts another wave, and phase 2
        // repeats for as long as the count stays 1.
        if (counterDead == 1)
        {
            ActionPhase2();
        }
        else if (counterDead == 2)
        {
            ActionPhase3();
        }
    }

    void ActionPhase2()
    {
        StartCicleFire();
    }

    void ActionPhase3()
    {
        StartSentinel();
    }

    void EndPhase()
    {
        startInteractor = false;
        shooting = false;
        // A count of 1 means a fire wave may be running, and 2 or more means sentinels may be
        // active.
        if (counterDead == 1)
        {
            StopCicleFireCoroutine();
        }
        else if (counterDead >= 2)
        {
            StopSentinel();
        }
    }

    public void StartCicleFire()
    {
        if (!shooting)
        {
            FireCircleCoroutine = StartCoroutine(StartCicleFireCoroutine());
        }
    }

    IEnumerator StartCicleFireCoroutine()
    {
        shooting = true;
        yield return new WaitForSeconds(waitBeforeShootPhase2);
        // QuantityPhase2 is a float, so 2.5 gives three shots (i = 0, 1, 2). If the chosen origin
        // is still playing, that shot is skipped, but the wait still happens.
        for (int i = 0; i < QuantityPhase2; i++)
        {
            int rndPoint = Random.Range(0, OriginPhase2.Length);
            if (!OriginPhase2[rndPoint].isPlaying)
            {
                OriginPhase2[rndPoint].Play();
            }
            yield return new WaitForSeconds(waitAfterShootPhase2);
        }
        yield return new WaitForSeconds(pauseAfterPhase2);
        shooting = false;
    }

    void StopCicleFireCoroutine()
    {
        if (FireCircleCoroutine != null)
        {
            // This does not reset shooting, but EndPhase clears it before calling here.
            StopCoroutine(FireCircleCoroutine);
        }
    }

    public void StartSentinel()
    {
        // spawned makes repeated phase-3 checks harmless, and StopSentinel clears it so the phase
        // can start again after a reset.
        if (!spawned)
        {
            for (int i = 0; i < sentinels.Length; i++)
            {
                sentinels[i].SetActive(true);
            }
            spawned = true;
        }
    }

    void StopSentinel()
    {
        if (spawned)
        {
            for (int i = 0; i < sentinels.Length; i++)
            {
                sentinels[i].SetActive(false);
            }
            spawned = false;
        }
    }

    void DestroySentinel()
    {
        // Only enables the explosion objects; EndPhase has already deactivated the sentinels on
        // the victory path.
        for (int i = 0; i < sentinelsExplosion.Length; i++)
        {
            sentinelsExplosion[i].SetActive(true);
        }
    }
}

/*
 * Runs a three-phase boss fight driven by trigger contacts and hit counts. StartBossFight sets the
 * level flags, subscribes to the player's death and turns battle on. While battle is on, every
 * trigger enter or stay calls CheckPhase, which advances the phase after three hits and otherwise
 * keeps the current phase's attacks going. Each attack is a coroutine guarded by the shooting,
 * shooting2 and startInteractor flags, so repeated calls start a volley only after the previous
 * one has finished. EndPhase stops the current phase's coroutines and clears the flags; player
 * death resets the fight to phase 1 and waits for the respawn event.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


[RequireComponent(typeof(Animator))]
public class BossBattleFinal : MonoBehaviour
{

    /// <summary>
    /// Current phase, from 1 to 3. CheckPhase raises it and ResetBattle sets it back to 1.
    /// </summary>
    public int Phase = 1;
    public string bossBattleVar = "BossBattle";
    [Header("Generic")]
    public bool battle;
    public AudioSource bossAmbience;
    public Interactor respawnInteractor;
    public Interactor endBattle;
    public GlyphFinalBattle glyphManager;

    [Header("Arianna")]
    public CompanionRespawn ariannaRespawn;
    public Transform ariannaPoint;
    
    [Header("Damage")]
    public int Damage;
    public string animationDamage;
    public AudioClip[] sfxDamage;

    /// <summary>
    /// Set only when phase 3 ends. EndBossFight then revives Arianna if needed, disables the
    /// trigger and plays the end interactor.
    /// </summary>
    private bool bossDead;

    [Header("Fase1")]
    public float QuantityPhase1;
    public Interactor[] spawnPointsPhase1;
    public float waitBeforeShootPhase1;
    public float waitAfterShootPhase1;
    public string animationPhase1;
    public float pauseAfterPhase1;
    public AudioClip[] sfxPhase1;

    [Header("Fase2")]
    public Interactor spawnTornado;
    public float QuantityPhase2;
    public GameObject OriginPhase2;
    public GameObject ProjectilePhase2;
    public float waitBeforeShootPhase2;
    public float waitAfterShootPhase2;
    public string animationPhase2;
    public float pauseAfterPhase2;
    public AudioClip[] sfxPhase2;
    public GameObject[] tornado;

    [Header("Fase3")]
    public Interactor earthQuake;
    public float QuantityPhase3;
    public Transform[] spawnPointsPhase3;
    public GameObject iceBomb;
    public float QuantityPhase3Projectile;
    public GameObject OriginPhase3Projectile;
    public GameObject ProjectilePhase3;
    public float waitBeforeShootPhase3;
    public float waitAfterShootPhase3;
    public string animationPhase3;
    public float pauseAfterPhase3;
    public AudioClip[] sfxPhase3;
   
    private Animator animatorBoss; 
    private AudioSource audioSource;
    /// <summary>
    /// Guards the main volley coroutine of the active phase (lightning, meteor or ice bomb), so a
    /// new volley starts only after the running one clears it.
    /// </summary>
    private bool shooting;
    /// <summary>
    /// Separate guard for the phase 3 ice shot, which runs alongside the ice bomb volley.
    /// </summary>
    private bool shooting2;
    /// <summary>
    /// Set once the phase's opening interactor (tornado or quake) has played, so that interactor
    /// plays only once per phase.
    /// </summary>
    private bool startInteractor;
    private Coroutine LightiningCoroutine;
    private Coroutine MeteorCoroutine;
    private Coroutine IceBombCoroutine;
    private Coroutine IceShootCoroutine;
    
    void Start()
    {
        animatorBoss = GetComponent<Animator>();
        audioSource = GetComponent<AudioSource>();
    }

    public void StartBossFight()
    {
        // The level flags and dementor spawning are set on every call, even when battle is already
        // on.
        GameController.instance.GetLevelVariable(bossBattleVar).BoolValue = true;
        GameController.instance.GetLevelVariable("Bell").BoolValue = true;
        GameController.instance.Progression.CanSpawnDementor = false;

        // SetBoolBattle toggles rather than sets, so this guard keeps a second call from
        // subscribing the death handler twice or switching battle off.
        if (!battle)
        {
            Teseo.current.onDeadEvent += OnPlayerDead;
            SetBoolBattle();
        }
    }

    public void EndBossFight()
    {
        // The level flag is cleared and the ambience fades on every call, including the call made
        // on player death.
        GameController.instance.GetLevelVariable(bossBattleVar).BoolValue = false;        
        bossAmbience.GetComponent<FadeInOutAudioSource>().FadeOut();

        // Unsubscribes and toggles only while battle is on, so a repeated call does not switch the
        // battle back on.
        if (battle)
        {
            Teseo.current.onDeadEvent -= OnPlayerDead;
            SetBoolBattle(); 
        }

        if (bossDead)
        {
            if (Arianna.current.isDead)
            {
                Arianna.current.transform.position = ariannaPoint.position;
                ariannaRespawn.RespawnCompanion();
            }

            // Disabling the trigger ends the OnTriggerEnter and OnTriggerStay calls that drive the
            // phases.
            GetComponent<SphereCollider>().enabled = false;
            glyphManager.ResetEnemy();
            // Phase is still 3 at this point, so EndPhase stops the ice bomb and ice shot
            // coroutines.
            EndPhase();
            endBattle.Play();
        }
    }

    public void OnPlayerDead()
    {
        GameController.instance.Progression.CanSpawnDementor = true;
        EndBossFight();
        ResetBattle();
        // Listens for the next respawn only, because OnPlayerRespawn removes itself on its first
        // call.
        EventDispatcher.AddListener(GameEvent.Respawn, OnPlayerRespawn);
    
    }

    public void OnPlayerRespawn()
    {
        EventDispatcher.RemoveListener(GameEvent.Respawn, OnPlayerRespawn);
        if (bossAmbience.isPlaying) bossAmbience.Stop();
        glyphManager.ResetEnemy();
        if (respawnInteractor != null) respawnInteractor.Play();
    }

    public void ResetBattle()
    {
        // EndPhase runs before Phase is reset, so it stops the coroutines of the phase that was
        // active; for example, in phase 2 it destroys the tornadoes and stops the meteors.
        EndPhase();
        Damage = 0;
        Phase = 1;
    }

    public void SetBoolBattle()
    {
        battle = !battle;
    }

    private void OnTriggerEnter(Collider other)
    {
        if (battle)
        {
            CheckPhase();
        }
    }

    /// <summary>
    /// CheckPhase runs on every physics step while anything stays in the trigger. The start guards
    /// in each attack keep this from stacking coroutines.
    /// </summary>
    private void OnTriggerStay(Collider other)
    {
        if (battle)
        {
            CheckPhase();
        }
    }

    private void CheckPhase()
    {
        // Example: the third hit in phase 1 stops the lightning and moves to phase 2 with zero
        // hits. The code then falls through and starts phase 2's attacks in this same call.
        if (Damage == 3 && Phase < 3)
        {
            EndPhase();
            Phase++;
            Damage = 0;
        }
        else if (Damage == 3 && Phase == 3)
        {
            bossDead = true;
            GameAchievements.UnlockTrophy(TrophyIDS.KILL_FINAL_BOSS);
            EndBossFight();
            // Returns so that no phase action starts after the fight has ended.
            return;
        }

        //Start Phase1 Action
        if (Phase == 1)
        {
            ActionPhase1();
        }
        //Start Phase2 Action
        else if (Phase == 2)
        {
            ActionPhase2();
        }
        //Start Phase3 Action
        else if (Phase == 3)
        {
            ActionPhase3();
        }
    }

    private void ActionPhase1()
    {
        StartLightining();
    }

    private void ActionPhase2()
    {
        // Makes sure no phase 1 lightning coroutine that is still referenced keeps running during
        // phase 2.
        StopLightiningCoroutine();
        StartTornato();
        StartMeteor();
    }

    private void ActionPhase3()
    {
        StopMeteorCoroutine();
        StartQuake();
        StartIceBomb();
        StartIceShoot();
    }

    private void EndPhase()
    {
        // Clearing the flags lets the next phase start its interactor and its first volley at
        // once.
        startInteractor = false;
        shooting = false;
        shooting2 = false;

        if (Phase == 1)
        {
            StopLightiningCoroutine();
        }
        else if(Phase == 2)
        {
            for (int i =0; i< tornado.Length; i++)
            {
                // Each tornado is told to destroy itself by message; an object without a Destroy
                // method is skipped instead of raising an error.
                tornado[i].SendMessage("Destroy", SendMessageOptions.DontRequireReceiver);
            }
            StopMeteorCoroutine();
        }
        else if(Phase == 3)
        {
            StopIceBombCoroutine();
            StopIceShootCoroutine();
        }
    }

    public void PlayAnimator(string animation)
    {
        animatorBoss.SetTrigger(animation);
    }

    public void PlayStartAction()
    {
        if(Phase == 1)
        {
            // Each sfx array needs at least one clip. Integer Random.Range excludes its upper
            // bound, so with 3 clips a is 0, 1 or 2.
            int a = Random.Range(0, sfxPhase1.Length);
            audioSource.clip = sfxPhase1[a];
        }
        else if (Phase == 2)
        {
            int a = Random.Range(0, sfxPhase2.Length);
            audioSource.clip = sfxPhase2[a];
        }
        else if (Phase == 3)
        {
            int a = Random.Range(0, sfxPhase3.Length);
            audioSource.clip = sfxPhase3[a];
        }

        audioSource.Play();
    }

    public void PlayDamageSfx()
    {
        int a = Random.Range(0, sfxDamage.Length);
        audioSource.clip = sfxDamage[a];
        audioSource.Play();
    }
    /// <summary>
    /// Called once per hit; CheckPhase reads the count on the next trigger contact.
    /// </summary>
    public void TakeDamage()
    {
        Damage++;
        PlayAnimator(animationDamage);
    }

    #region PHASE 1

    //Fase Lightining
    public void StartLightining()
    {
        // shooting stays true from the start of the coroutine until its final pause ends, so calls
        // in between are ignored.
        if(!shooting)
        {
            LightiningCoroutine = StartCoroutine(StartLightiningCoroutine());
        }
    }

    IEnumerator StartLightiningCoroutine()
    {
        shooting = true;
        PlayAnimator(animationPhase1);
        yield return new WaitForSeconds(waitBeforeShootPhase1);

        // QuantityPhase1 is a float and i counts while it is below it, so 2.5 gives three strikes
        // (i = 0, 1, 2).
        for (int i = 0; i < QuantityPhase1; i++)
        {
            int random;
            if(spawnPointsPhase1.Length == 1)
            {
                random = 0;
            }
            else
            {
                random = UnityEngine.Random.Range(0, spawnPointsPhase1.Length);
            }

            // A spawn point that is already playing is skipped, so that strike is lost but its
            // wait still passes.
            if(!spawnPointsPhase1[random].isPlaying)
                spawnPointsPhase1[random].Play();

            yield return new WaitForSeconds(waitAfterShootPhase1);
        }

        // The pause keeps shooting true, which spaces one volley from the next.
        yield return new WaitForSeconds(pauseAfterPhase1);
        shooting = false;
    }

    void StopLightiningCoroutine()
    {
        if (LightiningCoroutine != null) StopCoroutine(LightiningCoroutine);
    }
    #endregion

    #region PHASE 2

    //Fase Meteor&Tornado
    public void StartTornato()
    {
        // The tornado spawns once per phase, because startInteractor is cleared only by EndPhase.
        if (!startInteractor && !spawnTornado.isPlaying)
        {
            spawnTornado.Play();
            startInteractor = true;
        }
    }

    public void StartMeteor()
    {
        // Meteors wait until the tornado interactor has finished playing.
        if (!shooting && !spawnTornado.isPlaying)
        {
            MeteorCoroutine = StartCoroutine(StartMeteorCoroutine());
        }
         
    }

    IEnumerator StartMeteorCoroutine()
    {
        shooting = true;
        PlayAnimator(animationPhase2);
        yield return new WaitForSeconds(waitBeforeShootPhase2);

        for (int i = 0; i < QuantityPhase2; i++)
        {
            // Each projectile is taken from the object pool at the origin's position and rotation,
            // with no parent.
            ObjectPoolSystem.InstantiateGameObject(ProjectilePhase2, OriginPhase2.transform.position, OriginPhase2.transform.rotation, null);
            yield return new WaitForSeconds(waitAfterShootPhase2);
        }

        yield return new WaitForSeconds(pauseAfterPhase2);

        shooting = false;
    }

    void StopMeteorCoroutine()
    {
        if (MeteorCoroutine != null) StopCoroutine(MeteorCoroutine);
    }
    #endregion

    #region PHASE 3

    //Fase IceBomb&Shoot
    public void StartQuake()
    {
        // The quake plays once per phase, under the same startInteractor rule as the tornado.
        if (!startInteractor && !earthQuake.isPlaying)
        {
            earthQuake.Play();
            startInteractor = true;
        } 
    }

    public void StartIceBomb()
    {
        // Both ice attacks wait for the quake interactor to finish.
        if (!shooting && !earthQuake.isPlaying)
        {
            IceBombCoroutine = StartCoroutine(StartIceBombCoroutine());
        }
    }

    /// <summary>
    /// Unlike the other volleys, this coroutine sets no animator trigger and has no pause after its
    /// last bomb, so it can restart right after the final wait.
    /// </summary>
    IEnumerator StartIceBombCoroutine()
    {
        shooting = true;
        yield return new WaitForSeconds(waitBeforeShootPhase3);

        for (int i = 0; i < QuantityPhase3; i++)
        {
            int random;
            if(spawnPointsPhase3.Length == 1)
            {
                random = 0;
            }
            else
            {
                random = UnityEngine.Random.Range(0, spawnPointsPhase3.Length);
            }

            ObjectPoolSystem.InstantiateGameObject(iceBomb, spawnPointsPhase3[random].position, spawnPointsPhase3[random].rotation, null);
            yield return new WaitForSeconds(waitAfterShootPhase3);
        }

        shooting = false;
    }

    public void StartIceShoot()
    {
        if (!shooting2  && !earthQuake.isPlaying)
        {
            IceShootCoroutine = StartCoroutine(StartIceShootCoroutine());
        }
    }

    /// <summary>
    /// Uses the same phase 3 waits as the bombs but has its own count and its own shooting2 guard,
    /// so the two volleys overlap.
    /// </summary>
    IEnumerator StartIceShootCoroutine()
    {
        shooting2 = true;
        PlayAnimator(animationPhase3);
        yield return new WaitForSeconds(waitBeforeShootPhase3);

        for (int i = 0; i < QuantityPhase3Projectile; i++)
        {
            ObjectPoolSystem.InstantiateGameObject(ProjectilePhase3, OriginPhase3Projectile.transform.position, OriginPhase3Projectile.transform.rotation, null);
            yield return new WaitForSeconds(waitAfterShootPhase3);
        }

        yield return new WaitForSeconds(pauseAfterPhase3);

        shooting2 = false;
    }

    void StopIceBombCoroutine()
    {
        if (IceBombCoroutine != null) StopCoroutine(IceBombCoroutine);
    }

    void StopIceShootCoroutine()
    {
        if (IceShootCoroutine != null) StopCoroutine(IceShootCoroutine);
    }

    #endregion
}

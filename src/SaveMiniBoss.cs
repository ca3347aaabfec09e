/*
 * Tracks a mini boss through level variables instead of its own save data, which is why
 * SaveWithContext is empty. The key variable holds BOSS_INACTIVE, BOSS_ACTIVE or BOSS_KILLED, and
 * bossBattleVar flags a fight in progress. StartBossFight subscribes to the boss's and the
 * player's death events, and EndBossFight removes both subscriptions. The fightStarted guard keeps
 * the subscribe and unsubscribe calls paired when either method is called more than once. When the
 * player dies, the ambience fades, the fight ends, and on the next Respawn event the ambience
 * stops and respawnInteractor plays.
 */
using UnityEngine;
using UnityEngine.Events;

public class SaveMiniBoss : SaveObject
{
    public Enemy enemy;

    public string bossBattleVar = "BossBattle";

    public AudioSource bossAmbience;
    public Interactor respawnInteractor;
    public const int BOSS_INACTIVE = 0;
    public const int BOSS_ACTIVE = 1;
    public const int BOSS_KILLED = 2;

    bool fightStarted = false;
	
    public void SetBossDead()
    {
        GameController.instance.GetLevelVariable(key).IntValue = BOSS_KILLED;
    }

    public void StartBossFight()
    {
        // The battle flag is set on every call, but the event handlers are added only once.
        GameController.instance.GetLevelVariable(bossBattleVar).BoolValue = true;
        if (!fightStarted)
        {
            enemy.onDeadEvent += OnBossKilled;
            Teseo.current.onDeadEvent += OnPlayerDead;
            fightStarted = true;
        }
    }

    public void EndBossFight()
    {
        GameController.instance.GetLevelVariable(bossBattleVar).BoolValue = false;
        if (fightStarted)
        {
            enemy.onDeadEvent -= OnBossKilled;
            Teseo.current.onDeadEvent -= OnPlayerDead;
            fightStarted = false;
        }
    }

    public void OnBossKilled()
    {
        EndBossFight();
    }

    public void OnPlayerDead()
    {

        // When this object is inactive, nothing happens, not even the respawn subscription.
        if (gameObject.activeInHierarchy)
        {
            if (bossAmbience != null)
            {
                // Assumes the ambience object carries a FadeInOutAudioSource component.
                bossAmbience.GetComponent<FadeInOutAudioSource>().FadeOut();
            }
            EndBossFight();
            EventDispatcher.AddListener(GameEvent.Respawn, OnPlayerRespawn); 
        }
    }

    public void OnPlayerRespawn()
    {
        // Removing the listener first makes this handler run once per death.
        EventDispatcher.RemoveListener(GameEvent.Respawn, OnPlayerRespawn);
        
        GameController.instance.GetLevelVariable(bossBattleVar).BoolValue = false;
        if (gameObject.activeInHierarchy)
        {
            if (bossAmbience != null && bossAmbience.isPlaying)
            {
                bossAmbience.Stop();
            }
            if(respawnInteractor!=null)
            {
                respawnInteractor.Play();
            }
        }
    }

    public override void Load(SaveDataContext context)
    {
        if (enemy != null)
        {
            // Any value other than 0, 1 or 2 falls to the last branch and deactivates the enemy,
            // e.g. 3 gives SetActive(false).
            int state = GameController.instance.GetLevelVariable(key).IntValue;
            if (state == BOSS_INACTIVE)
            {
                enemy.gameObject.SetActive(false);
            }
            else if (state == BOSS_KILLED)
            {
                enemy.gameObject.SetActive(false);
                // A killed boss is kept inactive and marked dead.
                enemy.isDead = true;
            }
            else
            {
                enemy.gameObject.SetActive(state == BOSS_ACTIVE);
            }
        }
    }

    protected override void SaveWithContext(SaveDataContext context)
    {
    }
}

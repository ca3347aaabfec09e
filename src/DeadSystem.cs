/*
 * Reacts to the player's death, the companion's death and the player's respawn, all received
 * through EventDispatcher listeners that Start adds and OnDestroy removes. A player death starts
 * one of two coroutines, chosen by Teseo.current.killedByFloor. Each coroutine plays its own
 * transition, records the companion's respawn point, increments the CYCLE_COUNT global, waits for
 * the end-cycle UI to disable itself and then restarts the level. A companion death either plays
 * the butterflies and dissolve before the revive prompt or, when she is lifeless, ends the game.
 * SetAriannaRespawnAndShowBubble is shared by both paths and writes the companion's respawn state
 * into the GameController's progression data.
 */
using System.Collections;
using UnityEngine;
using Invector;

public class DeadSystem : MonoBehaviour
{
    /// <summary>
    /// Polled by both player-death coroutines, which wait while this component stays enabled before
    /// hiding the end-cycle UI and restarting the level.
    /// </summary>
    public UIEndCycle uiTeseoDead;
    public Interactor crowDeadIN;
    public Interactor crowDeadOUT;
    /// <summary>
    /// Passed to LevelManager.ShowReviveArianna once the butterflies and the dissolve have
    /// finished.
    /// </summary>
    public float reviveTutorialTimer = 2.0f;
    public Interactor crowRespawnOUT;
    public CompanionRespawn ariannaRespawn;
    public GameObject ariannaRespawnLight;
    public bool useButterflyIfLifeless = false;
    /// <summary>
    /// Moved to the companion's position and played; PlayDeadButterflies yields every frame until
    /// it stops playing.
    /// </summary>
    public ParticleSystem bufferfliesDead;
    public GameObject bufferfliedsDeadContainer;
    /// <summary>
    /// Seconds to wait after the respawn state is recorded and before the end cycle begins; in a
    /// normal death the outgoing crow plays after this wait.
    /// </summary>
    public float crowWaitBeforeLeave;

    void Start()
    {
        EventDispatcher.AddListener(GameEvent.Respawn, OnTeseoRespawn);
        EventDispatcher.AddListener(GameEvent.AriannaDead, OnAriannaDead);
        EventDispatcher.AddListener(GameEvent.PlayerDeath, OnTeseoDead);
    }

    void OnDestroy()
    {
        EventDispatcher.RemoveListener(GameEvent.Respawn, OnTeseoRespawn);
        EventDispatcher.RemoveListener(GameEvent.AriannaDead, OnAriannaDead);
        EventDispatcher.RemoveListener(GameEvent.PlayerDeath, OnTeseoDead);
    }

    void OnTeseoDead()
    {
        // Achivement Unlocked:
        GameAchievements.UnlockTrophy(TrophyIDS.ONE_TIME_DEAD);
        // Called with false so the respawn position and Progression flags are recorded at once,
        // without hiding the companion yet; the coroutines call it again with true.
        SetAriannaRespawnAndShowBubble(false);
        if (!Teseo.current.killedByFloor)
        {
            StartCoroutine(PlayerNormalDead());
        }
        else
        {
            StartCoroutine(PlayerKillFloorDead());
        }
    }

    void OnAriannaDead()
    {
        // A companion who is not lifeless goes down with a revive option; a lifeless one leads to
        // Permadeath and game over.
        if (!Arianna.current.lifeless)
        {
            // Stores the current RespawnArianna value under AriannaIsDead before
            // SetAriannaRespawnAndShowBubble, on the next line, overwrites RespawnArianna.
            GameController.instance.Progression.variables.Set("AriannaIsDead", GameController.instance.Progression.RespawnArianna);
            SetAriannaRespawnAndShowBubble(false);
            StartCoroutine(PlayDeadButterflies());
        }
        else
        {
            Permadeath();
        }
    }

    void OnTeseoRespawn()
    {
        // Moves the crow's parent, not the interactor itself, onto the player so the respawn
        // effect plays where Teseo stands.
        crowRespawnOUT.transform.parent.position = Teseo.current.cachedTransform.position;
        crowRespawnOUT.Play();
    }

    void Permadeath()
    {
        // Clearing RespawnArianna and incrementing ARIANNA_DEAD make the loss persist; EndLevel
        // picks the bad ending when ARIANNA_DEAD is above zero.
        GameController.instance.Progression.RespawnArianna = false;
        VariantValue v = GameController.instance.GetGlobalVariable("ARIANNA_DEAD");
        v.IntValue++;
        if (useButterflyIfLifeless)
        {
            bufferfliesDead.transform.position = Arianna.current.cachedTransform.position;
            bufferfliedsDeadContainer.SetActive(true);
            bufferfliesDead.Play();
        }
        Teseo.current.SetImmunity();
        UIController.current.ShowGameOver();
    }


    public IEnumerator PlayDeadButterflies()
    {
        bufferfliesDead.transform.position = Arianna.current.cachedTransform.position;
        bufferfliedsDeadContainer.SetActive(true);

        if (!ariannaRespawnLight.activeSelf)
        {
            ariannaRespawnLight.SetActive(true);
        }

        bufferfliesDead.Play();
        while (bufferfliesDead.isPlaying) yield return null;

        bufferfliedsDeadContainer.SetActive(false);
        Arianna arianna = Arianna.current;
        // The dissolve runs only while the companion is active, and the wait also ends if she is
        // disabled mid-fade, so the loop does not spin on a deactivated object.
        if (arianna.isActiveAndEnabled)
        {
            AriannaDissolve effect = Arianna.current.GetComponent<AriannaDissolve>();
            effect.StartFading();
            while (arianna.isActiveAndEnabled && effect.isPlaying) yield return null;
        }
        // With true, the companion is put in her dead state, deactivated and moved to the stored
        // position before the respawn marker is shown.
        SetAriannaRespawnAndShowBubble(true);
        GameController.GetInstance<LevelManager>().ShowReviveArianna(reviveTutorialTimer);
    }

    public void SetAriannaRespawnAndShowBubble(bool showRespawn)
    {
        Arianna arianna = Arianna.current;
        // se non è mai stata salvata, lo Respawn rimarrà in questa posizione
        if (!arianna.inJail && !arianna.lifeless)
        {
            // Uses the companion's respawnPoint when one is set, otherwise the spot where she
            // stands now.
            if (arianna.respawnPoint != null)
            {
                ariannaRespawn.transform.position = arianna.respawnPoint.position;
            }
            else
            {
                ariannaRespawn.transform.position = arianna.cachedTransform.position;
            }
            GameController.instance.Progression.RespawnArianna = true;
            GameController.instance.Progression.AriannaPosition = ariannaRespawn.transform.position;
            GameController.instance.Progression.AriannaState = GameConstants.ARIANNA_NORMAL;
            if (showRespawn)
            {
                arianna.SetDeadState();
                arianna.gameObject.SetActive(false);
                // Set to the position just stored in Progression, which is also the marker's
                // position.
                arianna.cachedTransform.position = GameController.instance.Progression.AriannaPosition;
                ariannaRespawn.Show();
            }
        }
        else
        {
            // A jailed or lifeless companion gets no respawn, so only the flag is cleared and the
            // marker is left where it was.
            GameController.instance.Progression.RespawnArianna = false;
        }
    }

    public IEnumerator PlayerNormalDead()
    {
        crowDeadIN.transform.parent.position = Teseo.current.cachedTransform.position;
        yield return null;

        crowDeadIN.Play();
        while (crowDeadIN.isPlaying) yield return null;
        SetAriannaRespawnAndShowBubble(true);
        yield return new WaitForSeconds(crowWaitBeforeLeave);
        crowDeadOUT.Play();
        yield return new WaitForSeconds(1f);
        // Incremented once per player death; GameAchievements grants ONE_TIME_DEAD when this
        // counter is above zero.
        VariantValue v = GameController.instance.GetGlobalVariable("CYCLE_COUNT");
        v.IntValue++;
        UIController.current.ShowEndCycle();
        while (uiTeseoDead.enabled) yield return null;

        UIController.current.HideEndCycle();
        GameController.instance.RestartLevel();
    }

    public IEnumerator PlayerKillFloorDead()
    {
        // A floor kill skips the crow animations: the screen fades in and the coroutine waits for
        // the fade, then runs the same bookkeeping and restart as a normal death.
        GameController.instance.fadeComponent.FadeIn();
        yield return GameController.instance.fadeComponent.WaitForFade();
        SetAriannaRespawnAndShowBubble(true);
        yield return new WaitForSeconds(crowWaitBeforeLeave);
        VariantValue v = GameController.instance.GetGlobalVariable("CYCLE_COUNT");
        v.IntValue++;
        UIController.current.ShowEndCycle();
        while (uiTeseoDead.enabled) yield return null;

        UIController.current.HideEndCycle();
        GameController.instance.RestartLevel();
    }
}

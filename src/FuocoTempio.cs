/*
 * Plays a button Interactor when particles hit an object with the chosen tag, using the
 * PlayerDeath and Respawn events to set and clear a flag that blocks the play.
 */
using UnityEngine;
using UnityEngine.Events;

public class FuocoTempio : MonoBehaviour {

    public string tagToDetect;
    public bool playerDead;
    bool playOnce;
    public Interactor buttonInteractor;

    void OnTriggerEnter(Collider other)
    {
    }

    void OnParticleCollision(GameObject other)
    {
        CheckTags(other.gameObject);
    }

    /// <summary>
    /// Plays the interactor at most once, and never between a PlayerDeath event and the Respawn.
    /// </summary>
    void CheckTags(GameObject other)
    {
            if (other.gameObject.CompareTag(tagToDetect) && playerDead == false && !playOnce)
            {
                buttonInteractor.Play();
            // playOnce is never cleared, so a respawn does not allow a second play.
            playOnce = true;
            }
    }

    void Awake()
    {
        EventDispatcher.AddListener(GameEvent.PlayerDeath, new UnityAction(OnPlayerDead));
        EventDispatcher.AddListener(GameEvent.Respawn, new UnityAction(() => playerDead = false));
        playerDead = false;
    }

    void OnPlayerDead()
    {
        playerDead = true;
    }
}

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
    /// Plays the interactor at most once, and never after a PlayerDeath event.
    /// </summary>
    void CheckTags(GameObject other)
    {
            if (other.gameObject.CompareTag(tagToDetect) && playerDead == false && !playOnce)
            {
                buttonInteractor.Play();
            playOnce = true;
            }
    }

    void Awake()
    {
        // playerDead is cleared only here, so one death blocks the interactor for the rest of this
        // object's life.
        EventDispatcher.AddListener(GameEvent.PlayerDeath, new UnityAction(OnPlayerDead));
        playerDead = false;
    }

    void OnPlayerDead()
    {
        playerDead = true;
    }
}

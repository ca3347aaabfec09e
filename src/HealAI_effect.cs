/*
 * Gives an enemy a timed heal: it restores health and stops bleeding at once, then plays particles
 * and delayed audio for a set duration.
 */
using UnityEngine;
using Invector;

public class HealAI_effect : MonoBehaviour {

    public int hpRestored;
    public float duration;
    public ParticleSystem particles;
    public float sfxStartTime;
    public AudioSource audioSource;

    public void startBoostAI()
    {
        Activate();
    }

    void Activate()
    {
        // While a Deactivate invoke is still pending, further calls are ignored, so one heal can't
        // be restarted until the duration has passed.
        if (!IsInvoking())
        {
            RestoreHP();
            particles.Play();
            audioSource.PlayDelayed(sfxStartTime);
            Invoke("Deactivate", duration);
        }
    }

    // call when die
    void OnDisable()
    {
        // Disabling the object stops the effects at once and cancels the pending Deactivate, which
        // also allows the next Activate to heal again.
        particles.Stop();
        audioSource.Stop();
        CancelInvoke("Deactivate");
    }

    void Deactivate()
    {
        audioSource.Stop();
        particles.Stop();
    }

    void RestoreHP()
    {
        Enemy enemy = gameObject.GetComponent<Enemy>();
        // heal
        enemy.IncrementHealth(hpRestored);
        // stop bleeding effect
        enemy.bleeding.StopBleeding();
    }
}

/*
 * Refills the character's lantern oil for as long as the interaction lasts. CanInteract accepts
 * only a character carrying a lantern that is below capacity. Starting stores the character, plays
 * the start animation and launches Absorbe. Absorbe starts the effects, then adds deltaTime times
 * refillSpeed each frame until the lantern is full, the interaction is terminated, or the
 * character is gone. It then ends the interaction, which plays the end animation and stops the
 * effects.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class OilPuddle : InteractObject
{
    private Teseo player;
    public ParticleSystem particles;
    public AudioSource sound;
    public float soundStartDelay;

    protected override void Awake()
    {
        base.Awake();
    }

    public override float NormalizedInteractionTime()
    {
        // Reports the lantern's fill level as the interaction's progress. This relies on player
        // having been set by OnStartInteraction.
        if (this.player.meleeManager.lantern != null)
        {
            return this.player.meleeManager.lantern.normalizedOil;
        }
        return 0f;
    }

    public override bool CanInteract(Invector.vCharacter character)
    {
        Teseo teseo = (object)character as Teseo;
        if (!teseo.meleeManager.hasLantern)
        {
            return false;
        }
        Lantern lantern = teseo.meleeManager.lantern;
        return lantern.oil < teseo.meleeManager.lantern.oilCapacity;
    }

    protected override void OnStartInteraction(Invector.vCharacter character)
    {
        this.player = (object)character as Teseo;
        this.player.animator.CrossFadeInFixedTime("StartRechargeLantern", 0.25f, 0);
        base.StartCoroutine(this.Absorbe());
    }

    protected override void OnEndInteraction()
    {
        // player is cleared so a repeated end does not replay the end animation.
        if (this.player != null)
        {
            this.player.animator.CrossFadeInFixedTime("EndRechargeLantern", 0.25f, 0);
            this.player = null;
        }
        if (this.particles != null)
        {
            this.particles.Stop();
        }
        if (this.sound != null)
        {
            this.sound.Stop();
        }
    }

    private IEnumerator Absorbe()
    {
        Lantern lantern = this.player.meleeManager.lantern;
        if (this.particles != null)
        {
            this.particles.Play();
        }
        if (this.sound != null)
        {
            this.sound.PlayDelayed(this.soundStartDelay);
        }
        while (!this.terminateInteraction && !(this.player == null) && this.player.meleeManager.lantern.oil < lantern.oilCapacity)
        {
            // For example, refillSpeed 2 at 60 frames per second adds about 0.033 oil per frame.
            lantern.Refill(UnityEngine.Time.deltaTime * lantern.refillSpeed);
            yield return null;
        }
        this.terminateInteraction = true;
        this.UpdateOilStatus();
        this.EndInteraction();
    }

    private void UpdateOilStatus()
    {
    }
}

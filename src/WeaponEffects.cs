/*
 * Switches a weapon's trail, shiny particle effect and aura on or off. Each call does nothing when
 * its target is unassigned. GetRenderer returns the assigned mesh renderer.
 */
using UnityEngine;

//Esta clase es un constrolador de los efectos del trail del arma (bow).

public class WeaponEffects : MonoBehaviour {
    
    public Xft.XWeaponTrail waeaponTrail;
    public ParticleSystem ShinyEffect;
    public ParticleSystem AuraEffect;

    public  Renderer meshRenderer;

    public Renderer GetRenderer()
    {
        return meshRenderer;
    }

    public void EnableTrail()
    {
        if(waeaponTrail != null)
        {
            waeaponTrail.Activate();
        }
    }

    public void DisableTrail()
    {
        if(waeaponTrail != null)
        {
            waeaponTrail.Deactivate();
        }
    }

    public void EnableEffectFX()
    {
        if(ShinyEffect != null)
        {
            ShinyEffect.Play();
        }
    }

    public void DisableEffectFX()
    {
        if (ShinyEffect != null)
        {
            ShinyEffect.Stop();
            // Clear removes particles already emitted, so the shiny effect vanishes at once; the
            // aura's Stop lets its existing particles finish.
            ShinyEffect.Clear();
        }
    }

    public void EnableAura()
    {
        if (AuraEffect != null)
        {
            AuraEffect.Play();
        }
    }

    public void DisableAura()
    {
        if (AuraEffect != null)
        {
            AuraEffect.Stop();
        }
    }
}

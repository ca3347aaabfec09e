/*
 * Starts and stops the particle systems under an ancestor's EffectSettings whenever its IsVisible
 * flag changes. Start finds the settings by walking up the parents and caches the particle systems
 * beneath them. Update then compares IsVisible with the value kept from the previous frame and
 * acts only on a change.
 */
using UnityEngine;

public class FadeInOutParticles : MonoBehaviour {
    
    private EffectSettings effectSettings;
    private ParticleSystem[] particles;

	void Start () {
        GetEffectSettingsComponent(transform);

        particles = effectSettings.GetComponentsInChildren<ParticleSystem>();

        // Seeding with the current value means the first Update does nothing unless visibility
        // changes.
        oldVisibleStat = effectSettings.IsVisible;
	}

    private bool oldVisibleStat;

    /// <summary>
    /// Climbs one parent at a time, searching each parent's subtree, until an EffectSettings is
    /// found or the root is passed; effectSettings stays null if none exists.
    /// </summary>
    void GetEffectSettingsComponent(Transform tr)
    {
        if (tr.parent != null)
        {
            var parentT = tr.parent;

            effectSettings = parentT.GetComponentInChildren<EffectSettings>();

            if (effectSettings == null)
            {
                GetEffectSettingsComponent(parentT.transform);
            }
        }
    }

    void Update () {

        if (effectSettings.IsVisible != oldVisibleStat)
        {
            if (effectSettings != null)
            {
                if (effectSettings.IsVisible)
                {
                    foreach (var particle in particles)
                    {
                        if (effectSettings.IsVisible)
                        {
                            particle.Play();
                        }
                    }
                }
                else
                {
                    foreach (var particle in particles)
                    {
                        if (!effectSettings.IsVisible)
                        {
                            particle.Stop();
                        }
                    }
                }
            }
        }

        // Recording the value after handling it lets the next frame detect the following
        // transition.
        oldVisibleStat = effectSettings.IsVisible;
    }
} 

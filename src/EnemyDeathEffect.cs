using System;
using Invector;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays a particle effect and sound on death, then dissolves the renderers through a property
/// block and finally disables or destroys the target and any held weapons.
/// </summary>
public class EnemyDeathEffect : MonoBehaviour
{

    public enum DeadBehavior
    {
        None,       // Do nothing
        DisableOnEnd,   // When the effect is over, disable the enemy object
        DestroyOnEnd    // When the effect is over, destroy the enemy object
    }

    public DeadBehavior deadBehavior = DeadBehavior.DisableOnEnd;

    public ParticleSystem effectParticleSystem;
    public float fadeSpeed = 1.0f;              // Fading speed
    [Tooltip("Time whence to start fading. If 0, just wait for the end animation trigger event")]
    public float fadeDelay = 0.0f;      // The time to wait to start fading. If 0, no delay
    [Tooltip("If set, weapons will fade and removed from scene (disabled or destroyed)")]
    public bool disableWeapons = false;  // Check for setting the fading of the weapons
    public Action onEffectFinished = null;

    [Tooltip("Audio source that play the sfx")]
    public AudioSource audioSource = null;      // Optional
    [Tooltip("The target to disable or destroy. If null, the current gameObject is used")]
    public GameObject target;           // gameObject to disable or destroy when the effect finish

    [SerializeField] private List<Renderer> renderers;       // The renderers for fading
    private List<Material> materials;     // The materials for fading
    private vCollectableMelee leftHand = null;        // vCollectableMelee of the enemy's left hand
    private vCollectableMelee rightHand = null;       // vCollectableMelee of the enemy's right hand

    private MaterialPropertyBlock propertyBlock;
    private float alpha;
    
    void Start ()
    {
        if (target == null)
            target = gameObject;

        propertyBlock = new UnityEngine.MaterialPropertyBlock();
        // One material per renderer, in the same order, so index i of both lists always refers to
        // the same renderer.
        materials = new List<Material>(renderers.Count);

        for (int i = 0; i < renderers.Count; ++i)
        {
            // The shared material is used, so enabling the dissolve keyword affects every renderer
            // that shares it, not only this enemy.
            materials.Add(renderers[i].sharedMaterial);
        }

        alpha = 1.0f;
    }

    /// <summary>
    /// Reads the particle system without a null check, so it needs effectParticleSystem assigned.
    /// </summary>
    public bool isPlaying
    {
        get
        {
            return effectParticleSystem.isPlaying;
        }
    }

    // Called when the player is dead
    public void OnPlayerDead()
    {
        // Weapons are looked up here so that the end-of-fade step can disable or destroy them with
        // the enemy.
        if (disableWeapons)
            FindWeapons();

        if (audioSource != null)
            audioSource.Play();

        if (effectParticleSystem != null)
        {
            // Rewinding to zero lets the effect replay from the start if it was already run
            // before.
            effectParticleSystem.time = 0;
            effectParticleSystem.Play();
        }
    }

    // Start fading when the animation event is called
    public void StartFading()
    {
        // Meant to be called by the end animation event; each call starts another coroutine, and
        // Stop is what cancels them.
        StartCoroutine(FadingCoroutine());
    }

    public void RestoreMaterials()
    {
        if (renderers != null)
        {
            for (int i = 0; i < renderers.Count; ++i)
            {
                // Restore materials to original
                materials[i].DisableKeyword("DISSOLVE_ON");
                // A null block clears the per-renderer overrides, so the dissolve value returns to
                // the material default.
                renderers[i].SetPropertyBlock(null);
            }
        }
    }

    private void ChangeMaterials()
    {
        if (renderers != null)
        {
            for (int i = 0; i < renderers.Count; ++i)
            {
                // Set new materials
                materials[i].EnableKeyword("DISSOLVE_ON");
                renderers[i].SetPropertyBlock(propertyBlock);
            }
        }
    }

    public void Stop()
    {
        // Restore materials to original
        RestoreMaterials();

        if (effectParticleSystem != null)
            effectParticleSystem.Stop();

        if (audioSource != null)
            audioSource.Stop();

        // Cancels a running fade, so neither onEffectFinished nor the end behaviour runs after
        // Stop.
        StopAllCoroutines();
    }

    IEnumerator FadingCoroutine()
    {
        // The fade always restarts from fully visible, whatever alpha a cancelled run left behind.
        alpha = 1.0f;

        // Wait until fadeDelay
        if (fadeDelay > 0.0f)
        {
            yield return new WaitForSeconds(fadeDelay);
        }

        ChangeMaterials();

        // Fade out
        while (alpha > 0.0f)
        {
            // With fadeSpeed 1 the fade takes about one second; with 0.5 it takes about two. Alpha
            // can go below zero on the last frame.
            alpha -= Time.deltaTime * fadeSpeed;
            ChangeAlpha();

            yield return null;
        }

        // Wait until particle system is not alive
        while (effectParticleSystem != null && effectParticleSystem.IsAlive())
        {
            yield return null;
        }

        if (audioSource != null)
            audioSource.Stop();

        if (onEffectFinished != null)
            onEffectFinished();

        EndFadeBehavior();
    }

    void FindWeapons()
    {
        // Needs an iMeleeManager on this object or a parent; the lookup result is used without a
        // check.
        var meleeManager = GetComponentInParent<iMeleeManager>();
        leftHand = meleeManager.LeftHandWeapon;
        rightHand = meleeManager.RightHandWeapon;
    }

    void EndFadeBehavior()
    {
        if (deadBehavior == DeadBehavior.DestroyOnEnd)
        {
            // Weapons are removed together with the target, since they are separate objects.
            ObjectPoolSystem.DestroyGameObject(target);
            if (leftHand != null)
                ObjectPoolSystem.DestroyGameObject(leftHand.gameObject);
            if (rightHand != null)
                ObjectPoolSystem.DestroyGameObject(rightHand.gameObject);
        }
        else if (deadBehavior == DeadBehavior.DisableOnEnd)
        {
            target.SetActive(false);
            if (leftHand != null)
                leftHand.gameObject.SetActive(false);
            if (rightHand != null)
                rightHand.gameObject.SetActive(false);
        }
    }

    void ChangeAlpha()
    {
        // Dissolve is the inverse of alpha: alpha 0.25 gives a dissolve of 0.75.
        propertyBlock.SetFloat("_Dissolve", (1.0f - alpha));
        for (int i = 0; i < renderers.Count; ++i)
        {
            if (renderers[i] != null)
            {
                renderers[i].SetPropertyBlock(propertyBlock);
            }
        }
    }
}

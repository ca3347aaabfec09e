/*
 * Deals damage over time to a character, one health point at a time, driven by an outside caller
 * through Update. duration and bleedingRate are set at runtime rather than serialized. Each hit
 * spawns pooled particles at the center of the character's collider.
 */
using UnityEngine;
using System;

[Serializable]
public class Bleeding
{
    [NonSerialized] public float duration;
    [NonSerialized] public float bleedingRate;
    public GameObject particles;
    public float emissionRate;

    float emitTimer;
    float bleedTimer;

    /// <summary>
    /// Only resets the timers, so duration must be set before this call.
    /// </summary>
    public void StartBleeding()
    {
        if (duration > 0f)
        {
            bleedTimer = 0f;
            emitTimer = 0f;
        }
    }

    public void StopBleeding()
    {
        duration = 0f;
        emitTimer = 0f;
        bleedTimer = 0f;
    }

    /// <summary>
    /// Nothing advances while the character is dead, in a cinematic or immune. Damage lands when
    /// bleedTimer is strictly greater than bleedingRate, so a rate of 0.5 gives about one point
    /// every half second.
    /// </summary>
    public void Update(Invector.vCharacter character, float deltaTime)
    {
        if (duration > 0f && !character.isDead && !character.cinematic && !character.immunity)
        {
            duration -= deltaTime;
            emitTimer += deltaTime;

            if (character.currentHealth > 0)
            {
                bleedTimer += deltaTime;
                if (bleedTimer > bleedingRate)
                {
                    character.ReduceHealth(1);
                    UpdateBleedingParticles(character);
                    bleedTimer = 0f;
                }
            }

            if (duration <= 0f || character.isDead)
            {
                StopBleeding();
            }
        }
    }

    public void UpdateBleedingParticles(Invector.vCharacter character)
    {
        if (particles != null)
        {
            var collider = character.GetComponent<Collider>();
            var pos = collider.bounds.center;

            ObjectPoolSystem.InstantiateGameObject(particles, collider.bounds.center, character.cachedTransform.rotation, null);
        }
    }
}

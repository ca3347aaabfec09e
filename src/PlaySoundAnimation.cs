/*
 * Plays character sounds through public methods, most of which pass one clip from the sounds set
 * to PlaySound. PlaySound uses this object's AudioSource as a one-shot at the volume captured in
 * Start. Without a source, it hands the clip to AudioManager at this position with audioTag.
 * PlayLoop, StopLoop and StopLoopFadeOut handle a looping clip on the same source; the fade lowers
 * its volume over time and then stops it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlaySoundAnimation : MonoBehaviour
{

    public CharacterClips sounds;

    public AudioSource audioSource;     // Optional, if there is no audioSource, PlaySound will
                                        // instantiate temporary game objects
    public AudioTag audioTag;           // Optional, only used when PlaySound instantiates temporary
                                        // game objects

    float volumeMaster;
    /// <summary>
    /// Working volume for the fade-out coroutine, kept apart from volumeMaster.
    /// </summary>
    float volumeFade;

    void Start()
    {
        // An assigned source takes precedence; otherwise a source on this object is used if there
        // is one.
        if (audioSource == null)
        {
            audioSource = GetComponent<AudioSource>();
        }

        if (audioSource)
        {
            // The starting volume is remembered as the one-shot level because PlayLoop and the
            // fade-out overwrite audioSource.volume. With no source the value is 1.
            volumeMaster = audioSource.volume;
        }
        else
        {
            volumeMaster = 1;
        }
    }

    void PlaySound(AudioClip audioClip)
    {
        if (audioSource)
        {
            // Volume is restored and looping switched off before each one-shot, so a previous
            // loop's volume or fade does not carry over.
            audioSource.volume = volumeMaster;
            audioSource.loop = false;
            audioSource.PlayOneShot(audioClip);
        }
        else
        {
            AudioManager.PlaySound(audioClip, audioTag, transform.position);
        }
    }

    void PlayLoop(AudioClip audioClip, float volume)
    {
        // Nothing plays without an AudioSource; unlike PlaySound, there is no AudioManager path.
        if (audioSource)
        {
            audioSource.volume = volume;
            audioSource.loop = true;
            audioSource.clip = audioClip;
            audioSource.Play();
        }
    }

    public void StopLoop()
    {
        if (audioSource)
        {
            audioSource.Stop();
        }
    }

    public void StopLoopFadeOut()
    {
        // The fade starts from the source's current volume rather than volumeMaster.
        volumeFade = audioSource.volume;
        StartCoroutine(FadeOut());
    }

    IEnumerator FadeOut()
    {
        while (volumeFade > 0)
        {
            // Volume drops by 0.35 per second, so from 1.0 it takes about 2.9 seconds to reach
            // zero before StopLoop runs.
            volumeFade -= 0.35f * Time.deltaTime;
            if (audioSource != null)
                audioSource.volume = volumeFade;
            yield return null;
        }

        StopLoop();
    }

    public void RechargeSlow()
    {
        PlaySound(sounds.rechargeSlowclip);
    }

    public void RechargeFast()
    {
        PlaySound(sounds.rechargeFastclip);
    }

    public void RollLight()
    {
        PlaySound(sounds.rollLightClip);
    }

    public void RollHeavy()
    {
        PlaySound(sounds.rollHeavyClip);
    }

    public void Dash()
    {
        PlaySound(sounds.dash);
    }

    public void Jump()
    {
        PlaySound(sounds.jumpClip);
    }

    public void Land()
    {
        PlaySound(sounds.landClip);
    }

    public void PlayDead()
    {
        PlaySound(sounds.deadClip);
    }

    public void ChanceToKill()
    {
        PlaySound(sounds.chanceToKill);
    }

    public void IstantKill()
    {
        PlaySound(sounds.istantKill);
    }

    public void AttackSword1()
    {
        PlaySound(sounds.attackSwordClip1);
    }

    public void AttackSword2()
    {
        PlaySound(sounds.attackSwordClip2);
    }

    public void AttackSword3()
    {
        PlaySound(sounds.attackSwordClip3);
    }

    public void Attack2HSword1()
    {
        PlaySound(sounds.attack2HSwordClip1);
    }

    public void Attack2HSword2()
    {
        PlaySound(sounds.attack2HSwordClip2);
    }

    public void Attack2HSword3()
    {
        PlaySound(sounds.attack2HSwordClip3);
    }

    public void AttackDualWeading1()
    {
        PlaySound(sounds.attackDualWeadingClip1);
    }

    public void AttackDualWeading2()
    {
        PlaySound(sounds.attackDualWeadingClip2);
    }

    public void AttackDualWeading3()
    {
        PlaySound(sounds.attackDualWeadingClip3);
    }

    public void AttackDualWeadingFinal()
    {
        // Both clips start in the same frame, so they play over each other.
        PlaySound(sounds.attackDualWeadingClip3);
        PlaySound(sounds.attackDualWeadingClip1);
    }

    public void AttackHammer1()
    {
        PlaySound(sounds.attackHammerClip1);
    }

    public void AttackHammer2()
    {
        PlaySound(sounds.attackHammerClip2);
    }

    public void AttackHammer3()
    {
        PlaySound(sounds.attackHammerClip3);
    }

    public void AttackSpear1()
    {
        PlaySound(sounds.attackSpearClip1);
    }

    public void AttackSpear2()
    {
        PlaySound(sounds.attackSpearClip2);
    }

    public void AttackSpear3()
    {
        PlaySound(sounds.attackSpearClip3);
    }

    public void AttackCrossbow()
    {
        PlaySound(sounds.attackCrossBow);
    }

    public void AttackFrostSpell()
    {
        PlaySound(sounds.attackFrostSpell);
    }

    public void HitCharacter()
    {
        // The int overload of Random.Range excludes the upper bound, so the index is always
        // between 0 and Length-1; with four clips it is 0–3.
        int i = UnityEngine.Random.Range(0, sounds.hitSounds.Length);
        PlaySound(sounds.hitSounds[i]);
    }

    public void StartCombat()
    {
        PlaySound(sounds.startCombat);
    }

    public void DuringCombat1()
    {
        PlaySound(sounds.duringCombat1);
    }

    public void DuringCombat2()
    {
        PlaySound(sounds.duringCombat2);
    }
    public void DuringCombat3()
    {
        PlaySound(sounds.duringCombat3);
    }

    public void SpecialAttack()
    {
        PlaySound(sounds.specialAttack);
    }

    public void Hit()
    {
        PlaySound(sounds.hit);
    }

    public void Hammer()
    {
        // The upper bound is excluded, so the result is 1, 2 or 3 and each of the three clips has
        // an equal chance.
        int sound = UnityEngine.Random.Range(1, 4);

        if (sound == 1)
        {
            PlaySound(sounds.hammer01);
        }
        else if (sound == 2)
        {
            PlaySound(sounds.hammer02);
        }

        else if (sound == 3)
        {
            PlaySound(sounds.hammer03);
        }
    }
}

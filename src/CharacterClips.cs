/*
 * Asset grouping the audio clips a character uses: recharge, movement and death sounds, three
 * attack variants per weapon type, spell and kill cues, hit sounds, and boss and blacksmith clips.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "FallOfLight/CharacterClips")]
public class CharacterClips : ScriptableObject
{

    public AudioClip rechargeFastclip;

    public AudioClip rechargeSlowclip;

    //player audio clips
    public AudioClip rollLightClip;

    public AudioClip rollHeavyClip;

    public AudioClip dash;

    public AudioClip jumpClip;

    public AudioClip landClip;

    public AudioClip deadClip;


    /// <summary>
    /// Three clips per weapon type, one for each attack variant.
    /// </summary>
    public AudioClip attackSwordClip1;
    public AudioClip attackSwordClip2;
    public AudioClip attackSwordClip3;

    public AudioClip attack2HSwordClip1;
    public AudioClip attack2HSwordClip2;
    public AudioClip attack2HSwordClip3;

    public AudioClip attackDualWeadingClip1;
    public AudioClip attackDualWeadingClip2;
    public AudioClip attackDualWeadingClip3;

    public AudioClip attackHammerClip1;
    public AudioClip attackHammerClip2;
    public AudioClip attackHammerClip3;

    public AudioClip attackSpearClip1;
    public AudioClip attackSpearClip2;
    public AudioClip attackSpearClip3;

    public AudioClip attackCrossBow;

    public AudioClip attackFrostSpell;

    public AudioClip chanceToKill;

    public AudioClip istantKill;


    /// <summary>
    /// Several hit sounds are kept here instead of a single clip.
    /// </summary>
    public AudioClip[] hitSounds;

    /// Boss Sounds -------------------
    /****Start Combat*/
    [Header("BOSS")]
    public AudioClip startCombat;

    /****Mid Combat*/
    public AudioClip duringCombat1;

    public AudioClip duringCombat2;

    public AudioClip duringCombat3;

    /****Specials*/
    public AudioClip specialAttack;

    public AudioClip hit;


    /// Blacksmith
    [Header("BLACKSMITH")]
    public AudioClip hammer01;

    public AudioClip hammer02;

    public AudioClip hammer03;

}

/*
 * Editor asset listing defense sounds, recoil sounds and recoil particle prefabs; each list starts
 * empty rather than null.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "FallOfLight/WeaponAudio")]
public class WeaponReactionFx : ScriptableObject
{
    public List<AudioClip> defSounds = new List<AudioClip>();
    public List<AudioClip> recoilSounds = new List<AudioClip>();
    public List<GameObject> recoilParticles = new List<GameObject>();
}

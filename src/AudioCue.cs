/*
 * Asset describing how one clip is played: an instance cap, 3D distance range and rolloff, fade
 * times, volume, priority, looping and an optional prefab to play it through.
 */
using UnityEngine;
using UnityEngine.Audio;

[CreateAssetMenu(menuName = "FallOfLight/Audio/Cue")]
public class AudioCue : ScriptableObject
{
    public AudioClip clip;
    [Tooltip("Max instances active. Further sounds instances are not played and are discarded. 0 -> no limit")]
    public int maxInstances;
    public float maxDistance = 20f;
    public float minDistance = 5f;
    public float fadeOutTime;
    public float fadeInTime;

    public float volume = 1f;
    /// <summary>
    /// Unity source priority, where 0 is highest and 256 lowest; 128 is the middle.
    /// </summary>
    public int priority = 128;

    public AudioRolloffMode rollOffMode = AudioRolloffMode.Linear;

    public bool loop;

    [Tooltip("Prefab to use to play the cue. Usefull for effect added to the source or for custom configurations not possibile normally")]
    public GameObject prefab;

}

using UnityEngine.Audio;
using UnityEngine;

[CreateAssetMenu(menuName = "FallOfLight/Audio/AudioTag")]
public class AudioTag : ScriptableObject
{
    public AudioMixerGroup      mixerGroup          = default;

    public int                  tagHash             = default;            
    public AudioRolloffMode     rollOff             = default;
            
    public int                  maxInstances        = default; //maximum number of cue play at the same time
    public bool                 is2D                = default; //if the sound is not spatial (music, ui)
    /// <summary>
    /// These fields are copied onto the source each time it is acquired, so edits apply to the next
    /// play and do not affect sounds already playing.
    /// </summary>
    public float                maxDistance         = 20f;     //max distance at which the soure will fade-out
    public float                minDistance         = 3f;      //min distance at which the source will decrease
    public float                volume              = 1f;      //volume of the source when played
    public float                pitch               = 1f;      //pitch
    public int                  priority            = 128;     //priority of the source when played (128)
    public int                  spread              = 180;     //spread parameter
    public float                doppler             = 1f; 
                
    private void OnValidate()
    {
        // The hash is recomputed from the asset name on every validation, so renaming the asset
        // changes the hash that callers use to look it up.
        tagHash = Animator.StringToHash(name);
    }
}

/*
 * Asset that lists the AudioTag entries AudioManager searches by hash in PlaySound.
 */
using UnityEngine;
using System.Collections.Generic;

[CreateAssetMenu( menuName = "FallOfLight/Audio/AudioTags" )]
public class AudioTags : ScriptableObject
{
	public List< AudioTag>		soundTags			= default;

    public               AudioTags()
    {
        soundTags = new List<AudioTag>();
    }
}

using UnityEngine;

public class TestAudio : MonoBehaviour
{
    public AudioClip        clip;
    public AudioTag         audioTag;
    public AudioSource      source;
    public bool             play;

    private void Update()
    {
        if (play)
        {
            if (source != null)
            {
                source.clip = clip;
                source.Play();
                play = false;
            }
            else
            {
                // No direct source is assigned, so the clip is played through the audio manager
                // once and the play flag is cleared.
                AudioManager.PlaySound(clip, audioTag, Teseo.current.cachedTransform.position);
                play = false;
            }
        }
    }
}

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
                // The play flag is cleared only in the direct-source branch, so this path plays
                // the clip again every frame.
                AudioManager.PlaySound(clip, audioTag, Teseo.current.cachedTransform.position);
            }
        }
    }
}

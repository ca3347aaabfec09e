/*
 * Subtitle entries (a localized id plus start and end times) are stored in a UISubtitleList asset
 * and played alongside a video through the media player. Play sets PREPARING and starts
 * VideoCoroutine. That coroutine keeps the rendering RawImages black until the player is ready and
 * every image has a texture, then starts the subtitle and skip coroutines. Media player callbacks
 * move the state to PLAYING or ENDED, and isPlaying is true for both PREPARING and PLAYING.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;


[System.Serializable]
public class Subtitle {

    [LocalizedText]
    public string SubtitleId;
    /// <summary>
    /// Times are in seconds and are compared against mediaPlayer.Time divided by 1000.
    /// </summary>
    public float timeStart;
    public float timeEnd;
}

[CreateAssetMenu]
public class UISubtitleList : ScriptableObject {
    public Subtitle[] subList;
}

public class UIVideoPlayer : MonoBehaviour {
    [Header("Video")]
    public UniversalMediaPlayer mediaPlayer;

    [Header("Skip")]
    public string skipActionId;
    public float skipBtnShowTime;
    public UIGameActionIcon skipButton;

    [Header("SubTitles")]
    public UISubtitleList subTitles;
    public GameObject subtitleRect;
    public Text subtitleText;

    enum PlayerState {
        PREPARING,
        PLAYING,
        STOPPED,
        ENDED,
    }

    PlayerState playerState = PlayerState.STOPPED;
    public bool isPlaying { get { return playerState == PlayerState.PREPARING || playerState == PlayerState.PLAYING; } }

    void Start() {
        // These callbacks only change state. STOPPED is otherwise set only by the skip path.
        mediaPlayer.AddPlayingEvent(() => {
            playerState = PlayerState.PLAYING;
        });

        mediaPlayer.AddEndReachedEvent(() => {
            playerState = PlayerState.ENDED;
        });

        skipButton.actionID = skipActionId;
        skipButton.gameObject.SetActive(false);
    }


    public void Play() {
        playerState = PlayerState.PREPARING;
        mediaPlayer.Play();
        StartCoroutine(VideoCoroutine());
    }

    IEnumerator VideoCoroutine() {
        foreach (var obj in mediaPlayer.RenderingObjects) {
            // Tinting the images black hides them until textures arrive; white later shows the
            // textures unchanged.
            obj.GetComponent<RawImage>().color = Color.black;
        }

        while (!mediaPlayer.IsReady) {
            yield return null;
        }
        
        bool someNotSet = true;
        // This loop waits at least one frame after the player is ready, and then until no RawImage
        // lacks a texture.
        while (someNotSet) {
            yield return null;
            someNotSet = false;
            foreach (var obj in mediaPlayer.RenderingObjects) {
                someNotSet |= obj.GetComponent<RawImage>().texture == null;
            }
        }
        
        foreach (var obj in mediaPlayer.RenderingObjects) {
            obj.GetComponent<RawImage>().color = Color.white;
        }

        if (subTitles != null) {
            StartCoroutine(SubTitles());
        }

        if (skipButton != null) {
            StartCoroutine(ShowSkipButton());
        }
    }

    IEnumerator ShowSkipButton() {
        float showButtonTime = 0;
        // Skipping takes two presses. For example, with skipBtnShowTime 3, a press at 1 s shows
        // the button, and a second press before about 4 s stops the video; otherwise the button
        // hides again. The loop ends once the media player stops playing.
        while (mediaPlayer.IsPlaying) {
            if (skipButton.gameObject.activeSelf) {
                showButtonTime -= Time.deltaTime;
                if (showButtonTime < 0.0f) {
                    skipButton.gameObject.SetActive(false);
                }
            }

            if (GameService.controllerManager.GetButtonDown(skipActionId)) {
                if (skipButton.gameObject.activeSelf) {
                    mediaPlayer.Stop();
                    playerState = PlayerState.STOPPED;
                    skipButton.gameObject.SetActive(false);
                }
                else {
                    skipButton.gameObject.SetActive(true);
                    showButtonTime = skipBtnShowTime;
                }
            }
            yield return null;
        }
    }

    IEnumerator SubTitles() {
        float videoTime = 0.0f;
        int currentSubtitle = 0;
        int subtitleShown = -1;
        // Walks the list in order, so entries are expected to be sorted by time. For example, with
        // [2,5] and [6,8]: at 3 s the first line shows, at 5.1 s it hides and the index moves to
        // the second entry, and at 6 s the second line shows.
        while (mediaPlayer.IsPlaying && currentSubtitle < subTitles.subList.Length) {
            videoTime = mediaPlayer.Time / 1000.0f;
            if (videoTime >= subTitles.subList[currentSubtitle].timeStart) {
                if (subtitleShown == -1) {
                    subtitleShown = currentSubtitle;
                    subtitleRect.SetActive(true);
                    subtitleText.text = Localizations.GetText(subTitles.subList[currentSubtitle].SubtitleId);
                }
            }
            else if (subtitleShown >= 0) {
                subtitleRect.SetActive(false);
                subtitleShown = -1;
            }
            if (videoTime > subTitles.subList[currentSubtitle].timeEnd) {
                if (subtitleShown >= 0) {
                    subtitleRect.SetActive(false);
                    subtitleShown = -1;
                }
                // This skips every entry whose end has already passed, so a jump in video time can
                // move past several entries in one frame.
                do {
                    currentSubtitle ++;
                    if (currentSubtitle >= subTitles.subList.Length) {
                        break;
                    }
                } while (videoTime >= subTitles.subList[currentSubtitle].timeEnd);
            }
            yield return null;
        }
        // If playback stops while a line is showing, that line is hidden here.
        if (subtitleShown >= 0) {
            subtitleRect.SetActive(false);
        }
    }
}

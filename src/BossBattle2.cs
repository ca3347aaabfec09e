/*
 * Starts a barrier by playing the third-phase interactor if it is assigned and idle, or else the
 * backup if that one is idle.
 */
using UnityEngine;

public class BossBattle2 : MonoBehaviour
{
    public Interactor interactorThirdPhase;
    public Interactor backup;

    public void barrierPlay()
    {
        if (interactorThirdPhase != null && !interactorThirdPhase.isPlaying)
        {
            interactorThirdPhase.Play();
        }
        else if (backup != null && !backup.isPlaying)
        {
            backup.Play();
        }
    }
}

/*
 * Plays the Interactor on the same object delay seconds after each enable. A pending play from an
 * earlier enable is cancelled first, so only the latest one fires.
 */
using UnityEngine;

public class PlayInteractorOnEnable : MonoBehaviour
{
    public float delay;
    private Interactor interactorToPlay;

    private void OnEnable()
    {
        this.interactorToPlay = base.GetComponent<Interactor>();
        if (base.IsInvoking())
        {
            base.CancelInvoke();
        }
        base.Invoke("PlayInteractor", this.delay);
    }

    private void PlayInteractor()
    {
        if (this.interactorToPlay != null)
        {
            this.interactorToPlay.Play();
        }
    }
}

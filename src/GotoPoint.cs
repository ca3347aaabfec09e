/*
 * Sends Arianna to a destination with immunity on, then plays an optional interactor and returns
 * her to Follow when she arrives or after safeCheck seconds, whichever comes first. startGoto
 * starts the move and schedules endGoto as a timeout. Update polls arrival and cancels that
 * timeout before calling endGoto itself. gotoDestination makes sure endGoto acts once per trip.
 */
using UnityEngine;

public class GotoPoint : MonoBehaviour
{
    public Transform destination;
    public Arianna arianna;
    public Interactor interactor;
    public float closeEnough = 0.5f;
    public float safeCheck;
    bool gotoDestination;
    
    private void startGoto()
    {
        arianna.dementorsCircle.Reset();
        arianna.GotoDestination(destination);
        gotoDestination = true;
        arianna.SetImmunity();
        // The timeout covers the case where IsArrived never reports true within closeEnough.
        Invoke("endGoto", safeCheck);
    }

	private void Update()
	{
        if (gotoDestination && arianna.IsArrived(closeEnough))
        {
            // Dropping the pending timeout stops endGoto from running a second time.
            CancelInvoke();
            endGoto();
        }
	}

    void endGoto()
    {
        if (!arianna.cinematic)
        {
            // Immunity is left on while a cinematic is running.
            arianna.ResetImmunity();
        }
        if (gotoDestination)
        {
            if (interactor != null)
            {
                if (!interactor.isPlaying)
                {
                    interactor.Play();
                }
            }
            if (arianna.inJail || arianna.lifeless)
            {
                // Only logs; the change to Follow below still happens.
                dbg.LogError("StopInterest: no state change in jail or lifeless state");
            }
            arianna.ChangeState(AriannaState.Follow);
        }

        gotoDestination = false;

    }
}

using System;
using UnityEngine;

/// <summary>
/// For the event's window, drives an IKPoint: hands and look-at go to the given objects (unset
/// ones keep the IKPoint's own). The previous targets and state come back at the end.
/// </summary>
[Serializable]
public class IKObjects : TimeLineEvent
{
    public IKPoint ikPoint;
    public Transform rightHandObj;
    public Transform leftHandObj;
    public Transform lookObj;

    bool applied;
    bool wasActive;
    Transform previousRightHand;
    Transform previousLeftHand;
    Transform previousLook;

    public override void OnStart()
    {
        if (ikPoint == null)
        {
            return;
        }
        wasActive = ikPoint.ikActive;
        previousRightHand = ikPoint.rightHandObj;
        previousLeftHand = ikPoint.leftHandObj;
        previousLook = ikPoint.lookObj;

        if (rightHandObj != null)
        {
            ikPoint.rightHandObj = rightHandObj;
        }
        if (leftHandObj != null)
        {
            ikPoint.leftHandObj = leftHandObj;
        }
        if (lookObj != null)
        {
            ikPoint.lookObj = lookObj;
        }
        ikPoint.ikActive = true;
        applied = true;
    }

    public override void OnEnd()
    {
        Restore();
    }

    public override void OnReverse()
    {
        Restore();
    }

    void Restore()
    {
        if (!applied || ikPoint == null)
        {
            return;
        }
        ikPoint.rightHandObj = previousRightHand;
        ikPoint.leftHandObj = previousLeftHand;
        ikPoint.lookObj = previousLook;
        ikPoint.ikActive = wasActive;
        applied = false;
    }
}

/*
 * Raises closedEvent each time this component is disabled, including when its object is
 * deactivated or destroyed.
 */
using UnityEngine;
using UnityEngine.Events;

public class UISimpleDialog : MonoBehaviour
{
    #region Events

    public class ClosedEvent : UnityEvent { }

	public ClosedEvent closedEvent = new ClosedEvent();

	#endregion

    void OnDisable()
    {
        if(closedEvent != null)
        {
            closedEvent.Invoke();
        }
    }

}

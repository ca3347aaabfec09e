/*
 * Persists a door as OPEN, CLOSED or INACTIVE in a DoorState object stored under this object's
 * key, reading door.isOpen on save and calling SetOpen or SetClosed on load.
 */
using UnityEngine;

public class SaveDoor : SaveObject
{

    public Door door;
    public Animator doorAnimator;

    public override void Load(SaveDataContext context)
    {
        DoorState state = context.gameData.GetObject<DoorState>(key, null);
        
        if(state != null)
        {
            if(state.state == STATE.INACTIVE)
            {
                gameObject.SetActive(false);
            }
            else
            {
                gameObject.SetActive(true);

                // Any active state other than OPEN closes the door.
                if(state.state == STATE.OPEN)
                {
                    door.SetOpen();
                }
                else
                {
                    door.SetClosed();
                }
            }
        }
    }

    protected override void SaveWithContext(SaveDataContext context)
    {
        DoorState state = context.gameData.GetObject<DoorState>(key, null);

        if (state == null)
        {
            state = context.factory.Create<DoorState>();
            context.gameData.SetObject(key, state);
        }

        // The active flag of this component's own GameObject decides INACTIVE, not the door's.
        if (gameObject.activeSelf)
        {
            state.state = door.isOpen ? STATE.OPEN : STATE.CLOSED;
        }
        else
        {
            state.state = STATE.INACTIVE;
        }

    }
}

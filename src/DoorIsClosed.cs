/*
 * Interaction condition that passes only while the assigned door reports closed.
 */
using UnityEngine;

public class DoorIsClosed : InteractableCondition 
{

    public Door door;

    public override bool CheckCondition(Interactable interactable)
    {
        return door.isClosed;
    }
}

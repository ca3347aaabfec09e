using UnityEngine;

/// <summary>
/// Value type: copies are independent, so changes must be made to the stored field and not to a
/// local copy.
/// </summary>
internal struct InputBuffer
{
    public const int MOVE_ROLL = 1;
    public const int MOVE_ATTACK = 3;
    public const int MOVE_STRONG_ATTACK = 4;

    public const int DASH_PRIO = 2;
    public const int ATTACK_PRIO = 3;

    public int queuedMove;              // Code for the queued move. 0: No queued
    public int priority;                // Priority for the queued move

    public int moveInputWindow;         // Window in which the queued can be stored
    public int pressInputWindow;         // Window in which the queued can be stored
    public int inAttackMove;            // Check if the attack for the queued move is allowed

    public Vector2 input;             // Direction input with buffered input or normal input

    public void Reset()
    {
        queuedMove = 0;
        priority = 0;
        input = Vector2.zero;
        pressInputWindow = 0;
        moveInputWindow = 0;
        inAttackMove = 0;
    }

    /// <summary>
    /// Unlike Reset, this keeps moveInputWindow and inAttackMove, so an open move window lasts
    /// after the queue is emptied.
    /// </summary>
    public void ClearQueue()
    {
        queuedMove = 0;
        priority = 0;
        input = Vector2.zero;

        pressInputWindow = 0;
    }
}

using UnityEngine;

/// <summary>
/// Ring of slots around a target that enemies take before closing in, and the attack tokens they
/// ask for. GetAssignedSlot gives -1 when the enemy holds no slot.
/// </summary>
public interface IEnemyCircle
{
    bool RequestSlot(GroupBehavior enemy);
    void ReleaseSlot(GroupBehavior enemy);
    int GetAssignedSlot(GroupBehavior enemy);
    bool HasGrantedSlot(GroupBehavior enemy);
    bool RequestAttack(GroupBehavior enemy);
    void CancelAttack(GroupBehavior enemy);
    Vector3 GetSlotDirection(int slot);
}

using System;
using System.Collections.Generic;
using UnityEngine;
using Invector;

/// <summary>
/// Shares a ring of slots and a pool of attack turns around the character this sits on. Each enemy
/// costs slotWeight slots and attackWeight turns, and both pools refill when enemies are released.
/// </summary>
public class EnemyBattleCircle : MonoBehaviour, IEnemyCircle
{
    vCharacter player;
    [Range(1, 8)]
    public int slotCapacity = 6;//How many navmesh capsules radius long can fit next to the player.
    public int maxAttacks = 3;//How many attacks can enemies perform at most.
    int slotsAvailable;
    int attackAvailable;
    List<GroupBehavior> allEnemies;
    List<GroupBehavior> tempList;
    List<GroupBehavior> grantedSlots;
    List<GroupBehavior> attacking;
    Dictionary<int, int> slotMap;
    GroupBehavior[] slotAssigned;//Pairing of GroupBehaviour to slots.
    Vector3[] slots;//Direction of the slot.
    Vector3[] slotsDirections;
    bool[] slotsEnabled;//Is the slot free of obstacles.

    void Awake()
    {
        slotsAvailable = slotCapacity;
        attackAvailable = maxAttacks;

        allEnemies = new List<GroupBehavior>(16);
        tempList = new List<GroupBehavior>(16);
        grantedSlots = new List<GroupBehavior>(slotCapacity);
        attacking = new List<GroupBehavior>(slotCapacity);
        slotMap = new Dictionary<int, int>(slotCapacity);
        // One entry per slot, and each entry may be empty. Slot i points in the direction angle
        // 2*pi*i/slotCapacity on the XZ plane.
        slotAssigned = new GroupBehavior[slotCapacity];

        slots = new Vector3[slotCapacity];
        slotsDirections = new Vector3[slotCapacity];
        slotsEnabled = new bool[slotCapacity];

        // One sector is 2*pi/slotCapacity wide. With 6 slots each sector is 60 degrees, so slot 1
        // points at (cos 60, 0, sin 60).
        float sectorLen = Mathf.PI * 2 / slotCapacity;
        for (int i = 0; i < slotCapacity; i++)
        {
            float angle = sectorLen * i;
            slots[i].x = Mathf.Cos(angle);
            slots[i].y = 0;
            slots[i].z = Mathf.Sin(angle);

            slotAssigned[i] = null;
            slotsEnabled[i] = false;
        }
    }

    /// <summary>
    /// player is first set in Start, so Update and any RequestSlot call before Start would hit a
    /// null player.
    /// </summary>
    void Start()
    {
        player = GetComponent<vCharacter>();
    }

    void Update()
    {
        // Obstacle flags are refreshed before reassignment, so the slot search in the same frame
        // sees this frame's flags.
        CheckBoxCollisions();
        UpdateSlotsPositions();
    }

    void CheckBoxCollisions()
    {
        float sectorLen = (Mathf.PI * 2 / slotCapacity);
        Vector3 slotWorld;
        for (int i = 0; i < slotCapacity; i++)
        {
            // The check point sits half a sector past slot i's direction, at unit distance from
            // the player. With 6 slots, slot 0 is checked at 30 degrees.
            float angle = sectorLen * i  + (Mathf.PI / slotCapacity); ;
            slotWorld.x = Mathf.Cos(angle);
            slotWorld.y = 0.0f;
            slotWorld.z = Mathf.Sin(angle);

            slotWorld += transform.position;

            // Any overlap on the Ground or Default layers marks the slot as blocked.
            if (Physics.CheckBox(slotWorld, new Vector3(0.5f, 0.5f), Quaternion.identity, LayerMask.GetMask("Ground", "Default")))
            {
                slotsEnabled[i] = false;
            }
            else
            {
                slotsEnabled[i] = true;
            }
        }
    }

    /// <summary>
    /// The order is: drop slot holders that have stopped attacking, move granted enemies to their
    /// nearest slot, retry waiting enemies, then release the dead.
    /// </summary>
    void UpdateSlotsPositions()
    {
        // Clear slot assignments if enemy no longer attacking
        for (int i = 0; i < slotAssigned.Length; i++)
        {
            if (slotAssigned[i] != null && !slotAssigned[i].agentAI.inAttack)
            {
                slotAssigned[i] = null;
            }
        }
        // Reassign enemies
        for (int i = 0; i < grantedSlots.Count; i++)
        {
            // Check if enemy changed to attacking
            if (grantedSlots[i].agentAI.inAttack)
            {
                continue;
            }

            // Find closest slot
            Vector3 dir = grantedSlots[i].agentAI.cachedTransform.position - player.cachedTransform.position;
            dir.y = 0;
            int slot = FindClosestSlot(dir);

            // Free slot, assign directly
            if (slotAssigned[slot] == null)
            {
                slotAssigned[slot] = grantedSlots[i];
                slotMap[grantedSlots[i].GetInstanceID()] = slot;
            }
            else //Otherwise check if the neighborg nodes are empty
            {
                // If no slot is free, this returns -1 and the enemy keeps its current assignment.
                slot = FindNearbyFreeSlot(slot, dir);
                if (slot < 0)
                {
                    continue;
                }

                // Assign to the best free slot that is close
                slotAssigned[slot] = grantedSlots[i];
                slotMap[grantedSlots[i].GetInstanceID()] = slot;
            }
        }
        // Handle all enemies
        tempList.AddRange(allEnemies);
        allEnemies.Clear();

        for (int i = 0; i < tempList.Count; i++)
        {
            if (slotsAvailable >= tempList[i].slotWeight)
            {
                AssignGrantedSlot(tempList[i]);
            }
            else
            {
                AssignWaitingSlot(tempList[i]);
            }
        }
        tempList.Clear();

        // Remove dead enemies
        for (int i = grantedSlots.Count - 1; i >= 0; i--)
        {
            if (grantedSlots[i].agentAI.isDead)
            {
                ReleaseSlot(grantedSlots[i]);
            }
        }
    }

    // Control functions

    public void Reset()
    {
        grantedSlots.Clear();
        tempList.Clear();
        allEnemies.Clear();
        attacking.Clear();
        slotMap.Clear();

        for (int i = 0; i < slotAssigned.Length; i++)
        {
            slotAssigned[i] = null;
        }

        slotsAvailable = slotCapacity;
        attackAvailable = maxAttacks;
    }

    public bool HasGrantedSlot(GroupBehavior enemy)
    {
        return grantedSlots.Contains(enemy);
    }

    public int GetAssignedSlot(GroupBehavior enemy)
    {
        if (slotMap.TryGetValue(enemy.GetInstanceID(), out int slot))
        {
            return slot;
        }
        // -1 means the enemy is unknown here. Waiting enemies can also be mapped to -1.
        return -1;
    }

    public Vector3 GetSlotDirection(int slot)
    {
        // Any index past the end falls back to slot 0. Negative indices are not guarded.
        if (slot >= slotCapacity)
        {
            slot = 0;
        }
        return slots[slot];
    }

    public Vector3 GetSlot(int slot)
    {
        if (slot >= slotCapacity)
        {
            slot = 0;
        }
        return slots[slot];
    }

    //This is where the enemies ask to see if they can chase the character
    public bool RequestSlot(GroupBehavior enemy)
    {
        if (!slotMap.ContainsKey(enemy.GetInstanceID()))
        {
            // New enemy
            if (slotsAvailable >= enemy.slotWeight)
            {
                AssignGrantedSlot(enemy);
            }
            else
            {
                AssignWaitingSlot(enemy);
            }
        }
        else
        {
            // Request came from granted slot
            if (allEnemies.Contains(enemy)) // enemy in all enemies list
            {
                return false;
            }
            else if (grantedSlots.Contains(enemy)) // enemy in granted slot ? can try attacking, potentially move later
            {
                return true;
            }
        }
        return true;
    }

    public void ReleaseSlot(GroupBehavior enemy)
    {
        FreeSlot(enemy);
        CancelAttack(enemy);
    }

    /// <summary>
    /// True while any enemy is either waiting or holding a slot.
    /// </summary>
    public bool HasEnemiesInCircle()
    {
        return (allEnemies.Count + grantedSlots.Count) > 0;
    }

    public bool RequestAttack(GroupBehavior enemy)
    {
        // Check if enemy is granted with a slot
        if (!grantedSlots.Contains(enemy))
        {
            return false;
        }
        
        if (attacking.Contains(enemy))//Already attacking
        {
            return false;
        }
        
        // The cost is capped at maxAttacks, so a heavy enemy can still attack once the whole pool
        // is free. For example, with maxAttacks 3 and attackWeight 5, the cost is 3.
        int w = Mathf.Min(maxAttacks, enemy.attackWeight);
        if (w <= attackAvailable)
        {
            attackAvailable -= w;
            attacking.Add(enemy);
            return true;
        }
        return false;
    }

    public void CancelAttack(GroupBehavior enemy)
    {
        if (attacking.Remove(enemy)) //If attacking and canceled -> remove from attack, make more attacks available
        {
            // Refunds the same capped amount that RequestAttack took, so attackAvailable never
            // goes above maxAttacks.
            int w = Mathf.Min(maxAttacks, enemy.attackWeight);
            attackAvailable += w;
        }
    }

    // Internal logic

    void AssignGrantedSlot(GroupBehavior enemy)
    {
        // A negative slot means no free position was found. The enemy then waits and
        // slotsAvailable is not charged.
        int slot = GetEnemyAttackSlot(enemy);
        if (slot >= 0)
        {
            slotMap[enemy.GetInstanceID()] = slot;
            slotAssigned[slot] = enemy;
            grantedSlots.Add(enemy);
            slotsAvailable -= enemy.slotWeight;
        }
        else
        {
            slotMap[enemy.GetInstanceID()] = slot;
            allEnemies.Add(enemy);
        }
    }

    void AssignWaitingSlot(GroupBehavior enemy)
    {
        // The enemy is queued to wait, but it still records its nearest slot so callers can place
        // it.
        allEnemies.Add(enemy);
        int slot = GetEnemyAttackSlot(enemy);
        slotMap[enemy.GetInstanceID()] = slot;
    }

    void FreeSlot(GroupBehavior enemy)
    {
        int slot = -1;
        // Removing an unknown enemy is a no-op. slot stays -1 when the key is missing.
        slotMap.TryGetValue(enemy.GetInstanceID(), out slot);
        slotMap.Remove(enemy.GetInstanceID());

        allEnemies.Remove(enemy);
        if (grantedSlots.Remove(enemy))
        {
            slotsAvailable += enemy.slotWeight;
        }

        if (slot >= 0)
        {
            if (slotAssigned[slot] == enemy)
            {
                slotAssigned[slot] = null;
            }
            else
            {
                // The mapped slot can be stale after reassignment, so every slot is searched for
                // this enemy.
                for (int i = 0; i < slotAssigned.Length; i++)
                {
                    if (slotAssigned[i] == enemy)
                    {
                        slotAssigned[i] = null;
                    }
                }
            }
        }
    }

    int GetEnemyAttackSlot(GroupBehavior enemy)
    {
        Vector3 targetPos = player.cachedTransform.position;
        Vector3 dirTarget = enemy.agentAI.cachedTransform.position - targetPos;
        dirTarget.y = 0;

        // Clears the enemy's old slot first, so its own previous slot counts as free.
        for (int i = 0; i < slotAssigned.Length; i++)
        {
            if (slotAssigned[i] == enemy)
            {
                slotAssigned[i] = null;
            }
        }
        int slot = FindClosestSlot(dirTarget);
        if (slotAssigned[slot] != null)
        {
            slot = FindNearbyFreeSlot(slot, dirTarget);
        }

        return slot;
    }

    // Circular slot functions

    int GetSlotInDir(int s, int dir)
    {
        // Adding the slot count keeps the result non-negative when dir is -1. For example, slot 0
        // with dir -1 and 6 slots gives 5.
        return (s + slots.Length + dir) % slots.Length;
    }

    int FindClosestSlot(Vector3 d)
    {
        // Search slots by angle
        float angle = Mathf.Rad2Deg * Mathf.Atan2(d.z, d.x); //Atan2 determines what quadrant I am in, this can be a value from -pi to pi
        if (angle < 0)
        {
            angle += 360;
        }
        // Maps a 0-360 degree angle onto a slot index. For example, 100 degrees with 6 slots gives
        // floor(1.67) = 1.
        int slot = Mathf.FloorToInt(angle / 360 * slotCapacity);
        return slot;
    }

    /// <summary>
    /// A binary search by the sign of the cross product, with the range [min, max) halved each
    /// step.
    /// </summary>
    int FindClosestSlotRec(Vector3 d, int min, int max)
    {
        if (max - min <= 1)
        {
            return min;
        }

        int med = (max + min) / 2;

        // Check averaged slot direction, with plane normal
        float perp = slots[med].z * d.x - slots[med].x * d.z;
        if (perp < 0)
        {
            return FindClosestSlotRec(d, med, max);
        }
        else
        {
            return FindClosestSlotRec(d, min, med);
        }
    }

    // Return nearest free slot to desired position
    int FindNearbyFreeSlot(int slot, Vector3 d)
    {
        int farLeft = GetSlotInDir(slot, -1);
        int farRight = GetSlotInDir(slot, 1);

        // Search until couldn't find a free slot in that direction
        for(; farLeft != slot && slotAssigned[farLeft] != null && !slotsEnabled[slot]; farLeft = GetSlotInDir(farLeft, -1))
            {}

        for (; farRight != slot && slotAssigned[farRight] != null && !slotsEnabled[slot]; farRight = GetSlotInDir(farRight, 1))
            { }

        // No free slot in either direction
        if (farLeft == slot || farRight == slot)
        {
            return -1;
        }

        // only 1 can be found
        if (farLeft == farRight)
            return farLeft;

        // There are 2 directions the enemy needs to choose, use dot product
        float dotLeft = Vector3.Dot(slots[farLeft], d);
        float dotRight = Vector3.Dot(slots[farRight], d);

        // On a tie, the left slot wins.
        if (dotLeft >= dotRight)
        {
            return farLeft;
        }
        else
        {
            return farRight;
        }
    }
}

/*
 * Connects an AI agent to a battle circle around its target, which hands out slots and attack
 * permits. Init picks the circle from the target's tag and must run before the other calls. When
 * no circle is found, every method behaves as if the circle granted the request: slot requests and
 * grant checks return true, the assigned slot is -1 and the slot direction is zero. A granted
 * attack is cached in gratendAttack so the circle is queried only once per grant.
 */
using Invector;
using UnityEngine;

public class GroupBehavior : MonoBehaviour
{
    /// <summary>
    /// True while this agent holds an attack grant from the circle.
    /// </summary>
    private bool gratendAttack;
    private IEnemyCircle battleCircle;
    public int slotWeight = 1;
    public int attackWeight = 1;
    public float outerRadius = 3f;
    public bool releaseSlotAfterAttack = true;

    public AgentAI agentAI { get; private set; }

    /// <summary>
    /// Any slotWeight below 1, such as 0 or -2, is raised to 1. Values of 1 and above are kept.
    /// </summary>
    public void Init(AgentAI enemy)
    {
        this.agentAI = enemy;
        this.battleCircle = this.GetCircle(enemy.GetTargetCharacter());
        if (this.slotWeight >= 1)
            return;
        this.slotWeight = 1;
    }

    public void Reset() => this.gratendAttack = false;
    public void ReleaseSlot() { this.battleCircle?.ReleaseSlot(this); this.gratendAttack = false; }
    public bool RequestSlot() => this.battleCircle == null || this.battleCircle.RequestSlot(this);

    public int GetSlotAssigned() => this.battleCircle == null ? -1 : this.battleCircle.GetAssignedSlot(this);

    public bool HasGrantedSlot() => this.battleCircle == null || this.battleCircle.HasGrantedSlot(this);

    public bool RequestAttack()
    {
        if (this.battleCircle == null)
            return true;
        // A grant is remembered until Reset, CancelAttack or ReleaseSlot (the circle cancels the
        // attack with the slot), so the circle is asked only once per grant.
        if (!this.gratendAttack)
            this.gratendAttack = this.battleCircle.RequestAttack(this);
        return this.gratendAttack;
    }

    public void CancelAttack()
    {
        if (this.battleCircle == null)
            return;
        this.battleCircle.CancelAttack(this);
        this.gratendAttack = false;
    }

    public Vector3 GetAssignedSlotDirection(int slot) => this.battleCircle != null ? this.battleCircle.GetSlotDirection(slot) : Vector3.zero;

    /// <summary>
    /// A target tagged "Player" uses its EnemyBattleCircle, and any other target uses its
    /// AriannaDementorCircle.
    /// </summary>
    private IEnemyCircle GetCircle(vCharacter target) => target.CompareTag("Player") ? (IEnemyCircle)target.GetComponent<EnemyBattleCircle>() : (IEnemyCircle)target.GetComponent<AriannaDementorCircle>();
}

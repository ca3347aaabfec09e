/*
 * Aims enemy projectiles at the centre of the target's capsule, within a cone around the enemy's
 * facing. Both methods compare the look rotation toward the target with enemy.context.rotation and
 * accept it only when the angle is below trackingLimit degrees. Otherwise the arrow keeps the
 * enemy's own rotation.
 */
using Invector;
using UnityEngine;

public class EnemyAimingHelper : AimingHelper
{
    public float trackingLimit = 85;

    private Enemy enemy;

    protected override void Start()
    {
        base.Start();

        enemy = GetComponent<Enemy>();
    }

    public override bool CanAimToTarget(Vector3 direction, float distance)
    {
        // Distances under 0.5 are rejected outright, which also avoids a look rotation built from
        // a near-zero vector.
        if (distance < 0.5f)
            return false;

        var l1 = Quaternion.LookRotation(direction);
        var l2 = enemy.context.rotation;

        return Mathf.Abs(Quaternion.Angle(l2, l1)) < trackingLimit;
    }

    public override void AimToTarget(vProjectile arrow)
    {
        vCharacter target = enemy.GetTargetCharacter();

        // Without sight of the target inside the field of view, the arrow flies along the enemy's
        // facing.
        if (enemy.context.canSeeTarget && enemy.context.targetInFov)
        {
            CapsuleCollider col = target.capsuleCollider;
            Vector3 direction = col.bounds.center - arrow.transform.position;

            // A zero vector leaves the arrow's rotation untouched. With trackingLimit 85, a target
            // 90 degrees off the facing makes the arrow fly straight ahead.
            if (direction.sqrMagnitude > 0)
            {
                var l1 = Quaternion.LookRotation(direction);
                var l2 = enemy.context.rotation;

                if (Mathf.Abs(Quaternion.Angle(l2, l1)) < trackingLimit)
                    arrow.transform.rotation = l1;
                else
                    arrow.transform.rotation = l2;
            }
        }
        else
            arrow.transform.rotation = enemy.context.rotation;
    }
}

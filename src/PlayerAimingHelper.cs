/*
 * Provides projectile aiming for the player and keeps a lock-on target list. Each Update fills a
 * 16-slot collider array from an overlap sphere of radius lockRange. While lock-on is on, those
 * hits are filtered to living characters inside the camera frustum, sorted by screen distance from
 * screenRect's centre, and the current target is kept if still listed or replaced by the nearest.
 * AimToTarget aims at that current target and raises the aim point to allow for projectile
 * gravity. SetLockRange switches the radius, and ToggleLockOn, CycleTarget and ResetLockOn drive
 * the selection.
 */
using Invector;
using System;
using UnityEngine;

public class PlayerAimingHelper : AimingHelper, ILockOnHelper
{
    /// <summary>
    /// Minimum distance to target at start point of arrow
    /// </summary>
    public float minAimingRange;
    /// <summary>
    /// Layers for enemy
    /// </summary>
    public LayerMask layers;
    /// <summary>
    /// Max distance for targetting enemies
    /// </summary>
    public float maxAimingRange;

    /// <summary>
    /// Default lock radius set in Start; SetLockRange(false) switches to maxAimingRange.
    /// </summary>
    public float maxMeleeRange;

    int enemyLayer;
    Collider[] allColliders;
    int enemyFound;
    bool firstFrame;
    float lockRange;

    protected override void Start()
    {
        base.Start();

        // Sixteen slots cap the hits, and OverlapSphereNonAlloc writes no more than the array
        // holds, so extra enemies are ignored.
        allColliders = new Collider[16];
        enemyFound = 0;
        lockRange = maxMeleeRange;

        // InitLockTarget must come first, since ClearLockTargets walks the lockOnTargets array it
        // allocates.
        InitLockTarget();
        ClearColliders();
        ClearLockTargets();
    }

    public void SetLockRange(bool meleeRange)
    {
        if (meleeRange)
        {
            lockRange = maxMeleeRange;
        }
        else
        {
            lockRange = maxAimingRange;
        }
    }

    #region AimingHelper 

    /// <summary>
    /// Always true, so the player's shots are never held back by this check.
    /// </summary>
    public override bool CanAimToTarget(Vector3 direction, float distance)
    {
        return true;
    }

    public override void AimToTarget(vProjectile arrow)
    {
        Collider target = currentTarget;
        Vector3 cachedPosition = arrow.transform.position;

        // With no target, or one no farther than minAimingRange, the arrow takes the player's
        // rotation.
        if (target != null && Vector3.Distance(currentTarget.transform.position, cachedPosition) > minAimingRange)
        {
            CapsuleCollider col = target as CapsuleCollider;
            Vector3 position = col.bounds.center - cachedPosition;
            Vector3 horizontal = position;
            horizontal.y = 0f;
            float dx = horizontal.magnitude;
            float vx = arrow.projectileSpeed;
            // t is the time to cover the horizontal distance at projectileSpeed, and the aim
            // height rises by gravity*t*t/2. For dx 20, speed 40 and gravity 9.8: t is 0.5 and the
            // aim point rises by 1.225.
            float t = dx / vx;
            position.y += arrow.gravity * t * t * 0.5f;

            arrow.transform.rotation = Quaternion.LookRotation(position);
        }
        else
            arrow.transform.rotation = transform.rotation;
    }

    #endregion AimingHelper 

    #region ILockOnHelper

    public void Update()
    {        
        //Reduce allocation
        ClearColliders();

        // Trigger colliders are ignored, and the return value is the number of hits written.
        enemyFound = Physics.OverlapSphereNonAlloc(cachedTransform.position, lockRange, allColliders, layers, QueryTriggerInteraction.Ignore);
        UpateLockTarget(allColliders, enemyFound);
    }

    private void OnDisable()
    {
        ResetLockOn();
    }

    #endregion ILockOnHelper

    #region Helper
    /// <summary>
    /// Clearing first drops references left from a previous frame beyond the new hit count.
    /// </summary>
    void ClearColliders()
    {
        enemyFound = 0;
        for (int i = 0; i < allColliders.Length; i++)
        {
            allColliders[i] = null;
        }
    }

    #endregion
    #region LockOn

    struct LockOnTarget
    {
        public Collider collider;
        public float distance;
    }

    struct LockOnComparer : System.Collections.Generic.IComparer<LockOnTarget>
    {
        public int Compare(LockOnTarget x, LockOnTarget y)
        {
            // Nearest the screen center first: index 0 is the target picked on lock-on.
            return x.distance.CompareTo(y.distance);
        }
    }

    LockOnTarget[] lockOnTargets;
    int targetCount;
    bool lockOn;
    Camera mainCamera;
    Rect screenRect;

    public void InitLockTarget()
    {
        lockOnTargets = new LockOnTarget[16];
        targetCount = 0;
        currentTarget = null;
        currentTargetIndex = -1;
        mainCamera = Camera.main;

        // Both sizes come out zero, so screenRect is an empty rectangle at the screen middle; on
        // 1920x1080 it sits at (960, 540). Its centre is the sorting reference, and the screen
        // size is read only at Start.
        var screen = new
        {
            width = Screen.width - Screen.width,
            height = Screen.height - Screen.height,
        };

        var offset = new
        {
            x = Screen.width * 0.5f - screen.width * 0.5f,
            y = Screen.height * 0.5f - screen.height * 0.5f
        };
        screenRect = new Rect(offset.x, offset.y, screen.width, screen.height);
    }

    public void ClearLockTargets()
    {
        targetCount = 0;
        for (int i = 0; i < lockOnTargets.Length; i++)
        {
            lockOnTargets[i].collider = null;
        }
    }

    public void UpateLockTarget(Collider[] colliders, int count)
    {
        // The list is emptied every frame, so with lock-on off targetCount stays 0 and CycleTarget
        // does nothing.
        ClearLockTargets();

        if (lockOn)
        {
            FilterSortEnemies(colliders, count);
            UpdateCurrentLockOnTarget();
        }
    }

    Collider currentTarget;
    int currentTargetIndex;

    public CapsuleCollider GetCurrentTarget()
    {
        // Returns null unless the component is enabled and lock-on is on, even when a target is
        // stored.
        if (!enabled || !this.lockOn)
            return null;

        return currentTarget as CapsuleCollider;
    }

    public void ResetLockOn()
    {
        lockOn = false;
        currentTargetIndex = -1;
        currentTarget = null;
        targetCount = 0;
    }

    public void ToggleLockOn()
    {
        if (this.lockOn)
        {
            ResetLockOn();
        }
        else
        {
            // No target is chosen here; the next Update's UpdateCurrentLockOnTarget picks the one
            // nearest the screen centre.
            lockOn = true;
        }
    }

    public bool isLockOn
    {
        get { return lockOn; }
    }

    public void CycleTarget(int value)
    {
        if (!lockOn || targetCount == 0) return;

        // When no index is known yet, the first entry is chosen but the index stays -1; the next
        // Update finds the real index. With 3 targets, index 2 plus 1 wraps to 0, and index 0
        // minus 1 wraps to 2.
        if (currentTargetIndex < 0)
        {
            currentTarget = lockOnTargets[0].collider;
        }
        else
        {
            currentTargetIndex += value;

            if (currentTargetIndex < 0)
                currentTargetIndex = targetCount - 1;
            else if (currentTargetIndex >= targetCount)
                currentTargetIndex = 0;

            currentTarget = lockOnTargets[currentTargetIndex].collider;
        }
    }

    private void FilterSortEnemies(Collider[] colliders, int count)
    {
        if (mainCamera == null)
            mainCamera = Camera.main;

        Plane[] frustumPlanes = GeometryUtility.CalculateFrustumPlanes(mainCamera);

        targetCount = 0;

        for (int i = 0; i < count; i++)
        {
            var target = colliders[i].GetComponent<vCharacter>();

            // Skips colliders whose bounds lie wholly outside the frustum, and dead characters.
            if (!GeometryUtility.TestPlanesAABB(frustumPlanes, colliders[i].bounds) || target.isDead)
                continue;

            // Pixel distance between the character's screen projection and the screen centre; the
            // depth component is dropped by the Vector2 conversion.
            lockOnTargets[targetCount].distance = Vector2.Distance(mainCamera.WorldToScreenPoint(target.cachedTransform.position), screenRect.center);
            lockOnTargets[targetCount].collider = colliders[i];
            targetCount++;
        }

        // Only the first targetCount entries are sorted; stale entries beyond them are ignored.
        Array.Sort(lockOnTargets, 0, targetCount, new LockOnComparer());
    }

    private void UpdateCurrentLockOnTarget()
    {
        if (targetCount == 0)
        {
            // With no candidates left, lock-on switches off entirely and must be toggled on again.
            ResetLockOn();
        }
        else
        {
            // The index is found again every frame, because sorting can move the current target to
            // a different slot.
            currentTargetIndex = -1;
            for (int i = 0; i < targetCount; i++)
            {
                if (lockOnTargets[i].collider == currentTarget)
                {
                    currentTargetIndex = i;
                    break;
                }
            }

            if (currentTargetIndex < 0)
                currentTarget = lockOnTargets[0].collider;
        }
    }

    #endregion
}

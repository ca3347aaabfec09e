/*
 * Holds enemy tuning values in a ScriptableObject asset that several enemies can share: target
 * tag, stun and knockdown durations, immunity percentages, hit feedback, life, ground and obstacle
 * layers, detection ranges, speeds and strafe settings. The stun, knockdown and immunity fields
 * are protected, so only this type and subclasses can read them, while the rest are public. A
 * nested Immunities type repeats those protected fields.
 */
using UnityEngine;

// A scriptable object used for common settings shared accross enemies.
public class EnemyData : ScriptableObject
{
    [Tooltip("Who the AI can chase")]
    public string targetTag;
    public Vector3 lookAtOffset;

    /// <summary>
    /// Durations are in seconds and immunities are integer percentages, all of them defaulting to
    /// zero.
    /// </summary>
    [Header("--- Stun & Knockdown & Immunities---")]
    [Tooltip("Stunned state duration (seconds)")]
    [SerializeField]
    protected float stunTime;
    [Tooltip("Knockdown state duration (seconds)")]
    [SerializeField]
    protected float knockdownTime;
    [Header("--- Immunities ---")]
    [Tooltip("percentage of immunity versus knockdown effect")]
    [SerializeField]
    protected int immuneToKnockdown = 0;
    [Tooltip("percentage of immunity versus stun effect")]
    [SerializeField]
    protected int immuneToStun = 0;
    [Tooltip("percentage of immunity versus vorpal effect")]
    [SerializeField]
    protected int immuneToVorpal = 0;
    [Tooltip("percentage of immunity versus attack block")]
    [SerializeField]
    protected int immuneToAttackBlock = 0;
    [Tooltip("percentage of immunity versus bleeding")]
    [SerializeField]
    protected int immuneToBleeding = 0;

    [Header("Hit Reaction feedback")]
    public int shakeOnCritical = 0;
    public float attackLayerWeight;

    [Header("Life & Bleeding")]
    public float hpLife;
    public Immunities immunities;

    /// <summary>
    /// A LayerMask value of 1 selects only layer 0, which in Unity is the Default layer, so both
    /// masks start with just that layer.
    /// </summary>
    public LayerMask groundLayer = 1; // Layers used for ground detections.
    public LayerMask obstacleLayer = 1; // Layers used for obstacle detections.

    [Header("--- Sensors ---")]
    [Range(0f, 180f)]
    public float fieldOfView = 95f; 

    [Tooltip("Max Distance to detect the Target with FOV")]
    public float maxDetectDistance = 10f;

    [Tooltip("Min Distance to noticed the Target without FOV")]
    public float minDetectDistance = 4f;

    [Tooltip("Distance to lost the Target")]
    public float distanceToLostTarget = 20f;

    [Tooltip("Distance to stop when chasing the Player")]
    public float chaseStopDistance = 1f;

    [Tooltip("Set true if enemy should perform FoV raycast visibility check")]
    public bool lineOfSightCheck = true;

    /// <summary>
    /// The patrol, chase and strafe speeds are limited to 0 to 1.5 in the inspector and scale the
    /// locomotion animation.
    /// </summary>
    [Header("--- Locomotion ---")]
    [Tooltip("Use to limit your locomotion animation, if you want to patrol walking set this value to 0.5f")]
    [Range(0f, 1.5f)]
    public float patrolSpeed = 0.5f;

    [Tooltip("Use to limit your locomotion animation, if you want to chase the target walking set this value to 0.5f")]
    [Range(0f, 1.5f)]
    public float chaseSpeed = 1f;

    [Tooltip("Use to limit your locomotion animation, if you want to strafe the target walking set this value to 0.5f")]
    [Range(0f, 1.5f)]
    public float strafeSpeed = 1f;
    [Tooltip("Velocity to rotate the character while strafing")]
    public float strafeRotationSpeed = 5; 

    [Header("--- Combat & Behaviors ---")]
    [Tooltip("Check if you want the Enemy to chase the Target at first sight")]
    public float fastRotMultiplier = 2;
    public float rollNoticeTime = .5f;

    [Tooltip("Distance to switch to the strafe locomotion, leave with 0 if you don't want your character to strafe")]
    public float strafeDistance = 3f;

    /// <summary>
    /// Mirrors the outer stun, knockdown and immunity fields with the same defaults, and the
    /// immunities field holds a reference of this type.
    /// </summary>
    public class Immunities
    {
        [Header("--- Stun & Knockdown & Immunities---")]
        [Tooltip("Stunned state duration (seconds)")]
        [SerializeField]
        protected float stunTime;
        [Tooltip("Knockdown state duration (seconds)")]
        [SerializeField]
        protected float knockdownTime;
        [Header("--- Immunities ---")]
        [Tooltip("percentage of immunity versus knockdown effect")]
        [SerializeField]
        protected int immuneToKnockdown = 0;
        [Tooltip("percentage of immunity versus stun effect")]
        [SerializeField]
        protected int immuneToStun = 0;
        [Tooltip("percentage of immunity versus vorpal effect")]
        [SerializeField]
        protected int immuneToVorpal = 0;
        [Tooltip("percentage of immunity versus attack block")]
        [SerializeField]
        protected int immuneToAttackBlock = 0;
        [Tooltip("percentage of immunity versus bleeding")]
        [SerializeField]
        protected int immuneToBleeding = 0;
    }
}

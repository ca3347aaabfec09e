/*
 * Moves a character from third-person input. Each Update checks the ground, reads the axes,
 * handles interactables, rotates toward the input, writes animator parameters and finally
 * refreshes the custom-action flag from animator tags, with the private State struct carrying
 * values between steps and frames. Input and interaction are suppressed while stopped, in a
 * cinematic, movement-locked or in a custom action.
 */
using Invector;
using System;
using UnityEngine;
using UnityEngine.Serialization;

public class AriannaCharacterController : vCharacter
{
  private struct State
  {
    public float horizontal;
    public float vertical;
    public float speed;
    public float verticalVelocity;
    public float groundAngle;
    public float groundDistance;
    public bool interact;
  }
  /// <summary>
  /// Value stored in customAction while the base layer plays, or blends into, a state tagged
  /// CUSTOM_ACTION; zero means none.
  /// </summary>
  private const int CUSTOM_ACTION = 1000;

  private vThirdPersonInput input;
  private State state;
  private float speedDamp;

  private CharacterInteraction characterInteraction;

  public LayerMask groundLayer = 1 << 0;
  [SerializeField] private float groundMinDistance = 0.1f;
  [SerializeField] private float groundMaxDistance = 0.5f;
  RaycastHit groundHit;
  Rigidbody rigidBody;
  [SerializeField] private float rotSpeed = 5f;

  void Awake()
  {
    cachedTransform = transform;
    currentHealth = maxHealth;
    currentHealthRecoveryDelay = healthRecoveryDelay;
    currentStamina = maxStamina;
    ResetVars();
  }

  void Start()
  {
    input = GetComponent<vThirdPersonInput>();
    characterInteraction = GetComponent<CharacterInteraction>();
    animator = GetComponent<Animator>();
    capsuleCollider = GetComponent<CapsuleCollider>();
    rigidBody = GetComponent<Rigidbody>();
  }

  /// <summary>
  /// Order matters: onGround from CheckGround gates interaction in the same frame, while the
  /// custom-action flag refreshed last only affects input on the next frame.
  /// </summary>
  void Update()
  {
    CheckGround();
    UpdateInput();
    UpdateInteractable();
    UpdateLocomotion();
    UpdateAnimator();
    UpdateActionsFlags();
  }

  void UpdateActionsFlags()
  {
    // The flag turns on as soon as a blend heads into a tagged state and off as soon as one heads
    // out, not when the blend finishes.
    baseLayerInfo = animator.GetCurrentAnimatorStateInfo(0);
    if (customAction == 0)
    {
      if (baseLayerInfo.IsTag("CUSTOM_ACTION"))
      {
        customAction = CUSTOM_ACTION;
      }
      else if (animator.IsInTransition(0))
      {
        if (animator.GetNextAnimatorStateInfo(0).IsTag("CUSTOM_ACTION"))
        {
          customAction = CUSTOM_ACTION;
        }
      }
    }
    else
    {
      if (!baseLayerInfo.IsTag("CUSTOM_ACTION"))
      {
        customAction = 0;
      }
      else if (animator.IsInTransition(0))
      {
        if (!animator.GetNextAnimatorStateInfo(0).IsTag("CUSTOM_ACTION"))
        {
          customAction = 0;
        }
      }
    }
  }

  void CheckGround()
  {
    // The ray starts one capsule radius above the feet; groundDistance stays 2 when nothing is
    // hit.
    var ray = new Ray(cachedTransform.position + new Vector3(0, capsuleCollider.radius, 0), Vector3.down);

    state.groundDistance = 2f;

    if (Physics.Raycast(ray, out groundHit, capsuleCollider.radius + 2f, groundLayer))
    {
      state.groundDistance = cachedTransform.position.y - groundHit.point.y;
    }

    // The sphere cast catches edges the thin ray misses and can only lower the distance, keeping a
    // tenth of the radius as margin.
    if (Physics.SphereCast(ray, capsuleCollider.radius, out groundHit, capsuleCollider.radius + 2f, groundLayer) && groundHit.distance < state.groundDistance + capsuleCollider.radius * 0.1f)
    {
      state.groundDistance = groundHit.distance - capsuleCollider.radius * 0.1f;
    }

    state.groundAngle = Vector3.Angle(groundHit.normal, Vector3.up);

    // Horizontal speed is rounded to two decimals and clamped to 0..1. Above 0.25 the wider
    // groundMaxDistance is used, so a moving character stays grounded over small dips.
    var speed = (float)Math.Round(new Vector3(rigidBody.velocity.x, 0f, rigidBody.velocity.z).magnitude, 2);
    speed = Mathf.Clamp(speed, 0f, 1f);
    var minDistance = groundMinDistance;

    if (speed > 0.25f)
    {
      minDistance = groundMaxDistance;
    }

    // Between 0.05 and minDistance, onGround keeps its previous value: at rest with the default
    // 0.1, a distance of 0.08 changes nothing, while 0.12 marks the character airborne and records
    // the vertical velocity.
    if (state.groundDistance <= 0.05f)
    {
      onGround = true;
    }
    else
    {
      if (state.groundDistance >= minDistance)
      {
        onGround = false;
        state.verticalVelocity = rigidBody.velocity.y;
      }
    }
  }

  void UpdateInput()
  {
    if (stopMove || cinematic || lockMovement || customAction != 0)
    {
      state.horizontal = 0f;
      state.vertical = 0f;
    }
    else
    {
      state.horizontal = input.GetAxisHorizontal();
      state.vertical = input.GetAxisVertical();
    }

    // Speed eases over 0.25 seconds toward the squared input length, so full diagonal input (1,1)
    // targets 2, not 1.
    state.speed = Mathf.SmoothDamp(state.speed, state.horizontal * state.horizontal + state.vertical * state.vertical, ref speedDamp, 0.25f);
  }

  void UpdateInteractable()
  {
    bool canInteract = !(cinematic || lockMovement || stopMove || customAction != 0);
    var currentInteractable = characterInteraction.CurrentInteractable();

    if (currentInteractable != null)
    {
      // A continuous-press interaction ends as soon as its action button is released; new ones
      // start only on the ground and when no interaction is running.
      if (currentInteractable.continousPress && !input.Pressed(currentInteractable.action))
      {
        characterInteraction.StopInteraction();
      }
    }
    else if (onGround && canInteract && !characterInteraction.inInteraction)
    {
      var interactable = characterInteraction.GetClosestTrigger();

      if (interactable != null)
      {
        if (input.TriggerDown(interactable.action))
        {
          characterInteraction.StartInteraction(interactable);
        }
      }
    }
  }

  void UpdateAnimator()
  {
    animator.SetFloat("Horizontal", state.horizontal);
    animator.SetFloat("Vertical", state.vertical);
    animator.SetFloat("Speed", state.speed);
    animator.SetFloat("VerticalVelocity", state.verticalVelocity);
    animator.SetFloat("GroundDistance", state.groundDistance);
    animator.SetBool("OnGround", onGround);
  }

  void UpdateLocomotion()
  {
    if (lockMovement || stopMove)
    {
      state.speed = 0f;
    }

    // Turns toward the raw input direction in world axes; with rotSpeed 5 at 60 frames per second,
    // each frame covers about 8% of the remaining angle.
    if (Mathf.Abs(state.horizontal) + Mathf.Abs(state.vertical) > 0)
    {
      var direction = new Vector3(state.horizontal, 0f, state.vertical);
      var targetRotation = Quaternion.LookRotation(direction, Vector3.up);
      cachedTransform.rotation = Quaternion.Slerp(cachedTransform.rotation, targetRotation, Time.deltaTime * rotSpeed);
    }
  }

  public override void StartCinematic(bool resetToIdle)
  {
    if (animator.isMatchingTarget)
    {
      animator.InterruptMatchTarget();
    }

    cinematic = true;
    stopMove = true;
    input.enabled = false;

    if (resetToIdle)
    {
      animator.CrossFadeInFixedTime(AnimatorStatics.Locomotion, 0.25f);
    }
  }

  public override void EndCinematic()
  {
    stopMove = false;
    cinematic = false;
    input.enabled = true;
  }

  private void ResetVars()
  {
    dashing = false;
    rolling = false;
    climbing = false;
    usingLadder = false;
    usingRope = false;
    reloading = false;
    inAttack = false;
    hitReaction = false;
    hitRecoil = false;
    blocking = false;
    stunned = false;
    strafing = false;
    stopMove = false;
    fastRotation = false;
    sheatingWeapons = false;
    cinematic = false;
    disarm = false;
    sprinting = false;
    canMove = true;

    customAction = 0;
    exitLadder = 0;
  }
}

/*
 * Tracks the dementors attacking Arianna and runs the kidnapping countdown. An enemy granted a
 * slot is stored by instance ID with a random slot index. It adds its attack weight to the
 * attacker count, the kidnap speed and Arianna's lifeless timer factor, and releasing the slot
 * subtracts the same amounts. While kidnap state is 1, the timer drains at kidnapSpeed and jails
 * Arianna once it drops below zero; the phase ends when the weighted count returns to zero.
 */
using System.Collections.Generic;
using UnityEngine;

public class AriannaDementorCircle : MonoBehaviour, IEnemyCircle
{
  public float kidnapTime;
  public int maxAttackingDementors;
  public GameObject blackHole;
  public float dementorTimeFactor;
  public float lifelessTimeFactor;
  public float groundStunTime;

  private Arianna arianna;
  private EffectSettings blackHoleEffect;
  private int Kidnapped = Animator.StringToHash("Kidnapped");
  private float kidnapTimer;
  private float kidnapSpeed;
  private int numDementorAttacking;
  private Vector3[] slots;
  private Dictionary<int, int> slotMap;

  void Awake()
  {
    // Slots are unit directions on the horizontal circle, starting one step past angle zero; with
    // four slots they point roughly at +Z, -X, -Z and +X.
    slots = new Vector3[maxAttackingDementors];
    slotMap = new Dictionary<int, int>(maxAttackingDementors);
    float step = 2 * Mathf.PI / maxAttackingDementors;

    for (int i = 0; i < maxAttackingDementors; i++)
    {
      float angle = step * i + step;
      slots[i].x = Mathf.Cos(angle);
      slots[i].y = 0f;
      slots[i].z = Mathf.Sin(angle);
    }
  }

  void Start()
  {
    arianna = GetComponent<Arianna>();
    blackHoleEffect = blackHole.GetComponent<EffectSettings>();
  }

  public bool HasEnemiesInCircle()
  {
    return slotMap.Count > 0;
  }

  public bool HasGrantedSlot(GroupBehavior enemy)
  {
    return true;
  }

  public bool dementorsNearby
  {
    get
    {
      // If slot map is bigger than zero, then this returns true straigthaway. Else, numDementorsAround
      // is checked and, if bigger than zero, true is returned as well. If both things fail,
      // false is returned.
      return slotMap.Count > 0 || DementorSpawnerAroundObject.instance.numDementorsAround > 0;
    }
  }

  public void Reset()
  {
    kidnapTimer = 0f;
    kidnapSpeed = 0f;
    numDementorAttacking = 0;
    blackHole.SetActive(false);
  }

  public void ResetKidnapping()
  {
    EndKidnappingPhase();
  }

  public bool RequestSlot(GroupBehavior enemy)
  {
    // Refused once the weighted count exceeds maxAttackingDementors, or while Arianna is jailed,
    // immune, in a cinematic or in a custom action.
    if (numDementorAttacking > maxAttackingDementors || arianna.inJail | arianna.immunity | arianna.cinematic || arianna.IsCustomAction())
    {
      return false;
    }

    // Select slot if it is not currently present in the slots map
    // Indeed, it can only be new if it is not present, if slot is still valid, it will be present providing
    // straight slot assignation
    if (slotMap.ContainsKey(enemy.GetInstanceID()) == false)
    {
      // add to slot map
      slotMap.Add(enemy.GetInstanceID(), Random.Range(0,maxAttackingDementors));

      // The random slot lies in 0 to maxAttackingDementors-1 and may match another enemy's. Only
      // this first request adds the enemy's weight; later requests from a mapped enemy just return
      // true.
      OnDementorAttack(enemy.attackWeight);
    }

    // return if request to the slot is valid
    return true;
  }

  public bool RequestAttack(GroupBehavior enemy)
  {
    return true;
  }

  public void ReleaseSlot(GroupBehavior enemy)
  {
    // Remove it and notify only in case it was registered!
    if (slotMap.Remove(enemy.GetInstanceID()) == true)
    {
      OnDementorStopAttack(enemy.attackWeight);
    }
  }

  public void CancelAttack(GroupBehavior enemy)
  {
  }

  public int GetAssignedSlot(GroupBehavior enemy)
  {
    if (slotMap.ContainsKey(enemy.GetInstanceID()))
    {
      return slotMap[enemy.GetInstanceID()];
    }

    return -1;
  }

  public Vector3 GetSlotDirection(int slot)
  {
    if (slot < maxAttackingDementors)
    {
      return slots[slot];
    }

    return slots[0];
  }

  public void InJail()
  {
    arianna.animator.SetBool(AnimatorStatics.Kidnapping, false);
    blackHole.SetActive(false);
  }

  void OnDementorStopAttack(int attackWeight)
  {
    // Each value is floored: the count and kidnap speed at zero, the lifeless factor at 1. E.g.
    // with dementorTimeFactor 0.5, a weight-2 dementor leaving lowers kidnapSpeed by 1.
    numDementorAttacking = Mathf.Max(numDementorAttacking - attackWeight, 0);
    kidnapSpeed = Mathf.Max(kidnapSpeed - dementorTimeFactor * attackWeight, 0f);
    arianna.lifelessTimerFactor = Mathf.Max(arianna.lifelessTimerFactor - lifelessTimeFactor * attackWeight,1f);

    if (numDementorAttacking == 0)
    {
      EndKidnappingPhase();
    }
  }

  void OnDementorAttack(int attackWeight)
  {
    // While Arianna is immune, in a cinematic or in a custom action, the attack adds nothing,
    // though the enemy stays in the slot map.
    if (arianna.immunity || arianna.cinematic || arianna.IsCustomAction())
    {
      return;
    }

    if(!arianna.lifeless)
    {
      if (arianna.kidnapState == 0 && arianna.inJail == false)
      {
        StartKidnapping();
      }
    }else{
      if (arianna.kidnapState == 0 && arianna.inJail == false)
      {
        StartKidnapping();
      }
    }

    // Weights accumulate: two weight-1 dementors with dementorTimeFactor 0.5 give kidnapSpeed 1,
    // so a kidnapTime of 10 drains in 10 seconds of the Kidnapped animation.
    kidnapSpeed += attackWeight * dementorTimeFactor;
    arianna.lifelessTimerFactor += lifelessTimeFactor * attackWeight;

    numDementorAttacking += attackWeight;
  }

  void Update()
  {
    AnimatorStateInfo currentState = arianna.animator.GetCurrentAnimatorStateInfo(0);

    if (arianna.kidnapState == 1)
    {
      if (!arianna.lifeless && !arianna.cinematic)
      {
        if (currentState.shortNameHash == Kidnapped && kidnapTimer > 0f && numDementorAttacking > 0)
        {
          kidnapTimer -= kidnapSpeed * Time.deltaTime;

          if (kidnapTimer < 0f)
          {
            OnKidnapped();
          }
        }
      }
      else if (arianna.isDead)
      {
        // Reached only while Arianna is lifeless or in a cinematic; the phase ends only if she is
        // also dead.
        EndKidnappingPhase();
      }
    }
  }

  void StartKidnapping()
  {
    kidnapTimer = kidnapTime;
    arianna.DementorStartKidnapping();

    if (!blackHole.activeSelf)
    {
      blackHole.SetActive(true);
    }

    blackHoleEffect.IsVisible = true;
  }

  void EndKidnappingPhase()
  {
    // While jailed, the animator flag and kidnap state are left alone. Otherwise both are cleared
    // and, unless she is dead, the stun time is set from groundStunTime.
    if (!arianna.inJail)
    {
      arianna.animator.SetBool(AnimatorStatics.Kidnapping, false);
      arianna.kidnapState = 0;

      if (!arianna.isDead)
      {
        arianna.animator.SetFloat(AnimatorStatics.StunTime, arianna.dementorsCircle.groundStunTime);
      }
    }

    blackHoleEffect.IsVisible = false;
  }

  void OnKidnapped()
  {
    arianna.SetInJail(null);
    blackHoleEffect.IsVisible = false;
  }

}

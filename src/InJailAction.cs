/*
 * Holds Arianna in a jail cage. Entry snaps her to the cage's jailTransform child, plays the
 * Prisoned animation, refills health and stamina, stops and disables the agent and interest
 * sensor, blocks input and then dispatches the jail event. Each update plays moaning sounds and
 * re-pins her to that transform. Exit restores the sensor and input and resets jail state.
 */
using UnityEngine;

public class InJailAction : AriannaAction
{
  private Transform jailBase;

  public override void OnEnter(Arianna arianna)
  {
    jailBase = arianna.Jail.Find("Cage/jailTransform");
    arianna.cachedTransform.position = jailBase.transform.position;
    arianna.cachedTransform.rotation = jailBase.transform.rotation;

    arianna.animator.Play(AnimatorStatics.Prisoned, 0, 0f);
    arianna.animator.SetBool(AnimatorStatics.Dead, false);

    arianna.aloneTime = 0f;
    arianna.inJail = true;
    arianna.currentHealth = arianna.maxHealth;
    arianna.currentStamina = arianna.maxStamina;
    arianna.ResetTriggers();

    arianna.StopAgent();
    arianna.agent.enabled = false;
    arianna.interestSensor.enabled = false;

    arianna.SetFlag(Arianna.DisableFlag.DisableInput);
    arianna.sounds.Stop();

    arianna.DispatchJailEvent();
  }

  public override void OnExit(Arianna arianna)
  {
    arianna.interestSensor.enabled = true;
    arianna.ResetFlag(Arianna.DisableFlag.DisableInput);
    arianna.ResetJailState();
  }

  public override bool OnUpdate(Arianna arianna, float deltaTime)
  {
    arianna.sounds.PlayRandomMoaning();

    if (arianna.inJail && arianna.Jail != null)
    {
      arianna.cachedTransform.position = jailBase.transform.position;
      arianna.cachedTransform.rotation = jailBase.transform.rotation;
    }

    return true;
  }
}

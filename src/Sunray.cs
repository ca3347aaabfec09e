/*
 * A saved sun ray that lets the companion recharge life. While she is in the trigger, lifeless, on
 * the ground, not kidnapped and not dead, she is asked to recharge from this ray. Leaving the
 * trigger mid-recharge cancels the recharge and ends the absorb timeline. VanishRay disables the
 * ray, saves it, unlocks a trophy, activates a child respawn point and fades the light before
 * deactivating the object. The saved value is 0 for used, 1 for active and -1 for enabled but
 * inactive; only 1 reactivates the object on load.
 */
using System.Collections;
using UnityEngine;

public class Sunray : SaveObject
{
    public Interactor timeline;
    public ParticleSystem rayShaft;
    public Light rayLight;
    public GameObject particleRayAbsorbe;
    private bool destroying;

    public void StartAbsorbe()
    {
        if (this.timeline != null)
        {
            // The absorb visuals are driven by the Interactor timeline; with none assigned, this
            // does nothing.
            this.timeline.Play();
        }
    }

    public void StopAbsorbe()
    {
        if (this.timeline != null)
        {
            this.timeline.EndInteraction();
            this.particleRayAbsorbe.SetActive(false);
        }
    }

    public void VanishRay()
    {
        // Disabled before saving, so SaveWithContext writes 0 even though the object stays active
        // while the light fades.
        base.enabled = false;
        if (this.timeline != null)
        {
            this.timeline.EndInteraction();
            this.particleRayAbsorbe.SetActive(false);
        }
        base.SaveWithContext();
        GameAchievements.UnlockTrophy(TrophyIDS.ONE_TIME_SUNRAY);
        RespawnPoint componentInChildren = base.GetComponentInChildren<RespawnPoint>();
        if (componentInChildren != null)
        {
            componentInChildren.ActivateRespawnPoint();
        }
        base.StartCoroutine(this.ConsumeRay());
    }

    private IEnumerator ConsumeRay()
    {
        this.rayShaft.Stop();
        while (this.rayLight.intensity > 0f)
        {
            // Intensity falls by one unit per second. A light of 3 takes about three seconds; it
            // is clamped at 0 so the loop ends.
            this.rayLight.intensity -= Time.deltaTime;
            if (this.rayLight.intensity < 0f)
            {
                this.rayLight.intensity = 0f;
            }
            yield return null;
        }
        base.gameObject.SetActive(false);
    }

    public override void Load(SaveDataContext context)
    {
        int num = 0;
        // With no saved value, the object keeps its scene state.
        if (context.gameData.LoadInt(this.key, ref num))
        {
            if (num != 1)
            {
                base.gameObject.SetActive(false);
            }
            else
            {
                base.gameObject.SetActive(true);
                base.enabled = true;
            }
        }
    }

    protected override void SaveWithContext(SaveDataContext context)
    {
        int flag;
        // enabled is checked first, so a consumed ray saves as 0 whether or not it is still
        // active.
        if (!base.enabled)
        {
            flag = 0;
        }
        else if (base.gameObject.activeSelf)
        {
            flag = 1;
        }
        else
        {
            flag = -1;
        }
        context.gameData.SetInt(this.key, flag);
    }

    private void OnTriggerStay(Collider collider)
    {
        if (!collider.CompareTag("CompanionAI"))
        {
            return;
        }
        Arianna arianna = Arianna.current;
        if (arianna.lifeless && arianna.onGround && arianna.kidnapState == 0 && !arianna.isDead)
        {
            arianna.RechargeLife(this);
        }
    }

    private void OnTriggerExit(Collider collider)
    {
        if (!collider.CompareTag("CompanionAI"))
        {
            return;
        }
        Arianna arianna = Arianna.current;
        // Only a recharge in progress is cancelled; passing through without recharging changes
        // nothing.
        if (arianna.rechargingLife)
        {
            arianna.rechargingLife = false;
            arianna.sunRay = null;
            this.StopAbsorbe();
        }
    }
}

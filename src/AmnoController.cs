/*
 * Shows the 5-shot or the 10-shot ammo widget to match the player's right-hand range weapon, and
 * hides both for any other weapon or capacity. Start finds the player and its melee manager,
 * subscribes to weapon-change and respawn events, and then runs the weapon check once. Each frame,
 * Update compares the cached arrow count with the weapon's current shot count to animate spent
 * arrows. It also watches the player's reload flag to start, advance and finish the reload
 * animation, and makes the widget blink when it is empty. OnDestroy removes the same two
 * listeners.
 */
using UnityEngine;

public class AmnoController : MonoBehaviour
{
    public UIAmno amno5;
    public UIAmno amno10;

    Teseo player;
    iMeleeManager meleeManager;
    UIAmno currentAmno;
    UIBlinkColor currentBlink;
    /// <summary>
    /// Shot count last shown by the widget; a weapon count below it means arrows were spent since
    /// the previous frame.
    /// </summary>
    int currentArrowCount;
    /// <summary>
    /// The player's reload flag as seen on the previous frame, used to find the frame a reload
    /// starts and the frame it ends.
    /// </summary>
    bool reloading;

    // Use this for initialization
    void Start()
    {
        currentAmno = null;
        player = GameObject.FindGameObjectWithTag("Player").GetComponent<Teseo>();
        meleeManager = player.GetComponent<iMeleeManager>();
        reloading = false;
        EventDispatcher.AddListener(GameEvent.ChangedWeapon, OnChangedWeapon);
        EventDispatcher.AddListener(GameEvent.Respawn, OnRespawn);
        // Called directly so the widget matches the weapon already held when the scene starts,
        // before any change event fires.
        OnChangedWeapon();
    }

    void OnDestroy()
    {
        EventDispatcher.RemoveListener(GameEvent.ChangedWeapon, OnChangedWeapon);
        EventDispatcher.RemoveListener(GameEvent.Respawn, OnRespawn);
    }

    void DisableAmno(UIAmno amno)
    {
        amno.gameObject.SetActive(false);
        amno.GetComponent<UIBlinkColor>().enabled = false;
    }

    void EnableAmno(UIAmno amno)
    {
        amno.gameObject.SetActive(true);
        currentAmno = amno;
        currentBlink = amno.GetComponent<UIBlinkColor>();
        currentArrowCount = meleeManager.RightHandWeapon.meleeWeapon.numShoots;
        currentAmno.Reset(currentArrowCount);
    }

    void Update()
    {
        if(currentAmno == null)
            return;

        vMeleeWeapon currentWeapon = meleeManager.RightHandWeapon.meleeWeapon;
        // Spent arrows take priority over reload handling. Example: cached 5, weapon now 4, so
        // ConsumeArrow(4) runs and the cache becomes 4.
        if(currentArrowCount > currentWeapon.numShoots)
        {
            currentAmno.ConsumeArrow(currentWeapon.numShoots);
            currentArrowCount = currentWeapon.numShoots;
        }
        else if(player.reloading)
        {
            // On the first reload frame the previous flag is still false, so Reload starts once;
            // on later frames only the animation is advanced.
            if(!reloading)
            {
                currentAmno.Reload();
            }
            else
            {
                currentAmno.UpdateRechargeAnim();
            }
        }
        else if(reloading)
        {
            // The reload flag just dropped: take the refilled count and rebuild the widget from
            // it.
            currentArrowCount = currentWeapon.numShoots;
            currentAmno.EndRecharge();
            currentAmno.Reset(currentArrowCount);
        }

        // Stored after the branches so that the next frame compares against this frame's flag.
        reloading = player.reloading;
        // currentBlink is set together with currentAmno in EnableAmno, so it is non-null here.
        currentBlink.enabled = currentWeapon.numShoots == 0;
    }

    void OnRespawn()
    {
        // Both widgets are reset, including the hidden one, so either is correct if it is shown
        // later.
        if(meleeManager.hasRangeWeapon)
        {
            vMeleeWeapon currentWeapon = meleeManager.RightHandWeapon.meleeWeapon;
            currentArrowCount = currentWeapon.numShoots;
            amno5.Reset(currentArrowCount);
            amno10.Reset(currentArrowCount);
        }
    }

    void OnChangedWeapon()
    {
        var weaponObject = meleeManager.RightHandWeapon;

        // The null check runs first, so meleeWeapon is read only when a right-hand weapon exists.
        if(weaponObject == null || weaponObject.meleeWeapon.weaponClass != vMeleeWeapon.WeaponClass.Range)
        {
            DisableAmno(amno5);
            DisableAmno(amno10);
            currentAmno = null;
            currentBlink = null;
            currentArrowCount = 0;
        }
        else if(weaponObject.meleeWeapon.maxShootBeforeReload == 5)
        {
            DisableAmno(amno10);
            EnableAmno(amno5);
        }
        else if(weaponObject.meleeWeapon.maxShootBeforeReload == 10)
        {
            DisableAmno(amno5);
            EnableAmno(amno10);
        }
        else
        {
            DisableAmno(amno5);
            DisableAmno(amno10);
            currentAmno = null;
            currentBlink = null;
            currentArrowCount = 0;
        }
    }

}

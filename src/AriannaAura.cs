/*
 * Each UpdateAura call rebuilds a combat bonus by summing the stats of every rune type whose
 * progression variable loads as positive, but only while Arianna is not dead, lifeless or jailed
 * and not in kidnap state 2. While Teseo lives, her companion distance sets an inside flag with
 * separate enter and exit ranges. Only while inside is the bonus given to Teseo's melee hit
 * properties. Weapon glows refresh only when the flag flips or after OnWeaponChanged has been
 * called.
 */
using UnityEngine;

public class AriannaAura : MonoBehaviour
{
  // Active abilities
  public AriannaAbilities data;

  private bool insideAura;
  public float auraEnterRange = 7f;
  public float auraExitRange = 8f;
  public AbilitiesBonus bonus = new AbilitiesBonus();

  private bool changedWeapon;

  public void UpdateAura(Teseo teseo)
  {
    // Cleared first, so an invalid Arianna or runes no longer owned leave no bonus behind.
    bonus.Reset();

    Arianna arianna = teseo.companion;
    bool validArianna = !arianna.isDead && !arianna.lifeless && !arianna.inJail && arianna.kidnapState != 2;

    if (validArianna)
    {
      ProgressionData progression = GameController.instance.Progression;

      int value = 0;

      for (int i = 0; i < data.runeTypes.Length; i++)
      {
        progression.variables.Load(data.runeTypes[i].rune, ref value);

        if (value > 0)
        {
          var rune = data.runeTypes[i];

          bonus.critical += rune.criticalHit;
          bonus.stun += rune.stun;
          bonus.knockdown += rune.knockdown;
          bonus.vorpal += rune.vorpal;
          bonus.bleeding += rune.bleeding;

          value--;
        }
      }
    }

    if (teseo.IsAlive && validArianna)
    {
      bool currentInsideAura = insideAura;

      float companionDistance = teseo.companion.companionDistance;

      // Hysteresis: with the default ranges of 7 and 8, a distance of 7.5 keeps whatever state was
      // held last frame, so standing near the edge does not toggle the aura every frame.
      if (companionDistance > auraExitRange)
      {
        insideAura = false;
      }
      else if (companionDistance < auraEnterRange)
      {
        insideAura = true;
      }

      if (currentInsideAura != insideAura || changedWeapon)
      {
        changedWeapon = false;

        if (teseo.meleeManager.hasWeapons)
        {
          ActivateWeaponAura(teseo.meleeManager.LeftHandWeapon);
          ActivateWeaponAura(teseo.meleeManager.RightHandWeapon);
        }
      }

      var hitProperties = teseo.meleeManager.hitProperties;

      if (insideAura)
      {
        hitProperties.abilitiesBonus = bonus;
      }
      else
      {
        hitProperties.abilitiesBonus.Reset();
      }
    }
    else if (insideAura)
    {
      ResetAura();
    }
  }

  public void ResetAura()
  {
    insideAura = false;

    Teseo.current.meleeManager.hitProperties.abilitiesBonus.Reset();
    ActivateWeaponAura(Teseo.current.meleeManager.LeftHandWeapon);
    ActivateWeaponAura(Teseo.current.meleeManager.RightHandWeapon);

    changedWeapon = false;
  }

  public void OnWeaponChanged()
  {
    changedWeapon = true;
  }

  /// <summary>
  /// Glows the weapon when it has any special ability whose matching bonus is positive, e.g. stun 1
  /// on the weapon with a stun bonus of 3. Outside the aura the glow is always switched off.
  /// </summary>
  public void ActivateWeaponAura(vCollectableMelee melee)
  {
    if (melee != null)
    {
      if (insideAura)
      {
        var abilities = melee.meleeWeapon.specialAbilities;

        if (abilities.bleeding > 0 && bonus.bleeding > 0)
        {
          melee.weaponEffects.EnableAura();
        }
        else if (abilities.criticalHit > 0 && bonus.critical > 0)
        {
          melee.weaponEffects.EnableAura();
        }
        else if (abilities.knockdown > 0 && bonus.knockdown > 0)
        {
          melee.weaponEffects.EnableAura();
        }
        else if (abilities.stun > 0 && bonus.stun > 0)
        {
          melee.weaponEffects.EnableAura();
        }
        else if (abilities.vorpal > 0 && bonus.vorpal > 0)
        {
          melee.weaponEffects.EnableAura();
        }
        else
        {
          melee.weaponEffects.DisableAura();
        }
      }
      else
      {
        melee.weaponEffects.DisableAura();
      }
    }
  }
}

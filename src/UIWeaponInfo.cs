/*
 * Shows a melee collectable's localized name, its icon and, when the weapon has one, its ability
 * icon, or else an empty state. SetWeapon and SetLantern redraw only when given an item other than
 * the one remembered in currentMelee, then remember it. Passing null clears the display. Each UI
 * reference is optional and skipped when unassigned.
 */
using UnityEngine;
using UnityEngine.UI;
using Invector;

public class UIWeaponInfo : MonoBehaviour
{
    [SerializeField]
    private Text weaponName;

    [SerializeField]
    private Image weaponIcon;
    
    [SerializeField]
    private Image specialIcon;

    private vCollectableMelee currentMelee;

    /// <summary>
    /// Draws whatever item was set before Start ran, or the empty state if none was.
    /// </summary>
    private void Start()
    {
        if (this.currentMelee != null)
        {
            this.UpdateWeaponInfo(this.currentMelee);
        }
        else
        {
            this.SetEmpty();
        }
    }
    
    /// <summary>
    /// Passing the item already shown does nothing, so repeated calls from a slot don't redraw.
    /// </summary>
    public void SetWeapon(vCollectableMelee collectable)
    {
        if (collectable != this.currentMelee)
        {
            if (collectable != null)
            {
                this.UpdateWeaponInfo(collectable);
            }
            else
            {
                this.SetEmpty();
            }

            this.currentMelee = collectable;
        }
    }

    public void SetLantern(Lantern collectable)
    {
        if (collectable != this.currentMelee)
        {
            if (collectable != null)
            {
                this.UpdateWeaponInfo(collectable);
            }
            else
            {
                this.SetEmpty();
            }

            this.currentMelee = collectable;
        }
    }

    /// <summary>
    /// Draws without recording the item, so calling this directly leaves the remembered item
    /// unchanged.
    /// </summary>
    public void UpdateWeaponInfo(vCollectableMelee collectable)
    {
        if (this.weaponName != null)
        {
            this.weaponName.enabled = true;
			this.weaponName.text = Localizations.GetText(collectable.GetName());
        }

        if (this.weaponIcon != null)
        {
            this.weaponIcon.enabled = true;
            this.weaponIcon.sprite = collectable.GetIcon();
        }

        if (this.specialIcon != null)
        {
			// The ability icon is hidden when the weapon has no melee data or no icon, so a sprite
			// from an earlier weapon doesn't stay visible.
			if (collectable.meleeWeapon != null && collectable.meleeWeapon.abilityIcon != null)
            {
                this.specialIcon.enabled = true;
                this.specialIcon.sprite = collectable.meleeWeapon.abilityIcon;
            }
            else
            {
                this.specialIcon.enabled = false;
            }
        }
    }
    
    /// <summary>
    /// The name stays visible but shows the localized #EMPTY text; only the two icons are hidden.
    /// </summary>
    public void SetEmpty()
    {
        this.currentMelee = null;

        if (this.weaponIcon != null)
        {
            this.weaponIcon.enabled = false;
        }

        if (this.specialIcon != null)
        {
            this.specialIcon.enabled = false;
        }

        if (this.weaponName != null)
        {
			this.weaponName.text = Localizations.GetText("#EMPTY");
		}
    }
    
}

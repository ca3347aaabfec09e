/*
 * Prompt for picking up a melee weapon. SetWeapon stores the weapon and flags a text refresh, and
 * the next Update performs it: the weapon's localized message, the weapon info panel, and the
 * "PickObject" glyph.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIContextWeaponAction : UIContextAction {

    [SerializeField] UIWeaponInfo m_info;
    public vCollectableMelee m_weapon;

    bool updateText;

    // Use this for initialization
    void Start() {
        UpdateText();
    }

    public void SetWeapon(vCollectableMelee weapon) {
        if (m_weapon != weapon) {
            m_weapon = weapon;
            // Passing the same weapon again triggers no refresh; passing null clears the flag and
            // hides the prompt.
            updateText = m_weapon != null;
        }
        gameObject.SetActive(m_weapon != null);
    }

    void Update() {
        if (updateText) {
            UpdateText();
        }
    }

    void UpdateText() {
        if (m_weapon != null) {
            message.text = Localizations.GetText(m_weapon.message);
            // The info panel is updated only while it is active and enabled.
            if (m_info != null && m_info.isActiveAndEnabled) {
                m_info.SetWeapon(m_weapon);
            }
            UpdateButtonImage("PickObject");
        }
        updateText = false;
    }

}

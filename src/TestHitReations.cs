/*
 * Debug panel that sends knockdown, stun or plain hits to one character through SendMessage;
 * player damage is switched off at start. All buttons share one Damage record and one abilities
 * object, so values set by one button carry over to the next.
 */
using UnityEngine;

public class TestHitReations : MonoBehaviour {

    public Damage damage;
    public int direction;
    public Invector.vCharacter character;

    SpecialAbilities abilities = new SpecialAbilities();

    // Use this for initialization
    void Start () {
        Teseo.current.noDamage = true;
        damage.attackAbilities = abilities;
	}

    void OnGUI()
    {
        if (GUILayout.Button("Knockdown"))
        {
            damage.activateKnockdown = true;
            damage.value = 1;
            damage.attackAbilities.knockdown = 100;
            damage.attackID = AttackIDProvider.GetAttackID();
            damage.hitDirection = direction;

            character.SendMessage("TakeDamage", damage);
        }

        if(GUILayout.Button("Stun"))
        {
            // Stun turns knockdown off but leaves the knockdown ability value from an earlier
            // press.
            damage.activateKnockdown = false;
            damage.activateStun = true;
            damage.value = 1;
            damage.attackAbilities.stun = 100;
            damage.attackID = AttackIDProvider.GetAttackID();
            damage.hitDirection = direction;

            character.SendMessage("TakeDamage", damage);
        }


        if (GUILayout.Button("Hit"))
        {
            damage.activateKnockdown = false;
            // Hit resets knockdown but not stun or activateStun, so after a Stun press the
            // abilities still carry stun 100. The hit also keeps the last hitDirection set.
            damage.attackAbilities.knockdown = 0;
            damage.value = 1;
            damage.attackID = AttackIDProvider.GetAttackID();

            character.SendMessage("TakeDamage", damage);
        }
    }
}

/*
 * Debug panel for the Player-tagged Teseo character: its public methods trigger a stun, a
 * knockdown and a disarm for testing. Each frame, the slider and text mirror the character's
 * current and maximum health.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIDebugCharacter : MonoBehaviour
{
    private Teseo character;

    [SerializeField]
    private Slider healthSlider;

    [SerializeField]
    private Text healthText;

    public void Stun()
    {
        character.Stun(1.0f);
	}

    public void Knockdown()
    {
        character.KnockDown(1.0f, -1);
    }

    public void Disarm()
    {
        character.BreakDefenseAndDisarm();
    }
    
    // Use this for initialization
    private void Start()
    {
        GameObject player = GameObject.FindGameObjectWithTag("Player");
        if (player)
        {
            character = player.GetComponent<Teseo>();
        }
    }

    // Update is called once per frame
    private void Update()
    {
        if (this.character != null)
        {
			healthSlider.maxValue = character.maxHealth;
            healthSlider.value = character.currentHealth;

            // N2 formats with two decimals and group separators, for example 1234.5 as 1,234.50 in
            // an English culture.
            healthText.text = character.currentHealth.ToString("N2");
        }
	}
}

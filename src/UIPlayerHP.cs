/*
 * Shows the character's health as a row of slots. Init must run first: it caches the character and
 * activates as many slot containers as maxHealth. After that, Update colors the first
 * currentHealth slots full and the rest up to maxHealth empty. It also passes the health to the
 * blink effect and blinks while the character is bleeding.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIPlayerHP : MonoBehaviour {

    public Color fullColor;
    public Color emptyColor;

    public UIBlinkColor blinkColor;

    private Teseo character;
    public GameObject[] slots_container;
    public Image[] slots;

    bool [] slotsEnabled;

	// Use this for initialization
	public void Init () 
    {
        character = Teseo.current;
        slotsEnabled = new bool[slots.Length];
        UpdateEnabledSlots();
	}
	
	// Update is called once per frame
	public void Update () 
    {
        int maxHP = character.maxHealth;
        int currHP = character.currentHealth;

        for (int i = 0; i < maxHP; ++i)
        {
            if (!slotsEnabled[i])
            {
                slots_container[i].SetActive(true);
                slotsEnabled[i] = true;
            }
        }

		for (int i = 0; i < currHP; ++i)
        {
            slots[i].color = fullColor;
        }

        // Starts at zero when health is negative, e.g. currentHealth -1 and maxHealth 4 colors
        // slots 0 to 3 empty.
        for (int i = Mathf.Max(0, currHP); i < maxHP; ++i)
        {
            slots[i].color = emptyColor;
        }
        
        blinkColor.count = currHP;
        if(character.isBleeding)
            blinkColor.TurnOn();
        else
            blinkColor.TurnOff();

        
	}

    private void UpdateEnabledSlots()
    {
        int maxHP = Mathf.CeilToInt(character.maxHealth);

        for (int i = 0; i < maxHP; ++i)
        {
            slots_container[i].SetActive(true);
            slotsEnabled[i] = true;
        }

        for (int i = Mathf.Max(0, maxHP); i < slots.Length; ++i)
        {
            slots_container[i].SetActive(false);
            slotsEnabled[i] = false;
        }
    }
}

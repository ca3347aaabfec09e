/*
 * Shows the black medallion's slots and energy in the HUD. Slot, background and border images are
 * matching children of three rect transforms, one per slot index. Start shows the first three
 * slots and hides slots 3 to 9. Each frame, Update hides the whole group until progression unlocks
 * the medallion. After that it shows TotalSlots slots, fills the first AvailableSlots of them and
 * blinks the energy bar when it is full.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIMedallionController : MonoBehaviour
{
    [Header("Slot")]
    public RectTransform slotsRect;
    public RectTransform backgroundRect;
    public RectTransform borderRect;
    
    [Header("Energy")]
    public Image energyBar;
    public UIBlinkColor blinkColor;

    Image[] slots;
    Image[] backgroundSlots;
    Image[] borderSlots;
    bool[] slotsEnabled;

    BlackMedallion blackMedallion;

    CanvasGroup canvasGroup;

    void Start()
    {
        blackMedallion = Teseo.current.blackMedallion;

        // Array sizes follow slotsRect's child count, but the loops below always index 0 to 9, so
        // each of the three parents needs at least ten children.
        slotsEnabled = new bool[slotsRect.childCount];

        slots = new Image[slotsRect.childCount];
        backgroundSlots = new Image[backgroundRect.childCount];
        borderSlots = new Image[borderRect.childCount];
        canvasGroup = GetComponent<CanvasGroup>();

        for (int i = 0; i < 3; i++)
        {
            slots[i] = slotsRect.GetChild(i).GetComponent<Image>();
            backgroundSlots[i] = backgroundRect.GetChild(i).GetComponent<Image>();
            borderSlots[i] = borderRect.GetChild(i).GetComponent<Image>();
            slotsEnabled[i] = true;
        }

        for (int i = 3; i < 10; i++)
        {
            slots[i] = slotsRect.GetChild(i).GetComponent<Image>();
            backgroundSlots[i] = backgroundRect.GetChild(i).GetComponent<Image>();
            borderSlots[i] = borderRect.GetChild(i).GetComponent<Image>();

            slotsEnabled[i] = false;

            slots[i].gameObject.SetActive(false);
            backgroundSlots[i].gameObject.SetActive(false);
            borderSlots[i].gameObject.SetActive(false);
        }

    }

    private void Update()
    {
        if (!GameController.instance.Progression.BlackMedallion)
        {
            canvasGroup.alpha = 0;
            return;
        }

        canvasGroup.alpha = 1;

        // Example: TotalSlots 5 and AvailableSlots 2 shows slots 0 to 4, draws the images of 0 and
        // 1, and leaves 2 to 4 as empty frames with only their background and border.
        int availableSlots = blackMedallion.AvailableSlots;
        int totalSlots = blackMedallion.TotalSlots;


        for (int i = 0; i < totalSlots; ++i)
        {
            // slotsEnabled tracks activation so SetActive is called only when a slot's state
            // changes.
            if(!slotsEnabled[i])
            {
                slots[i].gameObject.SetActive(true);
                backgroundSlots[i].gameObject.SetActive(true);
                borderSlots[i].gameObject.SetActive(true);
                slotsEnabled[i] = true;
            }


            slots[i].enabled = i < availableSlots;
        }

        for (int i = totalSlots; i < slots.Length; ++i)
        {
            if (slotsEnabled[i])
            {
                slots[i].gameObject.SetActive(false);
                backgroundSlots[i].gameObject.SetActive(false);
                borderSlots[i].gameObject.SetActive(false);
                slotsEnabled[i] = false;
            }
        }

        energyBar.fillAmount = blackMedallion.normalizedEnergy;
        if(energyBar.fillAmount == 1.0f)
            blinkColor.TurnOn();
        else
            blinkColor.TurnOff();
    }
}

/*
 * Runs a weapon-swap screen. It copies the player's hand and back mount points, plus a row of
 * ground slots, into UI slots. The user confirms one slot as a source and then a second slot as a
 * destination to move items between them, and the result is written back to the melee manager on
 * confirm. OnStart wires every slot's confirm and select events to OnConfirm and OnSelectChanged,
 * and OnActivate refills the slots from the player. currentSelectedSlot is the shared state: null
 * means the next confirm picks a source, non-null means it picks a destination. Changes stay in
 * the UI slots until CommitChanges calls ApplyChanges, and Close then empties every slot.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class ChangeWeaponController : HUDControllerBase
{
    /// <summary>
    /// Index into groundSlots. It must be below the number of UIWeaponSlot children under
    /// groundGroup, because AssignCurrentPickedWeaponToGroundSlots and SetFocusedSlot index with it
    /// directly.
    /// </summary>
    [Tooltip("The slot to initialli assign the current picking item")]
    public int groundSlotForPickedItem = 3;

    public Transform groundGroup;
    /// <summary>
    /// Hand and back arrays are read as two entries: index 0 mirrors mount point 0 (left) and index
    /// 1 mirrors mount point 1 (right). A two-handed weapon is shown by storing the same item in
    /// both entries.
    /// </summary>
    public UIWeaponSlot[] handSlots;
    public UIWeaponSlot[] backSlots;
    public Transform lantern;

    public GameObject confirm;
    public GameObject cancel;
    public GameObject select;
    public GameObject help;
    public GameObject legend;
    
    /// <summary>
    /// The ground weapon offered to the player. It is taken from the manager's pickedWeapon on
    /// activation and cleared by Close.
    /// </summary>
    public vCollectableMelee pickedItem;
    /// <summary>
    /// When false, SelectItem ignores confirms on empty slots, so an empty slot can only ever be a
    /// destination.
    /// </summary>
    public bool allowEmptySlotSelection;

    public AudioClip confirmClip;
    public AudioClip cancelClip;
    public AudioClip swapClip;
    public AudioClip selectClip;


    private GameObject player;
    private GameObject companion;

    private UIWeaponSlot [] groundSlots;
    /// <summary>
    /// The source slot of a move in progress. It is null whenever no selection is open.
    /// </summary>
    private UIWeaponSlot currentSelectedSlot;
    /// <summary>
    /// The last slot that reported onSelect. Directional input moves from it, and closing the
    /// legend restores focus to it.
    /// </summary>
    private UIWidgetSlotNavigation slotWithFocus;
    /// <summary>
    /// Set by every SwapItem call, whether or not the move succeeded. While it is false,
    /// ApplyChanges writes nothing back to the player.
    /// </summary>
    private bool weaponChanged;

    /// <summary>
    /// These buttons are created in code rather than serialized. OnStart binds them to the cancel
    /// and confirm objects, and UpdateNavigation polls them each frame.
    /// </summary>
    private UIJoyButton cancelButton;
    private UIJoyButton confirmButton;

    /// <summary>
    /// groundSlots must be collected before InitEventCallbacks loops over them. The base Start
    /// calls this before OnActivate, so the ground slots exist when
    /// AssignCurrentPickedWeaponToGroundSlots runs.
    /// </summary>
    protected override void OnStart() {
        weaponChanged = false;
        groundSlots = groundGroup.GetComponentsInChildren<UIWeaponSlot>();
        cancelButton = new UIJoyButton();
        confirmButton = new UIJoyButton();
        cancelButton.gameObject = cancel;
        confirmButton.gameObject = confirm;
        InitEventCallbacks();
        InitTexts();
    }

    /// <summary>
    /// Empties every slot and drops the picked item so the next activation starts again from the
    /// player's real equipment. It then deactivates the panel, clears the EventSystem focus and
    /// pops the panel from UIController.
    /// </summary>
    private void Close() {
        ResetSlots();
        pickedItem = null;
        gameObject.SetActive(false);
        EventSystem.current.SetSelectedGameObject(null);
        UIController.current.CloseTopPanel();
    }

    /// <summary>
    /// The player is looked up again on every activation. AssignWeaponsToSlots also resets
    /// currentSelectedSlot to null, which UpdateButtons relies on to show the source-picking
    /// prompts.
    /// </summary>
    protected override void OnActivate() {
        player = GameObject.FindGameObjectWithTag("Player");
        AssignWeaponsToSlots();
        AssignCurrentPickedWeaponToGroundSlots();
        UpdateIcons();
        UpdateButtons();
    }

    private void InitTexts() {
        select.GetComponentInChildren<Text>().text = Localizations.GetText("#BTN_SELECT_WEAPON");
        cancel.GetComponentInChildren<Text>().text = Localizations.GetText("#BTN_CANCEL");
        confirm.GetComponentInChildren<Text>().text = Localizations.GetText("#BTN_CLOSE");
        help.GetComponentInChildren<Text>().text = Localizations.GetText("#BTN_HELP");
    }

    private void UpdateIcons() {
        select.GetComponent<UIControllerIcon>().UpdateImage();
        confirm.GetComponent<UIControllerIcon>().UpdateImage();
        cancel.GetComponent<UIControllerIcon>().UpdateImage();
        help.GetComponent<UIControllerIcon>().UpdateImage();
    }

    /// <summary>
    /// All three slot groups report to the same two handlers. SwapItem tells the groups apart by
    /// each slot's slotType, not by which array the slot belongs to.
    /// </summary>
    private void InitEventCallbacks() {
        int i;
        for(i = 0; i < groundSlots.Length; i++) {
            groundSlots[i].onConfirm.AddListener(OnConfirm);
            groundSlots[i].onSelect.AddListener(OnSelectChanged);
        }

        for(i = 0; i < backSlots.Length; i++) {
            backSlots[i].onConfirm.AddListener(OnConfirm);
            backSlots[i].onSelect.AddListener(OnSelectChanged);
        }

        for(i = 0; i < handSlots.Length; i++) {
            handSlots[i].onConfirm.AddListener(OnConfirm);
            handSlots[i].onSelect.AddListener(OnSelectChanged); 
        }

    }

    /// <summary>
    /// Mirrors both mount-point pairs into the UI and shows the lantern icon only when the manager
    /// reports one. Clearing currentSelectedSlot leaves the screen ready to pick a source.
    /// </summary>
    private void AssignWeaponsToSlots() {
        vMeleeManager manager = player.GetComponent<vMeleeManager>();
        SetWeapons(handSlots, manager.equippedSlots);
        SetWeapons(backSlots, manager.backSlots);

        lantern.Find("icon").GetComponent<Image>().enabled = manager.hasLantern;

        currentSelectedSlot = null;
    }

    /// <summary>
    /// Needs at least two slots and two mount points. For example, if mount point 1 holds a
    /// two-handed weapon, both slots show that weapon and whatever is in mount point 0 is not
    /// shown. Otherwise each slot shows its own mount point, and empty mount points give empty
    /// slots.
    /// </summary>
    public void SetWeapons(UIWeaponSlot[] slots, MountPoint<vCollectableMelee>[] weapons) {

        vCollectableMelee leftItem = weapons[0].item;
        vCollectableMelee rightItem = weapons[1].item;

        if (rightItem != null &&
           rightItem.meleeWeapon.useTwoHand) {
            slots[0].currentMeleeItem = rightItem;
            slots[1].currentMeleeItem = rightItem;
        } else {
            slots[0].currentMeleeItem = leftItem;
            slots[1].currentMeleeItem = rightItem;
        }
    }

    /// <summary>
    /// Fills the hand slots from the back slots without changing the back slots, which the caller
    /// overwrites next. A shield in back slot 1 goes to hand slot 0, and back slot 0 goes to hand
    /// slot 1. This is needed because ApplyConstraintsToSlots keeps shields out of hand slot 1. In
    /// every other case the items are copied index for index.
    /// </summary>
    public void SwapBackToHands() {
        if (backSlots[1].currentMeleeItem != null &&
            backSlots[1].currentMeleeItem.meleeWeapon.weaponClass == vMeleeWeapon.WeaponClass.Shield) {
            handSlots[0].currentMeleeItem = backSlots[1].currentMeleeItem;
            handSlots[1].currentMeleeItem = backSlots[0].currentMeleeItem;
        } else {
            for(int i = 0; i < backSlots.Length; i++) {
                handSlots[i].currentMeleeItem = backSlots[i].currentMeleeItem;
            }
        }


    }

    /// <summary>
    /// Moves sourceSlots' items into empty destSlots only if all of them fit, and reports whether
    /// they did. When both source entries hold the same item (a two-handed weapon), it needs one
    /// free slot and calls Drop once. Otherwise each non-empty source needs a slot. For example,
    /// with a sword and a shield in hand and only one empty ground slot, required is 2 and
    /// available is 1, so nothing moves and false is returned.
    /// </summary>
    public bool DropWeapons(UIWeaponSlot[] sourceSlots, UIWeaponSlot[] destSlots) {
        int availableSlots = 0;
        for(int i = 0; i < destSlots.Length; i++) {
            availableSlots += destSlots[i].currentMeleeItem == null ? 1: 0;
        }

        if (sourceSlots[1].currentMeleeItem != null && 
            sourceSlots[1].currentMeleeItem == sourceSlots[0].currentMeleeItem) {
            if(availableSlots >= 1)
                sourceSlots[1].Drop(destSlots);

            return availableSlots >= 1;
        }

        int required = 0;
        if (sourceSlots[0].currentMeleeItem != null) {
            required++;
        }
        // A Unity Object used as a bool is true when it is not null, so this matches the null test
        // on entry 0.
        if (sourceSlots[1].currentMeleeItem) {
            required++;
        }

        if (availableSlots >= required) {
            sourceSlots[0].Drop(destSlots);
            sourceSlots[1].Drop(destSlots);
        }
        return availableSlots >= required;

    }

    /// <summary>
    /// Stores the same weapon in every slot of the group, which is how this screen represents a
    /// two-handed weapon.
    /// </summary>
    public void AssignWeaponsToBothHand(UIWeaponSlot[] slots, vCollectableMelee weapon) {
        for(int i = 0; i < slots.Length; i++) {
            slots[i].currentMeleeItem = weapon;
        }
    }

    /// <summary>
    /// Empties every slot of the chosen group. Any type other than Hand or Back maps to the ground
    /// slots.
    /// </summary>
    public void ResetPlayerSlots(UIWeaponSlot.SlotType slotType) {
        UIWeaponSlot[] slots;

        switch (slotType) {
            case UIWeaponSlot.SlotType.Hand: slots = handSlots; break;
            case UIWeaponSlot.SlotType.Back: slots = backSlots; break;
            default: slots = groundSlots; break;
        }

        for(int i = 0; i < slots.Length; i++) {
            slots[i].currentMeleeItem = null;
        }
    }

    /// <summary>
    /// A picked weapon is adopted only if it carries the Weapon tag. Ground slots are forced to the
    /// Ground type and emptied on each activation, and then the picked item, if any, is placed at
    /// groundSlotForPickedItem.
    /// </summary>
    private void AssignCurrentPickedWeaponToGroundSlots() {
        if (player != null) {
            vMeleeManager manager = player.GetComponent<vMeleeManager>();
            vCollectableMelee collectable = manager.pickedWeapon;
            if (collectable != null && collectable.CompareTag("Weapon")) {
                pickedItem = collectable;
            }
        }

        for(int i = 0; i < groundSlots.Length; i++) {
            groundSlots[i].slotType = UIWeaponSlot.SlotType.Ground;
            groundSlots[i].currentMeleeItem = null;
        }

        if (pickedItem != null) {
            groundSlots[groundSlotForPickedItem].currentMeleeItem = pickedItem;
        }
    }

    /// <summary>
    /// Chooses the default focus: the right-hand slot when there is nothing to pick up, or else the
    /// ground slot holding the picked item.
    /// </summary>
    private void SetFocusedSlot() {
        if (pickedItem == null) {
            EventSystem.current.SetSelectedGameObject(handSlots[1].gameObject);
        } else {
            EventSystem.current.SetSelectedGameObject(groundSlots[groundSlotForPickedItem].gameObject);
        }
    }

    /// <summary>
    /// Runs only after at least one SwapItem call. It sends the manager the four slot items in the
    /// order left hand, right hand, back left, back right. Then every item still sitting in a
    /// ground slot, including items just moved off the player, is unparented and dropped into the
    /// world.
    /// </summary>
    private void ApplyChanges() { 
        if (weaponChanged) {
            if (player != null) {
                vMeleeManager manager = player.GetComponent<vMeleeManager>();
                manager.UpdateEquipments(handSlots[0].currentMeleeItem, handSlots[1].currentMeleeItem,
                                        backSlots[0].currentMeleeItem, backSlots[1].currentMeleeItem);
            }

            foreach(UIWeaponSlot slot in groundSlots) {
                if (slot.currentMeleeItem != null) {
                    slot.currentMeleeItem.transform.parent = null;
                    slot.currentMeleeItem.DropItem();
                }
            }
        }

    }

    /// <summary>
    /// Confirm closes the screen only when no source is selected. During a selection, UpdateButtons
    /// disables the confirm button and OnConfirm handles slot confirms.
    /// </summary>
    private void CommitChanges() {
        if(currentSelectedSlot == null) {
            PlaySound(confirmClip);                
            ApplyChanges();
            Close();
        }
    }

    /// <summary>
    /// Only acts while a source is selected. With no selection, cancel does nothing here.
    /// </summary>
    private void Cancel() {
        if(currentSelectedSlot != null) {
            ResetSelection();
            PlaySound(cancelClip);
        }
    }

    /// <summary>
    /// Also clears weaponChanged, so a later ApplyChanges without new moves writes nothing.
    /// </summary>
    private void ResetSlots() {
        for(int i = 0; i < groundSlots.Length; i++) {
            groundSlots[i].currentMeleeItem = null;
        }
        for(int i = 0; i < backSlots.Length; i++) {
            backSlots[i].currentMeleeItem = null;
        }
        for(int i = 0; i < handSlots.Length; i++) {
            handSlots[i].currentMeleeItem = null;
        }
        weaponChanged = false;
    }

    /// <summary>
    /// Whenever the EventSystem has no selection, a slot is refocused so controller navigation
    /// always has a starting point. This is skipped while the legend is open, because opening the
    /// legend clears the selection on purpose.
    /// </summary>
    void Update()
    {
        if(EventSystem.current.currentSelectedGameObject == null && !legend.activeSelf) {
            SetFocusedSlot();
        }

        UpdateNavigation();

    }

    /// <summary>
    /// Events are ignored while the panel is inactive. While a source is selected, the select
    /// prompt appears only when focus rests on a different slot that is interactable.
    /// </summary>
    private void OnSelectChanged(UIWeaponSlot slot) {
        if (isActiveAndEnabled) {
            slotWithFocus = slot.GetComponent<UIWidgetSlotNavigation>();
            if (currentSelectedSlot != null) {
                select.gameObject.SetActive(slot != currentSelectedSlot && slotWithFocus.interactable);
            }
        }
    }

    /// <summary>
    /// While the legend is hidden, directional presses move focus one step from slotWithFocus. The
    /// else-if chain handles at most one direction per frame, and cancel is checked before confirm.
    /// While the legend is shown, only cancel is polled: it hides the legend, restores focus and
    /// refreshes the prompts.
    /// </summary>
    private void UpdateNavigation() {
        ControllerManager controllerManager = GameService.controllerManager;

        if (!legend.activeSelf && controllerManager.GetButtonDown("UIHelp")) {
          

            legend.SetActive(true);
            EventSystem.current.SetSelectedGameObject(null);
            UpdateButtons();
        }

        if (!legend.activeSelf) {
            if (controllerManager.GetButtonDown("UIHelp")) {
               

                legend.SetActive(true);
                EventSystem.current.SetSelectedGameObject(null);
            }


            cancelButton.Update("UICancel", controllerManager);
            confirmButton.Update("UICancel", controllerManager);

            if (controllerManager.GetButtonDown("UIHorizontal")) {
                if (slotWithFocus != null) {
                    slotWithFocus.SelectOnRight();
                }
            } else if (controllerManager.GetNegativeButtonDown("UIHorizontal")) {
                if (slotWithFocus != null) {
                    slotWithFocus.SelectOnLeft();
                }
            } else if (controllerManager.GetButtonDown("UIVertical")) {
                if (slotWithFocus != null) {
                    slotWithFocus.SelectOnUp();
                }
            } else if (controllerManager.GetNegativeButtonDown("UIVertical")) {
                if (slotWithFocus != null) {
                    slotWithFocus.SelectOnDown();
                }
            }

            if (cancelButton.IsClicked) {
                Cancel();
            } else if (confirmButton.IsClicked) {
                CommitChanges();
            }
        } else {
            cancelButton.Update("UICancel", controllerManager);

            if (cancelButton.IsClicked) {
                legend.SetActive(false);
                EventSystem.current.SetSelectedGameObject(slotWithFocus.gameObject);
                UpdateButtons();
            }
        }
    }

    /// <summary>
    /// Implements the two-step move. The first confirm picks the source, and a confirm on another
    /// slot performs the move. Confirming the source again does nothing, and every confirm is
    /// ignored while the legend is open.
    /// </summary>
    public void OnConfirm(UIWeaponSlot selectedSlot) {
        if(legend.activeSelf)
            return;

        if (currentSelectedSlot == null) {
            SelectItem(selectedSlot);
        } else {
            if (currentSelectedSlot == selectedSlot)
                return;

            SwapItem(selectedSlot);
        }
    }

    /// <summary>
    /// Dispatch order: any move that involves a ground slot is handled first, always with the
    /// ground slot as the first argument. Then come hand-to-hand, hand-to-back, back-to-back and
    /// back-to-hand moves. After the dispatch, the selection is reset, weaponChanged is set and the
    /// swap sound plays, whether the move happened or was refused.
    /// </summary>
    private void SwapItem(UIWeaponSlot selectedSlot) {
        if (CheckValidDestinationSlot(selectedSlot)) {
            if (currentSelectedSlot.slotType == UIWeaponSlot.SlotType.Ground) {
                AssignItemToGround(currentSelectedSlot, selectedSlot);
            } else if (selectedSlot.slotType == UIWeaponSlot.SlotType.Ground) {
                AssignItemToGround(selectedSlot, currentSelectedSlot);
            } else if (currentSelectedSlot.slotType == UIWeaponSlot.SlotType.Hand) {
                if (selectedSlot.slotType == UIWeaponSlot.SlotType.Hand) {
                    SwapHandEquipment(currentSelectedSlot, selectedSlot);
                } else {
                    AssignHandToBack(currentSelectedSlot, selectedSlot);
                }

            } else if (selectedSlot.slotType == UIWeaponSlot.SlotType.Back) {
                SwapBackEquipment(currentSelectedSlot, selectedSlot);
            } else {
                AssignHandToBack(selectedSlot, currentSelectedSlot);
            }
        }

        weaponChanged = true;
        ResetSelection();
        PlaySound(swapClip);
    }

    /// <summary>
    /// An empty slot becomes a source only when allowEmptySlotSelection is set.
    /// ApplyConstraintsToSlots then disables the destinations that are not allowed for this source.
    /// </summary>
    private void SelectItem(UIWeaponSlot selectedSlot) {
        if (selectedSlot.currentMeleeItem != null || allowEmptySlotSelection) {
            currentSelectedSlot = selectedSlot;
            currentSelectedSlot.SetPicked(true);
            ApplyConstraintsToSlots();
            UpdateButtons();

            PlaySound(selectClip);
        }
    }

    /// <summary>
    /// Has three states. With the legend open, only cancel is offered. With no selection, confirm
    /// closes and the select prompt reads select. With a selection, cancel is enabled and the
    /// prompt reads switch.
    /// </summary>
    private void UpdateButtons() {
        if (legend.activeSelf) {
            cancelButton.Enabled(true);
            confirmButton.Enabled(false);
            select.SetActive(false);
            help.SetActive(false);
        } else {
            help.SetActive(true);
            if (currentSelectedSlot == null) {
                cancelButton.Enabled(false);
                confirmButton.Enabled(true);
                select.SetActive(true);
                select.GetComponentInChildren<Text>().text = Localizations.GetText("#BTN_SELECT_WEAPON");
            } else {
                cancelButton.Enabled(true);
                confirmButton.Enabled(false);
                select.SetActive(true);
                select.GetComponentInChildren<Text>().text = Localizations.GetText("#BTN_SWITCH_WEAPON");
            }
        }
    }

    /// <summary>
    /// Needs a non-null currentSelectedSlot. It undoes every SetSelectable(false) made by
    /// ApplyConstraintsToSlots and moves focus back to the source slot before unmarking it.
    /// </summary>
    private void ResetSelection() {
        foreach(UIWeaponSlot slot in groundSlots) {
            slot.SetSelectable(true);
        }
        foreach(UIWeaponSlot slot in backSlots) {
            slot.SetSelectable(true);
        }
        foreach (UIWeaponSlot slot in handSlots) {
            slot.SetSelectable(true);
        }

        EventSystem.current.SetSelectedGameObject(currentSelectedSlot.gameObject);
        currentSelectedSlot.SetPicked(false);
        currentSelectedSlot = null;
        UpdateButtons();
    }

    /// <summary>
    /// For a shield source, hand slot 1 is disabled. For a non-shield source in hand slot 1, every
    /// ground or back slot holding a shield is disabled, so no swap can bring a shield into the
    /// right hand. For a ground source, every other ground slot is disabled.
    /// </summary>
    private void ApplyConstraintsToSlots() {

        if (currentSelectedSlot.currentMeleeItem != null) {
            if (currentSelectedSlot.currentMeleeItem.meleeWeapon.weaponClass == vMeleeWeapon.WeaponClass.Shield) {
                handSlots[1].SetSelectable(false);
                if(currentSelectedSlot != handSlots[0])
                    handSlots[0].SetSelectable(true);
            } else if (currentSelectedSlot.slotType == UIWeaponSlot.SlotType.Hand && currentSelectedSlot == handSlots[1]) {
                    
                foreach (UIWeaponSlot slot in groundSlots) {
                    slot.SetSelectable(slot.currentMeleeItem == null || slot.currentMeleeItem.meleeWeapon.weaponClass != vMeleeWeapon.WeaponClass.Shield);
                }

                foreach (UIWeaponSlot slot in backSlots) {
                    slot.SetSelectable(slot.currentMeleeItem == null || slot.currentMeleeItem.meleeWeapon.weaponClass != vMeleeWeapon.WeaponClass.Shield);
                }
            }
        }
        if (currentSelectedSlot.slotType == UIWeaponSlot.SlotType.Ground) {
            foreach (UIWeaponSlot slot in groundSlots) {
                slot.SetSelectable(slot == currentSelectedSlot);
            }
        } else if (currentSelectedSlot.slotType == UIWeaponSlot.SlotType.Back) {
        }

    }

    /// <summary>
    /// Rejects three kinds of move: both slots empty, both slots holding the same item (which
    /// includes the two halves of one two-handed weapon), and ground to ground.
    /// </summary>
    private bool CheckValidDestinationSlot(UIWeaponSlot selectedSlot) {

        if (currentSelectedSlot.currentMeleeItem == null && selectedSlot.currentMeleeItem == null)
            return false;

        if (currentSelectedSlot.currentMeleeItem == selectedSlot.currentMeleeItem)
            return false;

        if (currentSelectedSlot.slotType == selectedSlot.slotType &&
           currentSelectedSlot.slotType == UIWeaponSlot.SlotType.Ground) {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Refuses to put a shield into a slot whose allowShield is false. The refusal is logged
    /// through ShowError, and the caller then leaves both slots unchanged.
    /// </summary>
    private bool CheckEquipConstraints(UIWeaponSlot slot, vCollectableMelee weapon) {
        if (weapon != null && weapon.meleeWeapon.weaponClass == vMeleeWeapon.WeaponClass.Shield &&
                    !slot.allowShield) {
            ShowError("A shield can be assigned only to left player hand");
            return false;
        }

        return true;
    }

    private void ShowError(string error) {
        dbg.LogError(error);
    }

    /// <summary>
    /// The ground slot is emptied first so that DropWeapons can count it as free. A two-handed
    /// ground item goes into both slots of the target group only if the group's current items all
    /// fit on the ground; otherwise it returns to its slot. For a plain swap, a two-handed weapon
    /// in the target group is cleared from both slots first. For example, with a two-handed axe in
    /// hand and a sword confirmed onto the left hand, the axe goes to the ground, the sword to the
    /// left hand, and the right hand is left empty.
    /// </summary>
    private void AssignItemToGround(UIWeaponSlot groundSlot, UIWeaponSlot slot) {
        if (!CheckEquipConstraints(slot, groundSlot.currentMeleeItem))
            return;

        vCollectableMelee groundItem = groundSlot.currentMeleeItem;
        groundSlot.currentMeleeItem = null;

        if (groundItem != null &&
            groundItem.meleeWeapon.useTwoHand) {                
            if (slot.slotType == UIWeaponSlot.SlotType.Hand) {
                if (DropWeapons(handSlots, groundSlots))
                    AssignWeaponsToBothHand(handSlots, groundItem);
                else
                    groundSlot.currentMeleeItem = groundItem;
            } else {
                if (DropWeapons(backSlots, groundSlots))
                    AssignWeaponsToBothHand(backSlots, groundItem);
                else
                    groundSlot.currentMeleeItem = groundItem;
            }            
        }else {
            vCollectableMelee slotItem = slot.currentMeleeItem;
            if (slot.currentMeleeItem != null && slot.currentMeleeItem.meleeWeapon.useTwoHand) {
                ResetPlayerSlots(slot.slotType);
            }
            groundSlot.currentMeleeItem = slotItem;
            slot.currentMeleeItem = groundItem;
        }  
    }

    /// <summary>
    /// Both items must be empty or of the Sword class. Otherwise an error is logged and neither
    /// slot changes.
    /// </summary>
    private void SwapHandEquipment(UIWeaponSlot source, UIWeaponSlot dest) {
        vCollectableMelee destItem = dest.currentMeleeItem;
        vCollectableMelee sourceItem = source.currentMeleeItem;

        
        if (destItem != null && destItem.meleeWeapon.weaponClass != vMeleeWeapon.WeaponClass.Sword) {
            ShowError("Cannot assign / swap a shield from left hand to right hand or viceversa");
            return;
        }

        if (sourceItem != null && sourceItem.meleeWeapon.weaponClass != vMeleeWeapon.WeaponClass.Sword) {
            ShowError("Cannot assign / swap a shield from left hand to right hand or viceversa");
            return;
        }

        dest.currentMeleeItem = sourceItem;
        source.currentMeleeItem = destItem;
    }

    /// <summary>
    /// Back slots swap with no class or two-handed checks.
    /// </summary>
    private void SwapBackEquipment(UIWeaponSlot source, UIWeaponSlot dest) {
        vCollectableMelee destItem = dest.currentMeleeItem;
        vCollectableMelee sourceItem = source.currentMeleeItem;

        dest.currentMeleeItem = sourceItem;
        source.currentMeleeItem = destItem;
    }

    /// <summary>
    /// The check tests the back item against the hand slot's shield rule. If the hand holds a
    /// two-handed weapon, the back contents move to the hands (a shield goes to the left hand) and
    /// the weapon fills both back slots. If the back holds one, the hands are copied to the back
    /// index for index and the weapon fills both hands. Otherwise the two items simply trade
    /// places.
    /// </summary>
    private void AssignHandToBack(UIWeaponSlot handSlot, UIWeaponSlot backSlot) {
        if (!CheckEquipConstraints(handSlot, backSlot.currentMeleeItem))
            return;

        vCollectableMelee backItem = backSlot.currentMeleeItem;
        vCollectableMelee handItem = handSlot.currentMeleeItem;

        if (handItem != null && handItem.meleeWeapon.useTwoHand) {
            SwapBackToHands();
            AssignWeaponsToBothHand(backSlots, handItem);
        } else if (backItem != null && backItem.meleeWeapon.useTwoHand) {
            for(int i = 0; i < handSlots.Length; i++) {
                backSlots[i].currentMeleeItem = handSlots[i].currentMeleeItem;
            }
            AssignWeaponsToBothHand(handSlots, backItem);
        } else {
            backSlot.currentMeleeItem = handItem;
            handSlot.currentMeleeItem = backItem;
        }
    }

}

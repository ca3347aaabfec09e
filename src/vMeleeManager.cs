/*
 * Manages where a character's melee items sit: two hand slots (index 0 left, 1 right), two back
 * slots, two sheath slots that share the back transforms, and a spine slot for the lantern.
 * Equipping, sheathing, fast switching and respawning move items between these slot arrays, mount
 * each item on its slot's transform and then call UpdateCombatID. Several of these paths then
 * write item names into the save game's "Inventory" object. The useLantern and weaponsSheated
 * flags decide whether the hand slots or the sheath slots count as the active pair. Weapons the
 * character can pick up are tracked from trigger contacts in pickedWeapon.
 */
using UnityEngine;

public class vMeleeManager : iMeleeManager
{
    /// <summary>
    /// The lantern once equipped; it is never stored in hands or sheathedWeapons, only mounted to
    /// the left hand or to lanternSlot.
    /// </summary>
    Lantern _lantern;
    // storage the main weapons on the back
    MountPoint<vCollectableMelee>[] backWeapons;
    // storage the sheated weapons
    MountPoint<vCollectableMelee>[] sheathedWeapons;
    // storage the lantern
    MountPoint<vCollectableMelee> lanternSlot;

    public bool useLantern { get; set; }

    public bool weaponsSheated { get; set; }

    public vCollectableMelee pickedWeapon { get; set; }

    protected override void OnAwake()
    {
        // Back and sheath arrays hold exactly two slots, indexed like the hands: 0 is the left
        // side and 1 the right side.
        backWeapons = new MountPoint<vCollectableMelee>[2];
        sheathedWeapons = new MountPoint<vCollectableMelee>[2];
        lanternSlot = new MountPoint<vCollectableMelee>();
    }

    // return the weapon mode
    // -1 = Sheathed
    // 0 = Empty hands
    // 1 = Normal mode with weapons
    public int WeaponMode()
    {
        // Hand slots are checked first, so a character holding anything reports 1 even if sheath
        // slots are also filled.
        if (hands[1].item != null || hands[0].item != null)
            return 1;
        if (sheathedWeapons[1].item != null || sheathedWeapons[0].item != null)
            return -1;
        return 0;
    }

    public bool hasWeaponSheathed
    {
        get { return sheathedWeapons[1].item != null || sheathedWeapons[0].item != null; }
    }
        
    public bool hasWeaponInInventory
    {
        get { return backWeapons[1].item != null || backWeapons[0].item != null; }
    }

    public bool hasWeaponAttackSheated
    {
        get
        {
            return (sheathedWeapons[1].item != null && sheathedWeapons[1].item.meleeWeapon.weaponClass != vMeleeWeapon.WeaponClass.Shield) || 
                   (sheathedWeapons[0].item != null && sheathedWeapons[0].item.meleeWeapon.weaponClass != vMeleeWeapon.WeaponClass.Shield);
        }
    }

    public bool hasLantern
    {
        get { return _lantern != null; }
    }

    public Lantern lantern
    {
        get { return _lantern; }
    }

    /// <summary>
    /// Lighting the lantern mounts it in the left hand slot's transform but does not set
    /// hands[0].item or useLantern.
    /// </summary>
    public void TurnOnLantern()
    {
        if(_lantern != null)
        {
            _lantern.TurnOn();
            MountToSlot(_lantern, hands[0]);
        }
    }

    public void TurnOffLantern()
    {
        if (_lantern != null)
        {
            _lantern.TurnOff();
            
            // Returns the lantern to the spine slot, which is where EquipLantern, RestoreInventory
            // and OnRespawn also place it.
            MountToSlot(_lantern, lanternSlot);
        }
    }

    public void EquipLantern(vCollectableMelee lantern)
    {
        if (lantern != null)
        {
            // The argument must actually be a Lantern; the cast result is used without a null
            // check.
            _lantern = lantern as Lantern;
            _lantern.PickItem(this);
            _lantern.TurnOff();
            MountToSlot(lantern, lanternSlot);
            // Equipping a lantern is saved at once, unlike turning it on or off.
            InternalSaveInventory();
        }
    }

    protected override void InitMountPoints()
    {
        var animator = GetComponent<Animator>();
        var leftHand = animator.GetBoneTransform(HumanBodyBones.LeftHand);
        var rightHand = animator.GetBoneTransform(HumanBodyBones.RightHand);

        // Hand slots mount on a child named "Weapons" under each hand bone.
        hands[0].handler = leftHand.Find("Weapons");
        hands[1].handler = rightHand.Find("Weapons");

        var spine = animator.GetBoneTransform(HumanBodyBones.Chest);
        backWeapons[0].handler = spine.Find("BackLeft");
        backWeapons[1].handler = spine.Find("BackRight");

        // Sheath slots reuse the same BackLeft and BackRight transforms as the back slots, so a
        // sheathed weapon and a back weapon on the same side mount at the same place.
        sheathedWeapons[0].handler = spine.Find("BackLeft");
        sheathedWeapons[1].handler = spine.Find("BackRight");

        var lantern = animator.GetBoneTransform(HumanBodyBones.Spine);
        lanternSlot.handler = lantern;
    }

    public override void OnRespawn()
    {
        base.OnRespawn();
        useLantern = false;
        weaponsSheated = false;
        pickedWeapon = null;

        // On respawn the lantern is refilled to capacity, switched off and put back on the spine.
        if (_lantern != null)
        {
            _lantern.oil = _lantern.oilCapacity;
            _lantern.TurnOff();
            MountToSlot(_lantern, lanternSlot);
        }

        // Every sheathed weapon returns to the matching hand with its shots reloaded; back weapons
        // are left untouched.
        for (int i = 0; i < sheathedWeapons.Length; i++)
        {
            if (sheathedWeapons[i].item != null)
            {
                var collectable = sheathedWeapons[i].item;
                hands[i].item = collectable;
                collectable.meleeWeapon.ReloadShots();
                sheathedWeapons[i].item = null;
                MountToSlot(collectable, hands[i]);
            }
        }
        UpdateCombatID();
    }

    public void OnPlayerDead()
    {
        DropLeftWeapon();
        DropRightWeapon();
    }

    /// <summary>
    /// Moves each held item into the sheath slot with the same index; weaponsSheated becomes true
    /// even if the hands were empty.
    /// </summary>
    public void SheathWeapons()
    {
        for (int i = 0; i < hands.Length; i++)
        {
            var collectable = hands[i].item;
            hands[i].item = null;
            if (collectable != null)
            {
                collectable.Sheath();
                sheathedWeapons[i].item = collectable;
                MountToSlot(collectable, sheathedWeapons[i]);
            }
        }

        weaponsSheated = true;
        UpdateCombatID();
    }

    /// <summary>
    /// Each hand slot is overwritten by its sheath slot, including empty ones, so an empty sheath
    /// slot clears the matching hand.
    /// </summary>
    public void UnsheathWeapons()
    {
        for (int i = 0; i < sheathedWeapons.Length; i++)
        {
            var collectable = sheathedWeapons[i].item;
            sheathedWeapons[i].item = null;
            hands[i].item = collectable;
            MountToSlot(collectable, hands[i]);
        }

        weaponsSheated = false;
        UpdateCombatID();
    }

    /// <summary>
    /// Prefers the right sheath slot (1) over the left (0); returns 0 when nothing is sheathed.
    /// </summary>
    public int GetUnsteathingMoveSet()
    {
        if (sheathedWeapons[0].item != null || sheathedWeapons[1].item != null)
        {
            if (sheathedWeapons[1].item != null)
                return sheathedWeapons[1].item.meleeWeapon.MoveSet_ID;
            else if (sheathedWeapons[0].item != null)
                return sheathedWeapons[0].item.meleeWeapon.MoveSet_ID;
            else
                return 0;
        }
    
        return 0;
    }

    public MountPoint<vCollectableMelee>[] equippedSlots
    {
        get
        {
            // With weapons sheathed or the lantern in use, the sheath slots stand in as the active
            // pair, the same choice AutoEquipWeapon and UpdateEquipments make.
            if (weaponsSheated || useLantern)
                return sheathedWeapons;
            return hands;
        }
    }

    public MountPoint<vCollectableMelee>[] backSlots
    {
        get { return backWeapons; }
    }

    /// <summary>
    /// Try to Pick a Weapon
    /// </summary>
    /// <param name="melee"></param>
    /// <returns> if was able to pick </returns>
    public bool AutoEquipWeapon(vCollectableMelee melee)
    {
        var canPick = false;
        var newMelee = melee.meleeWeapon;

        var idleHands = hands;
        // While the lantern is in use or weapons are sheathed, a new weapon is placed in the
        // sheath slots instead of the hands.
        if (useLantern || weaponsSheated)
            idleHands = sheathedWeapons;

        // the weapon you is picking is a two hand weapon
        // if you are able to equip 
        if (newMelee.useTwoHand)
        {
            // A two-handed weapon needs both active slots empty and is stored only in the right
            // slot (1).
            if (idleHands[0].item == null && idleHands[1].item == null)
            {
                EquipWeapon(melee, ref idleHands[1]);
                canPick = true;
            }
        }
        // the weapon you is picking is a normal hand weapon
        // if you are able to equip 
        else
        {
            switch (newMelee.weaponClass)// first check left hand
            {
                // A shield goes only to the left slot, and only if the right slot does not hold a
                // two-handed weapon.
                case vMeleeWeapon.WeaponClass.Shield:
                    {
                        if (idleHands[0].item == null)
                        {
                            if (idleHands[1].item == null || !idleHands[1].item.meleeWeapon.useTwoHand)
                            {
                                EquipWeapon(melee, ref idleHands[0]);
                                canPick = true;
                            }
                        }
                    }
                    break;
                default:
                    {
                        // Other one-handed weapons fill the right slot first, then the left one;
                        // holding a sword on the right and picking up a second sword puts it in
                        // slot 0.
                        if (idleHands[1].item == null)
                        {
                            EquipWeapon(melee, ref idleHands[1]);
                            canPick = true;
                        }
                        else if (!idleHands[1].item.meleeWeapon.useTwoHand && idleHands[0].item == null)
                        {
                            EquipWeapon(melee, ref idleHands[0]);
                            canPick = true;
                        }
                    }
                    break;
            }
        }

        // When the active slots cannot take it, the same placement is tried on the back slots,
        // except that a shield is treated like any other one-handed weapon there.
        if (!canPick)
        {
                //Keep in front only if there is no weapon
                //when there is, will keep on back only
                //equip on back
                if (newMelee.useTwoHand)
                {
                    if (backWeapons[0].item == null && backWeapons[1].item == null)
                    {
                        melee.PickItem(this);
                        EquipWeapon(melee, ref backWeapons[1]);
                        canPick = true;
                    }
                }
                else
                {
                    if (backWeapons[1].item == null)
                    {
                        melee.PickItem(this);
                        EquipWeapon(melee, ref backWeapons[1]);
                        canPick = true;
                    }
                    else if (backWeapons[0].item == null && !backWeapons[1].item.meleeWeapon.useTwoHand)
                    {
                        melee.PickItem(this);
                        EquipWeapon(melee, ref backWeapons[0]);
                        canPick = true;
                    }
                }                
        }
        
        if (canPick)
        {
            // The quick-switch hint is shown whenever any back slot is filled, not only when this
            // pickup went to the back.
            if (hasWeaponInInventory)
            {
                GameController.GetInstance<LevelManager>().ShowQuickSwitchHelp(3f);
            }
        }

        return canPick;
    }

    /// <summary>
    ///  Equip Weapon
    /// </summary>
    /// <param name="collectable">Collectable</param>
    /// <param name="mountPoint">Mount Point to Weapon</param>
    void EquipWeapon(vCollectableMelee collectable, ref MountPoint<vCollectableMelee> mountPoint)
    {
        // The slot's item is set before mounting, and the combat ID is updated before the save so
        // the stored inventory matches the new slot contents.
        mountPoint.item = collectable;
        collectable.PickItem(this);
        MountToSlot(collectable, mountPoint);
        UpdateCombatID();
        InternalSaveInventory();
    }

    /// <summary>
    /// Update the sheath state of the weapons.. they must be in a specifc slot to use the proper slot 
    /// </summary>
    void UpdateSheathState()
    {
        // Only while the lantern is in use or weapons are sheathed: weaponsSheated stays true only
        // if at least one sheath slot still holds an item.
        if (useLantern || weaponsSheated)
        {
            weaponsSheated = false;
            for (int i = 0; i < sheathedWeapons.Length; i++)
                weaponsSheated |= sheathedWeapons[i].item != null;
        }
    }

    public void UpdateEquipments(vCollectableMelee leftHand, vCollectableMelee rightHand, vCollectableMelee backSlot0, vCollectableMelee backSlot1)
    {
        // Chooses the sheath slots when the lantern is in use or only sheathed weapons are
        // present; otherwise the hand slots receive the new items.
        var idleHands = useLantern || WeaponMode() < 0 ? sheathedWeapons : hands;

        // clear 
        for (int i = 0; i < idleHands.Length; i++)
        {
            // Both target slots and both back slots are emptied before the new contents are
            // assigned, so any slot passed as null ends up empty.
            idleHands[i].item = null;
            backWeapons[i].item = null;
        }

        // A lone non-shield item given for the left hand is moved to the right hand; a lone shield
        // stays on the left.
        if (leftHand != null && rightHand == null)
        {
            if (leftHand.meleeWeapon.weaponClass != vMeleeWeapon.WeaponClass.Shield)
            {
                rightHand = leftHand;
                leftHand = null;
            }
        }

        // update hands
        if (leftHand != null && leftHand != rightHand)
        {
            leftHand.PickItem(this);
            idleHands[0].item = leftHand;
            MountToSlot(leftHand, idleHands[0]);
        }

        if (rightHand != null)
        {
            rightHand.PickItem(this);
            idleHands[1].item = rightHand;
            MountToSlot(rightHand, idleHands[1]);
        }

        // update backs
        backWeapons[0].item = backSlot0;
        backWeapons[1].item = backSlot1;
        // When both back arguments are the same object, both back slots reference it but it is
        // mounted only once, on the right back slot.
        if (backSlot0 != null && backSlot1 != backSlot0)
        {
            backSlot0.PickItem(this);
            MountToSlot(backSlot0, backWeapons[0]);
        }


        if (backSlot1 != null)
        {
            backSlot1.PickItem(this);
            MountToSlot(backSlot1, backWeapons[1]);
        }

        UpdateSheathState();

        UpdateCombatID();

        // clear the picked weapon
        if (pickedWeapon != null && pickedWeapon.CompareTag("Weapon"))
            pickedWeapon = null;

        InternalSaveInventory();

        if (hasWeaponInInventory)
        {
            GameController.GetInstance<LevelManager>().ShowQuickSwitchHelp(3f);
        }
    }

    public void FastSwitchWeapons()
    {
        // Despite the variable names, melee ends up in the left hand (0) and shield in the right
        // hand (1) further down.
        var melee = backWeapons[0].item;
        var shield = backWeapons[1].item;

        //if " Shield was on back replace to Side
        if (shield != null && shield.meleeWeapon.weaponClass == vMeleeWeapon.WeaponClass.Shield)
        {
            var tempItem = shield;
            shield = melee;
            melee = tempItem;

            // if (When Swap) Melee Is on back Slot (0) and is a Shield
            if (shield != null && shield.meleeWeapon.weaponClass == vMeleeWeapon.WeaponClass.Shield)
            {
                Debug.LogWarning("CANNOT SWAP WEAPONS. TWO SHIELDS ON BACK");
                return;
            }
        }

        // Weapon and Shield over Hand
        for (int i = 0; i < hands.Length; i++)
        {
            var collectable = hands[i].item;
            hands[i].item = null;

            if (collectable != null)
            {
                collectable.PickItem(this);
                backWeapons[i].item = collectable;
                MountToSlot(collectable, backWeapons[i]);
            }
            else
            {
                backWeapons[i].item = null;
            }
        }

        // A two-handed weapon placed in the right back slot is referenced from both back slots.
        if (backWeapons[1].item != null && backWeapons[1].item.meleeWeapon.useTwoHand)
            backWeapons[0].item = backWeapons[1].item;

        // if you only have a melee weapon on  the back slot [0], but the slot [1] is empty, move the weapon to the slot [1]
        if (melee != null && shield == null && melee.meleeWeapon.weaponClass != vMeleeWeapon.WeaponClass.Shield)
        {
            shield = melee;
            melee = null;
        }

        // the same item
        if (melee != null && melee != shield)
        {
            melee.PickItem(this);
            hands[0].item = melee;
            MountToSlot(melee, hands[0]);
        }
        if (shield != null)
        {
            shield.PickItem(this);
            hands[1].item = shield;
            MountToSlot(shield, hands[1]);
        }

        UpdateCombatID();
        InternalSaveInventory();
    }

    void InternalSaveInventory()
    {
        // Without a save manager nothing is written.
        if (GameService.saveManager != null)
        {
            var saveGame = GameService.saveManager.currentSaveGame;
            InternalSaveInventory(saveGame);
        }
    }

    /// <summary>
    /// Mounts items straight into the hand and back slots without clearing them first, using the
    /// same duplicate rules as UpdateEquipments; nothing is written to the save.
    /// </summary>
    public void RestoreInventory(vCollectableMelee leftHand, vCollectableMelee rightHand, vCollectableMelee backSlot0, vCollectableMelee backSlot1, vCollectableMelee lantern)
    {
        if (lantern != null)
        {
            _lantern = lantern as Lantern;
            _lantern.PickItem(this);
            _lantern.TurnOff();
            MountToSlot(lantern, lanternSlot);
        }

        if (leftHand != null && leftHand != rightHand)
        {
            leftHand.PickItem(this);
            hands[0].item = leftHand;
            MountToSlot(leftHand, hands[0]);
        }

        if (rightHand != null)
        {
            rightHand.PickItem(this);
            hands[1].item = rightHand;
            MountToSlot(rightHand, hands[1]);
        }

        backWeapons[0].item = backSlot0;
        backWeapons[1].item = backSlot1;
        if (backSlot0 != null && backSlot1 != backSlot0)
        {
            backSlot0.PickItem(this);
            MountToSlot(backSlot0, backWeapons[0]);
        }

        if (backSlot1 != null)
        {
            backSlot1.PickItem(this);
            MountToSlot(backSlot1, backWeapons[1]);
        }

        UpdateCombatID();
    }

    public void InternalSaveInventory(SaveGameData saveGame)
    {
        // The "Inventory" object is created and attached before the disableWeaponSave check, so it
        // exists in the save even when weapon saving is off.
        var data = saveGame.GetObject<InventoryData>("Inventory");
        if (data == null)
        {
            data = new InventoryData();
            saveGame.SetObject("Inventory", data);
        }

        if (GameController.instance.disableWeaponSave)
            return;

        // Without a lantern, data.lamp keeps whatever value it already had; a lantern whose name
        // ends with "-Debug" is stored as an empty name.
        if (lantern != null)
        {
            if (!lantern.name.EndsWith("-Debug"))
            {
                data.lamp = lantern.gameObject.name;
            }
            else
            {
                data.lamp = string.Empty;
            }
        }

        for (int i = 0; i < 2; i++)
        {
            // A hand item takes priority over the sheath item at the same index, so sheathed
            // weapons are saved as hand weapons, which RestoreInventory then mounts in the hands.
            if (hands[i].item != null)
            {
                // Items whose names end with "-Debug-" are saved as empty names, the same as an
                // empty slot.
                if (!hands[i].item.name.EndsWith("-Debug-"))
                {
                    data.hands[i] = hands[i].item.name;
                }
                else
                {
                    data.hands[i] = string.Empty;
                }
            }
            else if (sheathedWeapons[i].item != null)
            {
                if (!sheathedWeapons[i].item.name.EndsWith("-Debug-"))
                {
                    data.hands[i] = sheathedWeapons[i].item.name;
                }
                else
                {
                    data.hands[i] = string.Empty;
                }
            }
            else
            {
                data.hands[i] = string.Empty;
            }
        }

        for (int i = 0; i < 2; i++)
        {
            if (backWeapons[i].item != null)
            {
                if (!backWeapons[i].item.name.EndsWith("-Debug-"))
                {
                    data.back[i] = backWeapons[i].item.name;
                }
                else
                {
                    data.back[i] = string.Empty;
                }
            }
            else
            {
                data.back[i] = string.Empty;
            }
        }
    }

    void OnTriggerStay(Collider other)
    {
        // The first weapon or torch touched is kept until the character leaves that same object's
        // trigger; other pickups touched meanwhile are ignored.
        if (other.gameObject.CompareTag("Weapon") || other.gameObject.CompareTag("Torch"))
        {
            if (pickedWeapon == null)
                pickedWeapon = other.GetComponent<vCollectableMelee>();
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.gameObject.CompareTag("Weapon") || other.gameObject.CompareTag("Torch"))
        {
            // Leaving some other weapon's trigger does not clear the current pickup.
            if (pickedWeapon != null && pickedWeapon.gameObject == other.gameObject)
                pickedWeapon = null;
        }
    }

}

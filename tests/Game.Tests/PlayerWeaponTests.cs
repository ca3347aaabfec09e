/*
 * Covers the melee manager's slots and the pickup flow: taking a sword off the ground, the order
 * in which auto-equip fills hands and back, two-handed weapons, sheathing, quick switching, and
 * dropping and restoring weapons on death and respawn. PlayerRangedTests arms the player with a
 * bow and drives shots and reloads, including a HUD arrow counter built from plain UI objects.
 * PlayerWeaponSwapTests builds the weapon swap panel by hand, fills every slot so that a pickup
 * has no room, and walks the panel with UI input presses. The equipment is checked both while the
 * panel is open and after it closes.
 */
using Game.Tests.Fixtures;
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class PlayerWeaponTests : PlayerTestBase
    {
        /// <summary>
        /// Shorthand for a one-handed sword at the given position, which defaults to the origin.
        /// </summary>
        static vCollectableMelee Sword(string name, Vector3 at = default) => PlayerFixture.Weapon(name, vMeleeWeapon.WeaponClass.Sword, at);

        [Fact]
        public void PickingUpASwordFromTheGroundEquipsItAndSavesTheInventory()
        {
            // A fresh save is created first so the pickup has an inventory to write into.
            var save = SaveFixture.NewNormalGame(0);
            var player = PlayerFixture.Spawn(Vector3.zero);
            var sword = Sword("Sword", new Vector3(0f, 0f, 0.6f));
            Step(2);
            // Standing 0.6 m from the sword is enough for it to become the picked weapon without
            // any input.
            Assert.Same(sword, player.meleeManager.pickedWeapon);

            InputDevice.Press("PickObject");
            Step(2);
            Assert.Same(sword, player.meleeManager.RightHandWeapon);
            Assert.Equal("Weapons", sword.transform.parent.name);
            Assert.Same(player.meleeManager, sword.meleeWeapon.meleeManager);
            Assert.Null(player.meleeManager.pickedWeapon);
            // The saved hands list runs left then right: the left hand is empty and the sword is
            // in the right.
            Assert.Equal(new[] { "", "Sword" }, save.currentSaveGame.GetObject<InventoryData>("Inventory").hands);
        }

        [Fact]
        public void AutoEquipFillsTheFreeHandsThenTheBackAndRefusesTheRest()
        {
            var player = PlayerFixture.Spawn(Vector3.zero);
            var m = player.meleeManager;
            var shield = PlayerFixture.Weapon("Shield", vMeleeWeapon.WeaponClass.Shield, Vector3.zero, type: vMeleeWeapon.MeleeType.Defense);
            vCollectableMelee a = Sword("A"), b = Sword("B"), c = Sword("C"), d = Sword("D");
            Step(1);
            // The fill order shown is right hand, left hand, back slot 1, then back slot 0. The
            // shield takes the left hand while that hand is free, and the fifth weapon is refused
            // because both hands and both back slots are taken.
            Assert.True(m.AutoEquipWeapon(a));
            Assert.True(m.AutoEquipWeapon(shield));
            Assert.True(m.AutoEquipWeapon(b));
            Assert.True(m.AutoEquipWeapon(c));
            Assert.False(m.AutoEquipWeapon(d));
            Assert.Same(a, m.RightHandWeapon);
            Assert.Same(shield, m.LeftHandWeapon);
            Assert.Same(b, m.backSlots[1].item);
            Assert.Same(c, m.backSlots[0].item);
            Assert.Equal(1, m.MoveSet_ID);
        }

        [Fact]
        public void ATwoHandedWeaponNeedsBothHandsFreeElseTakesTheWholeBack()
        {
            var player = PlayerFixture.Spawn(Vector3.zero);
            var m = player.meleeManager;
            var big = PlayerFixture.Weapon("Big", vMeleeWeapon.WeaponClass.TwoHandSword, Vector3.zero);
            vCollectableMelee sword = Sword("Sword"), other = Sword("Other"), fourth = Sword("Fourth");
            Step(1);
            PlayerFixture.Equip(player, sword);
            // With only the left hand free, the two-handed weapon goes to back slot 1 and also
            // blocks slot 0: the next sword takes the left hand, and the fourth is refused even
            // though slot 0 holds nothing.
            Assert.True(m.AutoEquipWeapon(big));
            Assert.Same(sword, m.RightHandWeapon);
            Assert.Same(big, m.backSlots[1].item);
            Assert.True(m.AutoEquipWeapon(other));
            Assert.Same(other, m.LeftHandWeapon);
            Assert.False(m.AutoEquipWeapon(fourth));
            Assert.Null(m.backSlots[0].item);
        }

        [Fact]
        public void SheathingMountsTheWeaponsOnTheBackAndDrawingBringsThemBack()
        {
            var player = PlayerFixture.Spawn(Vector3.zero);
            var sword = Sword("Sword");
            Step(1);
            PlayerFixture.Equip(player, sword);
            // SheathWeapon starts the sheath, and the SteathWeapon message, sent as the clip's
            // event would be, mounts the sword on the back. The draw below pairs UnsheathWeapon
            // with UnsteathWeapon in the same way.
            player.SheathWeapon();
            player.SendMessage("SteathWeapon");
            Assert.Equal(-1, player.meleeManager.WeaponMode());
            Assert.Equal("BackRight", sword.transform.parent.name);
            Assert.False(player.meleeManager.hasAttackWeapon);

            player.UnsheathWeapon();
            player.SendMessage("UnsteathWeapon");
            Assert.Equal(1, player.meleeManager.WeaponMode());
            Assert.Same(sword, player.meleeManager.RightHandWeapon);
            Assert.Equal("Weapons", sword.transform.parent.name);
        }

        [Fact]
        public void QuickSwitchSwapsTheHandsWithTheBack()
        {
            var player = PlayerFixture.Spawn(Vector3.zero);
            vCollectableMelee sword = Sword("Sword"), axe = Sword("Axe");
            Step(1);
            // The axe sits in back slot 1, the slot whose weapon hangs from BackRight, so the
            // switch trades it with the right-hand sword.
            PlayerFixture.Equip(player, sword, back1: axe);
            InputDevice.Press("QuickSwitch");
            Step(2);
            Assert.Same(axe, player.meleeManager.RightHandWeapon);
            Assert.Same(sword, player.meleeManager.backSlots[1].item);
            Assert.Equal("BackRight", sword.transform.parent.name);
        }

        [Fact]
        public void DeathDropsTheWeaponsAndRespawnPutsThemBackInHand()
        {
            var player = PlayerFixture.Spawn(Vector3.zero);
            var sword = Sword("Sword");
            Step(1);
            PlayerFixture.Equip(player, sword);
            player.SendMessage("TakeDamage", new Damage { value = 30, ignoreDefense = true, attackID = 999 });
            Step(2);
            Assert.True(player.isDead);
            // The dropped sword has no parent, yet respawn must still find it and put it back in
            // the right hand.
            Assert.Null(sword.transform.parent);
            Assert.False(player.meleeManager.hasWeapons);

            // Respawn places the player at the given pose, and the test expects health 20 and the
            // same sword in hand.
            player.OnRespawn(new Vector3(3f, 0f, 3f), Quaternion.identity);
            Step(2);
            Assert.False(player.isDead);
            Assert.Equal(20, player.currentHealth);
            Assert.Same(sword, player.meleeManager.RightHandWeapon);
            Assert.Equal(new Vector3(3f, 0f, 3f), player.transform.position);
        }
    }

    public class PlayerRangedTests : PlayerTestBase
    {
        // The player holding a bow of 5 arrows with its arrow prefab, and an enemy 5 m ahead in the line of fire.
        static (Teseo player, vMeleeWeapon bow, Enemy enemy) Archer()
        {
            var player = PlayerFixture.Spawn(Vector3.zero);
            var bow = PlayerFixture.Weapon("Bow", vMeleeWeapon.WeaponClass.Range, Vector3.zero);
            var enemy = EnemyFixture.Build(new Vector3(0.4f, 0f, 5f));
            Engine.Build(() => player.meleeManager.arrowPrefab = new GameObject("Arrow").AddComponent<vProjectile>().gameObject);
            Step(1);
            PlayerFixture.Equip(player, bow);
            return (player, bow.meleeWeapon, enemy);
        }

        /// <summary>
        /// The Attack press is followed by resetting the trigger and playing Attack directly, so
        /// the pending trigger cannot start a second attack. The 60 steps give the arrow time to
        /// cross the 5 m to the enemy.
        /// </summary>
        static void Shoot(Teseo player)
        {
            InputDevice.Press("Attack");
            Step(2);
            player.animator.ResetTrigger("Attack");
            player.animator.Play("Attack");
            Step(60);
        }

        [Fact]
        public void AnAttackWithABowShootsAnArrowThatFliesToTheEnemyAndHurtsIt()
        {
            var (player, bow, enemy) = Archer();
            Shoot(player);
            // One shot from a full bow of 5 leaves 4.
            Assert.Equal(4, bow.numShoots);
            Assert.Equal(96, enemy.currentHealth);
        }

        [Fact]
        public void AnEmptyBowReloadsOnTheAttackInputAndTheReloadEventRefillsIt()
        {
            var (player, bow, _) = Archer();
            // Five ConsumeShot calls empty the bow without playing any attack, so the next Attack
            // press starts a reload.
            for (int i = 0; i < 5; i++) bow.ConsumeShot();
            Assert.True(player.meleeManager.needReload);
            InputDevice.Press("Attack");
            Step(2);
            Assert.True(player.reloading);
            Assert.Equal(2, player.animator.GetInteger("ATK_TYPE"));

            // WeaponReloaded, sent as the reload clip's event would be, is what ends reloading and
            // refills the bow to 5.
            player.SendMessage("WeaponReloaded");
            Assert.False(player.reloading);
            Assert.Equal(5, bow.numShoots);
        }

        [Fact]
        public void TheArrowCounterFadesAShotArrowBlinksWhenEmptyAndRefillsOnReload()
        {
            var (player, bow, _) = Archer();
            UIAmno amno5 = null, amno10 = null;
            Engine.Build(() =>
            {
                var hud = new GameObject("Amno").AddComponent<AmnoController>();
                hud.amno5 = amno5 = Amno(hud.transform, 5);
                hud.amno10 = amno10 = Amno(hud.transform, 10);
            });
            Step(1);
            // With a 5-arrow bow the five-tile counter is shown and the ten-tile counter stays
            // hidden.
            Assert.True(amno5.gameObject.activeSelf);
            Assert.False(amno10.gameObject.activeSelf);
            var tiles = amno5.tiles.GetComponentsInChildren<Image>();

            Shoot(player);
            // After one shot the bow holds 4, so tile index 4, the last tile, shows the fired
            // colour and index 3 still shows normal.
            Assert.Equal(amno5.fired, tiles[4].color);
            Assert.Equal(amno5.normal, tiles[3].color);

            // Four more shots empty the bow, which must switch the blink on.
            for (int i = 0; i < 4; i++) bow.ConsumeShot();
            Step(2);
            Assert.True(amno5.GetComponent<UIBlinkColor>().enabled);

            // The press starts the reload and the message completes it; every tile must then
            // return to normal and the blink must stop.
            InputDevice.Press("Attack");
            Step(2);
            player.SendMessage("WeaponReloaded");
            Step(2);
            Assert.All(tiles, t => Assert.Equal(amno5.normal, t.color));
            Assert.False(amno5.GetComponent<UIBlinkColor>().enabled);
        }

        /// <summary>
        /// Builds a counter with count Image tiles under a Tiles child, a blink over those tiles
        /// with white as its normal colour, and the UIAmno that drives them, with a 0.3 s fade and
        /// a 1 s full recharge.
        /// </summary>
        static UIAmno Amno(Transform parent, int count)
        {
            var go = new GameObject("Amno" + count);
            go.transform.SetParent(parent, false);
            var tiles = new GameObject("Tiles").transform;
            tiles.SetParent(go.transform, false);
            for (int i = 0; i < count; i++)
            {
                var tile = new GameObject("Tile" + i);
                tile.transform.SetParent(tiles, false);
                tile.AddComponent<Image>();
            }
            var blink = go.AddComponent<UIBlinkColor>();
            blink.targets = tiles.GetComponentsInChildren<Image>();
            blink.normalColor = Color.white;
            var amno = go.AddComponent<UIAmno>();
            amno.tiles = tiles;
            amno.fadeTime = 0.3f;
            amno.fullRechargeTime = 1f;
            return amno;
        }
    }

    public class PlayerWeaponSwapTests : PlayerTestBase
    {
        /// <summary>
        /// Creates a named child that carries T through HudFixture.
        /// </summary>
        static T Ui<T>(Transform parent, string name) where T : Component => HudFixture.Child<T>(parent, name);

        /// <summary>
        /// Builds a swap panel slot of the given type with its canvas group, slot navigation, and
        /// focus and selected images.
        /// </summary>
        static UIWeaponSlot Slot(Transform parent, string name, UIWeaponSlot.SlotType type)
        {
            var slot = Ui<UIWeaponSlot>(parent, name);
            slot.slotType = type;
            slot.gameObject.AddComponent<CanvasGroup>();
            slot.gameObject.AddComponent<UIWidgetSlotNavigation>();
            slot.focus = Ui<Image>(slot.transform, "Focus");
            slot.selected = Ui<Image>(slot.transform, "Selected");
            return slot;
        }

        static GameObject Button(Transform parent, string name)
        {
            var go = Ui<UIControllerIcon>(parent, name).gameObject;
            Ui<Text>(go.transform, "Label");
            return go;
        }

        // The level's weapon panel: one ground slot (below the right hand), two hand and two back slots, the lantern
        // icon and the select, confirm, cancel and help prompts.
        static ChangeWeaponController Panel(GameObject panel)
        {
            var screen = panel.AddComponent<ChangeWeaponController>();
            screen.groundSlotForPickedItem = 0;
            screen.groundGroup = Ui<RectTransform>(panel.transform, "Ground");
            var ground = Slot(screen.groundGroup, "Ground0", UIWeaponSlot.SlotType.Ground);
            screen.handSlots = new[] { Slot(panel.transform, "LeftHand", UIWeaponSlot.SlotType.Hand), Slot(panel.transform, "RightHand", UIWeaponSlot.SlotType.Hand) };
            screen.handSlots[1].allowShield = false;
            screen.backSlots = new[] { Slot(panel.transform, "Back0", UIWeaponSlot.SlotType.Back), Slot(panel.transform, "Back1", UIWeaponSlot.SlotType.Back) };
            // These are the only navigation links Panel sets: up from the ground slot reaches the
            // right-hand slot and down from it returns. The single UIVertical press in
            // MoveAPickupToTheRightHand relies on that path.
            ground.GetComponent<UIWidgetSlotNavigation>().selectOnUp = screen.handSlots[1].GetComponent<UIWidgetSlotNavigation>();
            screen.handSlots[1].GetComponent<UIWidgetSlotNavigation>().selectOnDown = ground.GetComponent<UIWidgetSlotNavigation>();
            screen.lantern = Ui<RectTransform>(panel.transform, "Lantern");
            Ui<Image>(screen.lantern, "icon");
            screen.select = Button(panel.transform, "Select");
            screen.confirm = Button(panel.transform, "Confirm");
            screen.cancel = Button(panel.transform, "Cancel");
            screen.help = Button(panel.transform, "Help");
            screen.legend = Ui<RectTransform>(panel.transform, "Legend").gameObject;
            screen.legend.SetActive(false);
            return screen;
        }

        // A player with a sword and a shield in hand and two swords on the back picks up a weapon of the given class
        // lying ahead: the swap screen opens with it in the ground slot, and the player moves it onto the right hand.
        static (ChangeWeaponController, Teseo, vCollectableMelee, vCollectableMelee, vCollectableMelee) MoveAPickupToTheRightHand(vMeleeWeapon.WeaponClass weaponClass)
        {
            LevelFixture.Services();
            ChangeWeaponController screen = null;
            var level = LevelFixture.Start(l =>
            {
                screen = Panel(l.ui.changeWeapon);
                // A StandaloneInputModule on the current event system lets the UI presses below
                // reach the panel.
                UnityEngine.EventSystems.EventSystem.current.gameObject.AddComponent<UnityEngine.EventSystems.StandaloneInputModule>();
            });
            var player = level.player;
            var shield = PlayerFixture.Weapon("Shield", vMeleeWeapon.WeaponClass.Shield, Vector3.zero, type: vMeleeWeapon.MeleeType.Defense);
            vCollectableMelee sword = PlayerFixture.Weapon("Sword", vMeleeWeapon.WeaponClass.Sword, Vector3.zero),
                b0 = PlayerFixture.Weapon("B0", vMeleeWeapon.WeaponClass.Sword, Vector3.zero),
                b1 = PlayerFixture.Weapon("B1", vMeleeWeapon.WeaponClass.Sword, Vector3.zero);
            Step(1);
            // Both hands and both back slots are filled, so the pickup has no free place and has
            // to open the swap screen.
            PlayerFixture.Equip(player, sword, shield, b0, b1);
            var picked = PlayerFixture.Weapon("Axe", weaponClass, player.transform.position + new Vector3(0f, 0f, 0.6f));
            Step(2);

            InputDevice.Press("PickObject");
            Step(3);
            Assert.True(screen.gameObject.activeSelf);
            Assert.Same(picked, screen.pickedItem);
            // The open screen pauses the game with a timeScale of 0.
            Assert.Equal(0f, Time.timeScale);

            // Submit takes the ground item, the vertical press moves up to the right-hand slot,
            // and the second submit places the item there.
            InputDevice.Press("UISubmit");
            Step(3);
            InputDevice.Press("UIVertical");
            Step(3);
            InputDevice.Press("UISubmit");
            Step(3);
            return (screen, player, picked, sword, shield);
        }

        [Fact]
        public void WithNoRoomLeftThePickupOpensTheSwapScreenAndItsCommitReachesTheEquipment()
        {
            var (screen, player, axe, sword, shield) = MoveAPickupToTheRightHand(vMeleeWeapon.WeaponClass.Sword);
            // The slot shows the axe while the manager still holds the sword, because the screen
            // holds the change until it closes.
            Assert.Same(axe, screen.handSlots[1].currentMeleeItem);
            Assert.Same(sword, player.meleeManager.RightHandWeapon);

            // Closing with UICancel restores timeScale to 1 and applies the new layout: the axe
            // goes to the right hand, and the sword is dropped with no parent or manager. The
            // saved hands list runs left then right.
            InputDevice.Press("UICancel");
            Step(4);
            Assert.False(screen.gameObject.activeSelf);
            Assert.Equal(1f, Time.timeScale);
            Assert.Same(axe, player.meleeManager.RightHandWeapon);
            Assert.Same(shield, player.meleeManager.LeftHandWeapon);
            Assert.Null(sword.transform.parent);
            Assert.Null(sword.meleeWeapon.meleeManager);
            Assert.Equal(new[] { "Shield", "Axe" }, GameService.saveManager.currentSaveGame.GetObject<InventoryData>("Inventory").hands);
        }

        [Fact]
        public void ATwoHandedPickupMovedOntoFullHandsWithOneGroundSlotStaysOnTheGroundAndTheHandsKeepTheirWeapons()
        {
            var (screen, _, twoHanded, sword, shield) = MoveAPickupToTheRightHand(vMeleeWeapon.WeaponClass.TwoHandSword);
            // With full hands and the single ground slot taken by the pickup itself, the
            // two-handed weapon stays in the ground slot and both hand slots keep their weapons.
            Assert.Same(shield, screen.handSlots[0].currentMeleeItem);
            Assert.Same(sword, screen.handSlots[1].currentMeleeItem);
            Assert.Same(twoHanded, screen.groundGroup.GetComponentInChildren<UIWeaponSlot>().currentMeleeItem);
        }
    }
}

/*
 * Covers the black medallion and the lantern. PlayerMedallionTests sets the progression flag
 * through Bearer and reads the MEDALLION_ENERGY and MEDALLION_LEVEL global variables. It checks
 * life absorbed from kills, level-ups that raise max health, healing from slots, boost mode and
 * its damage malus, the weapon boost particles and the rune display. PlayerLanternTests equips a
 * lantern at a chosen oil level through Lamp and lights or stows it with Torch. It checks oil
 * burn, an empty lamp, refilling from an oil puddle and the lamp condition.
 */
using Game.Tests.Fixtures;
using StandIn;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class PlayerMedallionTests : PlayerTestBase
    {
        // The player carrying the medallion (progression flag set), started.
        static Teseo Bearer()
        {
            var player = PlayerFixture.Spawn(Vector3.zero);
            // Set after spawning; the no-medallion test leaves it unset and expects every
            // medallion action to do nothing.
            GameController.instance.Progression.BlackMedallion = true;
            return player;
        }

        static int Global(string name) => GameController.instance.GetGlobalVariable(name).IntValue;

        [Fact]
        public void AKilledEnemysLifeFliesToTheMedallionAndFillsItsEnergy()
        {
            var player = Bearer();
            var sword = PlayerFixture.Weapon("Sword", vMeleeWeapon.WeaponClass.Sword, Vector3.zero);
            var enemy = EnemyFixture.Build(new Vector3(0f, 0f, 1.5f));
            EnemyFixture.StartDirector();
            PlayerFixture.Equip(player, sword);
            // One health point left, so a single hit kills; the kill's life then fills energy to
            // 10.
            enemy.currentHealth = 1;

            InputDevice.Press("Attack");
            Step(2);
            player.animator.Play("Attack");
            StepSeconds(3f);
            Assert.True(enemy.isDead);
            Assert.Equal(10, Global("MEDALLION_ENERGY"));
        }

        [Fact]
        public void AFullMedallionLevelsUpAndRaisesMaxHealth()
        {
            var player = Bearer();
            // Absorbing 6.9 shows as 6, so energy is stored as a whole number rounded down, and 6
            // is not enough to level up.
            player.AbsorbeEnemyLife(6.9f);
            Assert.Equal(6, Global("MEDALLION_ENERGY"));
            player.blackMedallion.UseAccumulatedEnergy();
            Assert.Equal(0, Global("MEDALLION_LEVEL"));

            player.AbsorbeEnemyLife(50f);
            // 6 plus 50 would be 56, but energy reads 10, so it is capped there; spending a full
            // bar resets it to 0 and raises the level to 1.
            Assert.Equal(10, Global("MEDALLION_ENERGY"));
            // Health is first dropped to 5 to show that the level-up refills current health to the
            // new maximum of 21.
            player.currentHealth = 5;
            player.blackMedallion.UseAccumulatedEnergy();
            Assert.Equal(1, Global("MEDALLION_LEVEL"));
            Assert.Equal(0, Global("MEDALLION_ENERGY"));
            Assert.Equal(21, player.maxHealth);
            Assert.Equal(21, player.currentHealth);

            // After level 7 is written, ResetOnSave recomputes both max and current health from
            // the level, giving 25 each.
            GameController.instance.GetGlobalVariable("MEDALLION_LEVEL").IntValue = 7;
            player.ResetOnSave();
            Assert.Equal((25, 25), (player.maxHealth, player.currentHealth));
        }

        [Fact]
        public void HealSpendsASlotRestoresHealthAndStopsBleedingWhileSlotsLast()
        {
            var player = Bearer();
            player.currentHealth = 4;
            // The hit carries bleeding 100 for 5 s, which starts the player bleeding before any
            // heal.
            player.SendMessage("TakeDamage", new Damage { value = 1, ignoreDefense = true, attackID = 900, attackAbilities = new SpecialAbilities { bleeding = 100, bleedingDuration = 5f, bleedingHpRate = 1f } });
            Assert.True(player.isBleeding);
            for (int i = 0; i < 3; i++)
            {
                InputDevice.Press("Heal");
                Step(2);
            }
            Assert.Equal(0, player.blackMedallion.AvailableSlots);
            Assert.Equal(13, player.currentHealth);
            Assert.False(player.isBleeding);
        }

        [Fact]
        public void BoostModeMakesAttacksStrongerAndFreeUntilItsStaminaRunsOut()
        {
            var player = Bearer();
            var boost = player.blackMedallion.boostEffect;
            var sword = PlayerFixture.Weapon("Sword", vMeleeWeapon.WeaponClass.Sword, Vector3.zero);
            var enemy = EnemyFixture.Build(new Vector3(0f, 0f, 1.5f));
            Step(1);
            PlayerFixture.Equip(player, sword);
            // Stamina starts low at 10 so the jump above 99 on entering boost mode is visible;
            // entering also spends one slot.
            player.currentStamina = 10f;
            InputDevice.Press("BoostMode");
            Step(2);
            Assert.True(player.blackMedallion.IsBoostMode);
            Assert.Equal(1, player.blackMedallion.AvailableSlots);
            // Entering boost swaps the helm's shared material to boostMaterial; it is expected
            // back at originalMaterialHelm when boost ends.
            Assert.Same(boost.boostMaterial, boost.meshHelm.sharedMaterial);
            Assert.True(player.currentStamina > 99f);

            InputDevice.Press("Attack");
            Step(2);
            player.animator.Play("Attack");
            Step(40);
            // The enemy 1.5 m ahead drops to 94, and stamina still above 85 shows the swing cost
            // little or nothing.
            Assert.Equal(94, enemy.currentHealth);
            Assert.True(player.currentStamina > 85f);

            // After 5 s boost mode has ended, stamina is emptied to 0 and attackBoost is reset.
            StepSeconds(5f);
            Assert.False(player.blackMedallion.IsBoostMode);
            Assert.Equal(0f, player.currentStamina);
            Assert.Same(boost.originalMaterialHelm, boost.meshHelm.sharedMaterial);
            Assert.Equal(0f, player.meleeManager.attackBoost);
        }

        [Fact]
        public void InBoostModeIncomingDamageIsRaisedByTheMalus()
        {
            var player = Bearer();
            InputDevice.Press("BoostMode");
            Step(2);
            player.SendMessage("TakeDamage", new Damage { value = 7, ignoreDefense = true, attackID = 901 });
            Assert.Equal(11, player.currentHealth);
        }

        [Fact]
        public void WithoutTheMedallionNothingIsAbsorbedHealedOrBoosted()
        {
            var player = PlayerFixture.Spawn(Vector3.zero);
            player.currentHealth = 10;
            player.AbsorbeEnemyLife(5f);
            InputDevice.Press("Heal");
            Step(2);
            InputDevice.Press("BoostMode");
            Step(2);
            Assert.Equal(0, Global("MEDALLION_ENERGY"));
            Assert.Equal(10, player.currentHealth);
            Assert.False(player.blackMedallion.IsBoostMode);
            // Both slots remain and energy and health are unchanged, so each medallion action
            // checks the progression flag first.
            Assert.Equal(2, player.blackMedallion.AvailableSlots);
        }

        [Fact]
        public void TheWeaponBoostEffectEmitsForItsDurationThenStops()
        {
            WeaponBoostEffect effect = null;
            ParticleSystem particles = null;
            Engine.Build(() =>
            {
                var go = new GameObject("WeaponBoost");
                go.AddComponent<AudioSource>();
                particles = go.AddComponent<ParticleSystem>();
                effect = go.AddComponent<WeaponBoostEffect>();
            });
            // rateOverTime is a struct copy, so the 50 per second value only takes effect once it
            // is written back through the emission module.
            var rate = particles.emission.rateOverTime;
            rate.constant = 50f;
            var emission = particles.emission;
            emission.rateOverTime = rate;
            Step(1);
            effect.Activate(2f);
            StepSeconds(0.5f);
            Assert.True(particles.isPlaying);
            // Half a second into the 2 s effect the rate sits between 15 and 25, not the 50 set
            // above, so Activate drives the rate itself.
            Assert.InRange(particles.emission.rateOverTime.constant, 15f, 25f);
            // At 2.5 s the 2 s duration has passed; the component has disabled itself and the
            // particles have stopped.
            StepSeconds(2f);
            Assert.False(effect.enabled);
            Assert.False(particles.isPlaying);
        }

        [Fact]
        public void PowerSlotsShowTheSteleRunesTheGameHolds()
        {
            PlayerFixture.Spawn(Vector3.zero);
            // Only stun and vorpal get values; critical and knockdown are left unset and their
            // slots are expected inactive.
            GameController.instance.GetGlobalVariable("STELE_STUN").IntValue = 1;
            GameController.instance.GetGlobalVariable("STELE_VORPAL").IntValue = 2;
            PowerSlots slots = null;
            Engine.Build(() =>
            {
                slots = new GameObject("PowerSlots").AddComponent<PowerSlots>();
                foreach (string n in new[] { "critical", "stun", "knockdown", "bleeding", "vorpal" })
                    PlayerFixture.Set(slots, n, new GameObject(n));
            });
            Step(1);
            Assert.False(slots.critical.activeSelf);
            Assert.True(slots.stun.activeSelf);
            Assert.False(slots.knockdown.activeSelf);
            Assert.True(slots.vorpal.activeSelf);
        }
    }

    public class PlayerLanternTests : PlayerTestBase
    {
        static (Teseo player, Lantern lantern) Lamp(float oil = 100f)
        {
            var player = PlayerFixture.Spawn(Vector3.zero);
            var lantern = PlayerFixture.Lantern(Vector3.zero);
            Step(1);
            // Assigned after the first step, so the value given here is the oil the tests start
            // from.
            lantern.oil = oil;
            PlayerFixture.Equip(player, null, lantern: lantern);
            return (player, lantern);
        }

        // The Torch press and the take-torch animation event the lantern clip sends.
        static void Torch(Teseo player)
        {
            InputDevice.Press("Torch");
            Step(2);
            player.SendMessage("OnTakeTorch");
        }

        [Fact]
        public void TheTorchInputLightsTheLanternInHandAndItBurnsOilUntilPutAway()
        {
            var (player, lantern) = Lamp();
            Torch(player);
            Assert.True(player.meleeManager.useLantern);
            Assert.True(player.animator.GetBool("LanternOn"));
            Assert.True(lantern.isOn);
            Assert.Equal("Weapons", lantern.transform.parent.name);

            StepSeconds(10f);
            // About one unit of oil burns per second while lit: 100 minus 10 s gives 90, with half
            // a unit of slack.
            Assert.InRange(lantern.oil, 89.5f, 90.5f);

            Torch(player);
            Assert.False(player.meleeManager.useLantern);
            Assert.False(lantern.isOn);
            // Stowing moves the lantern from the Weapons parent back to Spine and stops the burn,
            // so oil stays level over the next two seconds.
            Assert.Equal("Spine", lantern.transform.parent.name);
            float oil = lantern.oil;
            StepSeconds(2f);
            Assert.Equal(oil, lantern.oil);
        }

        [Fact]
        public void AnEmptyLanternGoesOutAndCannotBeLit()
        {
            var (player, lantern) = Lamp(oil: 1f);
            Torch(player);
            StepSeconds(1.5f);
            // At about one unit per second, 1 oil is gone within 1.5 s; once at 0, TurnOn leaves
            // the lantern off.
            Assert.Equal(0f, lantern.oil);
            Assert.False(lantern.isOn);
            lantern.TurnOn();
            Assert.False(lantern.isOn);
        }

        [Fact]
        public void AnOilPuddleRefillsTheLanternWhileThePlayerInteractsUntilFull()
        {
            var (player, lantern) = Lamp(oil: 40f);
            Interactable puddle = null;
            Engine.Build(() =>
            {
                puddle = InteractFixture.Trigger<Interactable>(new Vector3(0f, 1f, 0.5f), new Vector3(2f, 2f, 2f));
                puddle.gameObject.tag = "OilPuddle";
                puddle.interactObject = puddle.gameObject.AddComponent<OilPuddle>();
            });
            Step(2);
            // The puddle trigger half a metre ahead becomes the nearest interactable, so Interact
            // reaches it.
            Assert.Same(puddle, player.nearestInteractable);

            InputDevice.Press("Interact");
            Step(2);
            Assert.True(player.animator.GetCurrentAnimatorStateInfo(0).IsName("StartRechargeLantern"));
            StepSeconds(3f);
            // From 40, about 30 units arrive within the first 3 s; by 7 s the level is held at
            // 100, the interaction has ended and the puddle is no longer offered.
            Assert.InRange(lantern.oil, 65f, 75f);
            StepSeconds(4f);
            Assert.Equal(100f, lantern.oil);
            Assert.False(puddle.inInteraction);
            Assert.Null(player.nearestInteractable);
        }

        [Theory]
        [InlineData(true, 10f, true)]
        [InlineData(true, 0f, false)]
        [InlineData(false, 10f, false)]
        public void TheLampConditionNeedsTheLanternOutWithOilAboveTheMinimum(bool inHand, float oil, bool passes)
        {
            var (player, lantern) = Lamp(oil);
            if (inHand) Torch(player);
            var condition = ScriptableObject.CreateInstance<HasLampCondition>();
            // With minOil 0, a lit lantern holding 10 oil passes. One with 0 oil fails even in
            // hand, where an empty lantern cannot light, and a stowed lantern fails even with 10.
            condition.minOil = 0f;
            Assert.Equal(passes, condition.CheckCondition(null));
        }
    }
}

/*
 * Combat tests of the player: its melee attacks on an enemy, blocking with a shield, and the
 * damage, special effects and death it takes from an enemy's sword. Each class builds its scene
 * with PlayerFixture and EnemyFixture, steps once so the objects start, then equips weapons. Hits
 * on the player are made directly through the enemy's meleeManager, calling EnableDamage and then
 * MeleeHit. The assertions follow health, stamina and animator parameters through each exchange.
 */
using Game.Tests.Fixtures;
using StandIn;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class PlayerMeleeTests : PlayerTestBase
    {
        // The player with a sword in the right hand and an enemy 1.5 m in front, both started.
        static (Teseo player, vCollectableMelee sword, Enemy enemy) Duel(System.Action<vMeleeWeapon> weapon = null)
        {
            var player = PlayerFixture.Spawn(Vector3.zero);
            var sword = PlayerFixture.Weapon("Sword", vMeleeWeapon.WeaponClass.Sword, Vector3.zero);
            // The optional callback edits the sword's weapon settings before anything has started.
            weapon?.Invoke(sword.meleeWeapon);
            var enemy = EnemyFixture.Build(new Vector3(0f, 0f, 1.5f));
            // Equip runs only after one step, once the player, sword and enemy have started.
            Step(1);
            PlayerFixture.Equip(player, sword);
            return (player, sword, enemy);
        }

        // The controller's move to the attack state that the Attack trigger asks for.
        static void EnterAttackState(Teseo player, string state)
        {
            // Resetting the trigger before Play stands for the controller consuming it on its
            // transition.
            player.animator.ResetTrigger("Attack");
            player.animator.Play(state);
        }

        [Fact]
        public void AnAttackOpensTheDamageWindowAndTheBladeHurtsTheEnemyInFrontOnce()
        {
            var (player, sword, enemy) = Duel();
            // A light attack sets the Attack trigger with ATK_TYPE 0. Entering the state costs 30
            // stamina, from 100 to 70.
            InputDevice.Press("Attack");
            Step(2);
            Assert.True(player.animator.GetBool("Attack"));
            Assert.Equal(0, player.animator.GetInteger("ATK_TYPE"));

            EnterAttackState(player, "Attack");
            Step(2);
            Assert.True(player.inAttack);
            Assert.Equal(70f, player.currentStamina);
            Assert.False(sword.meleeWeapon.trace.enabled);
            // Twenty more frames open the trace and the blade hits the enemy once, leaving it at
            // 96. The next twenty frames close the window and end the attack with no second hit.
            Step(20);
            Assert.True(sword.meleeWeapon.trace.enabled);
            Assert.Equal(96, enemy.currentHealth);

            Step(20);
            Assert.False(sword.meleeWeapon.trace.enabled);
            Assert.False(player.inAttack);
            Assert.Equal(96, enemy.currentHealth);
        }

        [Theory]
        [InlineData("Attack", 50f, true)]
        [InlineData("HeavyAttack", 89f, false)]
        [InlineData("HeavyAttack", 90f, true)]
        public void AnAttackStartsOnlyWithItsStaminaCost(string button, float stamina, bool starts)
        {
            var (player, _, _) = Duel();
            // A light attack starts with 50 stamina, but a heavy one needs at least 90, since 89
            // is refused. The long recovery delay keeps stamina from refilling during the two
            // steps.
            player.currentStamina = stamina;
            player.staminaRecoveryDelay = 10f;
            InputDevice.Press(button);
            Step(2);
            Assert.Equal(starts, player.animator.GetBool("Attack"));
        }

        [Fact]
        public void AHeavyAttackPressedDuringASwingRunsWhenTheInputWindowCloses()
        {
            var (player, _, _) = Duel();
            InputDevice.Press("Attack");
            Step(2);
            EnterAttackState(player, "Attack");
            Step(10);
            // Stamina is refilled so the heavy attack is affordable. Pressed ten frames into the
            // swing, it is held rather than triggered until the input window closes within the
            // next 40 frames, and then it fires with ATK_TYPE 1.
            player.currentStamina = 100f;
            InputDevice.Press("HeavyAttack");
            Step(2);
            Assert.False(player.animator.GetBool("Attack"));

            Step(40);
            Assert.True(player.animator.GetBool("Attack"));
            Assert.Equal(1, player.animator.GetInteger("ATK_TYPE"));
        }

        [Theory]
        [InlineData("critical")]
        [InlineData("stun")]
        [InlineData("knockdown")]
        public void TheHitCarriesTheWeaponsSpecialAbilities(string ability)
        {
            // A chance of 100 makes each ability apply. A critical leaves the enemy at 84 instead
            // of 92. Stun and knockdown both leave it stunned, and only knockdown sets Knockdown
            // to -1.
            var (player, _, enemy) = Duel(w =>
            {
                if (ability == "critical") w.specialAbilities.criticalHit = 100;
                if (ability == "stun") w.specialAbilities.stun = 100;
                if (ability == "knockdown") w.specialAbilities.knockdown = 100;
            });
            InputDevice.Press("HeavyAttack");
            Step(2);
            EnterAttackState(player, "HeavyAttack");
            Step(40);
            Assert.Equal(ability == "critical" ? 84 : 92, enemy.currentHealth);
            Assert.Equal(ability != "critical", enemy.stunned);
            Assert.Equal(ability == "knockdown" ? -1 : 0, enemy.animator.GetInteger("Knockdown"));
        }

        [Fact]
        public void TheCompanionsAuraAddsTheSteleBonusToTheWeaponsChance()
        {
            var (player, _, enemy) = Duel(w => w.specialAbilities.stun = 80);
            // STELE_STUN set to 1 gives a stun bonus of 20 after two steps. Added to the weapon's
            // 80, that reaches 100, so the light hit stuns.
            GameController.instance.GetGlobalVariable("STELE_STUN").IntValue = 1;
            Step(2);
            Assert.Equal(20, player.meleeManager.hitProperties.abilitiesBonus.stun);

            InputDevice.Press("Attack");
            Step(2);
            EnterAttackState(player, "Attack");
            Step(40);
            Assert.True(enemy.stunned);
        }
    }

    public class PlayerBlockTests : PlayerTestBase
    {
        // An enemy at position swinging its sword at the player, as its blade's trace would report the hit.
        static void EnemyHits(Enemy enemy, Teseo player)
        {
            enemy.meleeManager.EnableDamage(new AttackParams { attackName = "slash" });
            enemy.meleeManager.MeleeHit(player.capsuleCollider);
        }

        static (Teseo player, Enemy enemy) Guard(Vector3 enemyPosition)
        {
            var player = PlayerFixture.Spawn(Vector3.zero);
            var shield = PlayerFixture.Weapon("Shield", vMeleeWeapon.WeaponClass.Shield, Vector3.zero, type: vMeleeWeapon.MeleeType.Defense);
            var sword = PlayerFixture.Weapon("Sword", vMeleeWeapon.WeaponClass.Sword, Vector3.zero);
            var enemy = EnemyFixture.Build(enemyPosition);
            Step(1);
            PlayerFixture.Equip(player, sword, shield);
            // Defense is held for two steps so the guard is up before the enemy strikes.
            InputDevice.Hold("Defense");
            Step(2);
            return (player, enemy);
        }

        [Fact]
        public void BlockingInFrontCostsStaminaAndRecoilsTheAttacker()
        {
            // A block in front keeps full health at 20 and costs 5 stamina. Both sides get
            // HitRecoil, and the attacker gets Recoil_ID 1.
            var (player, enemy) = Guard(new Vector3(0f, 0f, 1.5f));
            Assert.True(player.blocking);
            EnemyHits(enemy, player);
            Assert.Equal(20, player.currentHealth);
            Assert.Equal(95f, player.currentStamina);
            Assert.Equal(1, enemy.animator.GetInteger("Recoil_ID"));
            Assert.True(enemy.animator.GetBool("HitRecoil"));
            Assert.True(player.animator.GetBool("HitRecoil"));
        }

        [Fact]
        public void AHitFromBehindTheDefenceRangeIsNotBlocked()
        {
            // From behind, the same hit does 10 damage, taking health from 20 to 10, and costs no
            // stamina.
            var (player, enemy) = Guard(new Vector3(0f, 0f, -1.5f));
            EnemyHits(enemy, player);
            Assert.Equal(10, player.currentHealth);
            Assert.Equal(100f, player.currentStamina);
            Assert.False(enemy.animator.GetBool("HitRecoil"));
        }

        [Fact]
        public void ABlockWithoutEnoughStaminaBreaksTheDefenceAndLetsPartOfTheDamageThrough()
        {
            var (player, enemy) = Guard(new Vector3(0f, 0f, 1.5f));
            // With only 3 stamina the block drains it to 0 and lets 4 of the 10 damage through,
            // taking health from 20 to 16. The broken guard sets Recoil_ID 4.
            player.currentStamina = 3f;
            EnemyHits(enemy, player);
            Assert.Equal(0f, player.currentStamina);
            Assert.Equal(16, player.currentHealth);
            Assert.Equal(4, player.animator.GetInteger("Recoil_ID"));
        }
    }
}

namespace Game.Tests
{
    public class PlayerDamageTests : PlayerTestBase
    {
        static (Teseo player, Enemy enemy) Fight(System.Action<SpecialAbilities> abilities = null)
        {
            var player = PlayerFixture.Spawn(Vector3.zero);
            var enemy = EnemyFixture.Build(new Vector3(0f, 0f, 1.5f));
            Step(1);
            // The enemy keeps its own right-hand weapon. The callback edits that weapon's
            // specialAbilities after the start step.
            abilities?.Invoke(enemy.meleeManager.RightHandWeapon.meleeWeapon.specialAbilities);
            return (player, enemy);
        }

        // The enemy's swing (all its specials active), as the trace reports the hit: count times against the player.
        static void Swing(Enemy enemy, Teseo player, int hits = 1)
        {
            // Each call starts a new attack with EnableDamage, so the repeated MeleeHit calls in
            // one call belong to a single attack.
            enemy.meleeManager.EnableDamage(new AttackParams { attackName = "slash", activateCritical = true, activateKnockdown = true, activateStun = true, activateDisam = true });
            for (int i = 0; i < hits; i++) enemy.meleeManager.MeleeHit(player.capsuleCollider);
        }

        [Fact]
        public void AnEnemyHitHurtsThePlayerOncePerAttackAndPlaysTheHitReaction()
        {
            var (player, enemy) = Fight();
            // Three hits from one attack take 10 only once, from 20 to 10, and set Recoil_ID 2. A
            // new swing does another 10 and leaves 0.
            Swing(enemy, player, hits: 3);
            Assert.Equal(10, player.currentHealth);
            Assert.True(player.animator.GetBool("HitReaction"));
            Assert.Equal(2, player.animator.GetInteger("Recoil_ID"));

            Swing(enemy, player);
            Assert.Equal(0, player.currentHealth);
        }

        [Fact]
        public void ARollDodgesTheHitAndTheSameSwingCanLandAfterIt()
        {
            var (player, enemy) = Fight();
            // The player walks forward for five frames, then rolls. Three frames into the roll the
            // hit does nothing. After 1.5 s the roll is over, and a hit from that same attack
            // deals 10.
            InputDevice.SetAxis("Vertical", 1f);
            Step(5);
            InputDevice.Press("Roll");
            Step(3);
            Swing(enemy, player);
            Assert.Equal(20, player.currentHealth);

            StepSeconds(1.5f);
            Assert.False(player.rolling);
            enemy.meleeManager.MeleeHit(player.capsuleCollider);
            Assert.Equal(10, player.currentHealth);
        }

        [Fact]
        public void ACriticalHitMultipliesTheDamage()
        {
            // 10 damage times 1.5 is 15, leaving 5 of 20.
            var (player, enemy) = Fight(a => { a.criticalHit = 100; a.criticalHitDamageMultiplier = 1.5f; });
            Swing(enemy, player);
            Assert.Equal(5, player.currentHealth);
        }

        [Fact]
        public void BleedingTakesOneHealthPointEachRateUntilItsDurationEnds()
        {
            // Bleeding takes 1 health every 0.6 s for 2 s. At 1.1 s one tick has passed, so 10
            // becomes 9. Three ticks fit in 2 s, leaving 7 once it ends.
            var (player, enemy) = Fight(a => { a.bleeding = 100; a.bleedingDuration = 2f; a.bleedingHpRate = 0.6f; });
            Swing(enemy, player);
            Assert.True(player.isBleeding);
            StepSeconds(1.1f);
            Assert.Equal(9, player.currentHealth);
            StepSeconds(2f);
            Assert.False(player.isBleeding);
            Assert.Equal(7, player.currentHealth);
        }

        [Theory]
        [InlineData("knockdown", -1, true, false)]
        [InlineData("stun", 0, true, false)]
        [InlineData("disarm", 0, false, true)]
        public void TheHitsSpecialsPickOneReaction(string ability, int knockdown, bool stunned, bool disarm)
        {
            var (player, enemy) = Fight(a =>
            {
                if (ability == "knockdown") a.knockdown = 100;
                if (ability == "stun") a.stun = 100;
                if (ability == "disarm") a.disarm = 100;
            });
            // All specials are activated in the swing, so the weapon's chances decide the
            // reaction. Knockdown sets Knockdown to -1 and stuns, stun only stuns, and disarm sets
            // Disarm without stunning.
            Swing(enemy, player);
            Assert.Equal(knockdown, player.animator.GetInteger("Knockdown"));
            Assert.Equal(stunned, player.stunned);
            Assert.Equal(stunned, player.animator.GetBool("Stunned"));
            Assert.Equal(disarm, player.animator.GetBool("Disarm"));
        }

        [Fact]
        public void TheDisarmEventDropsTheWeaponsWithAPush()
        {
            var (player, enemy) = Fight(a => a.disarm = 100);
            var sword = PlayerFixture.Weapon("Sword", vMeleeWeapon.WeaponClass.Sword, Vector3.zero);
            Step(1);
            PlayerFixture.Equip(player, sword);
            // disarmForceUp 3 becomes the dropped sword's upward velocity.
            PlayerFixture.Set(player, "disarmForceUp", 3f);
            Swing(enemy, player);

            // SendMessage stands in for the Disarm animation event. That event unparents the
            // weapons, pushes them and clears the Disarm flag.
            player.SendMessage("Disarm");
            Step(2);
            Assert.False(player.meleeManager.hasWeapons);
            Assert.Null(sword.transform.parent);
            Assert.Equal(3f, sword.GetComponent<Rigidbody>().velocity.y, 3);
            Assert.False(player.animator.GetBool("Disarm"));
        }

        [Theory]
        [InlineData(0f, 0f, -1f, -1)]
        [InlineData(0f, 0f, 1f, 1)]
        public void AKnockdownForceFallsTheWayItPushes(float x, float y, float z, int direction)
        {
            var (player, _) = Fight();
            // A push along -z gives direction -1 and one along +z gives 1, and both stun. A second
            // force after the parameter is reset to 0 leaves it at 0.
            player.KnockdownForce(new Vector3(x, y, z));
            Assert.Equal(direction, player.animator.GetInteger("Knockdown"));
            Assert.True(player.stunned);

            player.animator.SetInteger("Knockdown", 0);
            player.KnockdownForce(new Vector3(x, y, z));
            Assert.Equal(0, player.animator.GetInteger("Knockdown"));
        }

        [Fact]
        public void DeathDropsTheWeaponsCountsTheDeathAndNotifiesWhenTheDeathAnimationEnds()
        {
            var (player, enemy) = Fight();
            var sword = PlayerFixture.Weapon("Sword", vMeleeWeapon.WeaponClass.Sword, Vector3.zero);
            Step(1);
            PlayerFixture.Equip(player, sword);
            // The counters are checked against their values before the fight.
            int deaths = GameStats.Get(GameStats.DEADS), byEnemy = GameStats.Get(GameStats.KILLEDBY_ENEMY);
            int notified = 0;
            // An EventDispatcher is built so the PlayerDeath listener can be added.
            Engine.Build(() => new GameObject("EventDispatcher").AddComponent<EventDispatcher>());
            EventDispatcher.AddListener(GameEvent.PlayerDeath, () => notified++);

            // Two swings of 10 each take 20 health to 0. The player dies, drops the weapons, sets
            // Dead to 1 and counts one death by an enemy.
            Swing(enemy, player);
            Swing(enemy, player);
            Step(2);
            Assert.True(player.isDead);
            Assert.False(player.meleeManager.hasWeapons);
            Assert.Equal(1, player.animator.GetInteger("Dead"));
            Assert.Equal(deaths + 1, GameStats.Get(GameStats.DEADS));
            Assert.Equal(byEnemy + 1, GameStats.Get(GameStats.KILLEDBY_ENEMY));

            // The death notice comes between 1 and 2.5 seconds into the Dead state, and only once.
            player.animator.Play("Dead");
            StepSeconds(1f);
            Assert.Equal(0, notified);
            StepSeconds(1.5f);
            Assert.Equal(1, notified);
            StepSeconds(1f);
            Assert.Equal(1, notified);
        }

        [Theory]
        [InlineData(true, false, GameStats.KILLEDBY_TRAP)]
        [InlineData(false, true, GameStats.KILLEDBY_SPELL)]
        public void ADeathByTrapOrSpellIsCountedAsSuch(bool trap, bool spell, int counter)
        {
            var (player, _) = Fight();
            int before = GameStats.Get(counter);
            // 30 damage with ignoreDefense kills a player at 20. The fromTrap or fromSpell flag
            // decides which counter is raised.
            player.SendMessage("TakeDamage", new Damage { value = 30, fromTrap = trap, fromSpell = spell, ignoreDefense = true, attackID = 999 });
            Assert.Equal(0, player.currentHealth);
            Assert.Equal(before + 1, GameStats.Get(counter));
        }
    }
}

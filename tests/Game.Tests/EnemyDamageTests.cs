/*
 * Exercises Enemy.TakeDamage with blows that the player's melee manager fills, then checks health,
 * stamina, the recoil and knockdown animator parameters and the kill counter. Each test opens with
 * Duel, which puts an enemy 1.5 m ahead that does not chase. It then hits the enemy through Hit,
 * which lets a test change the attack parameters and the sword's special abilities before the
 * damage is filled. The kill test goes on through death, dissolve and respawn, and each stage
 * needs the wait the test gives it.
 */
using System;
using AI;
using Game.Tests.Fixtures;
using UnityEngine;
using Xunit;
using static Game.Tests.Fixtures.EnemyFixture;

namespace Game.Tests
{
    public class EnemyDamageTests : EnemyTestBase
    {
        // The player's blow as his melee manager fills it for a sword of the given damage.
        static Damage Hit(Teseo player, int attackID, int damage = 10, Action<AttackParams> attack = null, Action<SpecialAbilities> abilities = null)
        {
            var sword = PlayerFixture.Weapon("PlayerSword", vMeleeWeapon.WeaponClass.Sword, new Vector3(0f, -10f, 0f), damage);
            abilities?.Invoke(sword.meleeWeapon.specialAbilities);
            var attackParams = new AttackParams();
            attack?.Invoke(attackParams);
            var hit = new Damage();
            player.meleeManager.FillDamageInfo(attackID, sword.meleeWeapon, attackParams, hit);
            hit.hitPosition = player.transform.position + Vector3.up;
            return hit;
        }

        /// <summary>
        /// chaseSpeed is zeroed before configure runs, so a test can still override it there. The
        /// five frames after StartDirector let the pattern's first node take effect, which the
        /// block test relies on when it asserts blocking straight away.
        /// </summary>
        static (Teseo player, Enemy enemy) Duel(AIPattern pattern = null, Action<Enemy> configure = null)
        {
            var player = Player();
            var enemy = Build(new Vector3(0f, 0f, 1.5f), pattern, e =>
            {
                e.chaseSpeed = 0f;
                configure?.Invoke(e);
            });
            StartDirector();
            Step(5);
            return (player, enemy);
        }

        [Fact]
        public void AKillIsCountedItsLifeFliesToTheMedallionTheWeaponDropsTheBodyDissolvesAndRespawnRestoresIt()
        {
            // With hpLife 5 and the black medallion owned, the kill is expected to put exactly 5
            // into MEDALLION_ENERGY.
            var (player, enemy) = Duel(configure: e => e.hpLife = 5f);
            GameController.instance.Progression.BlackMedallion = true;
            var sword = enemy.meleeManager.RightHandWeapon;
            var body = enemy.GetComponentInChildren<SkinnedMeshRenderer>();
            int kills = GameStats.Get(GameStats.KILLS);

            // 200 damage is well past the 100 health a respawn restores, so one hit kills.
            enemy.TakeDamage(Hit(player, 1, damage: 200));
            Step(3);
            Assert.True(enemy.isDead);
            Assert.Equal(kills + 1, GameStats.Get(GameStats.KILLS));
            Assert.True(enemy.animator.GetBool("Dead"));

            // Playing Dead directly drives the rest of the death. After 1.2 s the sword is off the
            // hand and unparented and the body dissolves; 1.5 s later the object is inactive.
            enemy.animator.Play("Dead");
            StepSeconds(1.2f);
            Assert.Null(enemy.meleeManager.RightHandWeapon);
            Assert.Null(sword.transform.parent);
            Assert.True(body.sharedMaterial.IsKeywordEnabled("DISSOLVE_ON"));
            Assert.Equal(5, GameController.instance.GetGlobalVariable("MEDALLION_ENERGY").IntValue);

            StepSeconds(1.5f);
            Assert.False(enemy.gameObject.activeSelf);

            // The enemy's own respawn and the director's respawn are both called, then two frames
            // pass. The same sword should be back in hand under its "Weapons" parent, and the
            // dissolve keyword cleared.
            enemy.OnRespawn();
            AIDirector.OnRespawn();
            Step(2);
            Assert.True(enemy.gameObject.activeSelf);
            Assert.False(enemy.isDead);
            Assert.Equal(100, enemy.currentHealth);
            Assert.Same(sword, enemy.meleeManager.RightHandWeapon);
            Assert.Equal("Weapons", sword.transform.parent.name);
            Assert.False(body.sharedMaterial.IsKeywordEnabled("DISSOLVE_ON"));
            NoExceptions();
        }

        [Theory]
        [InlineData(false, false, true)]
        [InlineData(true, false, false)]
        [InlineData(false, true, false)]
        public void OnlyKillsByWeaponsAreCounted(bool fromTrap, bool fromSpell, bool counted)
        {
            var (player, enemy) = Duel();
            int kills = GameStats.Get(GameStats.KILLS);
            var hit = Hit(player, 1, damage: 200);
            hit.fromTrap = fromTrap;
            hit.fromSpell = fromSpell;
            // ignoreDefense keeps a block out of the way, so only the trap and spell flags decide.
            // A kill flagged as either one leaves the counter unchanged.
            hit.ignoreDefense = true;

            enemy.TakeDamage(hit);

            Assert.Equal(kills + (counted ? 1 : 0), GameStats.Get(GameStats.KILLS));
        }

        [Theory]
        [InlineData(100f, 100, 90f, BlockValue, RecoilValue)]
        [InlineData(6f, 92, 0f, 4, 0)]
        public void ABlockCostsStaminaAndRecoilsTheAttackerUntilTheStaminaRunsOutAndTheOverdraftGetsThrough(float stamina, int health, float staminaLeft, int enemyRecoil, int playerRecoil)
        {
            // The long Defense node keeps the enemy blocking for the whole test.
            var (player, enemy) = Duel(Pattern(Node<Defense>(n => n.duration = 100f)));
            Assert.True(enemy.blocking);
            // The rows trace a blocked 20-damage hit. From 100 stamina it leaves 90, costs no
            // health and sets both recoils. From 6 stamina it empties the stamina, lets 8 damage
            // reach health and gives the player no recoil.
            enemy.currentStamina = stamina;

            enemy.TakeDamage(Hit(player, 1, damage: 20));

            Assert.Equal(health, enemy.currentHealth);
            Assert.Equal(staminaLeft, enemy.currentStamina);
            Assert.Equal(enemyRecoil, enemy.animator.GetInteger("Recoil_ID"));
            Assert.Equal(playerRecoil, player.animator.GetInteger("Recoil_ID"));
        }

        [Theory]
        [InlineData("rolling", 100, 0)]
        [InlineData("rollChance", 100, 0)]
        [InlineData("immune", 100, 1)]
        [InlineData("sameAttack", 90, 0)]
        public void DodgesImmunityAndARepeatedAttackLetNoDamageThrough(string guard, int health, int playerRecoil)
        {
            // A long Pause keeps the enemy idle. rollProb 1 is the only guard that makes it roll,
            // so only that row ends in the Roll state.
            var (player, enemy) = Duel(Pattern(Node<Pause>(n =>
            {
                n.duration = 100f;
                n.rollProb = guard == "rollChance" ? 1f : 0f;
            })));
            if (guard == "rolling") enemy.rolling = true;
            if (guard == "immune") enemy.SetImmunity();
            // The first hit with attack ID 1 lands and takes health to 90; the repeat of the same
            // ID then does nothing.
            if (guard == "sameAttack") enemy.TakeDamage(Hit(player, 1));

            enemy.TakeDamage(Hit(player, 1));
            Step(2);

            Assert.Equal(health, enemy.currentHealth);
            // Only the immunity row recoils the player, with ID 1; the dodges recoil nobody.
            Assert.Equal(playerRecoil, player.animator.GetInteger("Recoil_ID"));
            Assert.Equal(guard == "rollChance", enemy.animator.GetCurrentAnimatorStateInfo(0).IsName("Roll"));
        }

        [Theory]
        [InlineData(0, 76)]
        [InlineData(100, 80)]
        public void ACriticalHitMultipliesTheDamageAndBleedingDrainsHealthUnlessImmune(int immuneToBleeding, int healthAfter)
        {
            var (player, enemy) = Duel(configure: e => e.immuneToBleeding = immuneToBleeding);
            // Seeding the generator twice makes D100 give the same value when the hit is built and
            // when TakeDamage rolls. A critical chance equal to that value is therefore sure to
            // hit.
            UnityEngine.Random.InitState(5);
            int roll = RandomUtils.D100(); // the critical roll to come: a chance equal to it hits
            var hit = Hit(player, 1, attack: a => a.activateCritical = true, abilities: s =>
            {
                s.criticalHit = roll;
                s.criticalHitDamageMultiplier = 2f;
                s.bleeding = 100;
                s.bleedingDuration = 1f;
                s.bleedingHpRate = 0.2f;
            });
            UnityEngine.Random.InitState(5);
            enemy.TakeDamage(hit);
            // 10 damage doubled by the critical takes 20, leaving 80. Over the 1 s bleed a further
            // 4 goes, unless immuneToBleeding is 100.
            Assert.Equal(80, enemy.currentHealth);

            StepSeconds(1.5f);
            Assert.Equal(healthAfter, enemy.currentHealth);
        }

        [Theory]
        [InlineData("parry", ParryValue, 0, false)]
        [InlineData("knockdown", HitReactionValue, -1, true)]
        [InlineData("stun", HitReactionValue, 0, true)]
        [InlineData("plain", HitReactionValue, 0, false)]
        public void AHitParriesAnOpeningAttackOrKnocksDownStunsOrStaggersTheEnemy(string kind, int recoil, int knockdown, bool stunned)
        {
            var (player, enemy) = Duel();
            // The parry row starts an attack first, so the hit meets an opening attack; the other
            // rows hit an idle enemy.
            if (kind == "parry") enemy.MeleeAttack(1);
            var hit = Hit(player, 1, attack: a =>
            {
                a.activateBlock = kind == "parry";
                a.activateKnockdown = kind == "knockdown";
                a.activateStun = kind == "stun";
            }, abilities: s =>
            {
                s.blockAttack = 1;
                s.knockdown = 100;
                s.stun = 100;
            });
            // ignoreDefense keeps a block from absorbing the hit, and every row, the parry
            // included, still expects 10 damage.
            hit.ignoreDefense = true;

            enemy.TakeDamage(hit);

            Assert.Equal(recoil, enemy.animator.GetInteger("Recoil_ID"));
            Assert.Equal(knockdown, enemy.animator.GetInteger("Knockdown"));
            Assert.Equal(stunned, enemy.stunned);
            // HitReaction without ResetState marks a plain stagger, which is expected only when no
            // other reaction fired.
            Assert.Equal(kind == "plain", enemy.animator.GetBool("HitReaction") && !enemy.animator.GetBool("ResetState"));
            Assert.Equal(90, enemy.currentHealth);
        }
    }
}

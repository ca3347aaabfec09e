/*
 * Drives the player's animator the way its transitions would, by playing a state by name or
 * setting its parameters, and checks what each state behaviour does to the player's flags, speed
 * and animator parameters on entry, while it runs and on exit. Two tests install their own
 * controller from PlayerFixture.Controller with an added state definition, so the behaviour under
 * test is the one attached to that state. Timing is checked by advancing the engine with Step and
 * StepSeconds and asserting on both sides of an expected boundary.
 */
using System.Collections.Generic;
using StandIn;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The state machine behaviours on the player's controller, entered as its transitions would enter them.</summary>
    public class PlayerStateBehaviourTests : PlayerTestBase
    {
        [Fact]
        public void TheStunnedStateHoldsThePlayerForTheClipPlusStunTime()
        {
            var player = PlayerFixture.Spawn(Vector3.zero);
            // Damage with activateStun sets stunned at once; the Stunned state is then played by
            // hand, as a transition would enter it.
            player.SendMessage("TakeDamage", new Damage { value = 1, ignoreDefense = true, attackID = 900, activateStun = true, attackAbilities = new SpecialAbilities { stun = 100 } });
            Assert.True(player.stunned);
            player.animator.Play("Stunned");
            // These checks bound the end of the hold: the player is still stunned 1.8 s after
            // entering the state and released by 2.2 s, and forward input during the hold leaves
            // speed at zero.
            StepSeconds(1.8f);
            Assert.True(player.stunned);
            Assert.True(player.animator.GetBool("Stunned"));
            InputDevice.SetAxis("Vertical", 1f);
            Step(2);
            Assert.Equal(0f, player.speed);

            StepSeconds(0.4f);
            Assert.False(player.stunned);
            Assert.False(player.animator.GetBool("Stunned"));
            // Once the player is released, the Vertical input of 1 that is still held brings speed
            // back to 1 within two steps.
            Step(2);
            Assert.Equal(1f, player.speed, 2);
        }

        [Fact]
        public void StandingUpClearsStunKnockdownAndAnUnfinishedAttack()
        {
            var player = PlayerFixture.Spawn(Vector3.zero);
            // A knockdown, a Down value and an open attack input window are set up first, so
            // entering StandUp has each of them to clear.
            player.KnockdownForce(Vector3.back);
            player.animator.SetInteger("Down", 1);
            player.StartAttack();
            Assert.True(player.animator.GetBool("InputWindow"));

            player.animator.Play("StandUp");
            Step(2);
            Assert.False(player.stunned);
            Assert.False(player.animator.GetBool("Stunned"));
            Assert.Equal(0, player.animator.GetInteger("Knockdown"));
            Assert.Equal(0, player.animator.GetInteger("Down"));
            Assert.False(player.inAttack);
            Assert.False(player.animator.GetBool("InputWindow"));
        }

        [Fact]
        public void WhileTheSheathClipPlaysAttacksAreRefusedAndLeavingItWithWeaponsInHandEndsIt()
        {
            var player = PlayerFixture.Spawn(Vector3.zero);
            var sword = PlayerFixture.Weapon("Sword", vMeleeWeapon.WeaponClass.Sword, Vector3.zero);
            Step(1);
            PlayerFixture.Equip(player, sword);
            // The sheath clip is played on layer 1 without sending the SteathWeapon message, so
            // the sword never leaves the right hand; the flag must still clear once the clip is
            // left.
            player.animator.Play("Sheath", 1);
            Step(2);
            Assert.True(player.sheatingWeapons);
            InputDevice.Press("Attack");
            Step(2);
            Assert.False(player.animator.GetBool("Attack"));

            StepSeconds(1f);
            Assert.False(player.sheatingWeapons);
            Assert.Same(sword, player.meleeManager.RightHandWeapon);
        }

        [Fact]
        public void EnteringTheAttackMachinePicksARandomAttackWithinTheCount()
        {
            var player = PlayerFixture.Spawn(Vector3.zero);
            var random = ScriptableObject.CreateInstance<vRandomAttackBehaviour>();
            // With attackCount 3 the picked index must fall in 0 to 2. Each of the 20 loops
            // re-enters Combo and lets its 0.2 s state run out to Locomotion before reading
            // RandomAttack, and more than one distinct value must turn up.
            random.attackCount = 3;
            var controller = PlayerFixture.Controller();
            controller.states.Add(new AnimatorStateDefinition { name = "Combo", stateMachine = "Attacks", length = 0.2f, next = "Locomotion", behaviours = { random } });
            player.animator.runtimeAnimatorController = controller;
            var picked = new HashSet<int>();
            for (int i = 0; i < 20; i++)
            {
                player.animator.Play("Combo");
                Step(20);
                picked.Add(player.animator.GetInteger("RandomAttack"));
            }
            Assert.Subset(new HashSet<int> { 0, 1, 2 }, picked);
            Assert.True(picked.Count > 1);
        }

        [Fact]
        public void TheFakeShotStatePlaysItsTimelineWheneverIdleOnceTheLevelVariableIsSet()
        {
            var player = PlayerFixture.Spawn(Vector3.zero);
            // The variable starts false, so the first ten steps in AimIdle show that the behaviour
            // waits for it.
            GameController.instance.GetLevelVariables().Set("ArcherReady", false);
            var gate = new GameObject("Gate").transform;
            ShootFakeIdle idle = null;
            Engine.Build(() =>
            {
                idle = player.gameObject.AddComponent<ShootFakeIdle>();
                idle.levelVar = "ArcherReady";
                idle.timeline = Make<Interactor>("Volley");
                // Each play lifts the gate by 1 over 1 s, so a height above 1 after 1.5 s means a
                // second play has begun.
                idle.timeline.moveObject.Add(new MoveObject { target = gate, offset = Vector3.up, duration = 1f });
            });
            var controller = PlayerFixture.Controller();
            controller.states.Add(new AnimatorStateDefinition { name = "AimIdle", loop = true, behaviours = { ScriptableObject.CreateInstance<ShootFake>() } });
            player.animator.runtimeAnimatorController = controller;
            player.animator.Play("AimIdle");
            Step(10);
            Assert.False(idle.timeline.isPlaying);

            // Only the variable changes here while the looping state keeps running, and that is
            // enough to start the timeline within two steps.
            GameController.instance.GetLevelVariable("ArcherReady").BoolValue = true;
            Step(2);
            Assert.True(idle.timeline.isPlaying);
            StepSeconds(1.5f);
            Assert.True(gate.position.y > 1f); // played through, then again while the state lasts
        }
    }
}

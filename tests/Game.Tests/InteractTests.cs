/*
 * Tests Interactable, which starts an Interactor reaction when used, and the condition assets it
 * asks. Lever builds a trigger whose "Pull" reaction lifts a gate 2 units over 1 second, with a
 * SaveInteractable keyed "Lever" linked both ways. Saved reads that key's InteractableState from
 * the save manager and returns null until something is written. The cases cover use through input,
 * with movement lock, immunity and knockdown; the choice of reaction and prompt text from
 * condition collections; single conditions; counting activations with their saved state; and when
 * EndInteraction may stop a reaction.
 */
using StandIn;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Interactable: reaction choice, activations, end and save; the conditions it asks.</summary>
    public class InteractTests : TestBase
    {
        static Door MakeDoor(string name, bool open)
        {
            var door = Make<Door>(name);
            door.isOpen = open;
            door.gameObject.AddComponent<Animator>();
            return door;
        }

        /// <summary>
        /// Conditions are ScriptableObjects, so each is created as an instance and its fields are
        /// set before any check.
        /// </summary>
        static T Condition<T>(System.Action<T> set) where T : InteractableCondition
        {
            var c = ScriptableObject.CreateInstance<T>();
            set(c);
            return c;
        }

        /// <summary>
        /// Each reaction's only event is slow motion at time scale 0.5 for the given seconds, so
        /// Time.timeScale shows whether a reaction is still running.
        /// </summary>
        static Interactor Reaction(Transform parent, string name, float seconds)
        {
            var reaction = Make<Interactor>(name, parent);
            reaction.slowmoEvents.Add(new SlowMoEvent { timeScale = 0.5f, duration = seconds });
            return reaction;
        }

        static Interactable Lever(Transform gate, bool interruptable = true, int maxActivation = 0)
        {
            Interactable lever = null;
            Engine.Build(() =>
            {
                // The one-unit box at (0, 1, 0.5) is close enough for a player spawned at the
                // origin to pick it as nearest interactable.
                lever = InteractFixture.Trigger<Interactable>(new Vector3(0f, 1f, 0.5f), Vector3.one);
                lever.interruptable = interruptable;
                lever.maxActivation = maxActivation;
                var pull = Make<Interactor>("Pull", lever.transform);
                pull.moveObject.Add(new MoveObject { target = gate, offset = Vector3.up * 2f, duration = 1f });
                lever.interactObject = pull;
                // The save component and the lever point at each other, and "Lever" is the key
                // Saved reads.
                var save = lever.gameObject.AddComponent<SaveInteractable>();
                save.key = "Lever";
                save.interactable = lever;
                lever.saveObject = save;
            });
            Step(2);
            return lever;
        }

        static InteractableState Saved(string key) => GameService.saveManager.context.gameData.GetObject<InteractableState>(key);

        [Fact]
        public void ThePlayerPullsTheLeverInReachAndItSavesWhenItsReactionEnds()
        {
            SaveFixture.NewSaveManager();
            var player = PlayerFixture.Spawn(Vector3.zero);
            var gate = new GameObject("Gate").transform;
            var lever = Lever(gate);
            Assert.Same(lever, player.nearestInteractable);

            // Thirty frames is half of the one-second lift, so the gate sits near 1. Movement is
            // locked and nothing is saved while the reaction runs.
            InputDevice.Press("Interact");
            Step(30);
            Assert.True(player.lockMovement);
            Assert.InRange(gate.position.y, 0.5f, 1.5f);
            Assert.Null(Saved("Lever"));

            // Saving waits for the reaction's end: after another second the gate is at 2, movement
            // is free and one activation is stored.
            StepSeconds(1f);
            Assert.Equal(2f, gate.position.y, 3);
            Assert.False(player.lockMovement);
            Assert.Equal(1, Saved("Lever").numActivation);
        }

        [Fact]
        public void AKnockdownDuringAnUninterruptibleReactionLetsItFinishAndSave()
        {
            SaveFixture.NewSaveManager();
            var player = PlayerFixture.Spawn(Vector3.zero);
            var gate = new GameObject("Gate").transform;
            var lever = Lever(gate, interruptable: false);
            InputDevice.Press("Interact");
            // Ten frames into the uninterruptible reaction the player is immune. The force field
            // then stuns him and clears that immunity, yet the reaction still completes and saves.
            Step(10);
            Assert.True(player.immunity);

            Engine.Build(() =>
            {
                // The 3-unit box at the origin covers the player and is tagged for the Player
                // layer.
                var go = new GameObject("ForceField");
                go.AddComponent<BoxCollider>().size = Vector3.one * 3f;
                var field = go.AddComponent<ForceField>();
                field.tags = InteractFixture.Tags("Player");
                field.colorCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
                field.forceFieldRenderer = go.AddComponent<MeshRenderer>();
                field.duration = 0.5f;
            });
            Step(2);
            Assert.True(player.stunned);
            Assert.False(player.immunity);

            StepSeconds(1f);
            Assert.Equal(2f, gate.position.y, 3);
            Assert.False(lever.inInteraction);
            Assert.Equal(1, Saved("Lever").numActivation);
        }

        [Theory]
        [InlineData(false, false, "Pull", "Pull")]
        [InlineData(true, true, "Door", "Push")]
        [InlineData(true, false, "Door", "Use")]
        public void TheFirstPassingCollectionPicksTheReactionAndItsText(bool gateOpen, bool hatchOpen, string text, string reaction)
        {
            Interactable lever = null;
            Engine.Build(() =>
            {
                var gate = MakeDoor("Gate", gateOpen);
                var hatch = MakeDoor("Hatch", hatchOpen);
                lever = InteractFixture.Trigger<Interactable>(Vector3.zero, Vector3.one);
                lever.message = "Door";
                lever.interactObject = Reaction(lever.transform, "Use", 1f);
                // Tracing the rows: a closed gate passes the first collection, giving "Pull" and
                // its text. With gate and hatch both open, the first collection fails and the
                // inverted second passes because its condition fails; "Push" runs with the lever's
                // own message, since its custom text is empty. With the gate open and the hatch
                // closed, both collections fail and the lever falls back to "Use" and "Door".
                lever.conditionCollections = new[]
                {
                    new InteractConditionCollection { customText = "Pull", interactObject = Reaction(lever.transform, "Pull", 1f),
                        conditions = new InteractableCondition[] { Condition<DoorIsClosed>(c => c.door = gate) } },
                    new InteractConditionCollection { customText = "", invert = true, interactObject = Reaction(lever.transform, "Push", 1f),
                        conditions = new InteractableCondition[] { Condition<DoorIsClosed>(c => c.door = hatch) } },
                };
            });
            Step(1);

            Assert.Equal(text, lever.GetMessage(null));
            Assert.True(lever.StartInteraction(null));
            Step(1);
            Assert.Equal(reaction, lever.current.name);
            // Every reaction sets time scale 0.5, so one frame after start it reads 0.5 whichever
            // reaction ran.
            Assert.Equal(0.5f, Time.timeScale);
        }

        [Theory]
        [InlineData(false, false, false, true)]
        [InlineData(false, true, false, false)]
        [InlineData(true, false, true, true)]
        public void ACollectionPassesWhenAllItsConditionsPassOrWhenInvertedAndOneFails(bool gateOpen, bool hatchOpen, bool invert, bool passes)
        {
            // Tracing the rows: two closed doors pass. An open hatch fails one condition, so the
            // plain collection fails. Inverted with the gate open, one condition fails and the
            // collection passes.
            var collection = new InteractConditionCollection
            {
                invert = invert,
                conditions = new InteractableCondition[]
                {
                    Condition<DoorIsClosed>(c => c.door = MakeDoor("Gate", gateOpen)),
                    Condition<DoorIsClosed>(c => c.door = MakeDoor("Hatch", hatchOpen)),
                }
            };
            Assert.Equal(passes, collection.CheckAllConditions(null));
        }

        [Fact]
        public void TheEquipmentConditionsAnswerFromWhatThePlayerHolds()
        {
            var player = PlayerFixture.Spawn(Vector3.zero);
            var conditions = new InteractableCondition[]
            {
                Condition<HasLampCondition>(c => c.minOil = 30f),
                Condition<HasWeaponCondition>(c => { }),
                Condition<HasWeaponCondition>(c => c.checkWeaponsOnly = true),
                Condition<WeaponCondition>(c => { }),
            };
            // Each call asks all four conditions afresh, passing null.
            bool[] Answers() => System.Array.ConvertAll(conditions, c => c.CheckCondition(null));
            Assert.Equal(new[] { false, false, false, false }, Answers());

            // With 40 oil capacity against a 30 minimum, the lamp check passes once the lantern is
            // equipped and Torch is pressed. The plain weapon check also passes with shield and
            // lantern held, but checkWeaponsOnly and WeaponCondition do not.
            var lantern = PlayerFixture.Lantern(Vector3.zero, oilCapacity: 40f);
            var shield = PlayerFixture.Weapon("Shield", vMeleeWeapon.WeaponClass.Shield, Vector3.zero);
            Step(1);
            PlayerFixture.Equip(player, null, shield, lantern: lantern);
            InputDevice.Press("Torch");
            Step(2);
            Assert.Equal(new[] { true, true, false, false }, Answers());

            var sword = PlayerFixture.Weapon("Sword", vMeleeWeapon.WeaponClass.Sword, Vector3.zero);
            Step(1);
            // Adding the sword passes the two remaining checks.
            PlayerFixture.Equip(player, sword);
            Assert.Equal(new[] { true, true, true, true }, Answers());
        }

        [Theory]
        [InlineData(InteractableCondition.Comparison.Less, false)]
        [InlineData(InteractableCondition.Comparison.LessThanEqual, true)]
        [InlineData(InteractableCondition.Comparison.Equals, true)]
        [InlineData(InteractableCondition.Comparison.NotEquals, false)]
        [InlineData(InteractableCondition.Comparison.Greater, false)]
        [InlineData(InteractableCondition.Comparison.GreaterThanEqual, true)]
        public void ManaConditionComparesTheLightGlobesWithItsThreshold(InteractableCondition.Comparison comparison, bool passes)
        {
            SaveFixture.Level(new VariantDict());
            // With 3 light globes against a threshold of 3, only the comparisons that include
            // equality pass.
            GameController.instance.Progression.LightGlobes = 3;
            Assert.Equal(passes, Condition<ManaCondition>(c => { c.comparison = comparison; c.manaThreshold = 3; }).CheckCondition(null));
        }

        [Theory]
        [InlineData(2.5f, false, true)]
        [InlineData(1.5f, false, false)]
        [InlineData(2.5f, true, false)]
        public void BothPlayersInsideNeedsTheLivingCompanionWithinTheRadius(float radius, bool companionDead, bool passes)
        {
            var player = PlayerFixture.Spawn(Vector3.zero);
            player.companion.isDead = companionDead;
            // The spawned companion passes with 2.5 extra radius but not with 1.5, and a dead
            // companion fails even at 2.5.
            Assert.Equal(passes, Condition<BothPlayerInsideTrigger>(c => c.extraRadius = radius).CheckCondition(null));
        }

        [Fact]
        public void ItCountsActivationsDisablesItselfAtTheLastAndSavesWhenTheReactionEnds()
        {
            SaveFixture.NewSaveManager();
            var lever = Lever(new GameObject("Gate").transform, maxActivation: 2);

            // maxActivation is 2. A second start while the first reaction runs is refused. After
            // 1.5 s the one-second reaction has ended and the save still reads ENABLED.
            Assert.True(lever.StartInteraction(null));
            Assert.False(lever.StartInteraction(null));
            StepSeconds(1.5f);
            Assert.False(lever.UpdateInteraction());
            Assert.Equal(STATE.ENABLED, Saved("Lever").state);
            // This start is the last one: the lever and its collider switch off at once. IsInRange
            // stays true and UpdateInteraction reports the running reaction until it ends; then
            // the save holds two activations and DISABLED.
            Assert.True(lever.StartInteraction(null));

            Assert.False(lever.enabled);
            Assert.False(lever.GetComponent<Collider>().enabled);
            Assert.True(lever.IsInRange(null));
            Assert.True(lever.UpdateInteraction());
            StepSeconds(1.5f);
            Assert.False(lever.UpdateInteraction());
            Assert.False(lever.IsInRange(null));
            Assert.Equal(2, Saved("Lever").numActivation);
            Assert.Equal(STATE.DISABLED, Saved("Lever").state);
        }

        [Theory]
        [InlineData(true, false, true)]
        [InlineData(false, true, true)]
        [InlineData(false, false, false)]
        public void EndInteractionStopsTheReactionOnlyWhenInterruptableOrHeld(bool interruptable, bool held, bool stops)
        {
            Interactable lever = null;
            Engine.Build(() =>
            {
                lever = InteractFixture.Trigger<Interactable>(Vector3.zero, Vector3.one);
                lever.interruptable = interruptable;
                lever.continousPress = held;
                lever.interactObject = Reaction(lever.transform, "Use", 2f);
            });
            Step(1);
            lever.StartInteraction(null);
            // Ten frames in, the two-second slow motion is running. EndInteraction stops it and
            // restores time scale 1 only when the lever is interruptable or uses continuous press;
            // otherwise the reaction and the 0.5 scale go on.
            Step(10);

            lever.EndInteraction();
            Step(1);

            Assert.Equal(stops, !lever.inInteraction);
            Assert.Equal(stops, !((Interactor)lever.interactObject).isPlaying);
            Assert.Equal(stops ? 1f : 0.5f, Time.timeScale);
        }
    }
}

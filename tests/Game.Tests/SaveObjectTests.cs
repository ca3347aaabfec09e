/*
 * Checks that each kind of saveable level object writes its state into the save context and puts
 * it back on a later load. BuildLevel makes one object per saveable type inside Engine.Build,
 * registers it in Level.all and steps two frames. A round-trip test then calls LoadOrCreate,
 * changes the scene, calls Save on every saveable and then save.Save(), restarts from disk and
 * builds the same level again to compare. Other tests check the entries a fresh level creates,
 * changes written while playing, an interactable's dirty flag, pickups, objects driven by level
 * variables, and where SaveWeapon leaves a weapon.
 */
using System.Collections.Generic;
using StandIn;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class SaveObjectTests : TestBase
    {
        /// <summary>The saveable objects of a small level, as its scene holds them.</summary>
        sealed class Level
        {
            public SaveChest chest;
            public SaveDoor door;
            public SaveDestructible barrel;
            public SaveGameObjectActive torch;
            public SaveInteractable lever;
            public SaveGameObjectActive gate;
            public SaveSwitchState switchState;
            public SaveTransform platform;
            public SaveTutorial tutorial;
            /// <summary>
            /// Saveable adds to this list in creation order, and the gate is added by hand.
            /// LoadOrCreate and Save visit exactly these objects, so a saveable left out of it is
            /// never stored or restored.
            /// </summary>
            public List<SaveObject> all = new List<SaveObject>();

            // What LevelManager does with its cached saveables after a level starts, and when it saves.
            public void LoadOrCreate(SaveDataContext context) { foreach (SaveObject o in all) o.LoadOrCreate(context); }
            public void Save(SaveDataContext context) { foreach (SaveObject o in all) o.Save(context); }
        }

        /// <summary>
        /// Builds a controller whose states follow the order of the arguments. The fresh-level test
        /// expects the switch's stored int to be the hash of its first state, "Off", so the first
        /// name is the state the animator starts in.
        /// </summary>
        static Animator AddAnimator(GameObject go, params string[] states)
        {
            var controller = new RuntimeAnimatorController();
            foreach (string s in states)
            {
                controller.states.Add(new AnimatorStateDefinition { name = s });
            }
            // Only the first state gets an AnimatorStateChange behaviour, and with no names there
            // is no state 0 to index, so callers always pass at least one.
            controller.states[0].behaviours.Add(ScriptableObject.CreateInstance<AnimatorStateChange>());
            var animator = go.AddComponent<Animator>();
            animator.runtimeAnimatorController = controller;
            return animator;
        }

        /// <summary>
        /// The key set here is the name of the object's entry in gameData, as in the lookups for
        /// "Chest1" or "Lever1". Adding the object to level.all is what makes Level.LoadOrCreate
        /// and Level.Save reach it.
        /// </summary>
        static T Saveable<T>(Level level, GameObject go, string key) where T : SaveObject
        {
            var save = go.AddComponent<T>();
            save.key = key;
            level.all.Add(save);
            return save;
        }

        static Interactable AddInteractable(GameObject go)
        {
            go.AddComponent<SphereCollider>().isTrigger = true;
            return go.AddComponent<Interactable>();
        }

        static Level BuildLevel()
        {
            var level = new Level();
            // All objects are made in one Engine.Build callback, and the Step(2) after it runs two
            // frames so their startup code has run before the test touches them.
            Engine.Build(() =>
            {
                var chest = new GameObject("Chest");
                // Only the chest keeps its animator in a field; the door's and switch's animators
                // are fetched later with GetComponent.
                Animator chestAnimator = AddAnimator(chest, "Closed", "Open");
                level.chest = Saveable<SaveChest>(level, chest, "Chest1");
                level.chest.chestInteractable = AddInteractable(chest);
                level.chest.chestAnimator = chestAnimator;

                var door = new GameObject("Door");
                AddAnimator(door, "Close", "Open");
                level.door = Saveable<SaveDoor>(level, door, "Door1");
                level.door.door = door.AddComponent<Door>();

                level.barrel = Saveable<SaveDestructible>(level, Barrel(), "Barrel1");
                // The barrel is linked both ways: the saver knows its DestructibleItem and the
                // item knows its saver. The test in which the player walks into the barrel expects
                // the destroyed state in gameData with no Save call.
                level.barrel.destructible = level.barrel.GetComponent<DestructibleItem>();
                level.barrel.destructible.saveObject = level.barrel;

                level.torch = Saveable<SaveGameObjectActive>(level, new GameObject("Torch"), "Torch1");

                var lever = new GameObject("Lever");
                // The gate is not made through Saveable, so its key and its place in level.all are
                // set by hand. It is the object named in the lever's SaveObjectsState list, so the
                // dirty-lever test can check that Gate1 is held back.
                level.gate = new GameObject("Gate").AddComponent<SaveGameObjectActive>();
                level.gate.key = "Gate1";
                level.all.Add(level.gate);
                lever.AddComponent<SaveObjectsState>().objectsToSave = new[] { level.gate.gameObject };
                level.lever = Saveable<SaveInteractable>(level, lever, "Lever1");
                level.lever.interactable = AddInteractable(lever);

                var sw = new GameObject("Switch");
                AddAnimator(sw, "Off", "On");
                level.switchState = Saveable<SaveSwitchState>(level, sw, "Switch1");

                // With nothing changed, the fresh-level test expects this transform's stored state
                // to be 0.
                level.platform = Saveable<SaveTransform>(level, new GameObject("Platform"), "Platform1");

                var tutorial = new GameObject("Tutorial");
                level.tutorial = Saveable<SaveTutorial>(level, tutorial, "Tutorial1");
                level.tutorial.interactable = AddInteractable(tutorial);
            });
            Step(2);
            return level;
        }

        // A breakable barrel: intact model, hidden debris, and a trigger that the player breaks it through.
        static GameObject Barrel()
        {
            var go = new GameObject("Barrel");
            // An intact barrel model and a debris object hidden under it. Breaking the barrel
            // should swap which of the two is active.
            go.transform.position = new Vector3(10f, 0f, 0f);
            var trigger = go.AddComponent<BoxCollider>();
            trigger.isTrigger = true;
            var item = go.AddComponent<DestructibleItem>();
            // Must match the tag PlayerWalksInto gives the player; otherwise nothing detects the
            // player entering the trigger.
            item.tagToDetect = "Player";
            item.trigger = trigger;
            item.item = new GameObject("Intact");
            item.item.transform.SetParent(go.transform, false);
            item.itemDestroyed = new GameObject("Debris");
            item.itemDestroyed.transform.SetParent(go.transform, false);
            // The debris starts hidden, so a new level stores the barrel as NORMAL. After it
            // breaks, the test expects the debris active and the intact model hidden.
            item.itemDestroyed.SetActive(false);
            return go;
        }

        /// <summary>
        /// Builds a player with a kinematic Rigidbody and a non-trigger BoxCollider. Unity reports
        /// trigger contacts only when one of the two colliders has a rigidbody. The player is then
        /// moved onto the target, and two frames are stepped so physics can raise the trigger.
        /// </summary>
        static void PlayerWalksInto(Transform target)
        {
            GameObject player = null;
            Engine.Build(() =>
            {
                player = new GameObject("Player") { tag = "Player" };
                player.AddComponent<Rigidbody>().isKinematic = true;
                player.AddComponent<BoxCollider>();
            });
            player.transform.position = target.position;
            Step(2);
        }

        static int StateHash(Animator animator)
        {
            // Reads layer 0's shortNameHash, which the tests compare with Animator.StringToHash of
            // a state name.
            return animator.GetCurrentAnimatorStateInfo(0).shortNameHash;
        }

        [Fact]
        public void SaveObject_LevelObjectsComeBackAsTheyWereSaved()
        {
            // Round trip: every object is changed after LoadOrCreate, saved, written to slot 0,
            // then read back by a fresh manager and a freshly built level.
            SaveManager save = SaveFixture.NewNormalGame(0);
            Level level = BuildLevel();
            level.LoadOrCreate(save.context);

            level.chest.chestInteractable.activationsCount = 1;
            level.door.door.SetOpen();
            level.barrel.destructible.SetDestroyed();
            level.torch.gameObject.SetActive(false);
            level.lever.interactable.activationsCount = 2;
            level.lever.interactable.DisableInteraction();
            level.gate.gameObject.SetActive(false);
            level.switchState.GetComponent<Animator>().Play("On");
            level.platform.transform.position = new Vector3(3f, 1f, -2f);
            level.platform.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
            level.tutorial.gameObject.SetActive(false);
            // Play("On") takes effect on the next frame, so without this step Save would store the
            // switch's old state.
            Step(1);
            level.Save(save.context);
            save.Save();

            // Restart reads slot 0 back from disk, so the values below must have survived
            // save.Save() and not just the in-memory context.
            save = SaveFixture.Restart(0);
            level = BuildLevel();
            level.LoadOrCreate(save.context);
            Step(1);

            Assert.Equal(1, level.chest.chestInteractable.activationsCount);
            // Only an activation count of 1 was saved, yet the restored chest is expected to have
            // its interactable disabled and to be in its "Open" state.
            Assert.False(level.chest.chestInteractable.enabled);
            Assert.Equal(Animator.StringToHash("Open"), StateHash(level.chest.chestAnimator));
            Assert.True(level.door.door.isOpen);
            Assert.Equal(Animator.StringToHash("Open"), StateHash(level.door.GetComponent<Animator>()));
            Assert.True(level.barrel.destructible.itemDestroyed.activeSelf);
            Assert.False(level.barrel.destructible.item.activeSelf);
            Assert.False(level.torch.gameObject.activeSelf);
            Assert.Equal(2, level.lever.interactable.activationsCount);
            Assert.False(level.lever.interactable.enabled);
            Assert.False(level.gate.gameObject.activeSelf);
            Assert.Equal(Animator.StringToHash("On"), StateHash(level.switchState.GetComponent<Animator>()));
            Assert.Equal(new Vector3(3f, 1f, -2f), level.platform.transform.position);
            // Unity's Quaternion == compares with a small tolerance, which Assert.Equal would not
            // apply to the restored rotation.
            Assert.True(Quaternion.Euler(0f, 90f, 0f) == level.platform.transform.rotation);
            Assert.False(level.tutorial.gameObject.activeSelf);
        }

        [Fact]
        public void SaveObject_ANewLevelStoresEachObjectAsTheSceneHasIt()
        {
            // No save exists yet, so LoadOrCreate has nothing to read. The test expects each
            // object to create its entry from the scene as it stands.
            SaveManager save = SaveFixture.NewNormalGame(0);
            Level level = BuildLevel();

            level.LoadOrCreate(save.context);

            SaveGameData data = save.context.gameData;
            Assert.Equal(STATE.CLOSED, data.GetObject<ChestState>("Chest1").state);
            Assert.Equal(STATE.CLOSED, data.GetObject<DoorState>("Door1").state);
            Assert.Equal(STATE.NORMAL, data.GetObject<DestructibleState>("Barrel1").state);
            Assert.True(data.GetBool("Torch1"));
            Assert.Equal(STATE.ENABLED, data.GetObject<InteractableState>("Lever1").state);
            Assert.True(data.GetBool("Gate1"));
            Assert.Equal(Animator.StringToHash("Off"), data.GetInt("Switch1"));
            Assert.Equal(0, data.GetObject<TransformState>("Platform1").state);
            Assert.Equal(STATE.ENABLED, data.GetObject<InteractableState>("Tutorial1").state);
        }

        [Fact]
        public void SaveObject_ChangesAfterTheLevelLoadedReachTheSaveAndComeBackOnReload()
        {
            SaveManager save = SaveFixture.NewNormalGame(0);
            Level level = BuildLevel();
            level.LoadOrCreate(save.context);

            PlayerWalksInto(level.barrel.transform);
            // The barrel's entry changed without any Save call, so breaking it writes to gameData
            // at once.
            Assert.Equal(STATE.DESTROYED, save.context.gameData.GetObject<DestructibleState>("Barrel1").state);

            // The sector is streamed in again from its scene data, then restores its saveables.
            level.barrel.destructible.SetNormal();
            // SetNormal puts the scene back to intact. Load with no argument then reads the stored
            // DESTROYED state and brings the debris back.
            level.barrel.Load();
            Assert.True(level.barrel.destructible.itemDestroyed.activeSelf);
        }

        [Fact]
        public void SaveObject_ADirtyInteractableHoldsBackItsObjectsUntilCleared()
        {
            SaveManager save = SaveFixture.NewNormalGame(0);
            Level level = BuildLevel();
            level.LoadOrCreate(save.context);

            // While the lever is dirty, Save leaves both its activation count and the gate's Gate1
            // entry as they were. Clearing the flag writes Gate1 without another Save call.
            level.lever.SetDirty(true);
            level.lever.interactable.activationsCount = 1;
            level.gate.gameObject.SetActive(false);
            level.Save(save.context);
            Assert.Equal(0, save.context.gameData.GetObject<InteractableState>("Lever1").numActivation);
            Assert.True(save.context.gameData.GetBool("Gate1"));

            level.lever.SetDirty(false);
            Assert.False(save.context.gameData.GetBool("Gate1"));
        }

        [Fact]
        public void SaveObject_APickupAfterTheLevelLoadedIsSaved()
        {
            SaveManager save = SaveFixture.NewNormalGame(0);
            PickableObject pickable = null;
            Engine.Build(() =>
            {
                pickable = new GameObject("Fragment").AddComponent<PickableObject>();
                pickable.key = "Fragment3";
                pickable.stat = PickableObject.Stat.Hp;
            });
            Step(1);
            // LoadOrCreate creates the pickup's entry as 0, and EndInteraction alone raises it to
            // 1.
            pickable.LoadOrCreate(save.context);
            Assert.Equal(0, save.context.gameData.GetInt("Fragment3"));

            pickable.EndInteraction();

            Assert.Equal(1, save.context.gameData.GetInt("Fragment3"));
        }

        [Theory]
        [InlineData(SaveMiniBoss.BOSS_INACTIVE, false, false)]
        [InlineData(SaveMiniBoss.BOSS_ACTIVE, true, false)]
        [InlineData(SaveMiniBoss.BOSS_KILLED, false, true)]
        public void SaveObject_MiniBossFollowsItsLevelVariable(int bossState, bool active, bool dead)
        {
            SaveManager save = SaveFixture.NewNormalGame(0);
            // The boss reads its state from the level variable that shares its key. variables.Save
            // copies that variable into the context before LoadOrCreate reads it.
            var variables = new VariantDict();
            variables.Set("DUNGEON1_MINIBOSS", bossState);
            SaveFixture.Level(variables);
            SaveMiniBoss boss = null;
            Engine.Build(() =>
            {
                var enemy = new GameObject("MiniBoss");
                // The enemy starts inactive, so only the BOSS_ACTIVE case shows LoadOrCreate
                // activating it.
                enemy.SetActive(false);
                boss = new GameObject("BossBattle").AddComponent<SaveMiniBoss>();
                boss.key = "DUNGEON1_MINIBOSS";
                boss.enemy = enemy.AddComponent<Enemy>();
            });
            variables.Save(save.context);

            boss.LoadOrCreate(save.context);

            Assert.Equal(active, boss.enemy.gameObject.activeSelf);
            Assert.Equal(dead, boss.enemy.isDead);
        }

        [Theory]
        [InlineData(true, false, true)]
        [InlineData(true, true, false)]
        public void SaveObject_SetObjectActiveWithVarShowsItsTargetFromALevelVariable(bool value, bool invert, bool active)
        {
            // With the variable true, invert false leaves the target active, and invert true hides
            // it.
            SaveManager save = SaveFixture.NewNormalGame(0);
            var variables = new VariantDict();
            variables.Set("Bell", value);
            SaveFixture.Level(variables);
            SetObjectActiveWithVar setter = null;
            Engine.Build(() =>
            {
                setter = new GameObject("BellSetter").AddComponent<SetObjectActiveWithVar>();
                setter.key = "Bell";
                setter.invert = invert;
                setter.target = new GameObject("Bell");
            });
            variables.Save(save.context);

            setter.LoadOrCreate(save.context);

            Assert.Equal(active, setter.target.activeSelf);
        }
    }

    public class SaveWeaponTests : TestBase
    {
        /// <summary>
        /// Makes a sword under a Rack parent, sets its world position after parenting, and links
        /// the melee component back to its saver.
        /// </summary>
        static SaveWeapon Weapon(Vector3 position)
        {
            SaveWeapon weapon = null;
            Engine.Build(() =>
            {
                var rack = new GameObject("Rack");
                var go = new GameObject("Sword");
                go.transform.SetParent(rack.transform, false);
                go.transform.position = position;
                weapon = go.AddComponent<SaveWeapon>();
                weapon.key = "Sword1";
                weapon.melee = go.AddComponent<vCollectableMelee>();
                weapon.melee.saveObject = weapon;
            });
            Step(1);
            return weapon;
        }

        [Fact]
        public void SaveWeapon_AWeaponLeftOnTheGroundIsFoundThereAfterAStart()
        {
            SaveManager save = SaveFixture.NewNormalGame(0);
            SaveFixture.Level(new VariantDict());
            SaveWeapon weapon = Weapon(new Vector3(1f, 0f, 1f));
            weapon.LoadOrCreate(save.context);
            // After LoadOrCreate the sword no longer has the Rack as its parent.
            Assert.Null(weapon.transform.parent);

            weapon.transform.position = new Vector3(4f, 0f, -6f);
            weapon.Save(save.context);
            save.Save();

            save = SaveFixture.Restart(0);
            SaveFixture.Level(new VariantDict());
            weapon = Weapon(new Vector3(1f, 0f, 1f));
            weapon.LoadOrCreate(save.context);
            Assert.Equal(new Vector3(4f, 0f, -6f), weapon.transform.position);
            Assert.Null(weapon.transform.parent);
        }

        [Fact]
        public void SaveWeapon_AnInactiveWeaponStaysInactive()
        {
            SaveManager save = SaveFixture.NewNormalGame(0);
            SaveFixture.Level(new VariantDict());
            SaveWeapon weapon = Weapon(Vector3.zero);
            // The weapon is saved while inactive and then reactivated, so Load must turn it off
            // again from the stored entry.
            weapon.gameObject.SetActive(false);
            weapon.Save(save.context);
            weapon.gameObject.SetActive(true);

            weapon.Load();

            Assert.False(weapon.gameObject.activeSelf);
        }

        [Fact]
        public void SaveWeapon_WithWeaponSaveDisabledAWeaponKeepsItsScenePlace()
        {
            SaveManager save = SaveFixture.NewNormalGame(0);
            // Weapon saving is switched off in both runs. Reloading with the same scene position
            // (5, 0, 5) must leave the sword where the scene placed it.
            SaveFixture.Level(new VariantDict()).disableWeaponSave = true;
            Weapon(new Vector3(5f, 0f, 5f)).LoadOrCreate(save.context);
            save.Save();

            save = SaveFixture.Restart(0);
            SaveFixture.Level(new VariantDict()).disableWeaponSave = true;
            SaveWeapon weapon = Weapon(new Vector3(5f, 0f, 5f));
            weapon.LoadOrCreate(save.context);

            Assert.Equal(new Vector3(5f, 0f, 5f), weapon.transform.position);
        }
    }
}

/*
 * Checks the scene components that write level and global variables and the conditions that read
 * them. Level() declares Bell and Fragment and registers a LevelManager through SaveFixture.Level,
 * which the setters and conditions then find. Condition<T> creates a condition asset and fills its
 * key, value and comparison through reflection. Setters are built in Engine.Build and stepped one
 * frame before their methods are sent, and a last test checks the animator SetVariable behaviour
 * on entering and leaving a state.
 */
using System.Collections.Generic;
using StandIn;
using UnityEngine;
using Xunit;
using Comparison = InteractableCondition.Comparison;

namespace Game.Tests
{
    public class ServicesConditionTests : TestBase
    {
        static LevelManager Level()
        {
            var variables = new VariantDict();
            variables.Set("Bell", false);
            variables.Set("Fragment", 4);
            return SaveFixture.Level(variables);
        }

        static T Condition<T>(string key, VariantValue value, Comparison comparison) where T : InteractableCondition
        {
            var condition = ScriptableObject.CreateInstance<T>();
            // GetField finds only public fields. A T without a field of that name makes GetField
            // return null, and the SetValue call then throws.
            typeof(T).GetField("key").SetValue(condition, key);
            typeof(T).GetField("value").SetValue(condition, value);
            typeof(T).GetField("comparison").SetValue(condition, comparison);
            return condition;
        }

        static SetLevelVar LevelSetter(string name, SetLevelVar.variableType type)
        {
            var setter = Make<SetLevelVar>();
            setter.LevelVariableName = name;
            setter.setVariableType = type;
            return setter;
        }

        static SetGlobalVar GlobalSetter(string name, VariantValue value = null)
        {
            var setter = Make<SetGlobalVar>();
            setter.GlobalVariableName = name;
            if (value != null) setter.value = value;
            return setter;
        }

        static bool HasKey(KeysType type)
        {
            var condition = ScriptableObject.CreateInstance<CheckKeyValue>();
            condition.KeyTypeToCheck = type;
            // Checked with a null argument, so the result can depend only on the progression's key
            // flags.
            return condition.CheckCondition(null);
        }

        [Fact]
        public void ScenesSettersWriteTheVariablesThatConditionsRead()
        {
            Level();
            SetLevelVar bell = null, fragments = null;
            SetGlobalVar radar = null, key = null;
            Engine.Build(() =>
            {
                bell = LevelSetter("Bell", SetLevelVar.variableType.boolValue);
                bell.boolValue = true;
                fragments = LevelSetter("Fragment", SetLevelVar.variableType.intValue);
                radar = GlobalSetter("ARIANNA_RADAR", new VariantValue(1));
                key = GlobalSetter("SquareKey");
            });
            Step(); // SetLevelVar finds its variable in Start

            // Their methods are reached from the scenes' UnityEvents.
            bell.SendMessage("SetVariable");
            fragments.SendMessage("IncreaseInt");
            radar.SendMessage("SetGlobalVariable");
            key.SendMessage("SetGlobalVariable");

            // Fragment started at 4, and one IncreaseInt makes it 5. SquareKey had no value given,
            // yet it counts as held afterwards.
            Assert.True(Condition<CheckLevelVariable>("Bell", new VariantValue(true), Comparison.Equals).CheckCondition(null));
            Assert.True(Condition<CheckLevelVariable>("Fragment", new VariantValue(5), Comparison.Equals).CheckCondition(null));
            Assert.True(Condition<CheckGlobalVariable>("ARIANNA_RADAR", new VariantValue(1), Comparison.Equals).CheckCondition(null));
            Assert.True(HasKey(KeysType.Square));
            Assert.False(HasKey(KeysType.Diamond));
        }

        [Theory]
        [InlineData(Comparison.Less, true)]
        [InlineData(Comparison.LessThanEqual, true)]
        [InlineData(Comparison.Equals, false)]
        [InlineData(Comparison.NotEquals, true)]
        [InlineData(Comparison.Greater, false)]
        [InlineData(Comparison.GreaterThanEqual, false)]
        public void AComparisonTestsTheVariableAgainstTheConditionsValue(Comparison comparison, bool passes)
        {
            // The variable is on the left: with Fragment 4 and value 5, Less (4 < 5) passes and
            // Equals fails. CYCLE_COUNT is set to 4 so the global condition gives the same
            // results.
            LevelManager level = Level(); // Fragment is 4
            level.Progression.variables.Set("CYCLE_COUNT", 4);
            Assert.Equal(passes, Condition<CheckLevelVariable>("Fragment", new VariantValue(5), comparison).CheckCondition(null));
            Assert.Equal(passes, Condition<CheckGlobalVariable>("CYCLE_COUNT", new VariantValue(5), comparison).CheckCondition(null));
        }

        [Fact]
        public void TheProgressionKeysAreComparedForEqualityWhateverTheComparison()
        {
            LevelManager level = Level();
            level.Progression.DiamondKey = true;
            // DiamondKey true matches true even under Less. PolygonKey unset fails even under
            // NotEquals, so only equality is tested.
            Assert.True(Condition<CheckGlobalVariable>("DiamondKey", new VariantValue(true), Comparison.Less).CheckCondition(null));
            Assert.False(Condition<CheckGlobalVariable>("PolygonKey", new VariantValue(true), Comparison.NotEquals).CheckCondition(null));
        }

        [Fact]
        public void AnUndeclaredVariableOrAnUnsetOneCannotBeCompared()
        {
            LevelManager level = Level();
            level.Progression.variables.Set("Unset", (object)null);
            // Undeclared keys throw KeyNotFoundException for both kinds of condition. A declared
            // global with no value throws NotSupportedException.
            Assert.Throws<KeyNotFoundException>(() => Condition<CheckLevelVariable>("Nowhere", new VariantValue(1), Comparison.Equals).CheckCondition(null));
            Assert.Throws<KeyNotFoundException>(() => Condition<CheckGlobalVariable>("Nowhere", new VariantValue(1), Comparison.Equals).CheckCondition(null));
            Assert.Throws<System.NotSupportedException>(() => Condition<CheckGlobalVariable>("Unset", new VariantValue(1), Comparison.Equals).CheckCondition(null));
        }

        [Fact]
        public void SetLevelVarStepsOnlyAnIntVariableAndSetGlobalVarSwitchesDementorSpawning()
        {
            LevelManager level = Level();
            SetLevelVar bell = null, fragments = null;
            SetGlobalVar enable = null, disable = null;
            Engine.Build(() =>
            {
                bell = LevelSetter("Bell", SetLevelVar.variableType.boolValue);
                fragments = LevelSetter("Fragment", SetLevelVar.variableType.intValue);
                enable = GlobalSetter("CanSpawnDementor");
                disable = GlobalSetter("DisableSpawnDementor");
            });
            Step();

            // IncreaseInt on a Boolean variable leaves it Boolean and false, while DecreaseInt
            // takes Fragment from 4 to 3.
            bell.SendMessage("IncreaseInt");
            fragments.SendMessage("DecreaseInt");
            Assert.Equal((VariantType.Boolean, false), (level.GetLevelVariable("Bell").type, level.GetLevelVariable("Bell").BoolValue));
            Assert.Equal(3, level.GetLevelVariable("Fragment").IntValue);

            // The two names act as an on/off pair for the same progression flag.
            enable.SendMessage("SetGlobalVariable");
            Assert.True(level.Progression.CanSpawnDementor);
            disable.SendMessage("SetGlobalVariable");
            Assert.False(level.Progression.CanSpawnDementor);
        }

        [Fact]
        public void SetVariableWritesTheAnimatorIntegerOnEnterOrOnExit()
        {
            // onEnter keeps its default timing and writes 1 when "Open" is entered. onExit writes
            // 2 only when the state is left.
            var onEnter = ScriptableObject.CreateInstance<SetVariable>();
            onEnter.variable = "DoorState";
            onEnter.value = 1;
            var onExit = ScriptableObject.CreateInstance<SetVariable>();
            onExit.variable = "DoorState";
            onExit.value = 2;
            onExit.onEnter = false;
            onExit.onExit = true;
            var controller = new RuntimeAnimatorController();
            controller.states.Add(new AnimatorStateDefinition { name = "Idle", loop = true });
            controller.states.Add(new AnimatorStateDefinition { name = "Open", length = 0.5f, next = "Idle", behaviours = { onEnter, onExit } });
            controller.parameters.Add(new AnimatorControllerParameter { name = "DoorState", type = AnimatorControllerParameterType.Int });
            Animator animator = null;
            Engine.Build(() => (animator = Make<Animator>()).runtimeAnimatorController = controller);
            Step();

            animator.Play("Open");
            Step();
            Assert.Equal(1, animator.GetInteger("DoorState"));
            // "Open" lasts 0.5 s and then moves to "Idle". Stepping 0.6 s gets past that change,
            // so the exit write of 2 has happened.
            StepSeconds(0.6f);
            Assert.Equal(2, animator.GetInteger("DoorState"));
        }
    }

}

// Stand-in for Unity's RuntimeAnimatorController: plain lists of layers, states (name, tag, length, loop, layer, behaviours, optional exit-time "next" state) and parameters.

// Design (built by the host or a test; nothing is read from Unity assets):
//   layers      - AnimatorLayerDefinition {name, defaultWeight, ikPass}; index = list position. Empty list = one "Base Layer".
//   states      - AnimatorStateDefinition {name, tag, length (s, default 1), speed, loop, layer, stateMachine, next, behaviours}.
//                 The first state listed for a layer is that layer's default state, entered on the animator's first update.
//                 "behaviours" are prototypes: each Animator clones them once per state (GetBehaviour finds the clones).
//                 "next" (optional) is entered when a non-looping state reaches normalizedTime 1 (an exit-time transition);
//                 with "transitionDuration" (s) > 0 that transition lasts so long: IsInTransition is true and
//                 GetNextAnimatorStateInfo gives "next" meanwhile, and "next" is entered (OnStateEnter) at its end.
//                 "stateMachine" (optional) names the sub-state machine holding the state; entering a state of a different
//                 machine sends OnStateMachineEnter(animator, StringToHash(stateMachine)) to that state's behaviours.
//   parameters  - Unity's AnimatorControllerParameter {name, type, defaultFloat, defaultInt, defaultBool}.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AnimatorControllerParameterType
    {
        Float = 1,
        Int = 3,
        Bool = 4,
        Trigger = 9
    }

    public class AnimatorControllerParameter
    {
        public string name = "";
        public AnimatorControllerParameterType type = AnimatorControllerParameterType.Float;
        public float defaultFloat;
        public int defaultInt;
        public bool defaultBool;
    }

    public class AnimatorLayerDefinition
    {
        public string name = "Base Layer";
        public float defaultWeight = 1f;
        public bool ikPass;
    }

    public class AnimatorStateDefinition
    {
        public string name = "";
        public string tag = "";
        public float length = 1f;
        public float speed = 1f;
        public bool loop;
        public int layer;
        public string stateMachine = "";
        public string next = "";
        public float transitionDuration;
        public List<StateMachineBehaviour> behaviours = new List<StateMachineBehaviour>();
    }

    public class RuntimeAnimatorController : Object
    {
        public List<AnimatorLayerDefinition> layers = new List<AnimatorLayerDefinition>();
        public List<AnimatorStateDefinition> states = new List<AnimatorStateDefinition>();
        public List<AnimatorControllerParameter> parameters = new List<AnimatorControllerParameter>();
    }
}

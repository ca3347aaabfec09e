// Stand-in for Unity's Animator: parameters stored, states entered by name or hash, normalizedTime advanced per frame, state behaviours called; no blending, no root motion.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public enum AnimatorCullingMode
    {
        AlwaysAnimate = 0,
        CullUpdateTransforms = 1,
        CullCompletely = 2
    }

    public enum AnimatorUpdateMode
    {
        Normal = 0,
        AnimatePhysics = 1,
        UnscaledTime = 2
    }

    public enum AvatarIKGoal
    {
        LeftFoot = 0,
        RightFoot = 1,
        LeftHand = 2,
        RightHand = 3
    }

    public enum AvatarIKHint
    {
        LeftKnee = 0,
        RightKnee = 1,
        LeftElbow = 2,
        RightElbow = 3
    }

    public enum AvatarTarget
    {
        Root = 0,
        Body = 1,
        LeftFoot = 2,
        RightFoot = 3,
        LeftHand = 4,
        RightHand = 5
    }

    public enum HumanBodyBones
    {
        Hips = 0, LeftUpperLeg = 1, RightUpperLeg = 2, LeftLowerLeg = 3, RightLowerLeg = 4, LeftFoot = 5, RightFoot = 6,
        Spine = 7, Chest = 8, Neck = 9, Head = 10, LeftShoulder = 11, RightShoulder = 12, LeftUpperArm = 13,
        RightUpperArm = 14, LeftLowerArm = 15, RightLowerArm = 16, LeftHand = 17, RightHand = 18, LeftToes = 19,
        RightToes = 20, LeftEye = 21, RightEye = 22, Jaw = 23
    }

    public struct MatchTargetWeightMask
    {
        public MatchTargetWeightMask(Vector3 positionXYZWeight, float rotationWeight)
        {
            this.positionXYZWeight = positionXYZWeight;
            this.rotationWeight = rotationWeight;
        }

        public Vector3 positionXYZWeight { get; set; }
        public float rotationWeight { get; set; }
    }

    public struct AnimatorStateInfo
    {
        public int fullPathHash { get; internal set; }
        public int shortNameHash { get; internal set; }
        public int tagHash { get; internal set; }
        public float normalizedTime { get; internal set; }
        public float length { get; internal set; }
        public float speed { get; internal set; }
        public bool loop { get; internal set; }

        public bool IsName(string name)
        {
            int h = Animator.StringToHash(name);
            return h == fullPathHash || h == shortNameHash;
        }

        public bool IsTag(string tag)
        {
            return Animator.StringToHash(tag) == tagHash;
        }
    }

    public class Animator : Behaviour
    {
        // ---- hashing ----

        static readonly Dictionary<int, string> s_names = new Dictionary<int, string>();

        // FNV-1a 32-bit of the UTF-8 bytes; the empty string hashes to 0 (an untagged state has tagHash 0).
        public static int StringToHash(string name)
        {
            if (string.IsNullOrEmpty(name)) return 0;
            uint h = 2166136261;
            foreach (byte b in Encoding.UTF8.GetBytes(name))
            {
                h ^= b;
                h *= 16777619;
            }
            int hash = (int)h;
            lock (s_names) s_names[hash] = name;
            return hash;
        }

        static string NameOfHash(int hash)
        {
            string name;
            lock (s_names) return s_names.TryGetValue(hash, out name) ? name : null;
        }

        // ---- runtime state ----

        class StateRun
        {
            public AnimatorStateDefinition def;
            public int shortHash, fullHash;
            public float normalizedTime;
            public List<StateMachineBehaviour> behaviours = new List<StateMachineBehaviour>();
        }

        class LayerRun
        {
            public string name;
            public float weight;
            public bool ikPass;
            public StateRun current;
            public StateRun pending;
            public float pendingTime;
            public StateRun next;       // target of the exit-time transition under way, else null
            public float nextTime;      // seconds of that transition gone by
        }

        // Everything built from the controller; not carried by Instantiate (a clone starts fresh, as in Unity).
        class Runtime
        {
            public readonly List<LayerRun> layers = new List<LayerRun>();
            public readonly List<StateRun> states = new List<StateRun>();
            public readonly Dictionary<int, float> floats = new Dictionary<int, float>();
            public readonly Dictionary<int, int> ints = new Dictionary<int, int>();
            public readonly Dictionary<int, bool> bools = new Dictionary<int, bool>();
            public readonly Dictionary<int, float> dampVelocity = new Dictionary<int, float>();
        }

        RuntimeAnimatorController m_controller;
        Runtime m_run;

        readonly Vector3[] m_ikPosition = new Vector3[4];
        readonly Quaternion[] m_ikRotation = new Quaternion[4];
        readonly float[] m_ikPositionWeight = new float[4];
        readonly float[] m_ikRotationWeight = new float[4];
        readonly Vector3[] m_ikHintPosition = new Vector3[4];
        readonly float[] m_ikHintPositionWeight = new float[4];
        Vector3 m_lookAtPosition;
        float m_lookAtWeight;

        bool m_matching;
        Vector3 m_matchPosition;
        Quaternion m_matchRotation;
        AvatarTarget m_matchTarget;
        MatchTargetWeightMask m_matchMask;
        float m_matchStart, m_matchEnd, m_matchDone;
        StateRun m_matchState;

        public float speed { get; set; } = 1f;
        /// <summary>
        /// This value is stored only and changes nothing, because there is no root motion here,
        /// whereas Unity moves the object by the animation's root motion when it is on.
        /// </summary>
        public bool applyRootMotion { get; set; }
        /// <summary>
        /// This value is stored only, so the animator updates whether or not the object is visible,
        /// whereas Unity with CullCompletely stops animating it while its renderers are offscreen.
        /// </summary>
        public AnimatorCullingMode cullingMode { get; set; }
        public AnimatorUpdateMode updateMode { get; set; }

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return m_controller; }
            set
            {
                m_controller = value;
                m_run = null;
            }
        }

        public bool isInitialized { get { return isActiveAndEnabled; } }

        // No root motion: the animated root stays where the transform is, and velocity is how fast the
        // transform moved over the last animator update.
        public Vector3 velocity { get { return m_velocity; } }
        public Vector3 deltaPosition { get { return Vector3.zero; } }
        public Vector3 rootPosition { get { return transform.position; } }
        public Quaternion rootRotation { get { return transform.rotation; } }

        // ---- layers ----

        Runtime Run
        {
            get
            {
                if (m_run == null) Build();
                return m_run;
            }
        }

        List<LayerRun> Layers { get { return Run.layers; } }

        void Build()
        {
            m_run = new Runtime();
            List<LayerRun> layers = m_run.layers;
            if (m_controller != null)
            {
                foreach (AnimatorLayerDefinition l in m_controller.layers)
                    layers.Add(new LayerRun { name = l.name, weight = layers.Count == 0 ? 1f : l.defaultWeight, ikPass = l.ikPass });
            }
            if (layers.Count == 0) layers.Add(new LayerRun { name = "Base Layer", weight = 1f });
            if (m_controller != null)
            {
                foreach (AnimatorStateDefinition d in m_controller.states)
                {
                    if (d.layer < 0 || d.layer >= layers.Count) continue;
                    StateRun s = NewState(d);
                    foreach (StateMachineBehaviour proto in d.behaviours)
                    {
                        if (proto != null) s.behaviours.Add(Instantiate(proto));
                    }
                    m_run.states.Add(s);
                }
            }
            ResetParameters();
        }

        StateRun NewState(AnimatorStateDefinition d)
        {
            return new StateRun
            {
                def = d,
                shortHash = StringToHash(d.name),
                fullHash = StringToHash(m_run.layers[d.layer].name + "." + d.name)
            };
        }

        bool ValidLayer(int layerIndex)
        {
            if (layerIndex >= 0 && layerIndex < Layers.Count) return true;
            Debug.LogError("Invalid Layer Index '" + layerIndex + "'");
            return false;
        }

        // Without a controller any layer name asked for is added on demand.
        public int GetLayerIndex(string layerName)
        {
            List<LayerRun> layers = Layers;
            for (int i = 0; i < layers.Count; i++)
            {
                if (layers[i].name == layerName) return i;
            }
            if (m_controller != null) return -1;
            layers.Add(new LayerRun { name = layerName, weight = 0f });
            return layers.Count - 1;
        }

        public void SetLayerWeight(int layerIndex, float weight)
        {
            if (ValidLayer(layerIndex)) Layers[layerIndex].weight = weight;
        }

        public float GetLayerWeight(int layerIndex)
        {
            return ValidLayer(layerIndex) ? Layers[layerIndex].weight : 0f;
        }

        // ---- parameters ----

        void ResetParameters()
        {
            Runtime r = m_run;
            r.floats.Clear();
            r.ints.Clear();
            r.bools.Clear();
            r.dampVelocity.Clear();
            if (m_controller == null) return;
            foreach (AnimatorControllerParameter p in m_controller.parameters)
            {
                int h = StringToHash(p.name);
                switch (p.type)
                {
                    case AnimatorControllerParameterType.Float: r.floats[h] = p.defaultFloat; break;
                    case AnimatorControllerParameterType.Int: r.ints[h] = p.defaultInt; break;
                    default: r.bools[h] = p.defaultBool; break;
                }
            }
        }

        /// <summary>
        /// A name the controller does not declare is simply added here, and reading one gives its
        /// type's default, whereas Unity logs that the parameter does not exist and sets nothing.
        /// </summary>
        public void SetFloat(string name, float value) { SetFloat(StringToHash(name), value); }
        public void SetFloat(int id, float value) { Run.floats[id] = value; Run.dampVelocity.Remove(id); }

        // Damped toward the value over about dampTime seconds.
        public void SetFloat(int id, float value, float dampTime, float deltaTime)
        {
            if (dampTime <= 0f)
            {
                SetFloat(id, value);
                return;
            }
            float v;
            Run.dampVelocity.TryGetValue(id, out v);
            Run.floats[id] = Mathf.SmoothDamp(GetFloat(id), value, ref v, dampTime, float.PositiveInfinity, deltaTime);
            Run.dampVelocity[id] = v;
        }

        public float GetFloat(string name) { return GetFloat(StringToHash(name)); }
        public float GetFloat(int id) { float v; return Run.floats.TryGetValue(id, out v) ? v : 0f; }

        public void SetInteger(string name, int value) { SetInteger(StringToHash(name), value); }
        public void SetInteger(int id, int value) { Run.ints[id] = value; }
        public int GetInteger(string name) { return GetInteger(StringToHash(name)); }
        public int GetInteger(int id) { int v; return Run.ints.TryGetValue(id, out v) ? v : 0; }

        public void SetBool(string name, bool value) { SetBool(StringToHash(name), value); }
        public void SetBool(int id, bool value) { Run.bools[id] = value; }
        public bool GetBool(string name) { return GetBool(StringToHash(name)); }
        public bool GetBool(int id) { bool v; return Run.bools.TryGetValue(id, out v) && v; }

        // A trigger stays set until reset (no transitions consume it here).
        public void SetTrigger(string name) { SetBool(StringToHash(name), true); }
        public void SetTrigger(int id) { SetBool(id, true); }
        public void ResetTrigger(string name) { SetBool(StringToHash(name), false); }
        public void ResetTrigger(int id) { SetBool(id, false); }

        // ---- states ----

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            Play(StringToHash(stateName), layer, normalizedTime);
        }

        // Takes effect at the next animator update, as in Unity. Without a normalizedTime a state already playing goes on.
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            Request(stateNameHash, layer, normalizedTime, false);
        }

        // No blending: the state is entered at once (at the next update), like Play.
        public void CrossFade(int stateNameHash, float transitionDuration, int layer = -1, float normalizedTimeOffset = float.NegativeInfinity)
        {
            Request(stateNameHash, layer, float.IsNegativeInfinity(normalizedTimeOffset) ? 0f : normalizedTimeOffset, true);
        }

        public void CrossFadeInFixedTime(string stateName, float transitionDuration, int layer = -1, float fixedTimeOffset = 0f)
        {
            CrossFadeInFixedTime(StringToHash(stateName), transitionDuration, layer, fixedTimeOffset);
        }

        public void CrossFadeInFixedTime(int stateNameHash, float transitionDuration, int layer = -1, float fixedTimeOffset = 0f)
        {
            int layerIndex;
            StateRun s = FindState(stateNameHash, layer, out layerIndex);
            float len = s != null && s.def.length > 0f ? s.def.length : 1f;
            Request(stateNameHash, layer, fixedTimeOffset / len, true);
        }

        void Request(int hash, int layer, float normalizedTime, bool restart)
        {
            int layerIndex;
            StateRun s = FindState(hash, layer, out layerIndex);
            if (s == null) return;
            LayerRun l = Layers[layerIndex];
            if (!restart && float.IsNegativeInfinity(normalizedTime) && l.pending == null && l.current == s) return;
            l.pending = s;
            l.pendingTime = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime;
        }

        StateRun FindState(int hash, int layer, out int layerIndex)
        {
            layerIndex = layer < 0 ? 0 : layer;
            if (layer >= 0 && !ValidLayer(layer)) return null;
            foreach (StateRun s in Run.states)
            {
                if ((s.shortHash == hash || s.fullHash == hash) && (layer < 0 || s.def.layer == layer))
                {
                    layerIndex = s.def.layer;
                    return s;
                }
            }
            if (m_controller != null)
            {
                Debug.LogWarning("Animator.GotoState: State could not be found");
                return null;
            }
            // No controller: a state played by name is kept with a length of 1 s.
            string name = NameOfHash(hash) ?? hash.ToString();
            StateRun made = NewState(new AnimatorStateDefinition { name = name, layer = layerIndex });
            made.shortHash = hash;
            Run.states.Add(made);
            return made;
        }

        StateRun DefaultState(int layerIndex)
        {
            if (m_controller == null) return null;
            foreach (StateRun s in Run.states)
            {
                if (s.def.layer == layerIndex) return s;
            }
            return null;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            if (!ValidLayer(layerIndex)) return new AnimatorStateInfo();
            return Info(Layers[layerIndex].current);
        }

        // Only exit-time transitions with a duration are ever under way (no blending).
        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex)
        {
            if (!ValidLayer(layerIndex) || Layers[layerIndex].next == null) return new AnimatorStateInfo();
            LayerRun l = Layers[layerIndex];
            AnimatorStateInfo info = Info(l.next);
            info.normalizedTime = l.nextTime / (l.next.def.length > 0f ? l.next.def.length : 1f);
            return info;
        }

        public bool IsInTransition(int layerIndex)
        {
            return layerIndex >= 0 && layerIndex < Layers.Count && Layers[layerIndex].next != null;
        }

        static AnimatorStateInfo Info(StateRun s)
        {
            if (s == null) return new AnimatorStateInfo();
            return new AnimatorStateInfo
            {
                fullPathHash = s.fullHash,
                shortNameHash = s.shortHash,
                tagHash = StringToHash(s.def.tag),
                normalizedTime = s.normalizedTime,
                length = s.def.length,
                speed = s.def.speed,
                loop = s.def.loop
            };
        }

        public T GetBehaviour<T>() where T : StateMachineBehaviour
        {
            foreach (StateRun s in Run.states)
            {
                foreach (StateMachineBehaviour b in s.behaviours)
                {
                    T t = b as T;
                    if (t != null) return t;
                }
            }
            return null;
        }

        // Back to the default states and the controller's parameter values.
        public void Rebind()
        {
            if (m_run == null) return;
            for (int i = 0; i < m_run.layers.Count; i++)
            {
                LayerRun l = m_run.layers[i];
                l.current = null;
                l.pending = null;
                l.next = null;
                l.weight = i == 0 ? 1f : (m_controller != null && i < m_controller.layers.Count ? m_controller.layers[i].defaultWeight : 0f);
            }
            m_matching = false;
            ResetParameters();
        }

        // ---- update ----

        public void Update(float deltaTime)
        {
            Step(deltaTime);
        }

        protected internal override void EngineUpdate()
        {
            if (updateMode == AnimatorUpdateMode.Normal) Step(Time.deltaTime);
            else if (updateMode == AnimatorUpdateMode.UnscaledTime) Step(Time.unscaledDeltaTime);
        }

        protected internal override void EngineFixedUpdate()
        {
            if (updateMode == AnimatorUpdateMode.AnimatePhysics) Step(Time.fixedDeltaTime);
        }

        Vector3 m_velocity;
        Vector3? m_lastPosition;

        void Step(float deltaTime)
        {
            Vector3 position = transform.position;
            if (m_lastPosition.HasValue && deltaTime > 0f) m_velocity = (position - m_lastPosition.Value) / deltaTime;
            m_lastPosition = position;
            List<LayerRun> layers = Layers;
            for (int i = 0; i < layers.Count; i++)
            {
                LayerRun l = layers[i];
                if (l.pending == null && l.current == null) l.pending = DefaultState(i);
                if (l.pending != null)
                {
                    StateRun s = l.pending;
                    float t = l.pendingTime;
                    l.pending = null;
                    Enter(l, i, s, t);
                    continue;
                }
                StateRun cur = l.current;
                if (cur == null) continue;
                float len = cur.def.length > 0f ? cur.def.length : 1f;
                cur.normalizedTime += deltaTime * speed * cur.def.speed / len;
                AnimatorStateInfo info = Info(cur);
                foreach (StateMachineBehaviour b in cur.behaviours.ToArray())
                    Call(() => b.OnStateUpdate(this, info, i));
                if (l.next != null && l.current == cur && l.pending == null)
                {
                    l.nextTime += deltaTime * speed;
                    if (l.nextTime >= cur.def.transitionDuration)
                        Enter(l, i, l.next, l.nextTime / (l.next.def.length > 0f ? l.next.def.length : 1f));
                }
                else if (l.current == cur && !cur.def.loop && cur.normalizedTime >= 1f && !string.IsNullOrEmpty(cur.def.next))
                {
                    int nextLayer;
                    StateRun next = FindState(StringToHash(cur.def.next), i, out nextLayer);
                    if (next != null && l.pending == null && cur.def.transitionDuration > 0f)
                    {
                        l.next = next;
                        l.nextTime = 0f;
                    }
                    else if (next != null && l.pending == null) Enter(l, i, next, 0f);
                }
            }
            UpdateMatch();
            // Engine callbacks, so only enabled behaviours get them.
            Messages.SendToObject(gameObject, "OnAnimatorMove", null, true);
            for (int i = 0; i < layers.Count; i++)
            {
                if (layers[i].ikPass) Messages.SendToObject(gameObject, "OnAnimatorIK", i, true);
            }
        }

        void Enter(LayerRun l, int layerIndex, StateRun s, float normalizedTime)
        {
            l.next = null;
            StateRun old = l.current;
            if (old != null)
            {
                AnimatorStateInfo oldInfo = Info(old);
                foreach (StateMachineBehaviour b in old.behaviours.ToArray())
                {
                    Call(() => b.OnStateExit(this, oldInfo, layerIndex));
                    Call(() => b.OnStateExit(this, oldInfo, layerIndex, new Experimental.Director.AnimatorControllerPlayable()));
                }
            }
            l.current = s;
            s.normalizedTime = normalizedTime;
            AnimatorStateInfo info = Info(s);
            string machine = s.def.stateMachine ?? "";
            bool newMachine = machine.Length > 0 && (old == null || (old.def.stateMachine ?? "") != machine);
            foreach (StateMachineBehaviour b in s.behaviours.ToArray())
            {
                if (newMachine) Call(() => b.OnStateMachineEnter(this, StringToHash(machine)));
                Call(() => b.OnStateEnter(this, info, layerIndex));
            }
        }

        static void Call(Action callback)
        {
            try
            {
                callback();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        // ---- target matching ----

        public bool isMatchingTarget { get { return m_matching; } }

        // Moves the root during [start, end] of the base layer state's normalized time so that the target
        // (the root, or the bone named after the target) reaches the position and rotation by the end, weighted by the mask.
        public void MatchTarget(Vector3 matchPosition, Quaternion matchRotation, AvatarTarget targetBodyPart, MatchTargetWeightMask weightMask, float startNormalizedTime, float targetNormalizedTime = 1f)
        {
            m_matching = true;
            m_matchPosition = matchPosition;
            m_matchRotation = matchRotation;
            m_matchTarget = targetBodyPart;
            m_matchMask = weightMask;
            m_matchStart = startNormalizedTime;
            m_matchEnd = targetNormalizedTime;
            m_matchDone = startNormalizedTime;
            m_matchState = Layers[0].current;
        }

        public void InterruptMatchTarget(bool completeMatch = true)
        {
            if (m_matching && completeMatch) ApplyMatch(1f);
            m_matching = false;
        }

        void UpdateMatch()
        {
            if (!m_matching) return;
            StateRun s = Layers[0].current;
            if (s != m_matchState || s == null)
            {
                m_matching = false;
                return;
            }
            float t = s.normalizedTime;
            if (t <= m_matchStart) return;
            if (t >= m_matchEnd)
            {
                if (m_matchDone < m_matchEnd && m_matchDone > m_matchStart) ApplyMatch(1f);
                m_matching = false;
                return;
            }
            ApplyMatch((t - m_matchDone) / (m_matchEnd - m_matchDone));
            m_matchDone = t;
        }

        void ApplyMatch(float fraction)
        {
            fraction = Mathf.Clamp01(fraction);
            Transform root = transform;
            Vector3 offset = Vector3.zero;
            if (m_matchTarget != AvatarTarget.Root)
            {
                Transform bone = GetBoneTransform(BoneOf(m_matchTarget));
                if (bone != null) offset = bone.position - root.position;
            }
            Vector3 delta = m_matchPosition - offset - root.position;
            root.position += Vector3.Scale(delta, m_matchMask.positionXYZWeight) * fraction;
            if (m_matchMask.rotationWeight > 0f)
                root.rotation = Quaternion.Slerp(root.rotation, m_matchRotation, fraction * m_matchMask.rotationWeight);
        }

        static HumanBodyBones BoneOf(AvatarTarget target)
        {
            switch (target)
            {
                case AvatarTarget.LeftFoot: return HumanBodyBones.LeftFoot;
                case AvatarTarget.RightFoot: return HumanBodyBones.RightFoot;
                case AvatarTarget.LeftHand: return HumanBodyBones.LeftHand;
                case AvatarTarget.RightHand: return HumanBodyBones.RightHand;
                default: return HumanBodyBones.Hips;
            }
        }

        // ---- bones and IK (values kept) ----

        // The first descendant named after the bone (breadth first), else null.
        public Transform GetBoneTransform(HumanBodyBones humanBoneId)
        {
            // Unity finds the bone through the humanoid avatar's mapping, whatever the object is
            // called, whereas here only a child's name counts.
            string boneName = humanBoneId.ToString();
            Queue<Transform> queue = new Queue<Transform>();
            queue.Enqueue(transform);
            while (queue.Count > 0)
            {
                Transform t = queue.Dequeue();
                for (int i = 0; i < t.childCount; i++)
                {
                    Transform c = t.GetChild(i);
                    if (c.name == boneName) return c;
                    queue.Enqueue(c);
                }
            }
            return null;
        }

        /// <summary>
        /// These goals are stored and never move a bone here, whereas Unity applies them through
        /// its IK solve when they are set during OnAnimatorIK.
        /// </summary>
        public void SetIKPosition(AvatarIKGoal goal, Vector3 goalPosition) { m_ikPosition[(int)goal] = goalPosition; }
        public void SetIKPositionWeight(AvatarIKGoal goal, float value) { m_ikPositionWeight[(int)goal] = value; }
        public void SetIKRotation(AvatarIKGoal goal, Quaternion goalRotation) { m_ikRotation[(int)goal] = goalRotation; }
        public void SetIKRotationWeight(AvatarIKGoal goal, float value) { m_ikRotationWeight[(int)goal] = value; }
        public void SetIKHintPosition(AvatarIKHint hint, Vector3 hintPosition) { m_ikHintPosition[(int)hint] = hintPosition; }
        public void SetIKHintPositionWeight(AvatarIKHint hint, float value) { m_ikHintPositionWeight[(int)hint] = value; }
        public void SetLookAtPosition(Vector3 lookAtPosition) { m_lookAtPosition = lookAtPosition; }

        public void SetLookAtWeight(float weight, float bodyWeight = 0f, float headWeight = 1f, float eyesWeight = 0f, float clampWeight = 0.5f)
        {
            // Only the overall weight is kept here, and the body, head, eyes and clamp weights
            // that Unity applies are dropped.
            m_lookAtWeight = weight;
        }
    }
}

using System;
using System.Collections.Generic;
using AI;
using StandIn;
using UnityEngine;
using UnityEngine.AI;

namespace Game.Tests.Fixtures
{
    /// <summary>
    /// An enemy as a level holds it: Enemy with its AIBehavior and pattern asset, NavMeshAgent, an
    /// Animator whose controller lists the states the enemy code and its state behaviours use,
    /// a sword in the right hand, GroupBehavior, a body renderer, the death effect with its life
    /// particles (a 0.5 s burst of 1 s particles), tag "Enemy" on layer Enemy, 100 HP, 100
    /// stamina, hpLife 20; reaction tables filled with one value each (hit reaction 1, recoil 2,
    /// block 3, parry 5, defense ratio 1). The sword has no trace, so the enemy's swings hurt no
    /// one. Also the AIDirector that ticks enemies and a dementor prefab for the spawners.
    /// </summary>
    public static class EnemyFixture
    {
        public const int HitReactionValue = 1, RecoilValue = 2, BlockValue = 3, ParryValue = 5;

        /// <summary>
        /// The AIDirector object. Its Start caches the enemies present then; a level schedules
        /// them through AIDirector.OnRespawn (LevelManager) or RegisterEnemies (WorldSector).
        /// </summary>
        public static AIDirector Director()
        {
            AIDirector director = null;
            Engine.Build(() => director = new GameObject("AIDirector").AddComponent<AIDirector>());
            return director;
        }

        /// <summary>
        /// A director over the enemies already built, scheduled as LevelManager.InitFSM does
        /// (AIDirector.OnRespawn) once a frame has started everything.
        /// </summary>
        public static AIDirector StartDirector()
        {
            AIDirector director = Director();
            Engine.Step(1);
            AIDirector.OnRespawn();
            return director;
        }

        /// <summary>
        /// Builds one enemy at position, facing -Z unless rotated by configure, hunting the object
        /// tagged Player. With no pattern it gets a single 1 s Pause node. configure runs before
        /// the enemy wakes (its Start runs at the next step).
        /// </summary>
        public static Enemy Build(Vector3 position, AIPattern pattern = null, Action<Enemy> configure = null)
        {
            Enemy enemy = null;
            Engine.Build(() =>
            {
                GameObject go = Rig("Enemy", position);
                DeathEffect(go, "LifeParticles");
                enemy = go.AddComponent<Enemy>();
                enemy.targetTag = "Player";
                enemy.maxHealth = 100;
                enemy.maxStamina = 100f;
                enemy.hpLife = 20f;
                enemy.stunTime = 1f;
                enemy.knockdownTime = 1f;
                enemy.alertStatusTimer = 2f;
                enemy.attackBlockStrength = 2;
                enemy.reactionForce = Table<HitReactionForce, int>(HitReactionValue);
                enemy.recoilReaction = Table<RecoilReaction, int>(RecoilValue);
                enemy.blockReaction = Table<BlockReaction, int>(BlockValue);
                enemy.parryReaction = Table<HitReactionForce, int>(ParryValue);
                enemy.defenseRatio = Table<DefenseRatio, float>(1f);
                enemy.aiBehavior.SetPattern(pattern ?? Pattern(Node<Pause>(n => n.duration = 1f)));
                configure?.Invoke(enemy);
            });
            return enemy;
        }

        static int s_dementors;

        /// <summary>
        /// A dementor prefab (Resources "Enemies/Dementor&lt;n&gt;"), as the spawners' prefab lists
        /// hold it: the enemy rig with Dementor, its vanish and dead effects, 30 HP, chase speed
        /// 1.5. Spawned dementors hunt Arianna.current.
        /// </summary>
        public static GameObject DementorPrefab(AIPattern pattern = null)
        {
            string path = "Enemies/Dementor" + (++s_dementors);
            Engine.RegisterPrefab(path, () =>
            {
                GameObject go = Rig("Dementor", Vector3.zero);
                var dementor = go.AddComponent<Dementor>();
                PlayerFixture.Set(dementor, "vanishEffect", DeathEffect(go, "VanishParticles"));
                PlayerFixture.Set(dementor, "deadEffect", DeathEffect(go, "LifeParticles"));
                dementor.maxHealth = 30;
                dementor.chaseSpeed = 1.5f;
                dementor.hpLife = 5f;
                dementor.aiBehavior.SetPattern(pattern ?? Pattern(Node<Pause>(n => n.duration = 1f)));
                return go;
            });
            return Resources.Load<GameObject>(path);
        }

        // Body, senses, hands with a sword in the right, melee manager and group behaviour.
        static GameObject Rig(string name, Vector3 position)
        {
            var go = new GameObject(name);
            go.tag = "Enemy";
            go.layer = LayerMask.NameToLayer("Enemy");
            go.transform.position = position;
            go.transform.rotation = Quaternion.LookRotation(Vector3.back);

            var capsule = go.AddComponent<CapsuleCollider>();
            capsule.center = new Vector3(0f, 0.9f, 0f);
            capsule.height = 1.8f;
            capsule.radius = 0.4f;
            go.AddComponent<Rigidbody>();
            go.AddComponent<NavMeshAgent>();
            go.AddComponent<Animator>().runtimeAnimatorController = Controller();
            go.AddComponent<vFootStepFromTexture>();

            PlayerFixture.Child(go.transform, "Head", new Vector3(0f, 1.7f, 0f));
            PlayerFixture.Child(PlayerFixture.Child(go.transform, "LeftHand", new Vector3(-0.4f, 1f, 0f)), "Weapons", Vector3.zero);
            Sword(PlayerFixture.Child(PlayerFixture.Child(go.transform, "RightHand", new Vector3(0.4f, 1f, 0f)), "Weapons", Vector3.zero));
            go.AddComponent<iMeleeManager>();
            go.AddComponent<GroupBehavior>();
            var body = PlayerFixture.Child(go.transform, "Body", Vector3.zero).gameObject.AddComponent<SkinnedMeshRenderer>();
            body.sharedMaterial = new Material((Shader)null) { name = name + "Body" };
            return go;
        }

        // An EnemyDeathEffect dissolving the body, with its particles (a 0.5 s burst of 1 s
        // particles) drawn by a MultiParticlesMagnet.
        static EnemyDeathEffect DeathEffect(GameObject go, string particlesName)
        {
            var particles = PlayerFixture.Child(go.transform, particlesName, Vector3.up).gameObject;
            var ps = particles.AddComponent<ParticleSystem>();
            var main = ps.main;
            main.loop = false;
            main.playOnAwake = false;
            main.duration = 0.5f;
            main.startLifetime = 1f;
            main.startSpeed = 1f;
            var magnet = particles.AddComponent<MultiParticlesMagnet>();
            magnet.systems = new[] { ps };
            magnet.speed = 1f;
            magnet.pow = 1f;
            var death = go.AddComponent<EnemyDeathEffect>();
            death.effectParticleSystem = ps;
            death.fadeSpeed = 2f;
            PlayerFixture.Set(death, "renderers", new List<Renderer> { go.transform.Find("Body").GetComponent<Renderer>() });
            return death;
        }

        /// <summary>A pattern asset whose root is the first node given.</summary>
        public static AIPattern Pattern(params AIAction[] nodes)
        {
            var pattern = ScriptableObject.CreateInstance<AIPattern>();
            pattern.actions = new List<AIAction>(nodes);
            pattern.rootNode = nodes[0];
            return pattern;
        }

        /// <summary>A pattern node asset with its outputs wired in order (null = back to root).</summary>
        public static T Node<T>(Action<T> set = null, params AIAction[] outputs) where T : AIAction
        {
            var node = ScriptableObject.CreateInstance<T>();
            node.outputs = outputs.Length > 0 ? outputs : new AIAction[node.MaxAllowedOutputs];
            set?.Invoke(node);
            return node;
        }

        /// <summary>The pattern node the enemy's AIBehavior is running.</summary>
        public static AIAction CurrentNode(AgentAI agent) => (AIAction)PlayerFixture.Get(agent.aiBehavior, "currentAction");

        /// <summary>The controller's move to the attack state that the MeleeAttack trigger asks for.</summary>
        public static void PlayAttack(Enemy enemy)
        {
            enemy.animator.ResetTrigger("MeleeAttack");
            enemy.animator.Play("Attack", 1);
        }

        /// <summary>The enemy's serialized patrol state (its pathArea is scene data).</summary>
        public static PatrolAction Patrol(Enemy enemy) => (PatrolAction)PlayerFixture.Get(enemy, "patrol");

        /// <summary>
        /// The controller stand-in: Base Layer (Idle, Roll and Dash as the code plays them, Dead)
        /// and FullBody (Empty, whose ResetAttackBehavior ends an attack, and Attack with its
        /// vMeleeAttackBehaviour, falling back to Empty after 1 s); extra states go to the end.
        /// The stand-in follows no trigger or bool: tests enter Dead and Attack as the real
        /// controller would (PlayAttack).
        /// </summary>
        public static RuntimeAnimatorController Controller(params AnimatorStateDefinition[] extra)
        {
            var controller = new RuntimeAnimatorController();
            controller.layers.Add(new AnimatorLayerDefinition { name = "Base Layer" });
            controller.layers.Add(new AnimatorLayerDefinition { name = "FullBody", defaultWeight = 1f });
            controller.states.Add(new AnimatorStateDefinition { name = "Idle", loop = true });
            controller.states.Add(new AnimatorStateDefinition { name = "Roll", tag = "Roll", length = 0.8f, next = "Idle", behaviours = { ScriptableObject.CreateInstance<RollBehavior>() } });
            controller.states.Add(new AnimatorStateDefinition { name = "Dash", tag = "Dash", length = 0.5f, next = "Idle" });
            controller.states.Add(new AnimatorStateDefinition { name = "Dead", length = 1f });
            controller.states.Add(new AnimatorStateDefinition { name = "Empty", layer = 1, loop = true, behaviours = { ScriptableObject.CreateInstance<ResetAttackBehavior>() } });
            var attack = ScriptableObject.CreateInstance<vMeleeAttackBehaviour>();
            attack.attackParams = new AttackParams { attackName = "slash" };
            controller.states.Add(new AnimatorStateDefinition { name = "Attack", tag = "Attack", layer = 1, length = 1f, next = "Empty", behaviours = { attack } });
            controller.states.AddRange(extra);
            return controller;
        }

        static void Sword(Transform handler)
        {
            Transform sword = PlayerFixture.Child(handler, "Sword", Vector3.zero);
            sword.gameObject.AddComponent<BoxCollider>();
            sword.gameObject.AddComponent<Rigidbody>();
            var weapon = sword.gameObject.AddComponent<vMeleeWeapon>();
            weapon.weaponClass = vMeleeWeapon.WeaponClass.Sword;
            weapon.damage = 10f;
            weapon.staminaDamage = 10f;
            weapon.attackStrength = 2;
            weapon.defenseStrength = 2;
            weapon.defenseRange = 90f;
            weapon.weaponFx = ScriptableObject.CreateInstance<WeaponReactionFx>();
            var collectable = sword.gameObject.AddComponent<vCollectableMelee>();
            collectable.handler = "";
        }

        static TTable Table<TTable, T>(T value) where TTable : AttackDefenseReaction<T>
        {
            var table = ScriptableObject.CreateInstance<TTable>();
            for (int i = 0; i < table.table.Length; i++)
            {
                table.table[i] = value;
            }
            return table;
        }
    }
}

using StandIn;
using UnityEngine;
using UnityEngine.AI;

namespace Game.Tests
{
    /// <summary>
    /// The companion as a level holds her: Arianna (tag CompanionAI, layer CompanionAI) with her capsule, rigidbody,
    /// NavMeshAgent, an Animator whose controller lists the states her code plays, AriannaSounds, AriannaDissolve,
    /// AriannaDementorCircle (black hole child), InterestSensor, AgentLinkMover, her light and a rig (Hips/GrabLeftHand,
    /// Chest/GrabRightHand, Head). Around her the pieces she calls every frame when missing: the EventDispatcher and the
    /// DementorSpawnerAroundObject (spawning off while Progression.CanSpawnDementor is false); the level gets the variables
    /// her code reads when missing (level FINAL_BOSS and AriannaCall false, global ARIANNA_RADAR false and ARIANNA_DEAD 0)
    /// and its DeadSystem its companion parts (butterflies, respawn light).
    /// </summary>
    public static class CompanionFixture
    {
        // Builds her beside a built but not yet started player (PlayerFixture.Build(position, withCompanion: false)):
        // objects wake when this returns; the first step runs both Starts.
        public static Arianna Build(Teseo player, Vector3 position, AriannaState startState = AriannaState.Follow)
        {
            Arianna arianna = null;
            Engine.Build(() => arianna = Make(player, position, startState));
            return arianna;
        }

        // Build, then what the level start does with her (LevelManager.InitPlayerAndCompanion with no saved companion
        // state): one frame for Start, then ResetOnSave, which enters the start state at the frame's end; one more frame
        // runs that state once.
        public static Arianna Spawn(Teseo player, Vector3 position, AriannaState startState = AriannaState.Follow)
        {
            Arianna arianna = Build(player, position, startState);
            Engine.Step(1);
            arianna.ResetOnSave();
            Engine.Step(2);
            return arianna;
        }

        // Player at the origin and companion 2 m behind, both started as a level starts them.
        public static Arianna SpawnWithPlayer(AriannaState startState = AriannaState.Follow)
        {
            Teseo player = PlayerFixture.Build(Vector3.zero, withCompanion: false);
            return Spawn(player, new Vector3(0f, 0f, -2f), startState);
        }

        // Her animator controller: the states her code and state behaviours play or read ("Lifeless" falls to the
        // "Grounded" LifelessOnGround, SitDown to SitDownLoop, the kidnap starts to Kidnapped; Carried hands her body to
        // the carrier through UpdateAgentUpdatePos); parameters ReadyToMove 1 and CustomAction 0, as the locomotion curves
        // leave them. States the controller enters on its parameters (Dead, KidnapFailed, Carried) are entered by Play.
        public static RuntimeAnimatorController Controller()
        {
            var c = new RuntimeAnimatorController();
            var s = c.states;
            s.Add(new AnimatorStateDefinition { name = "Locomotion", loop = true });
            s.Add(new AnimatorStateDefinition { name = "Idle", loop = true });
            s.Add(new AnimatorStateDefinition { name = "Stay", length = 0.5f, next = "Locomotion" });
            s.Add(new AnimatorStateDefinition { name = "Follow", length = 0.5f, next = "Locomotion" });
            s.Add(new AnimatorStateDefinition { name = "Barile", loop = true });
            s.Add(new AnimatorStateDefinition { name = "SitDown", length = 1f, next = "SitDownLoop", behaviours = { ScriptableObject.CreateInstance<SitDown>() } });
            s.Add(new AnimatorStateDefinition { name = "SitDownLoop", loop = true });
            s.Add(new AnimatorStateDefinition { name = "SitUp", length = 1f, next = "Locomotion", behaviours = { ScriptableObject.CreateInstance<SitUp>() } });
            s.Add(new AnimatorStateDefinition { name = "SitBonFire", loop = true });
            s.Add(new AnimatorStateDefinition { name = "Prisoned", loop = true });
            s.Add(new AnimatorStateDefinition { name = "StartKidnapping", length = 1f, next = "Kidnapped" });
            s.Add(new AnimatorStateDefinition { name = "LifelessKidnapping", length = 1f, next = "Kidnapped" });
            s.Add(new AnimatorStateDefinition { name = "Kidnapped", loop = true });
            s.Add(new AnimatorStateDefinition { name = "KidnapFailed", loop = true });
            s.Add(new AnimatorStateDefinition { name = "Lifeless", length = 1f, next = "LifelessOnGround" });
            s.Add(new AnimatorStateDefinition { name = "LifelessOnGround", tag = "Grounded", loop = true });
            s.Add(new AnimatorStateDefinition { name = "Carried", loop = true, behaviours = { AgentPosition(false, false) } });
            s.Add(new AnimatorStateDefinition { name = "Dead", length = 2f });
            c.parameters.Add(new AnimatorControllerParameter { name = "ReadyToMove", type = AnimatorControllerParameterType.Int, defaultInt = 1 });
            c.parameters.Add(new AnimatorControllerParameter { name = "CustomAction", type = AnimatorControllerParameterType.Int });
            return c;
        }

        static UpdateAgentUpdatePos AgentPosition(bool updatePosition, bool collider)
        {
            var b = ScriptableObject.CreateInstance<UpdateAgentUpdatePos>();
            b.wantedUpdateState = updatePosition;
            b.enableCollider = collider;
            return b;
        }

        // A campfire (tag CampFire, with Campfire) whose NavMesh area within radius is SafeArea, and the
        // LightsourceManager that lists it (build before the first step: the manager collects campfires in Start).
        public static Campfire Campfire(Vector3 position, float radius)
        {
            Campfire fire = null;
            NavMeshMarks.Area(new Bounds(position, new Vector3(2f * radius, 4f, 2f * radius)), NavMesh.GetAreaFromName("SafeArea"));
            Engine.Build(() =>
            {
                var go = new GameObject("Campfire") { tag = "CampFire" };
                go.transform.position = position;
                fire = go.AddComponent<Campfire>();
                if (Object.FindObjectOfType<LightsourceManager>() == null)
                    new GameObject("LightsourceManager").AddComponent<LightsourceManager>();
            });
            return fire;
        }

        // A jail at position (child "Cage/jailTransform" where she is held, "jailOut" 2 m along +Z) and a checkpoint
        // beside it (RespawnPoint with a JailLink to the jail and the "player" and "arianna" spots), made the level's
        // current checkpoint; the level must be awake.
        public static Transform Jail(Vector3 position)
        {
            Transform jail = null;
            RespawnPoint checkpoint = null;
            Engine.Build(() =>
            {
                jail = new GameObject("Jail").transform;
                jail.position = position;
                PlayerFixture.Child(PlayerFixture.Child(jail, "Cage", Vector3.zero), "jailTransform", new Vector3(0f, 0f, 0.5f));
                PlayerFixture.Child(jail, "jailOut", new Vector3(0f, 0f, 2f));
                var cp = new GameObject("Checkpoint") { tag = "Respawn" };
                cp.transform.position = position + new Vector3(4f, 0f, 0f);
                PlayerFixture.Child(cp.transform, "player", Vector3.zero);
                PlayerFixture.Child(cp.transform, "arianna", new Vector3(0f, 0f, -1f));
                cp.AddComponent<JailLink>().nearestJail = jail;
                checkpoint = cp.AddComponent<RespawnPoint>();
            });
            GameController.GetInstance<LevelManager>().SetCheckpoint(checkpoint);
            return jail;
        }

        static Arianna Make(Teseo player, Vector3 position, AriannaState startState)
        {
            var go = new GameObject("Arianna") { tag = "CompanionAI", layer = LayerMask.NameToLayer("CompanionAI") };
            go.transform.position = position;
            var capsule = go.AddComponent<CapsuleCollider>();
            capsule.center = new Vector3(0f, 0.8f, 0f);
            capsule.radius = 0.25f;
            capsule.height = 1.6f;
            go.AddComponent<Rigidbody>();
            go.AddComponent<Animator>().runtimeAnimatorController = Controller();
            var agent = go.AddComponent<NavMeshAgent>();
            agent.speed = 0f;

            Transform hips = PlayerFixture.Child(go.transform, "Hips", new Vector3(0f, 0.9f, 0f));
            PlayerFixture.Child(hips, "GrabLeftHand", new Vector3(-0.2f, 0f, 0f));
            Transform chest = PlayerFixture.Child(PlayerFixture.Child(hips, "Spine", new Vector3(0f, 0.2f, 0f)), "Chest", new Vector3(0f, 0.2f, 0f));
            PlayerFixture.Child(chest, "GrabRightHand", new Vector3(0.2f, 0f, 0f));
            PlayerFixture.Child(chest, "Head", new Vector3(0f, 0.3f, 0f));

            var sounds = go.AddComponent<AriannaSounds>();
            sounds.spatialSource = PlayerFixture.Child(go.transform, "Voice", Vector3.up).gameObject.AddComponent<AudioSource>();
            sounds.nonSpatialSource = PlayerFixture.Child(go.transform, "Scream", Vector3.up).gameObject.AddComponent<AudioSource>();
            sounds.moaningClips = new[] { Clip("Moan") };
            sounds.breathlessness = new[] { Clip("Breath") };
            sounds.scream = new[] { Clip("Scream") };
            sounds.followClip = new[] { Clip("Follow") };
            sounds.stayClip = new[] { Clip("Stay") };
            sounds.fear = Clip("Fear");
            sounds.dead = Clip("Dead");
            sounds.hit = Clip("Hit");
            sounds.giggle = Clip("Giggle");
            sounds.moaningInterval = 2f;
            sounds.breathelssInterval = 2f;
            sounds.screamInterval = 2f;

            var dissolve = go.AddComponent<AriannaDissolve>();
            dissolve.fadeSpeed = 2f;
            dissolve.effectParticleSystem = Particles(go.transform, "DissolveFx", 0.5f);
            var body = PlayerFixture.Child(go.transform, "Body", Vector3.zero).gameObject.AddComponent<SkinnedMeshRenderer>();
            body.sharedMaterial = new Material((Shader)null) { name = "AriannaBody" };
            PlayerFixture.Set(dissolve, "renderers", new System.Collections.Generic.List<Renderer> { body });

            var circle = go.AddComponent<AriannaDementorCircle>();
            circle.kidnapTime = 3f;
            circle.maxAttackingDementors = 4;
            circle.dementorTimeFactor = 1f;
            circle.lifelessTimeFactor = 0.5f;
            circle.groundStunTime = 2f;
            circle.blackHole = PlayerFixture.Child(go.transform, "BlackHole", Vector3.up).gameObject;
            circle.blackHole.AddComponent<EffectSettings>();
            circle.blackHole.SetActive(false);

            var sensor = go.AddComponent<InterestSensor>();
            sensor.radius = 15f;
            sensor.enemySenseRadius = 5f;
            sensor.layerMask = LayerMask.GetMask("Default");
            sensor.enemyMask = LayerMask.GetMask("Enemy");
            sensor.raycastOffset = 1f;
            sensor.sensePeriod = 0.25f;

            go.AddComponent<AgentLinkMover>().method = OffMeshLinkMoveMethod.Parabola;

            var arianna = go.AddComponent<Arianna>();
            arianna.groundLayer = LayerMask.GetMask("Default", "Ground");
            arianna.groundMinDist = 0.1f;
            arianna.airborneThreshold = 0.5f;
            arianna.smoothSpeed = 4f;
            arianna.windUp = 1f;
            arianna.controlLo = 0.05f;
            arianna.speedOffset = 0.3f;
            PlayerFixture.Set(arianna, "chaseSpeed", 3f);
            PlayerFixture.Set(arianna, "moveToSpeed", 2f);
            PlayerFixture.Set(arianna, "rightOffset", 0.6f);
            PlayerFixture.Set(arianna, "backOffset", 0.2f);
            PlayerFixture.Set(arianna, "handByHandStartDistance", 2.5f);
            PlayerFixture.Set(arianna, "handByHandMaxDistance", 4f);
            PlayerFixture.Set(arianna, "handbyHandExtraSpeed", 0.2f);
            PlayerFixture.Set(arianna, "staminaPerSecond", 25f);
            PlayerFixture.Set(arianna, "breathnessDuration", 4f);
            PlayerFixture.Set(arianna, "staminaConsumeSpeed", AnimationCurve.Linear(0f, 0f, 1f, 1f));
            arianna.arrivalRadius = 2f;
            arianna.enemySenseRange = 6f;
            arianna.timeToCampfire = 3f;
            arianna.moveToCampfireDist = 5f;
            arianna.distanceBeforeFollow = 3f;
            arianna.maxLightGlobes = 3;
            PlayerFixture.Set(arianna, "ariannaLightSource", PlayerFixture.Child(go.transform, "Light", Vector3.up).gameObject.AddComponent<Light>());
            PlayerFixture.Set(arianna, "lightIntensity", 2f);
            PlayerFixture.Set(arianna, "lightRange", 6f);
            arianna.maxHealth = 1;
            arianna.maxStamina = 100f;
            arianna.lifelessTime = 10f;
            arianna.lifelessRestoreTime = 2f;
            arianna.startState = startState;
            arianna.interestSensor = sensor;

            MakeWorld(arianna);
            return arianna;
        }

        // What she reaches every frame or on death: the event hub, the dementor ring spawner, the companion parts of
        // the level's DeadSystem.
        static void MakeWorld(Arianna arianna)
        {
            if (Object.FindObjectOfType<EventDispatcher>() == null)
                new GameObject("EventDispatcher").AddComponent<EventDispatcher>();

            if (Object.FindObjectOfType<DementorSpawnerAroundObject>() == null)
            {
                var spawner = new GameObject("DementorSpawner").AddComponent<DementorSpawnerAroundObject>();
                spawner.targetObject = arianna;
                spawner.playerDistanceToActivate = 10f;
                spawner.spawnRadius = 5f;
                spawner.activationDelay = 3f;
                spawner.numToSpawn = 3;
                spawner.rayCastPoints = 8;
                spawner.prefabs = new GameObject[0];
            }

            LevelManager level = Object.FindObjectOfType<LevelManager>();
            if (level == null) return;
            // The variables her code reads: level FINAL_BOSS and AriannaCall, global ARIANNA_RADAR and ARIANNA_DEAD
            // (Keys.Contains: ContainsKey logs a miss as an error).
            var levelVariables = (VariantDict)PlayerFixture.Get(level, "levelVariables");
            if (!levelVariables.Keys.Contains("FINAL_BOSS")) levelVariables.Set("FINAL_BOSS", false);
            if (!levelVariables.Keys.Contains("AriannaCall")) levelVariables.Set("AriannaCall", false);
            var progression = (ProgressionData)(PlayerFixture.Get(level, "runtimeData") ?? PlayerFixture.Get(level, "progressionData"));
            if (!progression.variables.Keys.Contains("ARIANNA_RADAR")) progression.variables.Set("ARIANNA_RADAR", false);
            if (!progression.variables.Keys.Contains("ARIANNA_DEAD")) progression.variables.Set("ARIANNA_DEAD", 0);

            if (level.deadSystem != null && level.deadSystem.bufferfliesDead == null)
            {
                DeadSystem dead = level.deadSystem;
                dead.bufferfliedsDeadContainer = new GameObject("Butterflies");
                dead.bufferfliesDead = Particles(dead.bufferfliedsDeadContainer.transform, "ButterflyFx", 1f);
                dead.bufferfliedsDeadContainer.SetActive(false);
                dead.ariannaRespawnLight = new GameObject("RespawnLight");
                dead.ariannaRespawnLight.SetActive(false);
            }
        }

        // A one-shot particle effect of the given duration, stopped until played.
        static ParticleSystem Particles(Transform parent, string name, float duration)
        {
            var ps = PlayerFixture.Child(parent, name, Vector3.zero).gameObject.AddComponent<ParticleSystem>();
            var main = ps.main;
            main.duration = duration;
            main.loop = false;
            main.playOnAwake = false;
            main.startLifetime = 0.25f;
            return ps;
        }

        static AudioClip Clip(string name)
        {
            return AudioClip.Create(name, 44100, 1, 44100, false);
        }
    }
}

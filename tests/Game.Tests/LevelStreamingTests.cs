/*
 * Checks WorldStreaming as it swaps the chunk scenes of a level built from two WorldSectors. Each
 * sector is paired with a WorldChunk whose scene ChunkScene registers before the level starts.
 * LoadSector, or a WorldChunkLoader, is expected to activate the target sector and load its chunk
 * scene, unload the other, save the state of the sector being left, and register the new scene's
 * lights and audio with the culling managers. The fields hold what StartWorld creates so each test
 * can drive and inspect it.
 */
using StandIn;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>World streaming: sectors in the level scene, their chunk scenes loaded additively, culling registered.</summary>
    public class LevelStreamingTests : TestBase
    {
        /// <summary>
        /// Assigned inside StartWorld's build callback and read by the tests after it returns.
        /// </summary>
        WorldStreaming world;
        WorldSector forest, castle;
        WorldChunk forestChunk, castleChunk;
        SaveGameObjectActive torch;
        RespawnPoint gate;
        Light castleLamp;

        /// <summary>
        /// The castle sector and its checkpoint sit 200 units along x.
        /// </summary>
        static readonly Vector3 Castle = new Vector3(200f, 0f, 0f);

        // A chunk scene "Scene/<path>": its WorldChunkData over a shadow-casting "Light" lamp and a looping 3D source at position.
        static void ChunkScene(string path, Vector3 position)
        {
            // Registered by name only: the chunk scene's objects are created when it loads.
            Engine.RegisterScene(-1, "Scene/" + path, () =>
            {
                var data = new GameObject("ChunkData").AddComponent<WorldChunkData>();
                var lamp = new GameObject("Lamp") { tag = "Light" }.AddComponent<Light>();
                lamp.shadows = LightShadows.Soft;
                lamp.transform.SetParent(data.transform, false);
                lamp.transform.position = position;
                var source = new GameObject("Brook").AddComponent<AudioSource>();
                source.transform.SetParent(data.transform, false);
                source.transform.position = position;
                // One second of mono audio: 44,100 samples at 44,100 Hz.
                source.clip = AudioClip.Create("Brook", 44100, 1, 44100, false);
                source.loop = true;
                source.playOnAwake = true;
                // Fully 3D with a 20-unit range. The streaming test expects this source disabled
                // by audio culling once the castle chunk loads.
                source.spatialBlend = 1f;
                source.maxDistance = 20f;
                // Runs after the lamp and source are parented under it; the test later reads
                // sources[0] from it.
                data.UpdateChildrens();
            });
        }

        // The level over two sectors: "Forest" (the Default checkpoint, a saved torch) streamed from "Forest/A", and
        // "Castle" at (200, 0, 0) (checkpoint "Gate", a lamp) from "Castle/B"; light and audio managers.
        LevelFixture.Level StartWorld()
        {
            // Both scenes are registered before Start, so the forest chunk can already be loaded
            // when StartWorld returns.
            ChunkScene("Forest/A", new Vector3(0f, 0f, 5f));
            ChunkScene("Castle/B", Castle + new Vector3(0f, 0f, 5f));
            return LevelFixture.Start(l =>
            {
                forest = new GameObject("Forest").AddComponent<WorldSector>();
                // Keeps the default checkpoint's world position while it moves under the forest
                // sector.
                l.checkpoint.transform.SetParent(forest.transform, true);
                torch = new GameObject("Torch").AddComponent<SaveGameObjectActive>();
                // The torch's save key, read back from the save after the forest is left.
                torch.key = "Torch1";
                torch.transform.SetParent(forest.transform, false);

                castle = new GameObject("Castle").AddComponent<WorldSector>();
                castle.transform.position = Castle;
                // The checkpoint is created at the castle position and reparented keeping that
                // position.
                gate = LevelFixture.Checkpoint("Gate", Castle);
                gate.transform.SetParent(castle.transform, true);
                castleLamp = new GameObject("CastleLamp").AddComponent<Light>();
                castleLamp.shadows = LightShadows.Hard;
                castleLamp.transform.SetParent(castle.transform, false);
                // Each sector gathers its children after all of them have been added.
                forest.UpdateChildrens();
                castle.UpdateChildrens();

                var streaming = new GameObject("World");
                forestChunk = new GameObject("ForestChunk").AddComponent<WorldChunk>();
                forestChunk.scenePath = "Forest/A";
                forestChunk.sector = forest;
                castleChunk = new GameObject("CastleChunk").AddComponent<WorldChunk>();
                castleChunk.scenePath = "Castle/B";
                castleChunk.sector = castle;
                world = streaming.AddComponent<WorldStreaming>();
                world.sectors = new System.Collections.Generic.List<WorldChunk> { forestChunk, castleChunk };
                // No delay before the loader and tip appear, and a one-second minimum time on
                // screen, which the slow-load test relies on.
                world.showLoadingTime = 0f;
                world.showTooltipTime = 0f;
                world.minShowTime = 1f;

                var lights = new GameObject("Lights").AddComponent<LightsourceManager>();
                lights.LM_active = true;
                // Light culling is switched on with a 30-unit range and a 10-unit shadow range.
                lights.maxLightDistance = 30f;
                lights.maxInShadowDist = 10f;
                var audio = new GameObject("Audio").AddComponent<AudioManager>();
                audio.gameMixer = new AudioMixer();
                // The culling system is created on the audio object and given to the manager.
                audio.cullingSystem = audio.gameObject.AddComponent<AudioCullingSystem>();
            });
        }

        /// <summary>
        /// Checks by the chunk's path, as registered scenes are loaded.
        /// </summary>
        static bool Loaded(string path) => SceneManager.GetSceneByName(path).isLoaded;

        [Fact]
        public void LevelStreaming_LoadingASectorSwapsTheChunkScenesSavesTheSectorLeftAndRegistersTheNewCulling()
        {
            SaveManager save = LevelFixture.Services();
            StartWorld();
            // At start only the forest chunk is loaded and only the forest sector is active.
            Assert.True(Loaded("Forest/A"));
            Assert.False(Loaded("Castle/B"));
            Assert.True(forest.gameObject.activeSelf);
            Assert.False(castle.gameObject.activeSelf);

            // Turned off before leaving, so the save made on leaving must record false.
            torch.gameObject.SetActive(false);
            world.LoadSector(castle);
            // Loading is reported from the moment the call is made.
            Assert.True(world.IsLoading);
            StepSeconds(2f);
            Assert.False(world.IsLoading);
            Assert.True(Loaded("Castle/B"));
            Assert.False(Loaded("Forest/A"));
            Assert.True(castle.gameObject.activeSelf);
            Assert.False(forest.gameObject.activeSelf);
            Assert.Same(castle, world.currentSector);
            // The read defaults to true, so false can only come from the saved value.
            Assert.False(save.context.gameData.GetBool("Torch1", true));
            // Two lights are registered after the swap.
            Assert.Equal(2, LightsourceManager.instance.total);
            // Audio culling has already disabled the new chunk's looping source.
            Assert.False(Object.FindObjectOfType<WorldChunkData>().sources[0].enabled);
            LevelFixture.NoExceptions();
        }

        [Fact]
        public void LevelStreaming_ASlowLoadShowsTheLoaderAndATipForAtLeastTheirTime()
        {
            LevelFixture.Services();
            StartWorld();
            // The castle scene is kept from activating, so the load stays in progress and the
            // loader stays up.
            castleChunk.activateScene = false;
            world.LoadSector(castle);
            Step(8);
            string screen = ScreenReader.Read();
            Assert.Contains("Loading", screen);
            Assert.Contains("A tip", screen);
            // After 1.5 s, past the one-second minimum, the tip is gone while the load is still
            // held.
            StepSeconds(1.5f);
            Assert.DoesNotContain("A tip", ScreenReader.Read());
        }

        [Fact]
        public void LevelStreaming_AChunkLoaderFadesLoadsAndStartsItsInteractionWithThePlayer()
        {
            LevelFixture.Services();
            var level = StartWorld();
            Interactor after = null;
            WorldChunkLoader loader = null;
            Engine.Build(() =>
            {
                loader = new GameObject("ToCastle").AddComponent<WorldChunkLoader>();
                loader.sector = castle;
                after = new GameObject("Arrival").AddComponent<Interactor>();
                // The arrival interactor turns the jail off, so a hidden jail shows that it ran
                // after the load.
                after.activations.Add(new EnableGameObject { target = level.jail.gameObject, active = false });
                loader.postLoadInteractor = after;
            });
            loader.LoadChunk();
            // Within 3 frames the fade is on and input is cut.
            Step(3);
            Assert.True(level.fade.image.enabled);
            Assert.False(GameService.controllerManager.enabled);
            // After 3 s the castle is active, input is back, the fade is off, and the post-load
            // interaction has run.
            StepSeconds(3f);
            Assert.True(castle.gameObject.activeSelf);
            Assert.True(GameService.controllerManager.enabled);
            Assert.False(level.fade.image.enabled);
            Assert.False(level.jail.gameObject.activeSelf);
            LevelFixture.NoExceptions();
        }

        [Fact]
        public void LevelStreaming_ARespawnStreamsTheCheckpointsSectorBack()
        {
            LevelFixture.Services();
            var level = StartWorld();
            // Moves to the castle first, so the restart has to stream the checkpoint's forest
            // sector back in.
            world.LoadSector(castle);
            StepSeconds(2f);
            level.manager.RestartLevel();
            StepSeconds(3f);
            Assert.True(forest.gameObject.activeSelf);
            Assert.False(castle.gameObject.activeSelf);
            Assert.True(Loaded("Forest/A"));
            Assert.Equal(LevelFixture.DefaultCheckpoint, level.player.transform.position);
        }
    }
}

/*
 * Tests of pooled sounds, ambience, sound hooks, fades and distance culling. Each test builds a
 * scene, usually a player and an AudioManager from the shared helpers, plays sounds, steps the
 * engine and checks the AudioSources it finds. Tag, Clip and Manager are internal so other test
 * classes can reuse them. Playing() scans every AudioSource in the scene, so its counts hold only
 * because nothing else in these scenes plays. The culling tests build their sources in
 * CullingScene, which must register them before calling InitCulling.
 */
using System.Collections.Generic;
using System.Linq;
using StandIn;
using UnityEngine;
using UnityEngine.Audio;
using Xunit;

namespace Game.Tests
{
    /// <summary>Pooled sounds, the mixer, the ambience stack, the sound hooks and the distance culling of scene sources.</summary>
    public class FxAudioTests : TestBase
    {
        /// <summary>
        /// tagHash comes from the same name through Animator.StringToHash, so playing by hash finds
        /// this asset. The fixed 1.2 pitch lets tests check that the tag's settings reach the
        /// source. maxInstances 0 is the default.
        /// </summary>
        internal static AudioTag Tag(string name, float maxDistance = 20f, int maxInstances = 0, bool is2D = false)
        {
            var tag = ScriptableObject.CreateInstance<AudioTag>();
            tag.name = name;
            tag.tagHash = Animator.StringToHash(name);
            tag.maxDistance = maxDistance;
            tag.maxInstances = maxInstances;
            tag.is2D = is2D;
            tag.pitch = 1.2f;
            return tag;
        }

        /// <summary>
        /// Mono at 44.1 kHz with 44100 × seconds samples, truncated: the default 1 s gives 44100
        /// and 10 s gives 441000. Tests step 1.1 s to get past the end of a 1 s clip.
        /// </summary>
        internal static AudioClip Clip(string name, float seconds = 1f) => AudioClip.Create(name, (int)(44100 * seconds), 1, 44100, false);

        /// <summary>
        /// Fields are set inside Engine.Build so they are in place before the manager wakes. The
        /// pool has 4 sources and an 8-instance limit. With no tags passed, the tag list stays
        /// empty.
        /// </summary>
        internal static AudioManager Manager(params AudioTag[] tags)
        {
            AudioManager manager = null;
            Engine.Build(() =>
            {
                manager = Make<AudioManager>();
                manager.maxSources = 4;
                manager.maxInstances = 8;
                manager.gameMixer = new AudioMixer();
                manager.tags = ScriptableObject.CreateInstance<AudioTags>();
                manager.tags.soundTags.AddRange(tags);
                manager.cullingSystem = manager.gameObject.AddComponent<AudioCullingSystem>();
            });
            return manager;
        }

        static List<AudioSource> Playing() => Object.FindObjectsOfType<AudioSource>().Where(s => s.isPlaying).ToList();

        [Fact]
        public void PlaySoundPlaysAPooledSourceSetUpFromItsTagAndReturnsItWhenTheClipEnds()
        {
            PlayerFixture.Spawn(Vector3.zero);
            var tag = Tag("Steps");
            Manager(tag);
            var clip = Clip("step");

            // 3 m from the player at the origin, well inside the tag's 20 m.
            var sound = AudioManager.PlaySound(clip, tag, new Vector3(3f, 0f, 0f));
            var source = Assert.Single(Playing());
            Assert.Same(clip, source.clip);
            Assert.Equal(new Vector3(3f, 0f, 0f), source.transform.position);
            // maxDistance and pitch come from the tag. spatialBlend is 1 because the tag is not
            // 2D.
            Assert.Equal((20f, 1.2f, 1f), (source.maxDistance, source.pitch, source.spatialBlend));

            // A volume set on the handle reaches the source only after a step.
            sound.volume = 0.5f;
            Step();
            Assert.Equal(0.5f, source.volume);

            // After 1.1 s the 1 s clip has ended. The source is back under "AudioPool", inactive,
            // with its clip cleared.
            StepSeconds(1.1f);
            Assert.False(source.gameObject.activeSelf);
            Assert.Equal("AudioPool", source.transform.parent.name);
            Assert.Null(source.clip);
        }

        [Fact]
        public void StoppingTheHandleFreesItsSourceForTheNextSound()
        {
            PlayerFixture.Spawn(Vector3.zero);
            var tag = Tag("Steps");
            Manager(tag);
            // A 10 s clip, so it is still playing when it is stopped.
            var sound = AudioManager.PlaySound(Clip("long", 10f), tag, Vector3.zero);
            var first = Assert.Single(Playing());

            // Stop(true) silences the source at once, before any step.
            sound.Stop(true);
            Assert.Empty(Playing());
            // The step frees the source, so the next sound reuses that same one. A further sound
            // takes a second source.
            Step();
            AudioManager.PlaySound(Clip("next"), tag, Vector3.zero);
            Assert.Same(first, Assert.Single(Playing()));
            AudioManager.PlaySound(Clip("after"), tag, Vector3.zero);
            Assert.Equal(2, Playing().Count);
        }

        [Theory]
        [InlineData(false, 24f, true)]
        [InlineData(false, 26f, false)]
        [InlineData(true, 100f, true)]
        public void A3DSoundStartsOnlyWithinItsMaxDistancePlusTheBufferFromThePlayer(bool is2D, float distance, bool plays)
        {
            // The player stands at z 10 and the sound is placed distance metres beyond. With a 20
            // m reach, 24 m plays and 26 m is refused, so the buffer lies between 4 and 6 m. A 2D
            // tag still plays at 100 m. A refused sound returns null and uses no source.
            PlayerFixture.Spawn(new Vector3(0f, 0f, 10f));
            var tag = Tag("Hit", maxDistance: 20f, is2D: is2D);
            Manager(tag);

            var sound = AudioManager.PlaySound(Clip("hit"), tag, new Vector3(0f, 0f, 10f + distance));

            Assert.Equal(plays, sound != null);
            Assert.Equal(plays ? 1 : 0, Playing().Count);
        }

        [Fact]
        public void ATagPlaysAtMostItsInstanceLimitAtOnce()
        {
            PlayerFixture.Spawn(Vector3.zero);
            var tag = Tag("Bell", maxInstances: 1);
            Manager(tag);

            // With maxInstances 1, a second sound of the tag is refused while the first plays.
            Assert.NotNull(AudioManager.PlaySound(Clip("bell"), tag, Vector3.zero));
            Assert.Null(AudioManager.PlaySound(Clip("bell2"), tag, Vector3.zero));

            // After 1.1 s the first 1 s bell has ended, so the tag accepts another sound.
            StepSeconds(1.1f);
            Assert.NotNull(AudioManager.PlaySound(Clip("bell3"), tag, Vector3.zero));
        }

        [Fact]
        public void APrefabSoundPlaysTheClipOfItsOwnSourceReturnsToThePrefabPoolAndWhen2DSkipsTheDistanceCheck()
        {
            PlayerFixture.Spawn(Vector3.zero);
            var tag = Tag("Roar", maxInstances: 2);
            Manager(tag);
            var clip = Clip("roar");
            Engine.RegisterPrefab("Fx/Roar", () =>
            {
                var go = new GameObject("Roar");
                go.AddComponent<AudioSource>().clip = clip;
                return go;
            });
            // The prefab overload plays a clone named "Roar(Clone)" using the clip on the prefab's
            // own AudioSource.
            var prefab = Resources.Load<GameObject>("Fx/Roar");

            Assert.NotNull(AudioManager.PlaySound(prefab, tag, new Vector3(1f, 0f, 0f)));
            var source = Assert.Single(Playing());
            Assert.Equal("Roar(Clone)", source.name);
            Assert.Same(clip, source.clip);

            StepSeconds(1.1f);
            Assert.Empty(Playing());
            // Once the first clone has ended, a play by hash reuses that same clone.
            Assert.NotNull(AudioManager.PlaySound(prefab, tag.tagHash, Vector3.zero));
            Assert.Same(source, Assert.Single(Playing()));

            // Once the tag is 2D, a sound 100 m away still starts.
            tag.is2D = true;
            Assert.NotNull(AudioManager.PlaySound(prefab, tag, new Vector3(100f, 0f, 0f)));
        }

        [Fact]
        public void PlaySoundByHashFindsTheTagAndAnUnknownHashIsRefused()
        {
            PlayerFixture.Spawn(Vector3.zero);
            var tag = Tag("Voice", is2D: true);
            Manager(tag);

            // The 2D tag found by hash plays 500 m away with spatialBlend 0.
            Assert.NotNull(AudioManager.PlaySound(Clip("voice"), tag.tagHash, new Vector3(500f, 0f, 0f)));
            Assert.Equal(0f, Assert.Single(Playing()).spatialBlend);

            // 12345 matches no tag's hash. The call returns null and logs the hash as not found.
            Assert.Null(AudioManager.PlaySound(Clip("other"), 12345, Vector3.zero));
            Assert.Contains(Engine.LogLines, l => l.Contains("Tag 12345 not found"));
        }

        [Fact]
        public void WithEverySourceBusyOrWithoutATagASoundStaysSilentInsteadOfThrowing()
        {
            PlayerFixture.Spawn(Vector3.zero);
            var tag = Tag("Rain");
            Manager(tag);

            // Five 10 s sounds against a pool of four: the fifth is dropped without an error. The
            // tag's maxInstances of 0 does not stop the first four.
            for (int i = 0; i < 5; i++)
                AudioManager.PlaySound(Clip("drop" + i, 10f), tag, Vector3.zero);
            Assert.Equal(4, Playing().Count);

            // The cast selects the AudioTag overload. A null tag plays nothing and does not throw.
            AudioManager.PlaySound(Clip("untagged"), (AudioTag)null, Vector3.zero);
            Assert.Equal(4, Playing().Count);
        }

        [Fact]
        public void ASecondManagerIsRemovedAndTheFirstKeepsPlayingSounds()
        {
            PlayerFixture.Spawn(Vector3.zero);
            var tag = Tag("Steps");
            var first = Manager(tag);
            // After a step the second manager compares equal to null (Unity's check for destroyed
            // objects), and the first still plays sounds.
            var second = Manager(tag);
            Step();

            Assert.True(first != null && second == null);
            Assert.NotNull(AudioManager.PlaySound(Clip("step"), tag, Vector3.zero));
        }

        [Fact]
        public void WithoutAManagerPlaySoundReturnsNothing()
        {
            // No manager was built in this test, so PlaySound returns null.
            Assert.Null(AudioManager.PlaySound(Clip("x"), (AudioTag)null, Vector3.zero));
        }

        [Fact]
        public void DisableAndEnableGameSoundsSetTheMasterVolumeAndPauseTheListener()
        {
            // A manager with no tags is enough, since only the mixer and the listener are read.
            var manager = Manager();

            // Disabling sets MASTER_VOLUME to -100 and pauses the listener. Enabling sets it back
            // to 0 and unpauses it.
            AudioManager.DisableGameSounds();
            manager.gameMixer.GetFloat(AudioManager.MASTER_VOLUME, out float off);
            Assert.Equal((-100f, true), (off, AudioListener.pause));

            AudioManager.EnableGameSounds();
            manager.gameMixer.GetFloat(AudioManager.MASTER_VOLUME, out float on);
            Assert.Equal((0f, false), (on, AudioListener.pause));
        }

        /// <summary>
        /// Looping 5 s source with playOnAwake off, so it plays only once activated.
        /// </summary>
        static AmbienceSource Ambience(string name)
        {
            var ambience = Make<AmbienceSource>(name);
            ambience.source = ambience.gameObject.AddComponent<AudioSource>();
            ambience.source.playOnAwake = false;
            ambience.source.loop = true;
            ambience.source.clip = Clip(name, 5f);
            return ambience;
        }

        [Fact]
        public void TheLastAmbiencePushedPlaysAndPoppingItBringsBackTheOneBelow()
        {
            Manager();
            AmbienceSource forest = null, cave = null;
            Engine.Build(() => { forest = Ambience("Forest"); cave = Ambience("Cave"); });

            forest.Activate();
            Step();
            Assert.True(forest.source.isPlaying);

            // Activating Cave silences Forest. Deactivating Cave's object after that brings Forest
            // back.
            cave.Activate();
            Step();
            Assert.Equal((false, true), (forest.source.isPlaying, cave.source.isPlaying));

            cave.gameObject.SetActive(false);
            Step();
            Assert.True(forest.source.isPlaying);
        }

        [Fact]
        public void ACullableSourcePlaysThroughTheManagerAtItsPlaceUntilStopped()
        {
            PlayerFixture.Spawn(Vector3.zero);
            var tag = Tag("Fire");
            Manager(tag);
            CullableAudioSource fire = null;
            Engine.Build(() =>
            {
                // With playOnStart set, the first step plays the clip through a pooled source
                // placed at the fire's position, about 2.8 m from the player.
                fire = Make<CullableAudioSource>("Fire");
                fire.transform.position = new Vector3(2f, 0f, 2f);
                fire.cue = tag;
                fire.clip = Clip("crackle", 10f);
                fire.playOnStart = true;
            });

            Step();
            var source = Assert.Single(Playing());
            Assert.Equal(new Vector3(2f, 0f, 2f), source.transform.position);
            // As with the handle, the volume reaches the pooled source only after a step.
            fire.volume = 0.3f;
            Step();
            Assert.Equal(0.3f, source.volume);

            // Stop silences the source at once and also sets the fire's own volume to 0.
            fire.Stop();
            Assert.Empty(Playing());
            Assert.Equal(0f, fire.volume);
        }

        [Fact]
        public void SoundHooksPlayTheCharacterClipsOnTheirSourceOrElseThroughTheManager()
        {
            PlayerFixture.Spawn(Vector3.zero);
            var tag = Tag("Body");
            Manager(tag);
            var clips = ScriptableObject.CreateInstance<CharacterClips>();
            clips.rollLightClip = Clip("roll");
            // All three hammer fields share one clip, so whichever one Hammer uses, it exists.
            clips.hammer01 = clips.hammer02 = clips.hammer03 = Clip("hammer");
            PlaySoundAnimation withSource = null, withoutSource = null;
            Engine.Build(() =>
            {
                // Smith has its own AudioSource and plays on it. Hero has no source but has an
                // audio tag, so RollLight goes through the manager to a pooled source at Hero's
                // position.
                withSource = Make<PlaySoundAnimation>("Smith");
                withSource.gameObject.AddComponent<AudioSource>().playOnAwake = false;
                withSource.sounds = clips;
                withoutSource = Make<PlaySoundAnimation>("Hero");
                withoutSource.transform.position = new Vector3(0f, 0f, 4f);
                withoutSource.sounds = clips;
                withoutSource.audioTag = tag;
            });
            Step();

            withSource.Hammer();
            Assert.True(withSource.GetComponent<AudioSource>().isPlaying);

            withoutSource.RollLight();
            var pooled = Assert.Single(Playing(), s => s.clip == clips.rollLightClip);
            Assert.Equal(new Vector3(0f, 0f, 4f), pooled.transform.position);
        }

        [Fact]
        public void StopLoopFadeOutLowersTheVolumeThenStopsTheLoop()
        {
            // No manager is built here. The source keeps Unity's default playOnAwake, so the loop
            // is already playing after the first step.
            PlaySoundAnimation hooks = null;
            Engine.Build(() =>
            {
                hooks = Make<PlaySoundAnimation>();
                var source = hooks.gameObject.AddComponent<AudioSource>();
                source.loop = true;
                source.clip = Clip("loop", 2f);
            });
            Step();
            var audio = hooks.GetComponent<AudioSource>();
            Assert.True(audio.isPlaying);

            hooks.StopLoopFadeOut();
            StepSeconds(1f);
            // One second into the fade-out, the volume has dropped into 0.6–0.7. Three seconds in,
            // the loop has stopped.
            Assert.InRange(audio.volume, 0.6f, 0.7f);
            StepSeconds(2f);
            Assert.False(audio.isPlaying);
        }

        [Fact]
        public void FadeInRaisesTheSourceToItsVolumeAndFadeOutLowersItAndStops()
        {
            FadeInOutAudioSource fader = null;
            Engine.Build(() =>
            {
                fader = Make<FadeInOutAudioSource>();
                // With fadeTime 2 and a target volume of 0.8, FadeIn is near 0.4 after 1 s,
                // halfway. After 2.1 s in total it is exactly 0.8. FadeOut over 2.1 s ends at 0
                // with the source stopped.
                fader.fadeTime = 2f;
                var source = fader.gameObject.AddComponent<AudioSource>();
                source.playOnAwake = false;
                source.loop = true;
                source.volume = 0.8f;
                source.clip = Clip("music", 30f);
            });
            Step();
            var audio = fader.GetComponent<AudioSource>();

            fader.FadeIn();
            StepSeconds(1f);
            Assert.InRange(audio.volume, 0.39f, 0.41f);
            StepSeconds(1.1f);
            Assert.Equal(0.8f, audio.volume);

            fader.FadeOut();
            StepSeconds(2.1f);
            Assert.Equal((0f, false), (audio.volume, audio.isPlaying));
        }

        [Fact]
        public void TheListenerSettingsApplyTheSavedVolumeOnStart()
        {
            // masterVolume is static and AudioListener.volume is global, so both are restored in
            // finally for later tests. A saved volume of 40 becomes 0.4.
            int saved = GameSettings.masterVolume;
            try
            {
                GameSettings.masterVolume = 40;
                Engine.Build(() => Make<AudioListenerSettings>());
                Step();
                Assert.Equal(0.4f, AudioListener.volume);
            }
            finally
            {
                GameSettings.masterVolume = saved;
                AudioListener.volume = 1f;
            }
        }

        // The culling group: a main camera at the origin looking down +z; sources along +z; the player at playerZ.
        static (AudioSource near, AudioSource midSmall, AudioSource midLarge, AudioSource far) CullingScene(Transform player)
        {
            AudioSource Source(string name, float z, float maxDistance)
            {
                var s = new GameObject(name).AddComponent<AudioSource>();
                s.transform.position = new Vector3(0f, 0f, z);
                s.maxDistance = maxDistance;
                return s;
            }
            // Tagged MainCamera so Camera.main returns it.
            var camera = new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
            var near = Source("Near", 5f, 1f);        // 4 m from its edge: band 0
            var midSmall = Source("MidSmall", 40f, 20f); // 20 m: band 1, reach under 30
            var midLarge = Source("MidLarge", 60f, 35f); // 25 m: band 1, reach over 30
            var far = Source("Far", 100f, 10f);        // 90 m: band 2
            // Registration must come before InitCulling. Distances in the comments above are
            // measured from the player at the origin to the edge of each source's reach, z minus
            // maxDistance; for example, MidLarge is 60 − 35 = 25.
            AudioManager.RegisterSectorSources(new List<AudioSource> { near, midSmall, midLarge, far });
            AudioManager.InitCulling();
            return (near, midSmall, midLarge, far);
        }

        [Fact]
        public void SectorSourcesAreMutedAndUnmutedByTheirDistanceBandFromThePlayer()
        {
            var player = PlayerFixture.Spawn(Vector3.zero).transform;
            Manager();
            var (near, midSmall, midLarge, far) = CullingScene(player);

            Step();
            Assert.Equal((true, false, true, false), (near.enabled, midSmall.enabled, midLarge.enabled, far.enabled));

            // At z 100, Near's edge is 94 m away, so it is muted. Far's 10 m reach now covers the
            // player, so it plays.
            player.position = new Vector3(0f, 0f, 100f);
            Step();
            Assert.Equal((false, true), (near.enabled, far.enabled));
        }

        [Fact]
        public void SourcesLeavingTheCameraViewAreMuted()
        {
            var player = PlayerFixture.Spawn(Vector3.zero).transform;
            Manager();
            var (near, _, _, _) = CullingScene(player);
            Step();
            Assert.True(near.enabled);

            // Turned 180° about y, the camera faces away from the sources. Near is muted even
            // though it is still 4 m from the player.
            Camera.main.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
            Step();
            Assert.False(near.enabled);
        }
    }
}

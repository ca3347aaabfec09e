/*
 * Drives the camera effect scripts frame by frame inside the test engine and checks what they
 * write back to the camera, its components and materials. Each test builds its objects in
 * Engine.Build, then advances frames with Step or StepSeconds before asserting. Tests that change
 * static GameSettings values save them first and restore them in finally, so later tests see the
 * original settings. Scripts that are driven by messages, such as OnPreRender or StartChangeLight,
 * are invoked through SendMessage.
 */
using BeautifyEffect;
using PeldaLio.HeatHazeEffect;
using StandIn;
using UnityEngine;
using UnityEngine.PostProcessing;
using UnityEngine.Rendering;
using Xunit;

namespace Game.Tests
{
    /// <summary>The camera's shake, quality profiles, brightness, colour grading, heat haze, follow and blur.</summary>
    public class FxCameraTests : TestBase
    {
        /// <summary>
        /// Fails the test if any line in the engine log starts with "[Exception]".
        /// </summary>
        static void NoExceptions() => Assert.DoesNotContain(Engine.LogLines, l => l.StartsWith("[Exception]"));

        /// <summary>
        /// Builds a CameraShake on "Main Camera" and steps one frame so that its start-up runs
        /// before the caller shakes it.
        /// </summary>
        static CameraShake Shaker(bool continuous)
        {
            // Preset 0 is a default PerlinShake and preset 1 is the strong one under test, so
            // currentsettings below must be 1 to select it; continuous decides whether its trauma
            // decays.
            var presets = ScriptableObject.CreateInstance<ShakeSettings>();
            presets.settings = new[]
            {
                new PerlinShake(),
                new PerlinShake { trauma = 0.8f, translationFrequency = 7f, translationAmplitude = 2f, rotationFrequency = 7f, rotationAmplitude = 10f, traumaDecay = 1f, continuous = continuous }
            };
            CameraShake shake = null;
            Engine.Build(() =>
            {
                shake = Make<CameraShake>("Main Camera");
                shake.shakeSettings = presets;
                shake.currentsettings = 1;
            });
            Step();
            return shake;
        }

        [Fact]
        public void AShakeMovesAndRollsTheCameraThenSettlesAsTheTraumaDecays()
        {
            // Uses the decaying preset: trauma 0.8 with traumaDecay 1.
            var shake = Shaker(false);
            var camera = shake.transform;

            // After 30 frames the camera must have both moved and rolled about z, so translation
            // and rotation are both applied.
            shake.Shake();
            Step(30);
            Assert.NotEqual(Vector3.zero, camera.position);
            Assert.NotEqual(0f, camera.eulerAngles.z);

            // The test relies on the trauma having decayed to nothing half a second later, so ten
            // more frames must leave the position exactly the same.
            StepSeconds(0.5f);
            var settled = camera.position;
            Step(10);
            Assert.Equal(settled, camera.position);
        }

        [Fact]
        public void AContinuousShakeHoldsItsTraumaUntilStopped()
        {
            var shake = Shaker(true);
            var camera = shake.transform;
            shake.Shake();

            // Three seconds is well past the time the decaying preset needs to settle, so any
            // movement after it shows that the continuous trauma is held.
            StepSeconds(3f);
            var before = camera.position;
            Step(5);
            Assert.NotEqual(before, camera.position);

            // One frame after Stop is allowed for the last offset to land; after that the position
            // must not change.
            shake.Stop();
            Step();
            before = camera.position;
            Step(5);
            Assert.Equal(before, camera.position);
        }

        /// <summary>
        /// Quality 0 to 2 select the low, medium and high profiles, and 7 is expected to fall back
        /// to high (index 2), so values above the top level clamp.
        /// </summary>
        [Theory]
        [InlineData(0, 0)]
        [InlineData(1, 1)]
        [InlineData(2, 2)]
        [InlineData(7, 2)]
        public void CameraPerfSettingsApplyTheProfilesOfTheChosenQuality(int quality, int expected)
        {
            // qualitySettings is static and shared by every test, so it is saved here and put back
            // in finally.
            int saved = GameSettings.qualitySettings;
            try
            {
                GameSettings.qualitySettings = quality;
                var b = new[] { ScriptableObject.CreateInstance<BeautifyProfile>(), ScriptableObject.CreateInstance<BeautifyProfile>(), ScriptableObject.CreateInstance<BeautifyProfile>() };
                var p = new[] { ScriptableObject.CreateInstance<PostProcessingProfile>(), ScriptableObject.CreateInstance<PostProcessingProfile>(), ScriptableObject.CreateInstance<PostProcessingProfile>() };
                GameObject player = null;
                CameraPerfSettings perf = null;
                Engine.Build(() =>
                {
                    // A "Player"-tagged object is created because the high-level check below
                    // expects the depth-of-field focus target to be this player's transform.
                    player = new GameObject("Player") { tag = "Player" };
                    perf = Make<CameraPerfSettings>("Main Camera");
                    perf.B_low = b[0]; perf.B_medium = b[1]; perf.B_high = b[2];
                    perf.P_low = p[0]; perf.P_medium = p[1]; perf.P_high = p[2];
                    perf.beautify_component = perf.gameObject.AddComponent<Beautify>();
                    perf.postprocess_component = perf.gameObject.AddComponent<PostProcessingBehaviour>();
                    // Autofocus starts true so the assertion can show that the script turns it off
                    // when it sets the focus target.
                    perf.beautify_component.depthOfFieldAutofocus = true;
                });
                Step();

                var beautify = perf.GetComponent<Beautify>();
                Assert.Same(b[expected], beautify.profile);
                Assert.Same(p[expected], perf.GetComponent<PostProcessingBehaviour>().profile);
                // The profile is read from the Beautify component fetched again by type, which
                // confirms that the script wrote to the same component it was given.
                Assert.Equal((false, player.transform), (beautify.depthOfFieldAutofocus, beautify.depthOfFieldTargetFocus));
            }
            finally
            {
                GameSettings.qualitySettings = saved;
            }
        }

        [Fact]
        public void BrightnessFollowsTheSettingEveryFrame()
        {
            float saved = GameSettings.brightness;
            try
            {
                Beautify beautify = null;
                Engine.Build(() =>
                {
                    beautify = Make<Beautify>("Main Camera");
                    beautify.gameObject.AddComponent<BrightnessContrastGamma>();
                });
                // The setting is changed between frames without touching the component, so each
                // value must be copied over on the next Step.
                GameSettings.brightness = 1.2f;
                Step();
                Assert.Equal(1.2f, beautify.brightness);

                GameSettings.brightness = 0.8f;
                Step();
                Assert.Equal(0.8f, beautify.brightness);
            }
            finally
            {
                GameSettings.brightness = saved;
            }
        }

        [Fact]
        public void ChangeLutSwapsTheGradingAndOriginalLutPutsBackWhatTheCameraHad()
        {
            Texture lut = new Texture2D(1, 1), blendLut = new Texture2D(1, 1), newLut = new Texture2D(1, 1), newBlend = new Texture2D(1, 1);
            ChangeLut change = null;
            AmplifyColorEffect color = null;
            Engine.Build(() =>
            {
                color = Make<AmplifyColorEffect>("Main Camera");
                // These build-time values are what originalLut is expected to restore.
                color.Exposure = 1.5f;
                color.BlendAmount = 0.3f;
                color.LutTexture = lut;
                color.LutBlendTexture = blendLut;
                change = color.gameObject.AddComponent<ChangeLut>();
                change.colorCamera = color;
                change.blendChange = 0.7f;
                change.LutChange = newLut;
                change.LutBlendChange = newBlend;
            });
            Step();

            change.changeLut();
            // The test expects Exposure to take the blendChange value 0.7 and both textures to be
            // swapped.
            Assert.Equal((0.7f, newLut, newBlend), (color.Exposure, color.LutTexture, color.LutBlendTexture));

            change.originalLut();
            Assert.Equal((1.5f, lut, blendLut), (color.Exposure, color.LutTexture, color.LutBlendTexture));
        }

        [Fact]
        public void ChangeCameraColorWarmsTheBackgroundAndLightAndFadesInTheTitle()
        {
            changeCameraColor change = null;
            Camera camera = null;
            Light light = null;
            CanvasGroup title = null;
            Engine.Build(() =>
            {
                camera = Make<Camera>("Main Camera");
                camera.backgroundColor = Color.black;
                light = Make<Light>("EndLight");
                light.intensity = 0f;
                title = Make<CanvasGroup>("Title");
                title.alpha = 0f;
                title.gameObject.SetActive(false);
                // lightEndTarget 3 and duration 2 drive both the light fade and the title fade.
                change = Make<changeCameraColor>("Ending");
                change.mainCamera = camera;
                change.lightEnd = light;
                change.lightEndTarget = 3f;
                change.duration = 2f;
                change.titleScreen = title.gameObject;
            });
            Step();

            // StartChangeLight is sent as a message, while StartfadeTitle is a public call that
            // also reactivates the inactive title.
            change.SendMessage("StartChangeLight");
            change.StartfadeTitle();
            Assert.True(title.gameObject.activeSelf);
            StepSeconds(1f);
            // After 1 second of the 2-second duration, the alpha is expected to be part-way,
            // between 0.2 and 0.4.
            Assert.InRange(title.alpha, 0.2f, 0.4f);
            StepSeconds(3f);

            var c = camera.backgroundColor;
            // Precision 1 compares after rounding to one decimal place; after 4 seconds in all,
            // every fade is expected to have reached its end value.
            Assert.Equal(1f, c.r, 1);
            Assert.Equal(0.93f, c.g, 1);
            Assert.Equal(0.62f, c.b, 1);
            Assert.Equal(3f, light.intensity, 1);
            Assert.Equal(1f, title.alpha, 1);
        }

        [Fact]
        public void TheHeatHazeBufferFollowsTheCameraAndItsObjectsDrawOnlyThroughIt()
        {
            HeatHazeCamera haze = null;
            HeatHazeObject heat = null;
            // A material with no shader is enough, because only its identity is checked.
            Material hot = new Material((Shader)null) { name = "Hot" };
            Engine.Build(() =>
            {
                haze = Make<Camera>("Main Camera").gameObject.AddComponent<HeatHazeCamera>();
                heat = Make<MeshFilter>("Fire").gameObject.AddComponent<HeatHazeObject>();
                heat.GetComponent<MeshFilter>().sharedMesh = new Mesh();
                heat.gameObject.AddComponent<MeshRenderer>().sharedMaterial = hot;
            });
            Step();
            var camera = haze.GetComponent<Camera>();
            var renderer = heat.GetComponent<MeshRenderer>();

            // The heat object takes the renderer's material into mat and clears the renderer's
            // materials and shadows, so it is drawn only through the single "Heat Effect" buffer.
            Assert.Equal("Heat Effect", Assert.Single(camera.GetCommandBuffers(CameraEvent.AfterForwardOpaque)).name);
            Assert.Same(hot, heat.mat);
            Assert.Empty(renderer.sharedMaterials);
            Assert.Equal(ShadowCastingMode.Off, renderer.shadowCastingMode);

            haze.RegisterHeatObject(heat);
            // A registered object must survive a pre-render pass without an exception being
            // logged.
            haze.SendMessage("OnPreRender");
            NoExceptions();

            haze.enabled = false;
            // Disabling removes the buffer, and enabling adds exactly one back, not a duplicate.
            Assert.Empty(camera.GetCommandBuffers(CameraEvent.AfterForwardOpaque));
            haze.enabled = true;
            Assert.Single(camera.GetCommandBuffers(CameraEvent.AfterForwardOpaque));
        }

        [Fact]
        public void CameraFollowTakesTheMainCameraThenKeepsAboveAndAheadOfIt()
        {
            GarviFen.CameraFollow follow = null;
            Engine.Build(() =>
            {
                var camera = new GameObject("Main Camera") { tag = "MainCamera" };
                camera.transform.position = new Vector3(1f, 2f, 3f);
                camera.AddComponent<Camera>();
                follow = Make<GarviFen.CameraFollow>("Follower");
                follow.followHeight = 10f;
                follow.distance = 4f;
            });

            // From the camera at (1,2,3), height 10 and distance 4 give y 2+10 and z 3+4, so the
            // expected position is (1,12,7).
            Step(2);
            Assert.Equal(new Vector3(1f, 12f, 7f), follow.transform.position);
        }

        [Fact]
        public void BlurRisesWhileUpIsHeldAndFallsNoLowerThanZeroWhileDownIsHeld()
        {
            Renderer plane = null;
            Engine.Build(() =>
            {
                plane = Make<MeshRenderer>("BlurPlane");
                plane.sharedMaterial = new Material((Shader)null);
                plane.gameObject.AddComponent<BlurControl>();
            });
            Step();

            InputDevice.Hold("Up");
            StepSeconds(1f);
            InputDevice.Release("Up");
            Step();
            // Holding Up for one second is expected to raise the blur to about 1, read from the
            // renderer's own material instance.
            Assert.Equal(1f, plane.material.GetFloat("_blurSizeXY"), 1);

            InputDevice.Hold("Down");
            StepSeconds(2f);
            // Two seconds of Down would take the blur from 1 below zero, but it must stop at
            // exactly 0.
            Assert.Equal(0f, plane.material.GetFloat("_blurSizeXY"));
        }
    }
}

/*
 * Checks how the light manager culls registered lights each frame, by distance to the main camera
 * and by view direction, and drops shadows beyond a shorter distance. It also checks that a reset
 * relights everything and that the nearest active campfire is found. Two save-backed switches are
 * covered too: eternal-light flags written to level variables, and sunrays whose saved state
 * decides whether they show.
 */
using System.Collections.Generic;
using StandIn;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Light culling by distance and view, the campfire search, the eternal lights and the sun ray.</summary>
    public class FxLightTests : TestBase
    {
        // A main camera at the origin looking down +z and an active manager (30 m reach, shadows within 10 m).
        static LightsourceManager Manager(bool active = true, bool clipBackLight = false)
        {
            LightsourceManager manager = null;
            Engine.Build(() =>
            {
                new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
                manager = Make<LightsourceManager>();
                manager.LM_active = active;
                manager.maxLightDistance = 30f;
                manager.maxInShadowDist = 10f;
                manager.clipBackLight = clipBackLight;
                // These factors only matter with back clipping. The theory below expects a light 1
                // m behind the camera to lose its shadow and one 2.5 m behind to go dark.
                manager.backShadowFactor = 0.1f;
                manager.backRangeFactor = 0.4f;
            });
            return manager;
        }

        static Light Lamp(string name, Vector3 at)
        {
            var light = Make<Light>(name);
            light.transform.position = at;
            // Every lamp starts with soft shadows so the tests can see the manager remove and
            // restore them.
            light.shadows = LightShadows.Soft;
            return light;
        }

        static void Register(LightsourceManager manager, params Light[] lights)
        {
            manager.RegisterLightSources(new List<Light>(lights));
            // Culling is initialised right after registration. The first assert below shows the
            // registered lights are off until the first step.
            manager.InitLightCulling();
        }

        [Fact]
        public void SectorLightsAreLitOnlyNearTheCameraAndInViewWithShadowsOnlyClose()
        {
            var manager = Manager();
            Light near = Lamp("Near", new Vector3(0f, 0f, 5f)), mid = Lamp("Mid", new Vector3(0f, 0f, 20f)),
                far = Lamp("Far", new Vector3(0f, 0f, 50f)), behind = Lamp("Behind", new Vector3(0f, 0f, -12f));
            Register(manager, near, mid, far, behind);
            Assert.False(near.enabled);

            Step();
            // After one frame, near (5 m) and mid (20 m) are ahead and within 30 m. Far, 50 m
            // away, is beyond reach, and behind, at -12 m, is out of view.
            Assert.Equal((true, true, false, false), (near.enabled, mid.enabled, far.enabled, behind.enabled));
            // Only near, within 10 m, keeps its shadow.
            Assert.Equal((LightShadows.Soft, LightShadows.None), (near.shadows, mid.shadows));
            // Four are registered, three are in view (near, mid and far), two are lit and one
            // casts a shadow.
            Assert.Equal((4, 3, 2, 1), (manager.total, manager.visibles, manager.actives, manager.casting));

            // With the camera at z = 45, far is 5 m ahead and regains its shadow, while near and
            // mid are now behind.
            Camera.main.transform.position = new Vector3(0f, 0f, 45f);
            Step();
            Assert.Equal((false, false, true), (near.enabled, mid.enabled, far.enabled));
            Assert.Equal(LightShadows.Soft, far.shadows);
        }

        [Theory]
        [InlineData(2f, true, LightShadows.Soft)]
        [InlineData(-1f, true, LightShadows.None)]
        [InlineData(-2.5f, false, LightShadows.Soft)]
        public void WithBackClippingALightCentredBehindTheViewLosesItsShadowThenItsLight(float z, bool lit, LightShadows shadows)
        {
            var manager = Manager(clipBackLight: true);
            var light = Lamp("Lamp", new Vector3(0f, 0f, z));
            Register(manager, light);

            // At 2 m ahead the light keeps both. At 1 m behind it stays lit but loses its shadow.
            // At 2.5 m behind it is switched off with its shadow mode left as it was.
            Step();
            Assert.Equal((lit, shadows), (light.enabled, light.shadows));
        }

        [Fact]
        public void AResetRelightsEveryLightWithItsOwnShadowsAndStopsCulling()
        {
            var manager = Manager();
            Light near = Lamp("Near", new Vector3(0f, 0f, 20f)), far = Lamp("Far", new Vector3(0f, 0f, 80f));
            Register(manager, near, far);
            Step();
            // Before the reset, far at 80 m is off, and near at 20 m is lit without a shadow.
            Assert.Equal((false, LightShadows.None), (far.enabled, near.shadows));

            // After a reset, every light is on with its own shadow mode and nothing is counted as
            // registered.
            manager.ResetLightCulling();
            Step();
            Assert.Equal((true, true, LightShadows.Soft), (near.enabled, far.enabled, near.shadows));
            Assert.Equal(0, manager.total);
        }

        [Fact]
        public void TheNearestActiveCampfireIsFoundEvenWithCullingOff()
        {
            GameObject Fire(string name, Vector3 at)
            {
                var go = new GameObject(name) { tag = "CampFire" };
                go.transform.position = at;
                return go;
            }
            GameObject a = null, b = null;
            Engine.Build(() =>
            {
                a = Fire("A", new Vector3(10f, 0f, 0f));
                b = Fire("B", new Vector3(-4f, 0f, 0f));
            });
            // The manager is inactive, yet the lookup works both through instance and directly.
            var manager = Manager(active: false);
            Step();

            // B, 4 m away, beats A at 10 m. Inactive fires are skipped, and with none left the
            // result is null.
            Assert.Same(b, LightsourceManager.instance.FindNearestCampfire(Vector3.zero));
            b.SetActive(false);
            Assert.Same(a, manager.FindNearestCampfire(Vector3.zero));
            a.SetActive(false);
            Assert.Null(manager.FindNearestCampfire(Vector3.zero));
        }

        [Theory]
        [InlineData(true, false, true, false)]
        [InlineData(false, true, false, true)]
        [InlineData(true, true, false, false)]
        public void AnEternalLightSetsTheLevelVariableOfItsOwnFlag(bool first, bool second, bool light1, bool light2)
        {
            var variables = new VariantDict();
            variables.Set("EternalLight1", false);
            variables.Set("EternalLight2", false);
            SaveFixture.Level(variables);
            var light = Make<EternalLight>();
            light.eternalLight1 = first;
            light.eternalLight2 = second;

            // Each flag sets its own level variable. With both flags set, neither variable is
            // written.
            light.TurnOnEternaLight();

            Assert.Equal((light1, light2), (variables["EternalLight1"].BoolValue, variables["EternalLight2"].BoolValue));
        }

        static Sunray Ray(bool startActive)
        {
            Sunray ray = null;
            Engine.Build(() =>
            {
                ray = Make<Sunray>("Sunray");
                // The key is the save entry read and written below.
                ray.key = "Sunray_1";
                ray.startActive = startActive;
                ray.rayShaft = Make<ParticleSystem>("Shaft", ray.transform);
                ray.rayLight = Make<Light>("Light", ray.transform);
                ray.rayLight.intensity = 1f;
            });
            return ray;
        }

        [Fact]
        public void AConsumedSunraySavesItselfAsUsedThenFadesOutAndHides()
        {
            var save = SaveFixture.NewNormalGame(0);
            var ray = Ray(false);
            Step();

            // VanishRay saves 0 under the key at once and stops the shaft. The light fades over
            // about a second, so it is near half intensity at 0.5 s, and the object hides after
            // that.
            ray.VanishRay();
            // -5 marks the value as unread, so the assert can see the load write 0.
            int saved = -5;
            Assert.True(save.context.gameData.LoadInt("Sunray_1", ref saved));
            Assert.Equal(0, saved);
            Assert.False(ray.rayShaft.isPlaying);

            StepSeconds(0.5f);
            Assert.InRange(ray.rayLight.intensity, 0.4f, 0.6f);
            Assert.True(ray.gameObject.activeSelf);
            StepSeconds(0.6f);
            Assert.False(ray.gameObject.activeSelf);
        }

        [Theory]
        [InlineData(1, true)]
        [InlineData(0, false)]
        [InlineData(-1, false)]
        public void ASunrayLoadsAsUsableOnlyWhenSavedActive(int state, bool usable)
        {
            var save = SaveFixture.NewNormalGame(0);
            save.context.gameData.SetInt("Sunray_1", state);
            var ray = Ray(true);

            Step();
            Assert.Equal(usable, ray.gameObject.activeSelf);
        }
    }
}

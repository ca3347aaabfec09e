/*
 * Exercises the pool's static entry points, both with a pool in the scene and without one.
 * InstantiateGameObject is called by prefab or by name, DestroyGameObject with or without a delay,
 * and DestroyObjectAfterDelay. Prefab registers a named resource, Entry describes one bin, and
 * Pool builds the pool and steps once so the bins exist as Pool-<name> objects holding their
 * preloaded instances. The tests then cover limits, growth, delay rules and the effect components
 * that reset, stop or release themselves.
 */
using System;
using StandIn;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The object pool: bins from ObjectPoolEntry assets, reuse, delayed release, and the effects that release themselves.</summary>
    public class FxPoolTests : TestBase
    {
        // A prefab asset (not in the scene) built by build.
        internal static GameObject Prefab(string name, Action<GameObject> build = null)
        {
            Engine.RegisterPrefab("Fx/" + name, () =>
            {
                var go = new GameObject(name);
                build?.Invoke(go);
                return go;
            });
            // The object is registered under Fx/ and then loaded, so the caller gets the asset
            // itself, not a scene clone.
            return Resources.Load<GameObject>("Fx/" + name);
        }

        internal static ObjectPoolEntry Entry(GameObject prefab, int preload, int limit = 0, bool expandable = false)
        {
            var entry = ScriptableObject.CreateInstance<ObjectPoolEntry>();
            entry.name = prefab.name;
            entry.prefab = prefab;
            entry.preloadCount = preload;
            // With the defaults, limit 0 and not expandable, the bin serves only its preloaded
            // count.
            entry.instanceLimit = limit;
            entry.expandable = expandable;
            return entry;
        }

        internal static ObjectPoolSystem Pool(params ObjectPoolEntry[] entries)
        {
            ObjectPoolSystem pool = null;
            Engine.Build(() =>
            {
                pool = Make<ObjectPoolSystem>("Pool");
                // The entries go into the private collection before the pool starts, and the Step
                // after the build is what creates the bins.
                PlayerFixture.Set(pool, "collection", entries);
            });
            Step();
            return pool;
        }

        [Fact]
        public void PooledObjectsAreHandedOutAtTheirPlaceAndReusedAfterRelease()
        {
            var spark = Prefab("Spark");
            Pool(Entry(spark, preload: 2));
            var bin = GameObject.Find("Pool-Spark").transform;
            Assert.Equal(2, bin.childCount);

            var first = ObjectPoolSystem.InstantiateGameObject(spark, new Vector3(1f, 2f, 3f), Quaternion.identity);
            Assert.True(first.activeSelf);
            // A pooled object comes out active, at the requested position, under the plain prefab
            // name without a clone suffix, and detached from its bin.
            Assert.Equal((new Vector3(1f, 2f, 3f), "Spark", (Transform)null), (first.transform.position, first.name, first.transform.parent));

            // Release doesn't destroy the object. After a frame it is inactive and back under its
            // bin, and the next request by name returns the same object.
            ObjectPoolSystem.DestroyGameObject(first);
            Step();
            Assert.False(first == null);
            Assert.Equal((false, bin), (first.activeSelf, first.transform.parent));

            var again = ObjectPoolSystem.InstantiateGameObject("Spark", Vector3.zero, Quaternion.identity);
            Assert.Same(first, again);
        }

        [Fact]
        public void ABinStopsAtItsLimitAndGrowsOnlyWhenExpandable()
        {
            var limited = Prefab("Limited");
            var fixedSize = Prefab("Fixed");
            var growing = Prefab("Growing");
            Pool(Entry(limited, preload: 3, limit: 1), Entry(fixedSize, preload: 1), Entry(growing, preload: 0, expandable: true));

            Assert.NotNull(ObjectPoolSystem.InstantiateGameObject(limited, Vector3.zero, Quaternion.identity));
            // With limit 1, a second request returns null while the first object is still out,
            // even though three were asked to preload.
            Assert.Null(ObjectPoolSystem.InstantiateGameObject(limited, Vector3.zero, Quaternion.identity));

            Assert.NotNull(ObjectPoolSystem.InstantiateGameObject(fixedSize, Vector3.zero, Quaternion.identity));
            // A fixed bin with one preloaded object refuses a second request.
            Assert.Null(ObjectPoolSystem.InstantiateGameObject("Fixed", Vector3.zero, Quaternion.identity));

            // An expandable bin with no preload makes a new object named like the prefab, and on
            // release it takes the object in at once, with no frame in between.
            var grown = ObjectPoolSystem.InstantiateGameObject(growing, Vector3.zero, Quaternion.identity);
            Assert.Equal("Growing", grown.name);
            ObjectPoolSystem.DestroyGameObject(grown);
            Assert.Same(GameObject.Find("Pool-Growing").transform, grown.transform.parent);
        }

        [Fact]
        public void ObjectsOutsideThePoolAreMadeAndDestroyedPlainly()
        {
            var stray = Prefab("Stray");
            Pool();
            var made = ObjectPoolSystem.InstantiateGameObject(stray, Vector3.one, Quaternion.identity);
            // A prefab with no bin is instantiated plainly, so its name keeps the clone suffix,
            // and asking by name finds nothing.
            Assert.Equal("Stray(Clone)", made.name);
            Assert.Null(ObjectPoolSystem.InstantiateGameObject("Stray", Vector3.zero, Quaternion.identity));

            // Releasing it destroys it, which shows after a frame.
            ObjectPoolSystem.DestroyGameObject(made);
            Step();
            Assert.True(made == null);
        }

        [Fact]
        public void WithoutAPoolSystemObjectsAreInstantiatedAndDestroyedAfterTheirDelay()
        {
            var stray = Prefab("Stray");
            // With no pool system at all, both calls still instantiate.
            var made = ObjectPoolSystem.InstantiateGameObject(stray, Vector3.one, Quaternion.identity);
            var other = ObjectPoolSystem.InstantiateGameObject(stray, Vector3.one, Quaternion.identity);
            Assert.Null(ObjectPoolSystem.InstantiateGameObject("Stray", Vector3.zero, Quaternion.identity));

            ObjectPoolSystem.DestroyObjectAfterDelay(made, 0.5f);
            ObjectPoolSystem.DestroyGameObject(other, 0.5f);
            // Twenty frames is about 0.33 s, before the 0.5 s delay. Fifteen more make about 0.58
            // s, and by then both objects are gone.
            Step(20);
            Assert.False(made == null || other == null);
            Step(15);
            Assert.True(made == null && other == null);
        }

        [Fact]
        public void ADelayedReleaseKeepsItsFirstDelayAndAnImmediateReleaseCancelsIt()
        {
            var spark = Prefab("Spark");
            Pool(Entry(spark, preload: 2));
            var a = ObjectPoolSystem.InstantiateGameObject(spark, Vector3.zero, Quaternion.identity);
            var b = ObjectPoolSystem.InstantiateGameObject(spark, Vector3.zero, Quaternion.identity);

            // A gets 0.5 s and then 5 s; the first delay stays, so a is inactive at 0.6 s. B's
            // delay is cancelled by its immediate release. Reused, b gets a new 2 s delay and is
            // still active at 0.6 s.
            ObjectPoolSystem.DestroyObjectAfterDelay(a, 0.5f);
            ObjectPoolSystem.DestroyGameObject(a, 5f);
            ObjectPoolSystem.DestroyObjectAfterDelay(b, 0.5f);
            ObjectPoolSystem.DestroyGameObject(b);
            var reused = ObjectPoolSystem.InstantiateGameObject(spark, Vector3.zero, Quaternion.identity);
            Assert.Same(b, reused);
            ObjectPoolSystem.DestroyObjectAfterDelay(reused, 2f);

            StepSeconds(0.6f);
            Assert.Equal((false, true), (a.activeSelf, reused.activeSelf));
        }

        [Fact]
        public void PooledEffectsRestartOnReuseAndStopOnRelease()
        {
            var effect = Prefab("Blast", go =>
            {
                var particles = go.AddComponent<ParticleSystem>();
                var main = particles.main;
                main.playOnAwake = false;
                var reset = go.AddComponent<PoolParticleReset>();
                reset.particleSystem = particles;
            });
            var complex = Prefab("Complex", go =>
            {
                var particles = go.AddComponent<ParticleSystem>();
                var main = particles.main;
                main.playOnAwake = false;
                var c = go.AddComponent<PoolComplexEffect>();
                c.animators = new[] { go.AddComponent<Animator>() };
                c.particles = new[] { particles };
            });
            // Neither prefab plays on awake, so playing after the first frame comes from being
            // handed out by the pool.
            Pool(Entry(effect, preload: 1), Entry(complex, preload: 1));

            var blast = ObjectPoolSystem.InstantiateGameObject(effect, Vector3.zero, Quaternion.identity);
            var fancy = ObjectPoolSystem.InstantiateGameObject(complex, Vector3.zero, Quaternion.identity);
            Step();
            Assert.True(blast.GetComponent<ParticleSystem>().isPlaying && fancy.GetComponent<ParticleSystem>().isPlaying);

            // Release stops the particles and clears them, and disables the animator. Handing the
            // complex effect out again turns its animator back on.
            ObjectPoolSystem.DestroyGameObject(blast);
            ObjectPoolSystem.DestroyGameObject(fancy);
            Assert.False(blast.GetComponent<ParticleSystem>().IsAlive());
            Assert.False(fancy.GetComponent<Animator>().enabled);

            ObjectPoolSystem.InstantiateGameObject(complex, Vector3.zero, Quaternion.identity);
            Assert.True(fancy.GetComponent<Animator>().enabled);
        }

        [Fact]
        public void AShurikenEffectReturnsToThePoolOrDeactivatesOnceItsParticlesDie()
        {
            // The burst is non-looping, with a 0.2 s duration and a 0.3 s lifetime, so its
            // particles are dead by about 0.5 s. The check at 1.1 s leaves a margin.
            GameObject Burst(string name, bool onlyDeactivate) => Prefab(name, go =>
            {
                var particles = go.AddComponent<ParticleSystem>();
                var main = particles.main;
                main.loop = false;
                main.duration = 0.2f;
                main.startLifetime = 0.3f;
                // With OnlyDeactivate false the effect goes back to the pool; with true it is only
                // deactivated.
                go.AddComponent<CFX_AutoDestructShuriken>().OnlyDeactivate = onlyDeactivate;
            });
            var pooled = Burst("Burst", false);
            var loose = Burst("Loose", true);
            Pool(Entry(pooled, preload: 1));

            var burst = ObjectPoolSystem.InstantiateGameObject(pooled, Vector3.zero, Quaternion.identity);
            GameObject other = null;
            // The loose burst is cloned directly, outside the pool.
            Engine.Build(() => other = UnityEngine.Object.Instantiate(loose));
            Step();
            Assert.True(burst.activeSelf && other.activeSelf);

            StepSeconds(1.1f);
            Assert.Same(GameObject.Find("Pool-Burst").transform, burst.transform.parent);
            Assert.False(burst.activeSelf);
            // The loose one is inactive but not destroyed.
            Assert.Equal((false, false), (other.activeSelf, other == null));
        }

        [Fact]
        public void AnEffectWithNoChildrenLeftReturnsToThePool()
        {
            var holder = Prefab("Holder", go => go.AddComponent<CFX_AutodestructWhenNoChildren>());
            Pool(Entry(holder, preload: 1));
            var group = ObjectPoolSystem.InstantiateGameObject(holder, Vector3.zero, Quaternion.identity);
            var child = new GameObject("Flame");
            // The child is added after the holder is handed out. While the child exists, the
            // holder stays active.
            child.transform.SetParent(group.transform);
            Step(3);
            Assert.True(group.activeSelf);

            UnityEngine.Object.Destroy(child);
            // Within two frames of the child's destruction, the holder is inactive and back in its
            // bin.
            Step(2);
            Assert.False(group.activeSelf);
            Assert.Same(GameObject.Find("Pool-Holder").transform, group.transform.parent);
        }
    }
}

/*
 * Base class for every test: each test gets a fresh temporary data directory passed through
 * GAME_DATA_DIR, and the engine is reset when the test is built and again when it is disposed.
 * Helpers add a component on a new GameObject and step frames. The assembly attribute runs the
 * tests one at a time, since they all share the engine's static state.
 */
using System;
using System.IO;
using StandIn;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>
    /// Every test starts from an empty engine with its own persistentDataPath, so saves and
    /// PlayerPrefs of one test never reach another.
    /// </summary>
    public abstract class TestBase : IDisposable
    {
        protected readonly string dataDir;

        protected TestBase()
        {
            dataDir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dataDir);
            Environment.SetEnvironmentVariable("GAME_DATA_DIR", dataDir);
            Engine.Reset();
        }

        public virtual void Dispose()
        {
            Engine.Reset();
            // A directory still in use is left behind rather than failing the test.
            try { Directory.Delete(dataDir, true); } catch (IOException) { }
        }

        protected static T Make<T>(string name = null, Transform parent = null) where T : Component
        {
            var go = new GameObject(name ?? typeof(T).Name);
            if (parent != null)
            {
                // false keeps the new object's local transform values instead of its world
                // position.
                go.transform.SetParent(parent, false);
            }
            return go.AddComponent<T>();
        }

        protected static void Step(int frames = 1)
        {
            Engine.Step(frames);
        }

        protected static void StepSeconds(float seconds)
        {
            // Seconds become frames at 60 per second, rounded up, so 0.5 s is 30 frames and 0.51 s
            // is 31.
            Engine.Step(Mathf.CeilToInt(seconds * 60f));
        }
    }
}

using UnityEngine;

namespace Game.Tests
{
    /// <summary>Scene pieces the interaction tests share: trigger volumes, tag collections and moving bodies.</summary>
    public static class InteractFixture
    {
        /// <summary>A trigger box holding T (call inside Engine.Build to set T's fields before it wakes).</summary>
        public static T Trigger<T>(Vector3 position, Vector3 size) where T : Component
        {
            var go = new GameObject(typeof(T).Name);
            go.transform.position = position;
            var box = go.AddComponent<BoxCollider>();
            box.isTrigger = true;
            box.size = size;
            return go.AddComponent<T>();
        }

        /// <summary>The TagsCollection asset: the default tags (Player, CompanionAI) on the given layers.</summary>
        public static TagsCollection Tags(params string[] layers)
        {
            var tags = ScriptableObject.CreateInstance<TagsCollection>();
            tags.layerMask = LayerMask.GetMask(layers);
            return tags;
        }

        /// <summary>The AudioManager (a small pool; call inside Engine.Build) and a 2D sound tag it plays anything with.</summary>
        public static AudioTag Audio()
        {
            var audio = new GameObject("AudioManager").AddComponent<AudioManager>();
            audio.maxSources = 4;
            audio.maxInstances = 8;
            var tag = ScriptableObject.CreateInstance<AudioTag>();
            tag.is2D = true;
            return tag;
        }

        /// <summary>Whether a pooled AudioSource is playing the clip.</summary>
        public static bool Playing(AudioClip clip) =>
            System.Array.Exists(Object.FindObjectsOfType<AudioSource>(), s => s.clip == clip && s.isPlaying);

        /// <summary>A tagged object with a capsule and a kinematic rigidbody, on the layer of the same name when there is one.</summary>
        public static GameObject Body(string tag, Vector3 position)
        {
            var go = new GameObject(tag) { tag = tag };
            int layer = LayerMask.NameToLayer(tag);
            if (layer >= 0) go.layer = layer;
            go.transform.position = position;
            go.AddComponent<CapsuleCollider>();
            var body = go.AddComponent<Rigidbody>();
            body.isKinematic = true;
            body.useGravity = false;
            return go;
        }
    }
}

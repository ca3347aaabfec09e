// Stand-in for Unity's Resources: ScriptableObject assets read from Resources/<path>.json, prefabs from a registry, blank media placeholders.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Func<GameObject>> s_prefabBuilders = new Dictionary<string, Func<GameObject>>();
        static readonly Dictionary<string, GameObject> s_prefabs = new Dictionary<string, GameObject>();
        static readonly Dictionary<string, Object> s_assets = new Dictionary<string, Object>();

        internal static void Reset()
        {
            s_prefabBuilders.Clear();
            s_prefabs.Clear();
            s_assets.Clear();
        }

        internal static void RegisterPrefab(string path, Func<GameObject> builder)
        {
            s_prefabBuilders[Clean(path)] = builder;
            s_prefabs.Remove(Clean(path));
        }

        static string Clean(string path) { return (path ?? "").Replace('\\', '/').Trim('/'); }

        // Directories searched for Resources files: $GAME_RESOURCES_DIR, else Resources/ beside the binaries, else under the working directory.
        static IEnumerable<string> Roots()
        {
            string env = Environment.GetEnvironmentVariable("GAME_RESOURCES_DIR");
            if (!string.IsNullOrEmpty(env)) yield return env;
            yield return Path.Combine(AppContext.BaseDirectory, "Resources");
            yield return Path.Combine(Directory.GetCurrentDirectory(), "Resources");
        }

        static string FindFile(string path, bool json)
        {
            string dirPart = Path.GetDirectoryName(path) ?? "";
            string file = Path.GetFileName(path);
            foreach (string root in Roots())
            {
                string dir = Path.Combine(root, dirPart);
                if (!Directory.Exists(dir)) continue;
                if (json)
                {
                    string p = Path.Combine(dir, file + ".json");
                    if (File.Exists(p)) return p;
                    continue;
                }
                foreach (string f in Directory.GetFiles(dir, file + ".*"))
                {
                    if (Path.GetFileNameWithoutExtension(f) == file) return f;
                }
            }
            return null;
        }

        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

        public static Object Load(string path, Type systemTypeInstance)
        {
            Type type = systemTypeInstance ?? typeof(Object);
            path = Clean(path);

            // Prefabs (a GameObject, or a component on its root).
            if (type.IsAssignableFrom(typeof(GameObject)) || typeof(Component).IsAssignableFrom(type))
            {
                GameObject prefab = Prefab(path);
                if (prefab != null)
                {
                    if (type.IsInstanceOfType(prefab)) return prefab;
                    return prefab.GetComponent(type);
                }
            }

            string key = path + "|" + type.FullName;
            Object cached;
            if (s_assets.TryGetValue(key, out cached) && cached != null) return cached;

            Object asset = null;
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                string file = FindFile(path, true);
                if (file != null) asset = ReadAsset(file, type, path);
            }
            else if (!type.IsAbstract && type != typeof(Object) && type != typeof(GameObject) && !typeof(Component).IsAssignableFrom(type))
            {
                // Unity imports the file's contents for such asset types, but this stub only
                // checks that some file with that name exists under a Resources root. It then
                // returns a blank instance of the requested type, named after the file, with none
                // of the file's data.
                if (FindFile(path, false) != null)
                {
                    asset = (Object)Activator.CreateInstance(type, true);
                    asset.name = Path.GetFileName(path);
                }
            }
            if (asset != null) s_assets[key] = asset;
            return asset;
        }

        static GameObject Prefab(string path)
        {
            GameObject prefab;
            if (s_prefabs.TryGetValue(path, out prefab) && prefab != null) return prefab;
            Func<GameObject> builder;
            if (!s_prefabBuilders.TryGetValue(path, out builder)) return null;
            bool was = PlayerLoop.BuildingPrefab;
            PlayerLoop.BuildingPrefab = true;
            try
            {
                prefab = builder();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                prefab = null;
            }
            finally
            {
                PlayerLoop.BuildingPrefab = was;
            }
            if (prefab != null) s_prefabs[path] = prefab;
            return prefab;
        }

        static Object ReadAsset(string file, Type type, string path)
        {
            ScriptableObject so = ScriptableObject.CreateRaw(type);
            try
            {
                JsonConvert.PopulateObject(File.ReadAllText(file), so, AssetJson.Settings);
            }
            catch (JsonException e)
            {
                Debug.LogError("Resources.Load: " + path + ".json could not be read: " + e.Message);
                return null;
            }
            so.name = Path.GetFileName(path);
            ISerializationCallbackReceiver receiver = so as ISerializationCallbackReceiver;
            if (receiver != null)
            {
                try
                {
                    receiver.OnAfterDeserialize();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            so.SendCreated();
            return so;
        }

        public static T[] FindObjectsOfTypeAll<T>() where T : Object
        {
            Object[] all = Object.FindAllIncludingAssets(typeof(T));
            T[] result = new T[all.Length];
            for (int i = 0; i < all.Length; i++) result[i] = (T)all[i];
            return result;
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            // Unity unloads assets that are no longer referenced, in the background. This stub
            // frees nothing and returns an operation that is already complete.
            AsyncOperation op = new AsyncOperation();
            op.Complete();
            return op;
        }
    }

    // JSON as Unity serializes assets: public or [SerializeField] fields, no properties; an object reference is a Resources path.
    internal static class AssetJson
    {
        internal static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            ContractResolver = new UnityFieldsResolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            MissingMemberHandling = MissingMemberHandling.Ignore,
            Converters = { new ObjectReferenceConverter() }
        };

        sealed class UnityFieldsResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                List<MemberInfo> members = new List<MemberInfo>();
                bool unityType = typeof(Object).IsAssignableFrom(objectType) || SerializedFields.IsSerializableClass(objectType)
                    || (objectType.IsValueType && objectType.IsSerializable && !objectType.IsPrimitive && !objectType.IsEnum
                        && !(objectType.Namespace ?? "").StartsWith("System"));
                if (!unityType) return base.GetSerializableMembers(objectType);
                for (Type t = objectType; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(ScriptableObject); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (SerializedFields.IsSerializedField(f)) members.Add(f);
                    }
                }
                return members;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty p = base.CreateProperty(member, memberSerialization);
                if (member is FieldInfo)
                {
                    p.Readable = true;
                    p.Writable = true;
                }
                return p;
            }
        }

        sealed class ObjectReferenceConverter : JsonConverter
        {
            public override bool CanWrite { get { return false; } }

            public override bool CanConvert(Type objectType) { return typeof(Object).IsAssignableFrom(objectType); }

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, Newtonsoft.Json.JsonSerializer serializer)
            {
                if (reader.TokenType == JsonToken.Null) return null;
                if (reader.TokenType == JsonToken.String) return Resources.Load((string)reader.Value, objectType);
                if (reader.TokenType == JsonToken.StartObject && typeof(ScriptableObject).IsAssignableFrom(objectType))
                {
                    ScriptableObject so = ScriptableObject.CreateRaw(objectType);
                    if (so != null)
                    {
                        serializer.Populate(reader, so);
                        so.SendCreated();
                        return so;
                    }
                }
                reader.Skip();
                return null;
            }

            public override void WriteJson(JsonWriter writer, object value, Newtonsoft.Json.JsonSerializer serializer)
            {
                throw new NotSupportedException();
            }
        }
    }
}

// Stand-in for Unity's PlayerPrefs: int/float/string values persisted to PlayerPrefs.json in persistentDataPath.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static Dictionary<string, object> s_values;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        static Dictionary<string, object> Values
        {
            get
            {
                if (s_values == null) Load();
                return s_values;
            }
        }

        // Reads the file again (lazily on first use, and on Engine.Reset).
        internal static void Reload() { s_values = null; }

        static void Load()
        {
            s_values = new Dictionary<string, object>();
            string path = FilePath;
            if (!File.Exists(path)) return;
            try
            {
                JObject root = JObject.Parse(File.ReadAllText(path));
                foreach (KeyValuePair<string, JToken> p in root)
                {
                    switch (p.Value.Type)
                    {
                        case JTokenType.Integer: s_values[p.Key] = (int)(long)p.Value; break;
                        case JTokenType.Float: s_values[p.Key] = (float)(double)p.Value; break;
                        case JTokenType.String: s_values[p.Key] = (string)p.Value; break;
                    }
                }
            }
            catch (JsonException e)
            {
                Debug.LogWarning("PlayerPrefs file unreadable: " + e.Message);
            }
        }

        public static void Save()
        {
            JObject root = new JObject();
            foreach (KeyValuePair<string, object> p in Values)
            {
                if (p.Value is int) root[p.Key] = (int)p.Value;
                else if (p.Value is float) root[p.Key] = new JValue((double)(float)p.Value);
                else root[p.Key] = (string)p.Value;
            }
            // Each call rewrites the whole PlayerPrefs.json file from the in-memory values,
            // whereas Unity keeps these values in a platform store such as the registry on Windows
            // or a plist on macOS.
            File.WriteAllText(FilePath, root.ToString(Formatting.Indented));
        }

        public static void SetInt(string key, int value) { Values[key] = value; }
        public static void SetFloat(string key, float value) { Values[key] = value; }
        public static void SetString(string key, string value) { Values[key] = value ?? ""; }

        public static int GetInt(string key) { return GetInt(key, 0); }

        public static int GetInt(string key, int defaultValue)
        {
            object v;
            return Values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue;
        }

        public static float GetFloat(string key) { return GetFloat(key, 0f); }

        public static float GetFloat(string key, float defaultValue)
        {
            object v;
            return Values.TryGetValue(key, out v) && v is float ? (float)v : defaultValue;
        }

        public static string GetString(string key) { return GetString(key, ""); }

        public static string GetString(string key, string defaultValue)
        {
            object v;
            return Values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue;
        }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }
    }
}

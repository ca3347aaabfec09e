// Stand-in for Unity's Material, MaterialPropertyBlock and Shader: properties and keywords are kept and read back; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> s_Found = new Dictionary<string, Shader>();

        /// <summary>
        /// Any name gives a shader, created and cached on first use, where Unity's Shader.Find
        /// returns null for a shader it cannot find.
        /// </summary>
        public static Shader Find(string name)
        {
            Shader shader;
            if (!s_Found.TryGetValue(name, out shader) || shader == null)
            {
                shader = new Shader();
                shader.name = name;
                s_Found[name] = shader;
            }
            return shader;
        }

        // FNV-1a over the name: the same name always gives the same id.
        public static int PropertyToID(string name)
        {
            // Unity's ids may differ from run to run; these hashes do not, so an id kept across
            // runs stays valid here but not in Unity.
            unchecked
            {
                uint hash = 2166136261;
                for (int i = 0; i < name.Length; i++)
                {
                    hash ^= name[i];
                    hash *= 16777619;
                }
                return (int)hash;
            }
        }
    }

    // Property values by id, shared by Material and MaterialPropertyBlock.
    internal sealed class PropertyTable
    {
        internal readonly Dictionary<int, float> floats = new Dictionary<int, float>();
        internal readonly Dictionary<int, Vector4> vectors = new Dictionary<int, Vector4>();
        internal readonly Dictionary<int, Color> colors = new Dictionary<int, Color>();

        internal void CopyFrom(PropertyTable other)
        {
            Clear();
            foreach (var p in other.floats) floats[p.Key] = p.Value;
            foreach (var p in other.vectors) vectors[p.Key] = p.Value;
            foreach (var p in other.colors) colors[p.Key] = p.Value;
        }

        internal void Clear()
        {
            floats.Clear();
            vectors.Clear();
            colors.Clear();
        }

        internal static T Get<T>(Dictionary<int, T> table, int id)
        {
            T value;
            table.TryGetValue(id, out value);
            return value;
        }
    }

    public class Material : Object
    {
        static readonly int s_Color = Shader.PropertyToID("_Color");

        [System.NonSerialized] internal readonly PropertyTable properties = new PropertyTable();
        [System.NonSerialized] readonly HashSet<string> m_Keywords = new HashSet<string>();
        // The renderer this material was instanced for by Renderer.material, if any.
        [System.NonSerialized] internal Renderer owner;

        public Shader shader;

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            properties.CopyFrom(source.properties);
            m_Keywords.UnionWith(source.m_Keywords);
        }

        public Color color
        {
            get { Color c; return properties.colors.TryGetValue(s_Color, out c) ? c : Color.white; }
            set { properties.colors[s_Color] = value; }
        }

        public void SetFloat(string name, float value) { properties.floats[Shader.PropertyToID(name)] = value; }
        public float GetFloat(string name) { return PropertyTable.Get(properties.floats, Shader.PropertyToID(name)); }

        public void EnableKeyword(string keyword) { m_Keywords.Add(keyword); }
        public void DisableKeyword(string keyword) { m_Keywords.Remove(keyword); }
        public bool IsKeywordEnabled(string keyword) { return m_Keywords.Contains(keyword); }
    }

    public sealed class MaterialPropertyBlock
    {
        internal readonly PropertyTable properties = new PropertyTable();

        public void SetFloat(string name, float value) { properties.floats[Shader.PropertyToID(name)] = value; }
        public float GetFloat(string name) { return PropertyTable.Get(properties.floats, Shader.PropertyToID(name)); }
        public void SetVector(string name, Vector4 value) { properties.vectors[Shader.PropertyToID(name)] = value; }
    }
}

// Stand-in for Unity's serializer rules: which fields are serialized, filling serialized nulls, and cloning objects for Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;

namespace UnityEngine
{
    internal static class SerializedFields
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        static readonly Dictionary<Type, FieldInfo[]> s_serialized = new Dictionary<Type, FieldInfo[]>();
        static readonly Dictionary<Type, FieldInfo[]> s_all = new Dictionary<Type, FieldInfo[]>();

        static bool IsEngineBase(Type t)
        {
            return t == null || t == typeof(object) || t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour)
                || t == typeof(MonoBehaviour) || t == typeof(ScriptableObject) || t == typeof(Transform) || t == typeof(GameObject);
        }

        internal static bool IsSerializedField(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) return false;
            // Unlike Unity, which leaves out fields whose type it cannot serialize, such as a
            // Dictionary, a delegate or a plain interface, this counts every public or
            // [SerializeField] instance field whatever its type; FillNulls then passes over such
            // fields because no case in its chain matches them.
            return f.IsPublic || f.IsDefined(typeof(SerializeField), false);
        }

        // Fields declared below the engine's own base classes.
        internal static FieldInfo[] AllFields(Type type)
        {
            FieldInfo[] fields;
            if (!s_all.TryGetValue(type, out fields))
            {
                List<FieldInfo> list = new List<FieldInfo>();
                for (Type t = type; !IsEngineBase(t); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(Flags))
                    {
                        if (!f.IsStatic && !f.IsLiteral) list.Add(f);
                    }
                }
                fields = list.ToArray();
                s_all[type] = fields;
            }
            return fields;
        }

        internal static FieldInfo[] Serialized(Type type)
        {
            FieldInfo[] fields;
            if (!s_serialized.TryGetValue(type, out fields))
            {
                List<FieldInfo> list = new List<FieldInfo>();
                foreach (FieldInfo f in AllFields(type))
                {
                    if (IsSerializedField(f)) list.Add(f);
                }
                fields = list.ToArray();
                s_serialized[type] = fields;
            }
            return fields;
        }

        // A plain class Unity serializes inline: [Serializable], concrete, not an engine object, not a .NET collection.
        internal static bool IsSerializableClass(Type t)
        {
            if (!t.IsClass || t.IsAbstract || !t.IsSerializable || t == typeof(string)) return false;
            if (typeof(Object).IsAssignableFrom(t) || typeof(Delegate).IsAssignableFrom(t)) return false;
            if (t.IsArray || t.IsGenericTypeDefinition) return false;
            string ns = t.Namespace ?? "";
            return !(ns == "System" || ns.StartsWith("System."));
        }

        internal static bool IsList(Type t)
        {
            return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
        }

        internal static object NewInstance(Type t)
        {
            if (t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                return Activator.CreateInstance(t, true);
            return FormatterServices.GetUninitializedObject(t);
        }

        // Serialized fields left null become empty instances, as after Unity deserializes a new object.
        internal static void FillNulls(object target)
        {
            FillNulls(target, 0);
        }

        static void FillNulls(object target, int depth)
        {
            // This stub stops filling nested serializable objects eight levels below the target
            // object, which is sooner than Unity, whose serializer has a depth limit of ten.
            if (target == null || depth > 7) return;
            foreach (FieldInfo f in Serialized(target.GetType()))
            {
                Type ft = f.FieldType;
                object value = f.GetValue(target);
                if (value == null)
                {
                    if (ft == typeof(string)) value = "";
                    else if (ft.IsArray && ft.GetArrayRank() == 1) value = Array.CreateInstance(ft.GetElementType(), 0);
                    else if (IsList(ft)) value = Activator.CreateInstance(ft);
                    else if (IsSerializableClass(ft)) value = NewInstance(ft);
                    else continue;
                    try
                    {
                        f.SetValue(target, value);
                    }
                    catch (Exception)
                    {
                        continue;
                    }
                }
                if (IsSerializableClass(ft) && !ft.IsValueType) FillNulls(value, depth + 1);
            }
        }
    }

    // Instantiate: clones a GameObject hierarchy (remapping references inside it) or a single non-GameObject object.
    internal static class Cloner
    {
        sealed class RefComparer : IEqualityComparer<object>
        {
            public new bool Equals(object x, object y) { return ReferenceEquals(x, y); }
            public int GetHashCode(object o) { return RuntimeHelpers.GetHashCode(o); }
        }

        static readonly Dictionary<Type, bool> s_plainStruct = new Dictionary<Type, bool>();

        internal static Object CloneGameObject(Object original, Transform parent, bool world, Vector3 pos, Quaternion rot, bool explicitPlace)
        {
            GameObject src = original as GameObject ?? ((Component)original).gameObject;
            Dictionary<object, object> map = new Dictionary<object, object>(new RefComparer());
            List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
            GameObject clone;
            PlayerLoop.SuspendActivation = true;
            bool prefabFlag = PlayerLoop.BuildingPrefab;
            PlayerLoop.BuildingPrefab = false;
            try
            {
                clone = CloneTree(src, null, map, pairs);
                clone.name = src.name + "(Clone)";
                foreach (KeyValuePair<Component, Component> p in pairs) CopyComponent(p.Key, p.Value, map);
            }
            finally
            {
                PlayerLoop.SuspendActivation = false;
                PlayerLoop.BuildingPrefab = prefabFlag;
            }

            // Place the root; a parent first so that world values are taken relative to it.
            bool active = clone.activeSelf;
            Transform ct = clone.transform;
            if (parent != null)
            {
                clone.SetActiveRaw(false);
                ct.SetParent(parent, false);
                clone.SetActiveRaw(active);
            }
            if (world || explicitPlace)
            {
                ct.position = pos;
                ct.rotation = rot;
            }
            else
            {
                ct.localPosition = pos;
                ct.localRotation = rot;
            }
            if (clone.activeInHierarchy) PlayerLoop.ActivateHierarchy(clone);

            if (original is GameObject) return clone;
            return (Object)map[original];
        }

        static GameObject CloneTree(GameObject src, Transform parent, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            GameObject go = new GameObject(src.name);
            map[src] = go;
            go.SetActiveRaw(src.activeSelf);
            go.layer = src.layer;
            go.tag = src.tag;
            go.hideFlags = src.hideFlags;
            foreach (Component c in src.m_components.ToArray())
            {
                if (c.m_destroyed) continue;
                Component copy;
                Transform t = c as Transform;
                if (t != null)
                {
                    if (t.GetType() != typeof(Transform)) go.AddComponent(t.GetType());
                    copy = go.transform;
                }
                else
                {
                    copy = go.AddComponentRaw(c.GetType());
                }
                map[c] = copy;
                pairs.Add(new KeyValuePair<Component, Component>(c, copy));
            }
            Transform ct = go.transform;
            if (parent != null) ct.SetParent(parent, false);
            Transform st = src.transform;
            ct.localPosition = st.localPosition;
            ct.localRotation = st.localRotation;
            ct.localScale = st.localScale;
            foreach (Transform child in st.ChildList()) CloneTree(child.gameObject, ct, map, pairs);
            return go;
        }

        static void CopyComponent(Component from, Component to, Dictionary<object, object> map)
        {
            Behaviour b = from as Behaviour;
            if (b != null) ((Behaviour)to).m_enabled = b.m_enabled;
            to.hideFlags = from.hideFlags;
            CopyFields(from, to, map);
        }

        internal static Object CloneNonGameObject(Object original)
        {
            Dictionary<object, object> map = new Dictionary<object, object>(new RefComparer());
            Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
            map[original] = copy;
            CopyFields(original, copy, map);
            copy.name = original.name + "(Clone)";
            copy.hideFlags = original.hideFlags;
            ScriptableObject cso = copy as ScriptableObject;
            if (cso != null) cso.SendCreated();
            return copy;
        }

        static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            foreach (FieldInfo f in SerializedFields.AllFields(from.GetType()))
            {
                object value = f.GetValue(from);
                bool copied;
                object v = CopyValue(value, f.FieldType, map, out copied);
                if (copied) f.SetValue(to, v);
            }
        }

        // copied=false: the field keeps the clone's own value (delegates, dictionaries and other non-serialized holders).
        static object CopyValue(object value, Type declared, Dictionary<object, object> map, out bool copied)
        {
            copied = true;
            if (value == null)
            {
                if (typeof(Delegate).IsAssignableFrom(declared)) copied = false;
                return null;
            }
            Type t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal)) return value;
            Object uo = value as Object;
            if (uo != null)
            {
                object mapped;
                return map.TryGetValue(uo, out mapped) ? mapped : value;
            }
            if (t.IsValueType)
            {
                if (IsPlainStruct(t)) return value;
                object boxed = RuntimeHelpers.GetObjectValue(value);
                CopyStructFields(value, boxed, map);
                return boxed;
            }
            object known;
            if (map.TryGetValue(value, out known)) return known;
            if (t.IsArray && t.GetArrayRank() == 1)
            {
                Array src = (Array)value;
                Array dst = Array.CreateInstance(t.GetElementType(), src.Length);
                map[value] = dst;
                for (int i = 0; i < src.Length; i++)
                {
                    bool c;
                    dst.SetValue(CopyValue(src.GetValue(i), t.GetElementType(), map, out c), i);
                }
                return dst;
            }
            if (SerializedFields.IsList(t))
            {
                IList src = (IList)value;
                IList dst = (IList)Activator.CreateInstance(t);
                map[value] = dst;
                Type et = t.GetGenericArguments()[0];
                foreach (object item in src)
                {
                    bool c;
                    dst.Add(CopyValue(item, et, map, out c));
                }
                return dst;
            }
            if (SerializedFields.IsSerializableClass(t))
            {
                object dst = FormatterServices.GetUninitializedObject(t);
                map[value] = dst;
                CopyAll(value, dst, map);
                return dst;
            }
            copied = false;
            return null;
        }

        static void CopyAll(object from, object to, Dictionary<object, object> map)
        {
            for (Type t = from.GetType(); t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    bool copied;
                    object v = CopyValue(f.GetValue(from), f.FieldType, map, out copied);
                    f.SetValue(to, copied ? v : f.GetValue(from));
                }
            }
        }

        static void CopyStructFields(object from, object boxedTo, Dictionary<object, object> map)
        {
            foreach (FieldInfo f in from.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                bool copied;
                object v = CopyValue(f.GetValue(from), f.FieldType, map, out copied);
                if (copied) f.SetValue(boxedTo, v);
            }
        }

        // A struct made only of primitives, enums and other such structs needs no deep copy.
        static bool IsPlainStruct(Type t)
        {
            bool plain;
            if (s_plainStruct.TryGetValue(t, out plain)) return plain;
            s_plainStruct[t] = true;
            plain = true;
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                Type ft = f.FieldType;
                if (ft.IsPrimitive || ft.IsEnum || ft == typeof(decimal)) continue;
                if (ft.IsValueType && IsPlainStruct(ft)) continue;
                plain = false;
                break;
            }
            s_plainStruct[t] = plain;
            return plain;
        }
    }
}

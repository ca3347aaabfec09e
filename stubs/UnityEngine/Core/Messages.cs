// Stand-in for Unity's script messaging: finds message methods by name on any access level (cached per type) and calls them, logging exceptions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Messages
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        static readonly Dictionary<Type, Dictionary<string, MethodInfo[]>> s_cache = new Dictionary<Type, Dictionary<string, MethodInfo[]>>();

        // Every method with that name on the type or its bases (most derived first), up to the engine base classes.
        static MethodInfo[] Find(Type type, string name)
        {
            Dictionary<string, MethodInfo[]> byName;
            if (!s_cache.TryGetValue(type, out byName))
            {
                byName = new Dictionary<string, MethodInfo[]>();
                s_cache[type] = byName;
            }
            MethodInfo[] methods;
            if (!byName.TryGetValue(name, out methods))
            {
                List<MethodInfo> list = new List<MethodInfo>();
                for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component)
                     && t != typeof(ScriptableObject) && t != typeof(Object); t = t.BaseType)
                {
                    foreach (MethodInfo m in t.GetMethods(Flags))
                    {
                        if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1) list.Add(m);
                    }
                }
                methods = list.ToArray();
                byName[name] = methods;
            }
            return methods;
        }

        static MethodInfo Pick(MethodInfo[] methods, object arg, bool hasArg)
        {
            MethodInfo fallback = null;
            foreach (MethodInfo m in methods)
            {
                ParameterInfo[] ps = m.GetParameters();
                if (!hasArg && ps.Length == 0) return m;
                if (hasArg && ps.Length == 1)
                {
                    Type pt = ps[0].ParameterType;
                    if (arg == null ? !pt.IsValueType : pt.IsInstanceOfType(arg)) return m;
                }
                if (fallback == null) fallback = m;
            }
            if (fallback != null && hasArg && fallback.GetParameters().Length == 1) return null;
            return fallback;
        }

        static object[] Args(MethodInfo m, object arg)
        {
            ParameterInfo[] ps = m.GetParameters();
            if (ps.Length == 0) return null;
            if (arg == null && ps[0].ParameterType.IsValueType) arg = Activator.CreateInstance(ps[0].ParameterType);
            return new[] { arg };
        }

        // Calls the method; exceptions are logged as Unity does. A returned IEnumerator on a MonoBehaviour runs as a coroutine.
        static object Invoke(object target, MethodInfo m, object arg)
        {
            try
            {
                object result = m.Invoke(target, Args(m, arg));
                IEnumerator routine = result as IEnumerator;
                MonoBehaviour mb = target as MonoBehaviour;
                // Any message method that returns an IEnumerator, Update included, is started here
                // as a coroutine, while Unity lets only some messages such as Start run as
                // coroutines and reports an error for Update.
                if (routine != null && mb != null && mb.gameObject != null && mb.gameObject.activeInHierarchy)
                    CoroutineScheduler.Start(mb, routine, m.Name);
                return result;
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            return null;
        }

        // Awake, Start, Update, OnEnable ... (no argument). Returns false if the type has no such method.
        internal static bool CallLifecycle(object target, string name)
        {
            MethodInfo[] methods = Find(target.GetType(), name);
            foreach (MethodInfo m in methods)
            {
                if (m.GetParameters().Length == 0)
                {
                    Invoke(target, m, null);
                    return true;
                }
            }
            return false;
        }

        internal static void CallWithArg(object target, string name, object arg)
        {
            MethodInfo m = Pick(Find(target.GetType(), name), arg, true);
            if (m != null) Invoke(target, m, arg);
        }

        // SendMessage on one object: every MonoBehaviour (enabled ones only if asked) that has the method.
        internal static bool SendToObject(GameObject go, string name, object arg, bool enabledOnly)
        {
            bool received = false;
            foreach (Component c in go.m_components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb == null || mb.m_destroyed) continue;
                if (enabledOnly && !mb.m_enabled) continue;
                MethodInfo m = Pick(Find(mb.GetType(), name), arg, arg != null);
                if (m == null) continue;
                received = true;
                Invoke(mb, m, arg);
            }
            return received;
        }

        internal static IEnumerator InvokeForEnumerator(MonoBehaviour mb, string name, object arg)
        {
            MethodInfo m = Pick(Find(mb.GetType(), name), arg, arg != null);
            if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType)) return null;
            try
            {
                return (IEnumerator)m.Invoke(mb, Args(m, arg));
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            return null;
        }

        // Invoke/InvokeRepeating: the named method without arguments.
        internal static void CallByName(MonoBehaviour mb, string name)
        {
            foreach (MethodInfo m in Find(mb.GetType(), name))
            {
                if (m.GetParameters().Length == 0)
                {
                    Invoke(mb, m, null);
                    return;
                }
            }
            Debug.LogError("Trying to Invoke method: " + mb.GetType().Name + "." + name + " couldn't be called.");
        }
    }
}

// Stand-in for the Unity engine (plain replacement written from the callers' use): the engine's own
// bookkeeping. It keeps the objects of the running scene, sends the message methods (found by name, whatever
// their access), runs a frame (Start, Update, coroutines, animations, LateUpdate, destroys), and finds
// classes by name in all loaded assemblies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Holds the scene's registered components and the queues that RunFrame drains. Each frame it
    /// calls the message methods through Send, which looks them up by reflection and caches them
    /// per class and name. It then steps coroutines and ticking components, runs actions posted
    /// from other threads and destroys the objects that are due. Refresh keeps Awake, OnEnable and
    /// OnDisable in step with each object's active state, and DestroyNow tears down children before
    /// components.
    /// </summary>
    internal static class Engine
    {
        internal static readonly List<GameObject> SceneObjects = new List<GameObject>();
        private static readonly List<Component> components = new List<Component>();
        private static readonly List<KeyValuePair<Object, float>> pendingDestroys = new List<KeyValuePair<Object, float>>();
        private static readonly Dictionary<(Type, string), MethodInfo[]> methods = new Dictionary<(Type, string), MethodInfo[]>();
        private static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();
        private static readonly Queue<Action> mainThread = new Queue<Action>();
        private const float FixedStep = 0.02f;
        [ThreadStatic]
        private static int makingAssets;
        private static float fixedTime;
        private static bool quitSent;

        /// <summary>True while a bundle view is being read: objects made then are assets, not scene objects.</summary>
        internal static bool MakingAssets { get { return makingAssets > 0; } }

        internal static void BeginAssets() { makingAssets++; }
        internal static void EndAssets() { makingAssets--; }

        internal static void Register(Component c)
        {
            if (c.gameObject.m_InScene && !(c is Transform))
            {
                components.Add(c);
            }
        }

        /// <summary>Runs an action at the end of the next frame on the engine's thread.</summary>
        internal static void Post(Action action)
        {
            lock (mainThread)
            {
                mainThread.Enqueue(action);
            }
        }

        /// <summary>Brings a component's state in line with its object: Awake the first time the object is active,
        /// then OnEnable or OnDisable as the behaviour becomes live or stops being live.</summary>
        internal static void Refresh(Component c)
        {
            GameObject go = c.gameObject;
            if (go == null || !go.m_InScene || c.m_Destroyed)
            {
                return;
            }
            bool active = go.activeInHierarchy;
            if (active && !c.m_Awoken)
            {
                c.m_Awoken = true;
                Send(c, "Awake", null, false);
                if (c.m_Destroyed)
                {
                    return;
                }
                active = go.activeInHierarchy;
            }
            if (c is ParticleSystem particles)
            {
                particles.Activated(active);
            }
            Behaviour b = c as Behaviour;
            if (b == null)
            {
                return;
            }
            bool live = active && b.m_Enabled && !b.m_Destroyed;
            if (live && !b.m_Live)
            {
                b.m_Live = true;
                Send(b, "OnEnable", null, false);
            }
            else if (!live && b.m_Live)
            {
                b.m_Live = false;
                Send(b, "OnDisable", null, false);
            }
            if (!active && b is MonoBehaviour mb)
            {
                Coroutines.StopAll(mb);
            }
        }

        /// <summary>Refreshes every component of an object and its descendants after its active state changed.</summary>
        internal static void RefreshHierarchy(GameObject go)
        {
            if (!go.m_InScene)
            {
                return;
            }
            foreach (Component c in go.m_Components.ToArray())
            {
                Refresh(c);
            }
            foreach (Transform child in go.transform.m_Children.ToArray())
            {
                RefreshHierarchy(child.gameObject);
            }
        }

        /// <summary>Calls a message method on one component: the engine's own messages take no parameter; a sent
        /// message goes to a one-parameter method that takes the value, or else to one without parameters.
        /// Returns whether the component has such a method.</summary>
        internal static bool Send(Component c, string methodName, object value, bool withValue)
        {
            MethodInfo m = null;
            foreach (MethodInfo candidate in FindMethods(c.GetType(), methodName))
            {
                ParameterInfo[] parameters = candidate.GetParameters();
                if (parameters.Length == 0 && m == null)
                {
                    m = candidate;
                }
                else if (parameters.Length == 1 && withValue && Accepts(parameters[0].ParameterType, value))
                {
                    m = candidate;
                    break;
                }
            }
            if (m == null)
            {
                return false;
            }
            object[] args = m.GetParameters().Length == 0 ? null : new object[] { value };
            try
            {
                object result = m.Invoke(c, args);
                if (result is IEnumerator routine && c is MonoBehaviour mb)
                {
                    Coroutines.Start(mb, routine);
                }
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(string.Format("{0}.{1}: {2}", c.GetType().Name, methodName, e.InnerException));
            }
            return true;
        }

        private static bool Accepts(Type parameter, object value)
        {
            return value == null ? !parameter.IsValueType || Nullable.GetUnderlyingType(parameter) != null : parameter.IsInstanceOfType(value);
        }

        /// <summary>SendMessage: every script of an active object that has the method gets the call.</summary>
        internal static bool SendToObject(GameObject go, string methodName, object value)
        {
            bool received = false;
            if (go == null || !go.activeInHierarchy)
            {
                return false;
            }
            foreach (Component c in go.m_Components.ToArray())
            {
                if (c is MonoBehaviour && !c.m_Destroyed)
                {
                    received |= Send(c, methodName, value, true);
                }
            }
            return received;
        }

        /// <summary>The instance methods of that name with no or one parameter, public or not, in the class and its
        /// bases (the class's own first).</summary>
        private static MethodInfo[] FindMethods(Type type, string name)
        {
            var key = (type, name);
            lock (methods)
            {
                if (methods.TryGetValue(key, out MethodInfo[] found))
                {
                    return found;
                }
                List<MethodInfo> list = new List<MethodInfo>();
                for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
                {
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition
                            && !list.Exists(x => x.GetBaseDefinition() == m.GetBaseDefinition()))
                        {
                            list.Add(m);
                        }
                    }
                }
                found = list.ToArray();
                methods[key] = found;
                return found;
            }
        }

        /// <summary>A class by its name or full name, searched in all loaded assemblies and those they reference.</summary>
        internal static Type FindType(string name)
        {
            lock (types)
            {
                if (types.TryGetValue(name, out Type found))
                {
                    return found;
                }
                found = Search(name, AppDomain.CurrentDomain.GetAssemblies());
                if (found == null)
                {
                    List<Assembly> all = new List<Assembly>(AppDomain.CurrentDomain.GetAssemblies());
                    for (int i = 0; i < all.Count; i++)
                    {
                        foreach (AssemblyName reference in all[i].GetReferencedAssemblies())
                        {
                            if (all.Exists(a => a.GetName().Name == reference.Name))
                            {
                                continue;
                            }
                            try
                            {
                                all.Add(Assembly.Load(reference));
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                    found = Search(name, all);
                }
                if (found != null)
                {
                    types[name] = found;
                }
                return found;
            }
        }

        private static Type Search(string name, IEnumerable<Assembly> assemblies)
        {
            foreach (Assembly a in assemblies)
            {
                Type[] list;
                try
                {
                    list = a.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    list = Array.FindAll(e.Types, t => t != null);
                }
                foreach (Type t in list)
                {
                    if ((t.Name == name || t.FullName == name) && !t.IsNested)
                    {
                        return t;
                    }
                }
            }
            return null;
        }

        internal static Object FindObjectOfType(Type type)
        {
            foreach (GameObject go in SceneObjects)
            {
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                if (type.IsInstanceOfType(go))
                {
                    return go;
                }
                foreach (Component c in go.m_Components)
                {
                    if (!c.m_Destroyed && type.IsInstanceOfType(c))
                    {
                        return c;
                    }
                }
            }
            return null;
        }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            pendingDestroys.Add(new KeyValuePair<Object, float>(obj, Time.time + Math.Max(0f, delay)));
        }

        /// <summary>Destroys at once: components get OnDisable and OnDestroy; a GameObject takes its children along.</summary>
        internal static void DestroyNow(Object obj)
        {
            if (obj.m_Destroyed)
            {
                return;
            }
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform.m_Children.ToArray())
                {
                    DestroyNow(child.gameObject);
                }
                foreach (Component c in go.m_Components.ToArray())
                {
                    if (!(c is Transform))
                    {
                        DestroyNow(c);
                    }
                }
                go.transform.SetParent(null, false);
                go.m_Destroyed = true;
                go.transform.m_Destroyed = true;
                SceneObjects.Remove(go);
            }
            else if (obj is Component c)
            {
                if (c is Transform)
                {
                    // Unity reports this as an error; here it is a warning and the Transform is
                    // kept.
                    Debug.LogWarning("A Transform cannot be destroyed alone; destroy its GameObject.");
                    return;
                }
                if (c is Behaviour b && b.m_Live)
                {
                    b.m_Live = false;
                    Send(b, "OnDisable", null, false);
                }
                if (c is MonoBehaviour mb)
                {
                    Coroutines.StopAll(mb);
                }
                if (c.m_Awoken && c.gameObject.m_InScene)
                {
                    Send(c, "OnDestroy", null, false);
                }
                c.m_Destroyed = true;
                c.gameObject.m_Components.Remove(c);
                components.Remove(c);
            }
            else
            {
                obj.m_Destroyed = true;
            }
        }

        /// <summary>One frame: Start for scripts that have not started, FixedUpdate at 50 steps a second of game
        /// time (five at most a frame), Update, coroutines, animations,
        /// LateUpdate, queued engine-thread actions, then the destroys that are due.</summary>
        internal static void RunFrame(float deltaTime)
        {
            Time.Advance(deltaTime);
            Component[] all = components.ToArray();
            foreach (Component c in all)
            {
                if (c is MonoBehaviour mb && mb.m_Live && !mb.m_Started && !mb.m_Destroyed)
                {
                    mb.m_Started = true;
                    Send(mb, "Start", null, false);
                }
            }
            // Catch-up is capped at five fixed steps a frame, after which fixedTime is pulled up
            // so the rest of the lag is dropped; Unity bounds it by Time.maximumDeltaTime instead.
            for (int steps = 0; fixedTime + FixedStep <= Time.time && steps < 5; steps++)
            {
                fixedTime += FixedStep;
                CallEach(all, "FixedUpdate");
            }
            fixedTime = Math.Max(fixedTime, Time.time - FixedStep);
            CallEach(all, "Update");
            Coroutines.Step();
            foreach (Component c in all)
            {
                if (c is ITicking ticking && !c.m_Destroyed)
                {
                    ticking.Tick(Time.deltaTime);
                }
            }
            CallEach(all, "LateUpdate");
            while (true)
            {
                Action action;
                lock (mainThread)
                {
                    if (mainThread.Count == 0)
                    {
                        break;
                    }
                    action = mainThread.Dequeue();
                }
                action();
            }
            for (int i = 0; i < pendingDestroys.Count; i++)
            {
                if (pendingDestroys[i].Value <= Time.time)
                {
                    Object obj = pendingDestroys[i].Key;
                    pendingDestroys.RemoveAt(i--);
                    DestroyNow(obj);
                }
            }
            if (Application.quitting && !quitSent)
            {
                quitSent = true;
                foreach (Component c in components.ToArray())
                {
                    if (c is MonoBehaviour && !c.m_Destroyed)
                    {
                        Send(c, "OnApplicationQuit", null, false);
                    }
                }
            }
            Input.EndFrame();
        }

        private static void CallEach(Component[] all, string message)
        {
            foreach (Component c in all)
            {
                if (c is MonoBehaviour mb && mb.m_Live && mb.m_Started && !mb.m_Destroyed)
                {
                    Send(mb, message, null, false);
                }
            }
        }
    }
}

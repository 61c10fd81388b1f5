// Stand-in for the Unity engine (plain replacement written from the callers' use): a named object holding
// components, with its own active state, layer and tag. Objects made while a bundle view is read are assets
// (prefabs): they get no messages until Instantiate copies them into the running scene.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal readonly bool m_InScene;
        internal bool m_ActiveSelf = true;
        private Transform m_Transform;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            m_InScene = !Engine.MakingAssets;
            tag = "Untagged";
            m_Transform = new Transform();
            Attach(m_Transform);
            if (m_InScene)
            {
                Engine.SceneObjects.Add(this);
            }
        }

        public Transform transform { get { return m_Transform; } }
        public GameObject gameObject { get { return this; } }
        /// <summary>
        /// Any integer is stored here, whereas Unity accepts only layers 0 to 31 and logs an error
        /// for any other value.
        /// </summary>
        public int layer { get; set; }
        public string tag { get; set; }

        public bool activeSelf { get { return m_ActiveSelf; } }

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = m_Transform; t != null; t = t.parent)
                {
                    if (!t.gameObject.m_ActiveSelf)
                    {
                        return false;
                    }
                }
                return !m_Destroyed;
            }
        }

        public Animation animation { get { return GetComponent<Animation>(); } }
        public Camera camera { get { return GetComponent<Camera>(); } }
        public Collider collider { get { return GetComponent<Collider>(); } }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value || m_Destroyed)
            {
                return;
            }
            bool before = activeInHierarchy;
            m_ActiveSelf = value;
            if (before != activeInHierarchy)
            {
                Engine.RefreshHierarchy(this);
            }
        }

        /// <summary>
        /// A tag that was never defined just compares unequal here, whereas Unity logs an error for
        /// an undefined tag.
        /// </summary>
        public bool CompareTag(string tag)
        {
            return this.tag == tag;
        }

        /// <summary>
        /// A tag that is not defined gives null in this stub, unlike Unity, which throws.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (GameObject go in Engine.SceneObjects)
            {
                if (go.tag == tag && go.activeInHierarchy)
                {
                    return go;
                }
            }
            return null;
        }

        internal void Attach(Component c)
        {
            c.m_GameObject = this;
            m_Components.Add(c);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        /// <summary>Creates the component; on an active object of the scene it wakes at once (Awake, OnEnable).</summary>
        public Component AddComponent(Type componentType)
        {
            if (componentType == null || !typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract)
            {
                Debug.LogWarning("AddComponent: not a component type: " + componentType);
                return null;
            }
            if (componentType == typeof(Transform))
            {
                return m_Transform;
            }
            foreach (RequireComponent required in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (required.m_Type0 != null && GetComponent(required.m_Type0) == null)
                {
                    AddComponent(required.m_Type0);
                }
            }
            Component c = (Component)Activator.CreateInstance(componentType, true);
            Attach(c);
            Engine.Register(c);
            Engine.Refresh(c);
            return c;
        }

        /// <summary>Adds the component class of that name, searched in all loaded assemblies.</summary>
        public Component AddComponent(string className)
        {
            Type type = Engine.FindType(className);
            if (type == null)
            {
                Debug.LogWarning("AddComponent: no class named " + className);
                return null;
            }
            return AddComponent(type);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components)
            {
                if (!c.m_Destroyed && type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            return null;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in m_Components)
            {
                if (!c.m_Destroyed && c is T t)
                {
                    return t;
                }
            }
            return default(T);
        }

        public Component GetComponent(string type)
        {
            foreach (Component c in m_Components)
            {
                if (!c.m_Destroyed && c.GetType().Name == type)
                {
                    return c;
                }
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> found = new List<T>();
            foreach (Component c in m_Components)
            {
                if (!c.m_Destroyed && c is T t)
                {
                    found.Add(t);
                }
            }
            return found.ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            T[] all = GetComponentsInChildren<T>(false);
            return all.Length > 0 ? all[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        /// <summary>This object and its descendants, depth first; inactive ones only when asked.</summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> found = new List<T>();
            Collect(m_Transform, includeInactive, found);
            return found.ToArray();
        }

        private static void Collect<T>(Transform t, bool includeInactive, List<T> found)
        {
            if (!includeInactive && !t.gameObject.activeInHierarchy)
            {
                return;
            }
            foreach (Component c in t.gameObject.m_Components)
            {
                if (!c.m_Destroyed && c is T x)
                {
                    found.Add(x);
                }
            }
            foreach (Transform child in t.m_Children.ToArray())
            {
                Collect(child, includeInactive, found);
            }
        }

        /// <summary>Calls the method of that name (any access) on every script of this object.</summary>
        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            if (!Engine.SendToObject(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogWarning(string.Format("SendMessage {0} has no receiver on {1}", methodName, name));
            }
        }
    }

    public enum SendMessageOptions
    {
        RequireReceiver,
        DontRequireReceiver,
    }
}

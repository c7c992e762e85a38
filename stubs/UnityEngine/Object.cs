// Stands in for Unity (not Unity): objects, game objects, components and the life cycle of scripts.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum SendMessageOptions { DontRequireReceiver }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public Type m_Type0;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }

    public class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName) { }
    }

    public class Object
    {
        static int s_nextId;
        [NonSerialized] internal int m_id = ++s_nextId;
        [NonSerialized] internal bool m_destroyed;

        public virtual string name { get; set; }

        // A destroyed object compares equal to null, as in Unity
        static bool Alive(Object o) { return !ReferenceEquals(o, null) && !o.m_destroyed; }
        public static implicit operator bool(Object o) { return Alive(o); }
        public static bool operator ==(Object a, Object b) { return Alive(a) && Alive(b) ? ReferenceEquals(a, b) : Alive(a) == Alive(b); }
        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static Object Instantiate(Object original) { return Engine.Clone(original, null, Quaternion.identity); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Engine.Clone(original, position, rotation); }
        /// <summary>
        /// Unity's Destroy also removes a single component, but this stub casts to GameObject, so
        /// passing a component throws an InvalidCastException; the object is only added to a queue
        /// here and is not destroyed at once.
        /// </summary>
        public static void Destroy(Object obj) { Engine.s_destroyQueue.Add((GameObject)obj); }

        public static Object FindObjectOfType(Type type)
        {
            Object[] found = FindObjectsOfType(type);
            return found.Length > 0 ? found[0] : null;
        }

        // Live components on active objects of the scene, as an array of the type asked for
        public static Object[] FindObjectsOfType(Type type)
        {
            List<Component> found = new List<Component>();
            foreach (GameObject go in Engine.s_objects)
                if (go.m_active && !go.m_destroyed)
                    foreach (Component c in go.m_components)
                        if (type.IsInstanceOfType(c)) found.Add(c);
            Array result = Array.CreateInstance(type, found.Count);
            for (int i = 0; i < found.Count; i++) result.SetValue(found[i], i);
            return (Object[])result;
        }
    }

    public class GameObject : Object
    {
        [NonSerialized] internal List<Component> m_components = new List<Component>();
        [NonSerialized] internal bool m_active = true;
        [NonSerialized] internal bool m_isAsset;
        public int layer;

        public GameObject(string name) : this(name, false) { }

        internal GameObject(string name, bool isAsset)
        {
            this.name = name;
            m_isAsset = isAsset;
            m_components.Add(new Transform { m_gameObject = this });
            if (!isAsset) Engine.s_objects.Add(this);
        }

        public Transform transform { get { return (Transform)m_components[0]; } }

        // Setting it sends Awake (at a first activation), OnEnable and OnDisable to the scripts
        public bool active
        {
            get { return m_active; }
            set
            {
                if (m_active == value) return;
                m_active = value;
                if (m_isAsset) return;
                foreach (MonoBehaviour b in Scripts())
                {
                    if (value) b.AwakeAndEnable();
                    else if (b.enabled) b.Send("OnDisable");
                }
            }
        }

        internal List<MonoBehaviour> Scripts() { return m_components.FindAll(c => c is MonoBehaviour).ConvertAll(c => (MonoBehaviour)c); }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type componentType)
        {
            foreach (RequireComponent required in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(required.m_Type0) == null) AddComponent(required.m_Type0);
            Component component = (Component)Activator.CreateInstance(componentType);
            component.m_gameObject = this;
            m_components.Add(component);
            if (m_active && !m_isAsset && component is MonoBehaviour) ((MonoBehaviour)component).AwakeAndEnable();
            return component;
        }

        public Component GetComponent(Type type) { return m_components.Find(c => type.IsInstanceOfType(c)); }
        public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }

        public T[] GetComponentsInChildren<T>() where T : Component
        {
            return m_components.FindAll(c => c is T).ConvertAll(c => (T)c).ToArray();
        }

        public void SendMessage(string methodName, SendMessageOptions options)
        {
            foreach (MonoBehaviour b in Scripts()) b.Send(methodName);
        }
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject m_gameObject;

        public GameObject gameObject { get { return m_gameObject; } }
        public Transform transform { get { return m_gameObject.transform; } }
        public override string name { get { return m_gameObject.name; } set { m_gameObject.name = value; } }
        public AudioSource audio { get { return GetComponent<AudioSource>(); } }
        public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }

        public Component GetComponent(Type type) { return m_gameObject.GetComponent(type); }
        public T GetComponent<T>() where T : Component { return m_gameObject.GetComponent<T>(); }
        public Component GetComponentInChildren(Type type) { return m_gameObject.GetComponent(type); }
    }

    public class Transform : Component
    {
        Vector3 m_position;
        Quaternion m_rotation = Quaternion.identity;
        Vector3 m_localScale = Vector3.one;

        // No parenting: local is world
        public Vector3 position { get { return m_position; } set { m_position = value; } }
        public Vector3 localPosition { get { return m_position; } set { m_position = value; } }
        public Quaternion rotation { get { return m_rotation; } set { m_rotation = value; } }
        public Vector3 localScale { get { return m_localScale; } set { m_localScale = value; } }
    }

    public class Behaviour : Component
    {
        bool m_enabled = true;

        // Changing it sends OnEnable or OnDisable to a script on an active object
        public bool enabled
        {
            get { return m_enabled; }
            set
            {
                if (m_enabled == value) return;
                m_enabled = value;
                MonoBehaviour script = this as MonoBehaviour;
                if (script != null && m_gameObject.m_active && !m_gameObject.m_isAsset) script.Send(value ? "OnEnable" : "OnDisable");
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool m_awoken;
        [NonSerialized] internal bool m_started;

        internal bool IsRunning { get { return enabled && m_gameObject.m_active && !m_destroyed; } }

        internal void AwakeAndEnable()
        {
            if (!m_awoken)
            {
                m_awoken = true;
                Send("Awake");
            }
            if (enabled) Send("OnEnable");
        }

        internal void Send(string message, params object[] args) { Engine.Call(this, message, args); }
    }
}

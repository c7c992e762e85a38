// Stands in for Unity (not Unity): the host side, which is no Unity API. It makes prefabs, registers and
// loads scenes, runs frames, sets input and reads back what the GUI drew, for a host program or a test.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class GuiEntry
    {
        public string Kind, Text, Style;
        public Rect Rect;
        public Color Color;
    }

    public static class Engine
    {
        internal static List<GameObject> s_objects = new List<GameObject>();
        internal static List<GameObject> s_destroyQueue = new List<GameObject>();
        internal static string s_levelToLoad;
        internal static bool s_quitting;
        internal static string s_click;
        static List<GuiEntry> s_gui = new List<GuiEntry>();
        static Dictionary<string, Action> s_scenes = new Dictionary<string, Action>();
        static HashSet<long> s_touching = new HashSet<long>();
        static HashSet<KeyCode> s_pressed = new HashSet<KeyCode>();
        static Dictionary<(Type, string), MethodInfo> s_methods = new Dictionary<(Type, string), MethodInfo>();

        public static bool IsEditor;
        public static bool HasQuit { get; private set; }
        public static IReadOnlyList<GameObject> Objects { get { return s_objects; } }
        public static IReadOnlyList<GuiEntry> Gui { get { return s_gui; } }

        // An asset object outside the scene: no messages, not found, not updated; Instantiate's original
        public static GameObject Prefab(string name) { return new GameObject(name, true); }

        public static void RegisterScene(string name, Action build) { s_scenes[name] = build; }

        public static void LoadScene(string name)
        {
            Clear();
            s_scenes[name]();
        }

        // Destroys every object of the scene
        public static void Clear()
        {
            s_destroyQueue.AddRange(s_objects);
            DestroyQueued();
            s_levelToLoad = null;
            s_quitting = false;
            HasQuit = false;
        }

        public static void Seed(int seed) { Random.s_random = new System.Random(seed); }
        public static void Hold(KeyCode key) { if (Input.s_held.Add(key)) Input.s_down.Add(key); }
        public static void Release(KeyCode key) { Input.s_held.Remove(key); }
        public static void SetMouse(float x, float y) { Input.s_mousePosition = new Vector3(x, y, 0); }
        public static void Click(string text) { s_click = text; }

        // Held for the next frame only
        public static void Press(KeyCode key)
        {
            Hold(key);
            s_pressed.Add(key);
        }

        public static void Frame()
        {
            StartScripts();
            foreach (MonoBehaviour b in Scripts()) if (b.IsRunning) b.Send("Update");
            StartScripts();
            // Collisions are sent here after Update, whereas Unity runs physics and
            // OnCollisionEnter before Update in each frame.
            Collide();
            s_gui.Clear();
            foreach (MonoBehaviour b in Scripts()) if (b.IsRunning) b.Send("OnGUI");
            DestroyQueued();
            if (s_quitting)
            {
                foreach (MonoBehaviour b in Scripts()) b.Send("OnApplicationQuit");
                Clear();
                HasQuit = true;
            }
            else if (s_levelToLoad != null) LoadScene(s_levelToLoad);

            Time.time += Time.deltaTime;
            Input.s_down.Clear();
            Input.s_held.ExceptWith(s_pressed);
            s_pressed.Clear();
            s_click = null;
        }

        static List<MonoBehaviour> Scripts() { return s_objects.SelectMany(o => o.Scripts()).ToList(); }

        static void StartScripts()
        {
            foreach (MonoBehaviour b in Scripts())
            {
                if (!b.IsRunning || b.m_started) continue;
                b.m_started = true;
                b.Send("Start");
            }
        }

        // OnCollisionEnter, once, to both objects whose boxes begin to overlap
        static void Collide()
        {
            List<GameObject> bodies = s_objects.FindAll(o => o.m_active && o.GetComponent<Collider>() != null);
            bool[] rigid = bodies.Select(o => o.GetComponent<Rigidbody>() != null).ToArray();
            HashSet<long> touching = new HashSet<long>();
            List<GameObject[]> entered = new List<GameObject[]>();
            for (int i = 0; i < bodies.Count; i++)
            {
                for (int j = i + 1; j < bodies.Count; j++)
                {
                    GameObject a = bodies[i], b = bodies[j];
                    if (Physics.s_ignored[a.layer, b.layer] || !(rigid[i] || rigid[j]) || !Overlap(a.transform, b.transform)) continue;
                    long key = ((long)Math.Min(a.m_id, b.m_id) << 32) + Math.Max(a.m_id, b.m_id);
                    touching.Add(key);
                    if (!s_touching.Contains(key)) entered.Add(new[] { a, b });
                }
            }
            s_touching = touching;
            foreach (GameObject[] pair in entered)
            {
                foreach (MonoBehaviour s in pair[0].Scripts()) s.Send("OnCollisionEnter", new Collision(pair[1]));
                foreach (MonoBehaviour s in pair[1].Scripts()) s.Send("OnCollisionEnter", new Collision(pair[0]));
            }
        }

        /// <summary>
        /// Every collider is treated as an axis-aligned box of localScale around the position,
        /// ignoring rotation, mesh and parent scale; Unity tests the real collider shapes.
        /// </summary>
        static bool Overlap(Transform a, Transform b)
        {
            Vector3 d = a.position - b.position, sa = a.localScale, sb = b.localScale;
            return Math.Abs(d.x) * 2 < Math.Abs(sa.x) + Math.Abs(sb.x)
                && Math.Abs(d.y) * 2 < Math.Abs(sa.y) + Math.Abs(sb.y)
                && Math.Abs(d.z) * 2 < Math.Abs(sa.z) + Math.Abs(sb.z);
        }

        // At the end of the frame: OnDisable, then OnDestroy
        static void DestroyQueued()
        {
            for (int i = 0; i < s_destroyQueue.Count; i++)
            {
                GameObject go = s_destroyQueue[i];
                if (go.m_destroyed || go.m_isAsset) continue;
                List<MonoBehaviour> scripts = go.Scripts();
                if (go.m_active) foreach (MonoBehaviour b in scripts) if (b.enabled) b.Send("OnDisable");
                foreach (MonoBehaviour b in scripts) if (b.m_awoken) b.Send("OnDestroy");
                go.m_destroyed = true;
                foreach (Component c in go.m_components) c.m_destroyed = true;
                s_objects.Remove(go);
            }
            s_destroyQueue.Clear();
        }

        // Messages are methods found by name, of any access
        internal static void Call(MonoBehaviour target, string message, object[] args)
        {
            MethodInfo method;
            if (!s_methods.TryGetValue((target.GetType(), message), out method))
                s_methods[(target.GetType(), message)] = method = target.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (method != null) method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, method.GetParameters().Length > 0 ? args : null, null);
        }

        // Clones the whole object, as Unity serializes it; for a component, returns the clone's
        internal static Object Clone(Object original, Vector3? position, Quaternion rotation)
        {
            Component component = original as Component;
            GameObject source = component is null ? (GameObject)original : component.m_gameObject;
            // The clone's name puts a space before "(Clone)", whereas Unity writes "Name(Clone)".
            GameObject clone = new GameObject(source.name + " (Clone)", false);
            clone.m_active = false;
            clone.layer = source.layer;
            for (int i = 1; i < source.m_components.Count; i++)
            {
                Component c = (Component)Activator.CreateInstance(source.m_components[i].GetType());
                c.m_gameObject = clone;
                clone.m_components.Add(c);
            }
            for (int i = 0; i < source.m_components.Count; i++) CopyFields(source.m_components[i], clone.m_components[i], source, clone);
            if (position.HasValue)
            {
                clone.transform.position = position.Value;
                clone.transform.rotation = rotation;
            }
            clone.active = source.m_active;
            return component is null ? clone : clone.m_components[source.m_components.IndexOf(component)];
        }

        // Scripts' public fields and the engine's settings; a reference into the original points into the clone
        static void CopyFields(Component from, Component to, GameObject source, GameObject clone)
        {
            for (Type t = from.GetType(); t != typeof(Object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Private script fields are skipped even when marked [SerializeField], whereas
                    // Unity's Instantiate copies them.
                    if (f.IsDefined(typeof(NonSerializedAttribute), false) || typeof(Delegate).IsAssignableFrom(f.FieldType) || !(f.IsPublic || t.Assembly == typeof(Object).Assembly)) continue;
                    object value = f.GetValue(from);
                    Component c = value as Component;
                    if (!(c is null) && ReferenceEquals(c.m_gameObject, source)) value = clone.m_components[source.m_components.IndexOf(c)];
                    else if (ReferenceEquals(value, source)) value = clone;
                    f.SetValue(to, value);
                }
            }
        }

        internal static void Record(string kind, string text, GUIStyle style, Rect rect)
        {
            s_gui.Add(new GuiEntry { Kind = kind, Text = text, Style = style == null ? "" : style.name, Rect = rect, Color = GUI.color });
        }
    }
}

// Stands in for Unity (not Unity): time, input, screen, saved prefs, the application, the log and the GUI.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        /// <summary>
        /// Fixed at one thirtieth of a second in this stub, whatever time really passes, where
        /// Unity measures the length of each frame.
        /// </summary>
        public static float deltaTime { get { return 1.0f / 30.0f; } }
    }

    public enum KeyCode { A, D, S, W, Z, UpArrow, DownArrow, RightArrow, LeftArrow, Escape, Mouse0 }

    public static class Input
    {
        internal static HashSet<KeyCode> s_held = new HashSet<KeyCode>();
        internal static HashSet<KeyCode> s_down = new HashSet<KeyCode>();
        internal static Vector3 s_mousePosition;

        public static bool GetKey(KeyCode key) { return s_held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return s_down.Contains(key); }
        public static bool GetMouseButton(int button) { return s_held.Contains(KeyCode.Mouse0 + button); }
        public static Vector3 mousePosition { get { return s_mousePosition; } }
        public static bool anyKeyDown { get { return s_down.Count > 0; } }

        // The letters of the keys that went down this frame
        public static string inputString
        {
            get { return string.Concat(s_down.Where(k => k.ToString().Length == 1).Select(k => k.ToString().ToLowerInvariant())); }
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Always 1280 by 720 in this stub, where Unity reports the size of the actual window or
        /// display.
        /// </summary>
        public static int width { get { return 1280; } }
        public static int height { get { return 720; } }
    }

    // Kept in a plain file in the working directory, so that they survive a restart
    public static class PlayerPrefs
    {
        const string FileName = "PlayerPrefs.txt";

        static Dictionary<string, int> Load()
        {
            Dictionary<string, int> prefs = new Dictionary<string, int>();
            if (File.Exists(FileName))
                foreach (string line in File.ReadAllLines(FileName))
                    prefs[line.Substring(0, line.LastIndexOf('='))] = int.Parse(line.Substring(line.LastIndexOf('=') + 1));
            return prefs;
        }

        public static int GetInt(string key, int defaultValue)
        {
            int value;
            return Load().TryGetValue(key, out value) ? value : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Dictionary<string, int> prefs = Load();
            prefs[key] = value;
            File.WriteAllLines(FileName, prefs.Select(p => p.Key + "=" + p.Value));
        }
    }

    public static class Application
    {
        public static bool isEditor { get { return Engine.IsEditor; } }
        public static void LoadLevel(string name) { Engine.s_levelToLoad = name; }
        public static void Quit() { Engine.s_quitting = true; }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.WriteLine("Error: " + message); }
    }

    // Editor only: nothing is drawn
    public static class Gizmos
    {
        public static Color color;
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }

    public class GUIStyle
    {
        public string name;
    }

    public class GUISkin : Object
    {
        public GUIStyle[] customStyles = new GUIStyle[0];
        /// <summary>
        /// A name not in customStyles gives null in this stub, whereas Unity logs an error and
        /// returns GUIStyle.none.
        /// </summary>
        public GUIStyle GetStyle(string styleName) { return Array.Find(customStyles, s => s.name == styleName); }
    }

    // Nothing is drawn: each call is recorded for the frame, for the host to read
    public static class GUI
    {
        public static GUISkin skin;
        public static Color color = Color.white;

        public static void Label(Rect position, string text) { Engine.Record("label", text, null, position); }
        public static void Label(Rect position, string text, GUIStyle style) { Engine.Record("label", text, style, position); }
        public static void Box(Rect position, string text, GUIStyle style) { Engine.Record("box", text, style, position); }
        public static void DrawTexture(Rect position, Texture image) { Engine.Record("texture", image.name, null, position); }

        public static bool Button(Rect position, string text) { return Button(position, text, null); }

        // True in the frame after the host asked to click the button with this text
        public static bool Button(Rect position, string text, GUIStyle style)
        {
            Engine.Record("button", text, style, position);
            return text == Engine.s_click;
        }
    }

    public static class GUILayout
    {
        static Rect s_area;

        public static void BeginArea(Rect screenRect) { s_area = screenRect; }
        public static void EndArea() { }
        public static void Label(string text, GUIStyle style) { Engine.Record("label", text, style, s_area); }
        public static void EndScrollView() { }

        public static Vector2 BeginScrollView(Vector2 scrollPosition)
        {
            Engine.Record("scroll view", "", null, s_area);
            return scrollPosition;
        }
    }
}

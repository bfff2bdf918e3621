// Stand-in for the Unity engine's runtime services: Time, Application, PlayerPrefs (kept in a file under
// Application.persistentDataPath), Screen, Input (fed by the host), Debug, Resources, QualitySettings and
// AndroidJavaObject.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public enum RuntimePlatform
    {
        LinuxPlayer,
        Android
    }

    public static class Application
    {
        public static int targetFrameRate = -1;
        /// <summary>
        /// Always LinuxPlayer in this stub, whereas Unity reports the platform the player runs on.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        public static string persistentDataPath { get; internal set; }
        public static string streamingAssetsPath { get { return Path.Combine(EngineHost.dataPath, "StreamingAssets"); } }

        public static void OpenURL(string url) { EngineHost.Record("url: " + url); }

        /// <summary>
        /// Sets the host's flag and records it rather than closing the player as Unity does.
        /// </summary>
        public static void Quit()
        {
            EngineHost.quitRequested = true;
            EngineHost.Record("quit");
        }
    }

    // A Java object of the Android player: its static fields, none here, each read as its default.
    public class AndroidJavaObject
    {
        public T GetStatic<T>(string fieldName)
        {
            Debug.Log("AndroidJavaObject.GetStatic(\"" + fieldName + "\")");
            return default(T);
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed in this stub, while Unity reports the size of the player's screen or window.
        /// </summary>
        public static int width { get { return 768; } }
        public static int height { get { return 1136; } }
    }

    public static class QualitySettings
    {
        public static int antiAliasing;
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, string> s_Values;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.txt"); } }

        static Dictionary<string, string> Values
        {
            get
            {
                if (s_Values == null)
                {
                    s_Values = new Dictionary<string, string>();
                    if (File.Exists(FilePath))
                    {
                        foreach (string line in File.ReadAllLines(FilePath))
                        {
                            int tab = line.IndexOf('\t');
                            s_Values[Uri.UnescapeDataString(line.Substring(0, tab))] = Uri.UnescapeDataString(line.Substring(tab + 1));
                        }
                    }
                }
                return s_Values;
            }
        }

        internal static void Reload() { s_Values = null; }

        /// <summary>
        /// Values are untyped here: GetInt parses whatever string is stored and GetString returns
        /// an int's text, where Unity gives the default for a key of the other type.
        /// </summary>
        public static int GetInt(string key, int defaultValue = 0)
        {
            return Values.TryGetValue(key, out string v) && int.TryParse(v, out int i) ? i : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return Values.TryGetValue(key, out string v) ? v : defaultValue;
        }

        public static void SetInt(string key, int value) { Values[key] = value.ToString(CultureInfo.InvariantCulture); }
        public static void SetString(string key, string value) { Values[key] = value; }
        public static void DeleteKey(string key) { Values.Remove(key); }

        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            List<string> lines = new List<string>();
            foreach (KeyValuePair<string, string> pair in Values)
            {
                lines.Add(Uri.EscapeDataString(pair.Key) + "\t" + Uri.EscapeDataString(pair.Value));
            }
            File.WriteAllLines(FilePath, lines);
        }
    }

    public enum KeyCode
    {
        Escape
    }

    public struct Touch
    {
        public Vector2 position;
    }

    // Touches and the mouse as the host sets them; the mouse follows the first touch, as on a device.
    public static class Input
    {
        public static bool multiTouchEnabled = true;
        internal static readonly List<Touch> s_Touches = new List<Touch>();
        internal static bool s_Down;
        internal static bool s_Up;
        internal static readonly HashSet<KeyCode> s_KeysDown = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get; internal set; }
        public static int touchCount { get { return multiTouchEnabled ? s_Touches.Count : Math.Min(1, s_Touches.Count); } }
        public static Touch[] touches { get { return s_Touches.GetRange(0, touchCount).ToArray(); } }
        /// <summary>
        /// Buttons other than 0 are never pressed in this stub, unlike Unity's mouse.
        /// </summary>
        public static bool GetMouseButton(int button) { return button == 0 && s_Touches.Count > 0; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && s_Down; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && s_Up; }
        public static bool GetKeyDown(KeyCode key) { return s_KeysDown.Contains(key); }

        internal static void EndFrame()
        {
            s_Down = false;
            s_Up = false;
            s_KeysDown.Clear();
        }
    }

    public static class Debug
    {
        public static void Log(object message) { EngineHost.Record("log: " + message); }
        public static void LogWarning(object message) { EngineHost.Record("warning: " + message); }
        public static void LogError(object message) { EngineHost.Record("error: " + message); }

        public static void LogException(Exception exception)
        {
            EngineHost.exceptions.Add(exception);
            EngineHost.Record("exception: " + exception);
        }
    }

    // Prefabs that the host registered; otherwise a file below Resources/ with that path and any extension.
    public static class Resources
    {
        static readonly Dictionary<string, Object> s_Loaded = new Dictionary<string, Object>();

        internal static void Clear() { s_Loaded.Clear(); }

        public static T Load<T>(string path) where T : Object
        {
            if (EngineHost.s_Prefabs.TryGetValue(path, out GameObject prefab))
            {
                return prefab is T p ? p : prefab.GetComponent<T>();
            }
            string key = typeof(T).Name + ":" + path;
            if (s_Loaded.TryGetValue(key, out Object loaded))
            {
                return (T)loaded;
            }
            string file = FindFile(path);
            Object asset = null;
            // Only AudioClip and Texture2D are made from a file: a type assignable from neither,
            // such as TextAsset, gives null here even when the file exists, where Unity loads it.
            if (file != null && typeof(T).IsAssignableFrom(typeof(AudioClip)))
            {
                asset = new AudioClip { name = path };
            }
            else if (file != null && typeof(T).IsAssignableFrom(typeof(Texture2D)))
            {
                Texture2D tex = new Texture2D(2, 2);
                tex.LoadImage(File.ReadAllBytes(file));
                tex.name = path;
                asset = tex;
            }
            s_Loaded[key] = asset;
            return (T)asset;
        }

        static string FindFile(string path)
        {
            string full = Path.Combine(EngineHost.dataPath, "Resources", path);
            string dir = Path.GetDirectoryName(full);
            if (!Directory.Exists(dir))
            {
                return null;
            }
            foreach (string file in Directory.GetFiles(dir, Path.GetFileName(full) + ".*"))
            {
                if (Path.GetFileNameWithoutExtension(file) == Path.GetFileName(full))
                {
                    return file;
                }
            }
            return null;
        }
    }
}

// The host side of the engine stand-in, outside Unity's own names: it advances frames at a fixed step,
// registers the builders of scenes and the prefabs that Resources.Load finds, and delivers a player's
// input (taps, drags, keys, touches) to the objects as Unity's event system does.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineHost
    {
        public const float FrameStep = 1f / 60f;
        const int FramesPerDragStep = 10;

        public static readonly List<string> log = new List<string>();
        public static readonly List<Exception> exceptions = new List<Exception>();
        public static bool echo;
        public static bool quitRequested;
        internal static readonly Dictionary<string, GameObject> s_Prefabs = new Dictionary<string, GameObject>();
        static readonly Dictionary<string, Action> s_Scenes = new Dictionary<string, Action>();
        static string s_DataPath;

        // Raised once a frame after the scripts' Update and coroutines (tweens tick here).
        public static event Action Ticked;
        // Raised when the world is reset.
        public static event Action Resetting;

        // The folder that holds StreamingAssets/ and Resources/: the nearest one above the program.
        public static string dataPath
        {
            get
            {
                if (s_DataPath == null)
                {
                    for (DirectoryInfo d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
                    {
                        if (Directory.Exists(Path.Combine(d.FullName, "StreamingAssets")))
                        {
                            s_DataPath = d.FullName;
                            break;
                        }
                    }
                }
                return s_DataPath ?? AppContext.BaseDirectory;
            }
            set { s_DataPath = value; }
        }

        public static void Record(string line)
        {
            log.Add(line);
            if (echo)
            {
                Console.WriteLine("[" + Time.time.ToString("F2") + "s] " + line);
            }
        }

        // Empties the world; the saved data stays where persistentPath names the folder of an earlier run.
        public static void Reset(string persistentPath = null)
        {
            Engine.Clear();
            Coroutines.Clear();
            if (Resetting != null)
            {
                Resetting();
            }
            s_Prefabs.Clear();
            s_Scenes.Clear();
            Resources.Clear();
            SceneManager.s_Active = string.Empty;
            SceneManager.s_Pending = null;
            Input.s_Touches.Clear();
            Input.EndFrame();
            Input.multiTouchEnabled = true;
            Input.mousePosition = Vector3.zero;
            AudioListener.volume = 1f;
            Application.targetFrameRate = -1;
            Application.persistentDataPath = persistentPath ?? Path.Combine(Path.GetTempPath(), "bella-" + Guid.NewGuid().ToString("N"));
            PlayerPrefs.Reload();
            Time.time = 0f;
            Time.frameCount = 0;
            Time.deltaTime = FrameStep;
            quitRequested = false;
            log.Clear();
            exceptions.Clear();
        }

        public static void RegisterScene(string name, Action build) { s_Scenes[name] = build; }

        // An object held as an asset (a prefab): outside the scene, it gets no messages until it is instantiated.
        public static GameObject Asset(Func<GameObject> build)
        {
            Engine.s_AssetMode++;
            try
            {
                return build();
            }
            finally
            {
                Engine.s_AssetMode--;
            }
        }

        public static GameObject RegisterPrefab(string name, Func<GameObject> build)
        {
            GameObject prefab = Asset(build);
            s_Prefabs[name] = prefab;
            return prefab;
        }

        // Builds scene objects the way a scene holds them: their fields are set before they get Awake.
        public static void Build(Action build)
        {
            Engine.s_Building++;
            try
            {
                build();
            }
            finally
            {
                Engine.s_Building--;
            }
            Engine.EndBuild();
        }

        public static void LoadScene(string name)
        {
            SceneManager.LoadScene(name);
            Step();
        }

        public static void Step()
        {
            Time.frameCount++;
            Time.deltaTime = FrameStep;
            Time.time += FrameStep;
            Engine.Frame();
            Coroutines.Resume(false);
            if (Ticked != null)
            {
                Ticked();
            }
            Coroutines.Resume(true);
            Engine.ProcessDestroys();
            LoadPendingScene();
            Input.EndFrame();
        }

        static void LoadPendingScene()
        {
            string name = SceneManager.s_Pending;
            if (name == null)
            {
                return;
            }
            SceneManager.s_Pending = null;
            if (!s_Scenes.TryGetValue(name, out Action build))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return;
            }
            Engine.UnloadScene(false);
            SceneManager.s_Active = name;
            Record("scene: " + name);
            Build(build);
        }

        public static void Run(float seconds)
        {
            int frames = Mathf.RoundToInt(seconds / FrameStep);
            for (int i = 0; i < frames; i++)
            {
                Step();
            }
        }

        public static bool RunUntil(Func<bool> condition, float maxSeconds = 30f)
        {
            for (float t = 0f; t < maxSeconds; t += FrameStep)
            {
                if (condition())
                {
                    return true;
                }
                Step();
            }
            return condition();
        }

        static Vector2 ScreenOf(GameObject go) { return Camera.main.WorldToScreenPoint(go.transform.position); }

        static void Deliver<T>(GameObject go, Action<T> call) where T : class
        {
            if (go == null || !go.activeInHierarchy)
            {
                return;
            }
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                bool handled = false;
                foreach (Component c in t.gameObject.m_Components.ToArray())
                {
                    if (c is T handler && (!(c is Behaviour b) || b.isActiveAndEnabled))
                    {
                        handled = true;
                        try
                        {
                            call(handler);
                        }
                        catch (Exception e)
                        {
                            Debug.LogException(e);
                        }
                    }
                }
                if (handled)
                {
                    return;
                }
            }
        }

        public static void Press(Vector2 screen)
        {
            Input.s_Touches.Clear();
            Input.s_Touches.Add(new Touch { position = screen });
            Input.mousePosition = screen;
            Input.s_Down = true;
        }

        public static void Move(Vector2 screen)
        {
            Input.s_Touches[0] = new Touch { position = screen };
            Input.mousePosition = screen;
        }

        public static void Release()
        {
            Input.s_Touches.Clear();
            Input.s_Up = true;
        }

        // Several fingers held at these screen points for one frame (none lifts them).
        public static void Touches(params Vector2[] screen)
        {
            Input.s_Touches.Clear();
            for (int i = 0; i < screen.Length; i++)
            {
                Input.s_Touches.Add(new Touch { position = screen[i] });
            }
            Input.mousePosition = screen.Length > 0 ? screen[0] : Input.mousePosition;
            Step();
        }

        // A tap on the object: pressed for a frame, then released, with its pointer events.
        public static void Tap(GameObject target)
        {
            Vector2 screen = ScreenOf(target);
            PointerEventData data = new PointerEventData { position = screen };
            Press(screen);
            Deliver<IPointerDownHandler>(target, h => h.OnPointerDown(data));
            Step();
            Release();
            Deliver<IPointerUpHandler>(target, h => h.OnPointerUp(data));
            Deliver<IPointerClickHandler>(target, h => h.OnPointerClick(data));
            Step();
        }

        // Presses the object and drags the finger through the world points, holds it there, then lifts it.
        public static void Drag(GameObject target, float holdSeconds, params Vector3[] worldPath)
        {
            Vector2 screen = target != null ? ScreenOf(target) : (Vector2)Camera.main.WorldToScreenPoint(worldPath[0]);
            PointerEventData data = new PointerEventData { position = screen };
            Press(screen);
            Deliver<IPointerDownHandler>(target, h => h.OnPointerDown(data));
            Step();
            // The drag begins after one frame whether or not the pointer has moved, whereas Unity
            // by default waits until it moves past the event system's drag threshold.
            Deliver<IBeginDragHandler>(target, h => h.OnBeginDrag(data));
            foreach (Vector3 point in worldPath)
            {
                Vector2 from = data.position;
                Vector2 to = Camera.main.WorldToScreenPoint(point);
                for (int i = 1; i <= FramesPerDragStep; i++)
                {
                    Vector2 next = Vector2.Lerp(from, to, i / (float)FramesPerDragStep);
                    data.position = next;
                    Move(next);
                    Deliver<IDragHandler>(target, h => h.OnDrag(data));
                    Step();
                }
            }
            Run(holdSeconds);
            Release();
            // The drag ends before the pointer-up event is sent, while Unity's input modules send
            // pointer up first and end drag after it.
            Deliver<IEndDragHandler>(target, h => h.OnEndDrag(data));
            Deliver<IPointerUpHandler>(target, h => h.OnPointerUp(data));
            Step();
        }

        public static void PressKey(KeyCode key)
        {
            Input.s_KeysDown.Add(key);
            Step();
        }
    }
}

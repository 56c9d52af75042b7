// Stand-in for the game engine's frame loop, input, GUI and platform services (UnityEngine),
// written for this project. The start (example/) sets the input and calls Engine.RunFrame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// The frame loop: Awake when a script is added to an active object, Start before a script's
    /// first Update, then Update, coroutines and OnGUI each frame; objects given to Destroy leave
    /// at the end of the frame.
    /// </summary>
    public static class Engine
    {
        public static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<GameObject> destroyed = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly HashSet<MonoBehaviour> awoken = new HashSet<MonoBehaviour>();
        static readonly HashSet<MonoBehaviour> started = new HashSet<MonoBehaviour>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        /// <summary>Set by Application.Quit; the start stops its loop.</summary>
        public static bool quitRequested;

        internal class Coroutine
        {
            internal readonly MonoBehaviour owner;
            internal readonly IEnumerator routine;
            internal float resumeAt;
            internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; this.routine = routine; }
        }

        /// <summary>Empties the scene and the clock, for a new scene in the same process.</summary>
        public static void Reset()
        {
            objects.Clear();
            destroyed.Clear();
            coroutines.Clear();
            awoken.Clear();
            started.Clear();
            quitRequested = false;
            Time.frameCount = 0;
            Input.Reset();
            GUI.drawn.Clear();
        }

        internal static void Awake(Component component)
        {
            MonoBehaviour behaviour = component as MonoBehaviour;
            if (behaviour != null && component.gameObject.activeSelf && awoken.Add(behaviour))
                Send(behaviour, "Awake");
        }

        public static void RunFrame()
        {
            Time.frameCount++;
            List<MonoBehaviour> behaviours = objects.Where(o => o.activeSelf)
                .SelectMany(o => o.GetComponents<MonoBehaviour>()).ToList();
            foreach (MonoBehaviour b in behaviours)
                if (b.enabled && started.Add(b))
                    Send(b, "Start");
            foreach (MonoBehaviour b in behaviours)
                if (b.enabled && started.Contains(b))
                    Send(b, "Update");
            foreach (Coroutine c in coroutines.ToList())
                StepCoroutine(c);
            GUI.drawn.Clear();
            foreach (MonoBehaviour b in behaviours)
                if (b.enabled && started.Contains(b))
                    Send(b, "OnGUI");
            foreach (GameObject o in destroyed)
                objects.Remove(o);
            coroutines.RemoveAll(c => destroyed.Contains(c.owner.gameObject));
            destroyed.Clear();
            Input.EndFrame();
        }

        static void StepCoroutine(Coroutine c)
        {
            if (Time.time < c.resumeAt || !coroutines.Contains(c))
                return;
            bool more;
            try { more = c.routine.MoveNext(); }
            catch (Exception e) { Debug.LogError(e); more = false; }
            if (!more)
                coroutines.Remove(c);
            else
                c.resumeAt = c.routine.Current is WaitForSeconds ? Time.time + ((WaitForSeconds)c.routine.Current).seconds : 0f;
        }

        /// <summary>Calls the script's method of that name, if it has one; what it throws is logged.</summary>
        static void Send(MonoBehaviour behaviour, string message)
        {
            MethodInfo method;
            if (!messages.TryGetValue((behaviour.GetType(), message), out method))
            {
                for (Type t = behaviour.GetType(); method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    method = t.GetMethod(message, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                messages[(behaviour.GetType(), message)] = method;
            }
            if (method == null)
                return;
            try { method.Invoke(behaviour, null); }
            catch (TargetInvocationException e) { Debug.LogError(e.InnerException); }
        }
    }

    public static class Time
    {
        public static float deltaTime { get { return 1f / 60f; } }
        public static int frameCount { get; internal set; }
        public static float time { get { return frameCount / 60f; } }
    }

    public enum KeyCode { A, D, S, W, LeftArrow, RightArrow, UpArrow, DownArrow, Escape }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public TouchPhase phase;
    }

    /// <summary>
    /// Held keys stay held until released; a key's or mouse button's release and a touch's
    /// began, moved or ended phase last one frame, after which a touch stays, stationary, until it
    /// ends. The start sets all of it between frames.
    /// </summary>
    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> released = new HashSet<KeyCode>();
        static readonly HashSet<int> mouseReleased = new HashSet<int>();
        static readonly SortedDictionary<int, Touch> fingers = new SortedDictionary<int, Touch>();
        public static Vector3 mousePosition;

        public static bool GetKey(KeyCode key) { return held.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return released.Contains(key); }
        public static bool GetMouseButtonUp(int button) { return mouseReleased.Contains(button); }
        public static int touchCount { get { return fingers.Count; } }
        public static Touch[] touches { get { return fingers.Values.ToArray(); } }

        public static void PressKey(KeyCode key) { held.Add(key); }

        public static void ReleaseKey(KeyCode key)
        {
            held.Remove(key);
            released.Add(key);
        }

        public static void ReleaseMouseButton(int button, Vector3 position)
        {
            mousePosition = position;
            mouseReleased.Add(button);
        }

        public static void SetTouch(int finger, Vector2 position, TouchPhase phase)
        {
            fingers[finger] = new Touch { fingerId = finger, position = position, phase = phase };
        }

        internal static void EndFrame()
        {
            released.Clear();
            mouseReleased.Clear();
            foreach (Touch t in fingers.Values.ToList())
            {
                if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled)
                    fingers.Remove(t.fingerId);
                else
                    SetTouch(t.fingerId, t.position, TouchPhase.Stationary);
            }
        }

        internal static void Reset()
        {
            held.Clear();
            EndFrame();
            fingers.Clear();
        }
    }

    public enum OperatingSystemFamily { Other, MacOSX, Windows, Linux }

    public static class SystemInfo
    {
        /// <summary>Windows unless the start asks for a touch device (Other).</summary>
        public static OperatingSystemFamily operatingSystemFamily = OperatingSystemFamily.Windows;
    }

    public static class Screen
    {
        public static int width = 1280, height = 720;
        public static void SetResolution(int w, int h, bool fullscreen) { width = w; height = h; }
    }

    public static class Application
    {
        /// <summary>No browser here: the address is printed.</summary>
        public static void OpenURL(string url) { Console.WriteLine("OpenURL " + url); }
        public static void Quit() { Engine.quitRequested = true; }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogError(object message) { Console.WriteLine("Error: " + message); }
    }

    public class GUIStyleState
    {
        public Texture2D background;
        public Color textColor;
    }

    public class GUIStyle
    {
        public GUIStyleState normal = new GUIStyleState();
        public int fontSize;
    }

    /// <summary>What OnGUI draws is recorded for the frame, in GUI pixels (origin top left).</summary>
    public static class GUI
    {
        public class Drawn
        {
            public Rect rect;
            public string text;
            public Texture texture;
        }

        public static readonly List<Drawn> drawn = new List<Drawn>();

        public static void Label(Rect rect, string text, GUIStyle style) { drawn.Add(new Drawn { rect = rect, text = text }); }
        public static void DrawTexture(Rect rect, Texture texture) { drawn.Add(new Drawn { rect = rect, texture = texture }); }
    }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>The game only imports this namespace; no scene is loaded by name here.</summary>
    public static class SceneManager { }
}

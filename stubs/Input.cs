// Stand-in for the Unity engine's input and immediate-mode GUI, not Unity's code. The host feeds
// keys, axes and touches (in GUI coordinates, y down); touches reach the scripts in screen
// coordinates (y up), and a touch that ends inside a GUI.Button's rect clicks it.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public enum KeyCode
    {
        Escape
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Ended
    }

    public struct Touch
    {
        public Vector2 position;
        public TouchPhase phase;
    }

    public static class Input
    {
        static readonly HashSet<string> down = new HashSet<string>(), queued = new HashSet<string>();
        static readonly Dictionary<string, float> held = new Dictionary<string, float>(), axes = new Dictionary<string, float>();
        static readonly List<Finger> fingers = new List<Finger>();
        static Touch[] touches = new Touch[0];

        class Finger
        {
            public Vector2 gui;
            public float until;
            public int frames;
            public TouchPhase phase;
        }

        /// <summary>Host: the key is down in the next frame.</summary>
        public static void PressKey(string name) => queued.Add(name);

        /// <summary>Host: the key is down in the next frame and held for that many unscaled seconds.</summary>
        public static void HoldKey(string name, float seconds)
        {
            queued.Add(name);
            held[name] = SceneManager.realTime + seconds;
        }

        public static void SetAxis(string name, float value) => axes[name] = value;

        /// <summary>Host: a finger at x, y (GUI coordinates) from the next frame, for that many unscaled seconds.</summary>
        public static void AddTouch(float x, float y, float seconds) => fingers.Add(new Finger { gui = new Vector2(x, y), until = SceneManager.realTime + seconds });

        public static bool GetKeyDown(string name) => down.Contains(name);

        public static bool GetKeyDown(KeyCode key) => down.Contains(key.ToString().ToLowerInvariant());

        public static bool GetKey(string name) => down.Contains(name) || held.TryGetValue(name, out var until) && SceneManager.realTime <= until;

        public static float GetAxis(string name) => axes.TryGetValue(name, out var v) ? v : 0f;

        public static int touchCount => touches.Length;

        public static Touch GetTouch(int index) => touches[index];

        internal static void BeginFrame()
        {
            down.Clear();
            down.UnionWith(queued);
            queued.Clear();
            foreach (var f in fingers)
                f.phase = f.frames++ == 0 ? TouchPhase.Began : SceneManager.realTime >= f.until ? TouchPhase.Ended : TouchPhase.Moved;
            touches = fingers.Select(f => new Touch { position = new Vector2(f.gui.x, Screen.height - f.gui.y), phase = f.phase }).ToArray();
            if (fingers.Count > 0) Event.current.mousePosition = fingers[^1].gui;
        }

        internal static void EndFrame() => fingers.RemoveAll(f => f.phase == TouchPhase.Ended);

        internal static bool Clicked(Rect rect) => fingers.Any(f => f.phase == TouchPhase.Ended && rect.Contains(f.gui));

        internal static void Clear()
        {
            down.Clear();
            queued.Clear();
            held.Clear();
            axes.Clear();
            fingers.Clear();
            touches = new Touch[0];
        }
    }

    public class Event
    {
        public static Event current = new Event();

        public Vector2 mousePosition;
    }

    public class GUIStyle
    {
        public int fontSize;
    }

    public class GUISkin
    {
        public GUIStyle button = new GUIStyle();
        public GUIStyle[] customStyles = new GUIStyle[0];
    }

    public static class GUI
    {
        public static GUISkin skin = new GUISkin();

        public static bool Button(Rect position, string text) => Input.Clicked(position);

        public static bool Button(Rect position, string text, GUIStyle style) => Input.Clicked(position);
    }
}

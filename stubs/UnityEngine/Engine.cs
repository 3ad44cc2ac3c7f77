// Stand-in for the Unity engine: the frame loop, time, input, randomness, screen and immediate-mode GUI.
using System;
using System.Collections.Generic;

namespace UnityEngine {
    public static class Engine {
        internal static readonly List<GameObject> objects = new List<GameObject> ();
        internal static readonly List<GameObject> doomed = new List<GameObject> ();

        // Empties the scene and sets time, input and screen back to their start.
        public static void Reset () {
            objects.Clear ();
            doomed.Clear ();
            Time.frameCount = 0;
            Input.axes.Clear ();
            Input.held.Clear ();
            Input.before.Clear ();
            GUI.clicked = null;
            Screen.width = 1280;
            Screen.height = 720;
            Application.quitting = false;
            Physics.Reset ();
        }

        public static void Frame () {
            Time.frameCount++;
            foreach (MonoBehaviour b in Scripts (true)) {
                if (!b.started) {
                    b.started = true;
                    b.Call ("Start");
                }
            }
            foreach (MonoBehaviour b in Scripts (true)) {
                if (b.started) {
                    b.Call ("Update");
                }
            }
            foreach (MonoBehaviour b in Scripts (false)) {
                b.ResumeCoroutines ();
            }
            Physics.Simulate ();
            GUI.drawn.Clear ();
            foreach (MonoBehaviour b in Scripts (true)) {
                if (b.started) {
                    b.Call ("OnGUI");
                }
            }
            foreach (GameObject go in doomed) {
                go.transform.parent = null;
                foreach (GameObject g in go.Tree ()) {
                    g.destroyed = true;
                    objects.Remove (g);
                }
            }
            doomed.Clear ();
            Input.before = new HashSet<string> (Input.held);
        }

        // The scripts of active objects in the order the objects were made, checked as they come.
        static IEnumerable<MonoBehaviour> Scripts (bool enabledOnly) {
            foreach (GameObject go in objects.ToArray ()) {
                foreach (Component c in go.components.ToArray ()) {
                    if (c is MonoBehaviour b && go.activeInHierarchy && (b.enabled || !enabledOnly)) {
                        yield return b;
                    }
                }
            }
        }

        // Sends a message to every script of an active object, enabled or not.
        internal static void Send (GameObject go, string message, object argument) {
            foreach (Component c in go.components.ToArray ()) {
                if (c is MonoBehaviour b && go.activeInHierarchy) {
                    b.Call (message, argument);
                }
            }
        }
    }

    public static class Time {
        public static int frameCount;
        public static float deltaTime { get { return 1f / 60f; } }
        public static float time { get { return frameCount * deltaTime; } }
    }

    // The start holds axes and buttons for the frames of a command.
    public static class Input {
        public static readonly Dictionary<string, float> axes = new Dictionary<string, float> ();
        public static readonly HashSet<string> held = new HashSet<string> ();
        internal static HashSet<string> before = new HashSet<string> ();

        public static float GetAxis (string axis) { return axes.TryGetValue (axis, out float v) ? v : 0; }
        public static bool GetButton (string button) { return held.Contains (button); }
        public static bool GetButtonDown (string button) { return held.Contains (button) && !before.Contains (button); }
    }

    public static class Random {
        static System.Random generator = new System.Random ();

        public static void InitState (int seed) { generator = new System.Random (seed); }

        // From 0 to 1, both included.
        public static float value { get { return generator.Next (0, 16777217) / 16777216f; } }
        public static int Range (int min, int max) { return generator.Next (min, max); }
        public static float Range (float min, float max) { return min + value * (max - min); }
    }

    public static class Screen {
        public static int width = 1280, height = 720;
    }

    public static class Application {
        public static bool quitting;

        public static void Quit () { quitting = true; }
    }

    public enum TextAnchor { UpperCenter }

    public class GUIStyle {
        public TextAnchor alignment;

        public GUIStyle () { }
        public GUIStyle (GUIStyle other) { alignment = other.alignment; }
    }

    public class GUISkin {
        public GUIStyle GetStyle (string name) { return new GUIStyle (); }
    }

    // Records the texts drawn in a frame; a button is pressed in the frame that the start clicks its text.
    public static class GUI {
        public static readonly GUISkin skin = new GUISkin ();
        public static readonly List<string> drawn = new List<string> ();
        public static string clicked;

        public static void Box (Rect position, string text) { Draw (text); }
        public static void Label (Rect position, string text) { Draw (text); }
        public static void Label (Rect position, string text, GUIStyle style) { Draw (text); }

        public static bool Button (Rect position, string text) {
            Draw (text);
            return text == clicked;
        }

        static void Draw (string text) {
            if (text.Length > 0) {
                drawn.Add (text);
            }
        }
    }
}

// Stand-in for Unity's engine: Input and KeyCode (values set by the host).
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode { C = 99, LeftShift = 304, LeftControl = 306 }

    public static class Input
    {
        // A pressed control remembers the frame it changed in; Down/Up hold for the first frame after the change.
        class State { public bool down; public int frame = int.MinValue; }

        static readonly Dictionary<string, State> states = new Dictionary<string, State>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        static State Get(string id)
        {
            State s;
            if (!states.TryGetValue(id, out s)) states[id] = s = new State();
            return s;
        }

        static void Set(string id, bool down)
        {
            State s = Get(id);
            if (s.down == down) return;
            s.down = down;
            s.frame = Time.frameCount;
        }

        static bool Changed(string id, bool down)
        {
            State s = Get(id);
            return s.down == down && Time.frameCount == s.frame + 1;
        }

        // Host-facing (not Unity API): the host stands in for the player's keys, mouse and touches.
        public static void SetAxis(string name, float value) { axes[name] = value; }
        public static void SetButton(string name, bool down) { Set("button:" + name, down); }
        public static void SetKey(KeyCode key, bool down) { Set("key:" + key, down); }
        public static void SetMouseButton(int button, bool down) { Set("mouse:" + button, down); }

        // For EngineHost.Reset (between tests): forget every pressed control, axis, pointer and touch.
        internal static void Reset() { states.Clear(); axes.Clear(); mousePosition = Vector3.zero; touchCount = 0; }

        public static Vector3 mousePosition { get; set; }
        public static int touchCount { get; set; }

        // Read by the CnControls stand-in, as the real joystick package falls back on Input.
        public static float GetAxis(string axisName) { float v; return axes.TryGetValue(axisName, out v) ? v : 0f; }
        public static bool GetButton(string buttonName) { return Get("button:" + buttonName).down; }
        public static bool GetButtonDown(string buttonName) { return Changed("button:" + buttonName, true); }
        public static bool GetButtonUp(string buttonName) { return Changed("button:" + buttonName, false); }

        public static bool GetKey(KeyCode key) { return Get("key:" + key).down; }
        public static bool GetKeyDown(KeyCode key) { return Changed("key:" + key, true); }

        public static bool GetMouseButton(int button) { return Get("mouse:" + button).down; }
        public static bool GetMouseButtonDown(int button) { return Changed("mouse:" + button, true); }
        public static bool GetMouseButtonUp(int button) { return Changed("mouse:" + button, false); }
    }
}

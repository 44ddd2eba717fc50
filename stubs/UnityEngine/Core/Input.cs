// Stand-in for the engine's Input (UnityEngine): keys, buttons and axes set by the host, edges computed at frame start.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        private static readonly string[] defaultAxes =
        {
            "Horizontal", "Vertical", "Fire1", "Fire2", "Fire3", "Jump", "Mouse X", "Mouse Y", "Mouse ScrollWheel", "Submit", "Cancel"
        };

        private static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> keysDownPending = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> keysUpPending = new HashSet<KeyCode>();
        private static HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        private static HashSet<KeyCode> keysUp = new HashSet<KeyCode>();

        private static readonly HashSet<string> defined = new HashSet<string>(defaultAxes);
        private static readonly HashSet<string> buttons = new HashSet<string>();
        private static readonly HashSet<string> buttonsDownPending = new HashSet<string>();
        private static readonly HashSet<string> buttonsUpPending = new HashSet<string>();
        private static HashSet<string> buttonsDown = new HashSet<string>();
        private static HashSet<string> buttonsUp = new HashSet<string>();
        private static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        // ---- host side ----

        public static void SetKey(KeyCode key, bool down)
        {
            if (down && keys.Add(key))
            {
                keysDownPending.Add(key);
            }
            else if (!down && keys.Remove(key))
            {
                keysUpPending.Add(key);
            }
        }

        public static void DefineButton(string name)
        {
            defined.Add(name);
        }

        public static void SetButton(string name, bool down)
        {
            defined.Add(name);
            if (down && buttons.Add(name))
            {
                buttonsDownPending.Add(name);
            }
            else if (!down && buttons.Remove(name))
            {
                buttonsUpPending.Add(name);
            }
        }

        public static void SetAxis(string name, float value)
        {
            defined.Add(name);
            axes[name] = value;
        }

        internal static void BeginFrame()
        {
            keysDown = new HashSet<KeyCode>(keysDownPending);
            keysUp = new HashSet<KeyCode>(keysUpPending);
            keysDownPending.Clear();
            keysUpPending.Clear();
            buttonsDown = new HashSet<string>(buttonsDownPending);
            buttonsUp = new HashSet<string>(buttonsUpPending);
            buttonsDownPending.Clear();
            buttonsUpPending.Clear();
        }

        internal static void ResetState()
        {
            keys.Clear();
            keysDownPending.Clear();
            keysUpPending.Clear();
            keysDown.Clear();
            keysUp.Clear();
            defined.Clear();
            defined.UnionWith(defaultAxes);
            buttons.Clear();
            buttonsDownPending.Clear();
            buttonsUpPending.Clear();
            buttonsDown.Clear();
            buttonsUp.Clear();
            axes.Clear();
        }

        // ---- game side ----

        public static bool GetKey(KeyCode key)
        {
            return keys.Contains(key);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return keysDown.Contains(key);
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return keysUp.Contains(key);
        }

        public static bool anyKey
        {
            get { return keys.Count > 0 || buttons.Count > 0; }
        }

        public static bool anyKeyDown
        {
            get { return keysDown.Count > 0 || buttonsDown.Count > 0; }
        }

        private static void Check(string name)
        {
            if (name == null || !defined.Contains(name))
            {
                throw new ArgumentException("Input Button " + name + " is not setup.\n To change the input settings use: Edit -> Settings -> Input");
            }
        }

        public static bool GetButton(string buttonName)
        {
            Check(buttonName);
            return buttons.Contains(buttonName);
        }

        public static bool GetButtonDown(string buttonName)
        {
            Check(buttonName);
            return buttonsDown.Contains(buttonName);
        }

        public static bool GetButtonUp(string buttonName)
        {
            Check(buttonName);
            return buttonsUp.Contains(buttonName);
        }

        public static float GetAxis(string axisName)
        {
            Check(axisName);
            float v;
            return axes.TryGetValue(axisName, out v) ? v : (buttons.Contains(axisName) ? 1f : 0f);
        }

        public static float GetAxisRaw(string axisName)
        {
            float v = GetAxis(axisName);
            return v > 0f ? 1f : (v < 0f ? -1f : 0f);
        }
    }

    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Tab = 9,
        Clear = 12,
        Return = 13,
        Pause = 19,
        Escape = 27,
        Space = 32,
        Comma = 44,
        Minus = 45,
        Period = 46,
        Slash = 47,
        Alpha0 = 48,
        Alpha1 = 49,
        Alpha2 = 50,
        Alpha3 = 51,
        Alpha4 = 52,
        Alpha5 = 53,
        Alpha6 = 54,
        Alpha7 = 55,
        Alpha8 = 56,
        Alpha9 = 57,
        Equals = 61,
        A = 97,
        B = 98,
        C = 99,
        D = 100,
        E = 101,
        F = 102,
        G = 103,
        H = 104,
        I = 105,
        J = 106,
        K = 107,
        L = 108,
        M = 109,
        N = 110,
        O = 111,
        P = 112,
        Q = 113,
        R = 114,
        S = 115,
        T = 116,
        U = 117,
        V = 118,
        W = 119,
        X = 120,
        Y = 121,
        Z = 122,
        Delete = 127,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276,
        F1 = 282,
        F2 = 283,
        F3 = 284,
        F4 = 285,
        F5 = 286,
        F6 = 287,
        F7 = 288,
        F8 = 289,
        F9 = 290,
        F10 = 291,
        F11 = 292,
        F12 = 293,
        RightShift = 303,
        LeftShift = 304,
        RightControl = 305,
        LeftControl = 306,
        RightAlt = 307,
        LeftAlt = 308,
        Mouse0 = 323,
        Mouse1 = 324,
        Mouse2 = 325
    }
}

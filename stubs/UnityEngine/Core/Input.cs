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
        private static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();

        private static readonly HashSet<string> defined = new HashSet<string>(defaultAxes);
        private static readonly HashSet<string> buttons = new HashSet<string>();
        private static readonly HashSet<string> buttonsDownPending = new HashSet<string>();
        private static readonly HashSet<string> buttonsDown = new HashSet<string>();
        private static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        // ---- host side ----

        public static void SetKey(KeyCode key, bool down)
        {
            if (down && keys.Add(key))
            {
                keysDownPending.Add(key);
            }
            else if (!down)
            {
                keys.Remove(key);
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
            else if (!down)
            {
                buttons.Remove(name);
            }
        }

        public static void SetAxis(string name, float value)
        {
            defined.Add(name);
            axes[name] = value;
        }

        internal static void BeginFrame()
        {
            keysDown.Clear();
            keysDown.UnionWith(keysDownPending);
            keysDownPending.Clear();
            buttonsDown.Clear();
            buttonsDown.UnionWith(buttonsDownPending);
            buttonsDownPending.Clear();
        }

        internal static void ResetState()
        {
            keys.Clear();
            keysDownPending.Clear();
            keysDown.Clear();
            defined.Clear();
            defined.UnionWith(defaultAxes);
            buttons.Clear();
            buttonsDownPending.Clear();
            buttonsDown.Clear();
            axes.Clear();
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return keysDown.Contains(key);
        }

        private static void Check(string name)
        {
            if (name == null || !defined.Contains(name))
            {
                throw new ArgumentException("Input Button " + name + " is not setup.\n To change the input settings use: Edit -> Settings -> Input");
            }
        }

        public static bool GetButtonDown(string buttonName)
        {
            Check(buttonName);
            return buttonsDown.Contains(buttonName);
        }

        public static float GetAxis(string axisName)
        {
            Check(axisName);
            float v;
            // The host's value is returned as set, with no sensitivity or gravity smoothing as in
            // Unity. A held button that has no axis value reads 1, and any other name reads 0.
            return axes.TryGetValue(axisName, out v) ? v : (buttons.Contains(axisName) ? 1f : 0f);
        }
    }

    /// <summary>
    /// Only a handful of Unity's KeyCode members are declared. Those present keep Unity's numbers,
    /// such as A = 97.
    /// </summary>
    public enum KeyCode
    {
        Alpha0 = 48,
        Alpha1 = 49,
        Alpha2 = 50,
        A = 97,
        C = 99,
        D = 100,
        E = 101,
        K = 107,
        L = 108,
        P = 112,
        Q = 113,
        R = 114,
        S = 115,
        T = 116,
        V = 118,
        W = 119,
        X = 120,
        Z = 122
    }
}

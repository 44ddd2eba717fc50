using System;
using System.Globalization;
using System.IO;
using System.Reflection;

using UnityEngine;
using UnityEngine.XR;

namespace Example
{
    /// <summary>
    /// The player's side of the game: boots the scenes, runs frames at 60 per second of game time and
    /// turns typed commands into headset and controller input. Program and the tests drive it.
    /// </summary>
    public sealed class Host
    {
        public const float FrameSeconds = 1.0f / 60.0f;

        /// <summary>SteamVR device indices of the two controllers (the SteamVR scene uses them).</summary>
        public const int RightDeviceIndex = 1;
        public const int LeftDeviceIndex = 2;

        private readonly TextWriter output;
        private Vector3 headPosition = new Vector3(0.0f, 1.7f, 0.0f);
        private Quaternion headRotation = Quaternion.identity;
        private readonly Vector3[] handPositions = { new Vector3(0.25f, 1.2f, 0.3f), new Vector3(-0.25f, 1.2f, 0.3f) };
        private readonly Quaternion[] handRotations = { Quaternion.identity, Quaternion.identity };
        private readonly bool[] trigger = new bool[2];
        private readonly Transform[] pointTargets = new Transform[2];

        public bool QuitCommanded { get; private set; }
        public bool Ended { get { return QuitCommanded || Application.quitRequested; } }

        public Host(TextWriter output = null)
        {
            this.output = output ?? Console.Out;
        }

        /// <summary>
        /// Sets the data folder, registers every scene (with the SteamAR platform when ar), loads
        /// "SplashScreen" and applies the start poses. Call Engine.Reset() first when booting again
        /// in one process.
        /// </summary>
        public void Boot(string dataPath = null, bool ar = false)
        {
            if (dataPath == null)
            {
                dataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".palazzo-example");
            }
            Directory.CreateDirectory(dataPath);
            Application.persistentDataPath = dataPath;

            Scenes.RegisterAll(ar);
            Engine.LoadFirstScene("SplashScreen");
            ApplyPoses();
        }

        /// <summary>
        /// A fresh start in this process: resets the engine, and the game's own statics that a
        /// new process would start with (the splash progress and the one-time shader warm-up).
        /// </summary>
        public static void ResetAll()
        {
            Engine.Reset();
            SplashScreenHandler.warmupShaderProgress = 0.0f;
            SplashScreenHandler.done = false;
            FieldInfo warmedUp = typeof(PalazzoEntryPoint).GetField("isShaderWarmedUp", BindingFlags.NonPublic | BindingFlags.Static);
            if (warmedUp != null)
            {
                warmedUp.SetValue(null, false);
            }
        }

        /// <summary>The entry point's current GameState, by name ("Start", "Play", ...).</summary>
        public static string GameState()
        {
            PalazzoEntryPoint ep = UnityEngine.Object.FindObjectOfType<PalazzoEntryPoint>();
            if (ep == null)
            {
                return null;
            }
            FieldInfo f = typeof(PalazzoEntryPoint).GetField("gameState", BindingFlags.NonPublic | BindingFlags.Instance);
            return f.GetValue(ep).ToString();
        }

        /// <summary>Runs n frames of 1/60 s, stopping early when the game asked to quit.</summary>
        public void Frames(int n)
        {
            for (int i = 0; i < n && !Application.quitRequested; ++i)
            {
                ApplyPoses();
                Engine.Step(FrameSeconds);
            }
        }

        public void Seconds(float seconds)
        {
            Frames(Mathf.Max(1, Mathf.RoundToInt(seconds / FrameSeconds)));
        }

        /// <summary>
        /// Runs one command line. Returns false for an unknown or malformed command (which is
        /// reported and otherwise ignored). Blank lines and lines starting with # do nothing.
        /// </summary>
        public bool Run(string line)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#"))
            {
                return true;
            }
            string[] a = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            try
            {
                switch (a[0].ToLowerInvariant())
                {
                    case "head":
                        headPosition = Vec(a, 1);
                        headRotation = a.Length >= 7 ? Rot(a, 4) : headRotation;
                        return true;

                    case "hand":
                    {
                        int side = Side(a[1]);
                        handPositions[side] = Vec(a, 2);
                        handRotations[side] = a.Length >= 8 ? Rot(a, 5) : handRotations[side];
                        pointTargets[side] = null;
                        return true;
                    }

                    case "press":
                    case "release":
                        SetButton(a[1].ToLowerInvariant(), a.Length > 2 ? Side(a[2]) : 0, a[0] == "press");
                        return true;

                    case "point":
                        return Point(line.Substring(a[0].Length).Trim());

                    case "key":
                        Key(a[1]);
                        return true;

                    case "focus":
                        Engine.SetFocus(a[1].ToLowerInvariant() != "lost");
                        return true;

                    case "wait":
                        if (a[1].EndsWith("s"))
                        {
                            Seconds(float.Parse(a[1].TrimEnd('s'), CultureInfo.InvariantCulture));
                        }
                        else
                        {
                            Frames(int.Parse(a[1], CultureInfo.InvariantCulture));
                        }
                        return true;

                    case "quit":
                        QuitCommanded = true;
                        return true;
                }
            }
            catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is ArgumentException)
            {
                output.WriteLine($"host: bad command '{line}': {e.Message}");
                return false;
            }
            output.WriteLine($"host: unknown command '{line}'");
            return false;
        }

        /// <summary>Runs commands until the reader ends, quit, or the game quits; then a few last frames.</summary>
        public void RunScript(TextReader reader)
        {
            string line;
            while (!Ended && (line = reader.ReadLine()) != null)
            {
                Run(line);
            }
            if (!Application.quitRequested)
            {
                Frames(10);
            }
        }

        /// <summary>
        /// The menu hand in the game's input mapping: index 2 of InputHandler's hand lookup
        /// (two-handed: the left controller).
        /// </summary>
        public static int MenuHandSide()
        {
            FieldInfo f = typeof(InputHandler).GetField("handLookup", BindingFlags.NonPublic | BindingFlags.Static);
            XRNode[] lookup = f != null ? f.GetValue(null) as XRNode[] : null;
            if (lookup == null || lookup.Length < 3)
            {
                return Scenes.TwoHanded ? 1 : 0;
            }
            return lookup[2] == XRNode.LeftHand ? 1 : 0;
        }

        /// <summary>
        /// Puts the menu hand 0.2 units in front of the named object (toward the head) and aims it
        /// there. The hand keeps following the object until the next hand command for that side.
        /// </summary>
        private bool Point(string name)
        {
            Transform target = Scenes.FindActive(name);
            if (target == null)
            {
                output.WriteLine($"host: nothing active named '{name}'");
                return false;
            }
            pointTargets[MenuHandSide()] = target;
            ApplyPoses();
            return true;
        }

        private void AimAt(int side, Transform target)
        {
            Transform cameraRoot = Scenes.CameraRoot;
            Transform worldRoot = Scenes.WorldRoot;
            if (cameraRoot == null || worldRoot == null)
            {
                return;
            }
            Vector3 goal = target.position;
            Collider col = target.GetComponentInChildren<Collider>();
            if (col != null && col.enabled)
            {
                goal = col.bounds.center;
            }
            Vector3 head = cameraRoot.TransformPoint(headPosition);
            Vector3 toGoal = goal - head;
            Vector3 dir = toGoal.sqrMagnitude > 1e-6f ? toGoal.normalized : Vector3.forward;
            Vector3 handWorld = goal - 0.2f * dir;

            handPositions[side] = cameraRoot.InverseTransformPoint(handWorld);
            // ButtonHandler aims with worldRoot.localRotation * cameraRoot.localRotation * device
            // rotation * Euler(45, 0, 0); solve for the device rotation.
            Quaternion world = Quaternion.LookRotation(dir);
            Quaternion local = Quaternion.Inverse(worldRoot.localRotation * cameraRoot.localRotation) * world;
            handRotations[side] = local * Quaternion.Inverse(Quaternion.Euler(45.0f, 0.0f, 0.0f));
        }

        private void ApplyPoses()
        {
            for (int side = 0; side < 2; ++side)
            {
                Transform t = pointTargets[side];
                if (t != null && t.gameObject.activeInHierarchy)
                {
                    AimAt(side, t);
                }
            }

            InputTracking.SetLocalPose(XRNode.CenterEye, headPosition, headRotation);
            InputTracking.SetLocalPose(XRNode.Head, headPosition, headRotation);
            InputTracking.SetLocalPose(XRNode.RightHand, handPositions[0], handRotations[0]);
            InputTracking.SetLocalPose(XRNode.LeftHand, handPositions[1], handRotations[1]);
            // The headset drives the camera's local pose, as the engine's XR tracking does.
            if (Scenes.HeadCamera != null)
            {
                Scenes.HeadCamera.localPosition = headPosition;
                Scenes.HeadCamera.localRotation = headRotation;
            }
            for (int side = 0; side < 2; ++side)
            {
                SteamVR_Controller.Device device = SteamVR_Controller.Input(side == 0 ? RightDeviceIndex : LeftDeviceIndex);
                device.SetPose(handPositions[side], handRotations[side]);
                device.SetTrigger(trigger[side]);
            }
        }

        private void SetButton(string button, int side, bool down)
        {
            SteamVR_Controller.Device device = SteamVR_Controller.Input(side == 0 ? RightDeviceIndex : LeftDeviceIndex);
            switch (button)
            {
                case "trigger":
                    trigger[side] = down;
                    device.SetTrigger(down);
                    break;
                case "menu":
                    device.SetButton(SteamVR_Controller.ButtonMask.ApplicationMenu, down);
                    break;
                case "menu2":
                case "touchpad":
                    // Outside a Rift the secondary menu and the touchpad are both the touchpad.
                    device.SetButton(SteamVR_Controller.ButtonMask.Touchpad, down);
                    break;
                default:
                    throw new ArgumentException($"unknown button '{button}'");
            }
        }

        /// <summary>A key (KeyCode name) or an input button (e.g. CaptureCamera) held for one frame.</summary>
        private void Key(string name)
        {
            if (Enum.TryParse(name, true, out KeyCode key))
            {
                Input.SetKey(key, true);
                Frames(1);
                Input.SetKey(key, false);
            }
            else
            {
                Input.SetButton(name, true);
                Frames(1);
                Input.SetButton(name, false);
            }
        }

        private static int Side(string s)
        {
            switch (s.ToLowerInvariant())
            {
                case "right": return 0;
                case "left": return 1;
                default: throw new ArgumentException($"side must be left or right, not '{s}'");
            }
        }

        private static float F(string s)
        {
            return float.Parse(s, CultureInfo.InvariantCulture);
        }

        private static Vector3 Vec(string[] a, int i)
        {
            return new Vector3(F(a[i]), F(a[i + 1]), F(a[i + 2]));
        }

        /// <summary>yaw pitch roll in degrees.</summary>
        private static Quaternion Rot(string[] a, int i)
        {
            return Quaternion.Euler(F(a[i + 1]), F(a[i]), F(a[i + 2]));
        }
    }
}

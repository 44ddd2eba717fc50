// Stand-in for the OpenVR interop (Valve.VR): a VR system the host can make present or absent, and OpenVR's button ids.
namespace Valve.VR
{
    public enum EVRButtonId
    {
        k_EButton_System = 0,
        k_EButton_ApplicationMenu = 1,
        k_EButton_Grip = 2,
        k_EButton_DPad_Left = 3,
        k_EButton_DPad_Up = 4,
        k_EButton_DPad_Right = 5,
        k_EButton_DPad_Down = 6,
        k_EButton_A = 7,
        k_EButton_ProximitySensor = 31,
        k_EButton_Axis0 = 32,
        k_EButton_Axis1 = 33,
        k_EButton_Axis2 = 34,
        k_EButton_Axis3 = 35,
        k_EButton_Axis4 = 36,
        k_EButton_SteamVR_Touchpad = 32,
        k_EButton_SteamVR_Trigger = 33,
        k_EButton_Dashboard_Back = 2,
        k_EButton_Max = 64,
    }

    public class CVRSystem
    {
        // How many times the seated pose was recentred.
        public int RecenterCount { get; private set; }

        public void ResetSeatedZeroPose()
        {
            RecenterCount++;
            global::System.Console.Out.WriteLine("vr: recenter");
        }
    }

    public static class OpenVR
    {
        private static readonly CVRSystem system = new CVRSystem();
        private static bool present = true;

        static OpenVR()
        {
            UnityEngine.Engine.Resetting += () => present = true;
        }

        // Null when no VR system is running.
        public static CVRSystem System { get { return present ? system : null; } }

        // Host setter: whether a VR system is running (it is by default).
        public static void SetSystemPresent(bool isPresent)
        {
            present = isPresent;
        }
    }
}

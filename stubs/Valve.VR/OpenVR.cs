// Stand-in for the OpenVR interop (Valve.VR): the VR system (it prints each recenter) and OpenVR's button ids.
namespace Valve.VR
{
    public enum EVRButtonId
    {
        k_EButton_ApplicationMenu = 1,
        k_EButton_A = 7,
        k_EButton_SteamVR_Touchpad = 32,
        k_EButton_SteamVR_Trigger = 33,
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

        public static CVRSystem System { get { return system; } }
    }
}

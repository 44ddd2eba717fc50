// Stand-in for the engine's XR tracking (UnityEngine.XR): node poses and the device model are set by the host.
using System.Collections.Generic;

namespace UnityEngine.XR
{
    public enum XRNode
    {
        CenterEye = 2,
        Head = 3,
        LeftHand = 4,
        RightHand = 5
    }

    public static class InputTracking
    {
        private static readonly Dictionary<XRNode, Vector3> positions = new Dictionary<XRNode, Vector3>();
        private static readonly Dictionary<XRNode, Quaternion> rotations = new Dictionary<XRNode, Quaternion>();

        // Host side: the node's pose relative to the tracking origin.
        public static void SetLocalPose(XRNode node, Vector3 position, Quaternion rotation)
        {
            positions[node] = position;
            rotations[node] = rotation;
        }

        public static Vector3 GetLocalPosition(XRNode node)
        {
            Vector3 p;
            return positions.TryGetValue(node, out p) ? p : Vector3.zero;
        }

        public static Quaternion GetLocalRotation(XRNode node)
        {
            Quaternion q;
            return rotations.TryGetValue(node, out q) ? q : Quaternion.identity;
        }

        internal static void ResetState()
        {
            positions.Clear();
            rotations.Clear();
        }
    }

    public static class XRDevice
    {
        // Host side: set the headset model name (e.g. containing "Rift" for Oculus).
        public static string model { get; set; } = "";

        internal static void ResetState()
        {
            model = "";
        }
    }
}

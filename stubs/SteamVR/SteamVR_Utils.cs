// Stand-in for the SteamVR plug-in's SteamVR_Utils (global namespace): the rigid pose type of tracked devices.
using UnityEngine;

public static class SteamVR_Utils
{
    public struct RigidTransform
    {
        public Vector3 pos;
        public Quaternion rot;

        public RigidTransform(Vector3 pos, Quaternion rot)
        {
            this.pos = pos;
            this.rot = rot;
        }
    }
}

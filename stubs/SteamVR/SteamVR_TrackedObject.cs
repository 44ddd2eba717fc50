// Stand-in for the SteamVR plug-in's SteamVR_TrackedObject (global namespace): which tracked device an object follows; the host assigns it.
using UnityEngine;

public class SteamVR_TrackedObject : MonoBehaviour
{
    public enum EIndex
    {
        None = -1,
    }

    public EIndex index = EIndex.None;
}

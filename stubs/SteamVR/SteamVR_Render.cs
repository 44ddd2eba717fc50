// Stand-in for the SteamVR plug-in's SteamVR_Render (global namespace): only the compositor pause flag.
using UnityEngine;

public class SteamVR_Render : MonoBehaviour
{
    static SteamVR_Render()
    {
        Engine.Resetting += () => pauseRendering = false;
    }

    public static bool pauseRendering { get; set; }
}

using UnityEngine;

/// <summary>
/// Base of the platform bindings (SteamVRPlatform, SteamARPlatform): makes the input device and the
/// world tracker, and answers entitlement. Losing and regaining focus pauses and resumes the game.
/// </summary>
public abstract class PalazzoPlatform : EvbeDex.SingleInstanceBehavior<PalazzoPlatform>
{
    public PalazzoInputDevice CreateInputDevice(ARTransforms arTransforms)
    {
        return CreateInputDeviceInternal(arTransforms);
    }

    public virtual bool HasTwoHandedSupport()
    {
        return false;
    }

    /// <summary>
    /// The impact components under the platform get the queue before the platform's own setup
    /// runs, because that setup may move them elsewhere (SteamARPlatform re-parents its room).
    /// </summary>
    public WorldTracker CreateWorldTracker(ARTransforms arTransforms, PalazzoTriggers palazzoTriggers, WorldImpactQueue worldImpactQueue)
    {
        var impactComponents = GetComponentsInChildren<ImpactComponent>(true);
        for (int i = 0; i < impactComponents.Length; i++)
        {
            impactComponents[i].worldImpactQueue = worldImpactQueue;
        }

        return CreateWorldTrackerInternal(arTransforms, palazzoTriggers);
    }

    /// <summary>
    /// Whether Steam reports that the user owns the app.
    /// </summary>
    public bool IsUserEntitled()
    {
        return Steamworks.SteamApps.BIsSubscribed();
    }

    void OnApplicationFocus(bool focus)
    {
        if (focus)
        {
            PalazzoTriggers.OnUnpauseAudio();
        }
        else
        {
            PalazzoTriggers.OnPauseAudio();
        }
    }

    protected abstract PalazzoInputDevice CreateInputDeviceInternal(ARTransforms arTransforms);

    protected abstract WorldTracker CreateWorldTrackerInternal(ARTransforms arTransforms, PalazzoTriggers palazzoTriggers);
}

using System;
using UnityEngine;

/// <summary>
/// Predicts a ballistic arc and places the trajectory markers along it. Used by the menus, the
/// slingshot aim and the teleport aim.
/// </summary>
public sealed class TrajectoryHandler
{
    readonly TrajectoryMarkerSettings trajectoryMarkerSettings;

    int numberTrajectoryMarkers = int.MaxValue;
    bool doFadeTrajectoryMarkers;


    public TrajectoryHandler(TrajectoryMarkerSettings trajectoryMarkerSettings)
    {
        this.trajectoryMarkerSettings = trajectoryMarkerSettings;
    }


    /// <summary>
    /// Steps the arc from position with velocity, asking isIntersecting(segmentStart,
    /// segmentDirection, segmentLength) for each segment and stopping at the first true. Returns
    /// true when the arc ended on a hit.
    /// </summary>
    public bool UpdateTrajectory(Vector3 position, Vector3 velocity, Vector3 gravity, float drag, Func<Vector3, Vector3, float, bool> isIntersecting)
    {
        return false;
    }


    public void SetNumberTrajectoryMarkers(int numberTrajectoryMarkers)
    {
        this.numberTrajectoryMarkers = numberTrajectoryMarkers;
    }


    public void SetDoFadeTrajectoryMarkers(bool doFadeTrajectoryMarkers)
    {
        this.doFadeTrajectoryMarkers = doFadeTrajectoryMarkers;
    }
}

using System;
using UnityEngine;

/// <summary>
/// Predicts a ballistic arc and places the trajectory markers along it. Used by the menus, the
/// slingshot aim and the teleport aim.
/// </summary>
public sealed class TrajectoryHandler
{
    readonly TrajectoryMarkerSettings trajectoryMarkerSettings;
    readonly GameObject[] markers;

    int numberTrajectoryMarkers = int.MaxValue;
    bool doFadeTrajectoryMarkers;

    /// <summary>
    /// Where the arc of the last UpdateTrajectory call stopped: its last point before a hit.
    /// </summary>
    public Vector3 EndPoint { get; private set; }


    public TrajectoryHandler(TrajectoryMarkerSettings trajectoryMarkerSettings)
    {
        this.trajectoryMarkerSettings = trajectoryMarkerSettings;
        markers = new GameObject[trajectoryMarkerSettings.maxMarkers];
    }


    /// <summary>
    /// Steps the arc from position with velocity, asking isIntersecting(segmentStart,
    /// segmentDirection, segmentLength) for each segment and stopping at the first true. Returns
    /// true when the arc ended on a hit.
    /// </summary>
    public bool UpdateTrajectory(Vector3 position, Vector3 velocity, Vector3 gravity, float drag, Func<Vector3, Vector3, float, bool> isIntersecting)
    {
        var s = trajectoryMarkerSettings;
        var markerCount = Mathf.Min(markers.Length, numberTrajectoryMarkers);
        var placed = 0;
        var hit = false;
        for (int step = 0; step < s.maxSteps && !hit; ++step)
        {
            if (step % s.stepsPerMarker == 0 && placed < markerCount)
            {
                PlaceMarker(placed++, markerCount, position);
            }

            // Quadratic air drag, as the environment physics applies to birds: a clamped velocity
            // change once per fixed step, scaled to this time step.
            velocity += gravity * s.timeStep - Vector3.ClampMagnitude(drag * velocity.magnitude * velocity, velocity.magnitude) * (s.timeStep / Time.fixedDeltaTime);
            var segment = velocity * s.timeStep;
            hit = isIntersecting(position, segment.normalized, segment.magnitude);
            if (!hit)
            {
                position += segment;
            }
        }
        EndPoint = position;

        for (int i = placed; i < markers.Length; ++i)
        {
            if (markers[i] != null)
            {
                markers[i].SetActive(false);
            }
        }

        return hit;
    }


    /// <summary>
    /// Markers are made on first use and kept across scene changes; with fading they shrink
    /// towards the end of the arc.
    /// </summary>
    void PlaceMarker(int index, int markerCount, Vector3 position)
    {
        var marker = markers[index];
        if (marker == null)
        {
            marker = markers[index] = UnityEngine.Object.Instantiate(trajectoryMarkerSettings.markerPrefab);
            UnityEngine.Object.DontDestroyOnLoad(marker);
        }

        var scale = doFadeTrajectoryMarkers ? 1.0f - (float)index / markerCount : 1.0f;
        marker.transform.position = position;
        marker.transform.localScale = scale * trajectoryMarkerSettings.markerPrefab.transform.localScale;
        marker.SetActive(true);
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

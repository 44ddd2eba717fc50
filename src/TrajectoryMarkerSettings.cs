using System;

using UnityEngine;

/// <summary>
/// The predicted arc: it is stepped timeStep seconds at a time for at most maxSteps steps, and a
/// marker copied from markerPrefab is placed every stepsPerMarker steps, up to maxMarkers.
/// </summary>
[Serializable]
public sealed class TrajectoryMarkerSettings {
    public GameObject markerPrefab;
    public int maxMarkers = 32;
    public float timeStep = 0.02f;
    public int maxSteps = 200;
    public int stepsPerMarker = 4;
}

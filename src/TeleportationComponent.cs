using System;

using UnityEngine;

/// <summary>
/// A teleport point of a level. visualRoot holds what is seen of it, hoverHighlight shows while it
/// is aimed at. The bird platform goes to birdPlatformOffset and birdPlatformRotation (Euler
/// angles) from the point when useCustomPlacement is set.
/// </summary>
[DisallowMultipleComponent]
public sealed class TeleportationComponent : MonoBehaviour {
    public GameObject visualRoot;
    public GameObject hoverHighlight;

    public bool useCustomPlacement;
    public Vector3 birdPlatformOffset;
    public Vector3 birdPlatformRotation;

    [NonSerialized] public TeleportationPointState state;
    [NonSerialized] public TeleportationPointState? prevState;
    [NonSerialized] public bool hidden;
}

using System;

/// <summary>
/// Aiming and launch tuning. A bird is grabbed within grabRange of where it waits; tension is the
/// pull distance over maxPullDistance, clamped to 0..1; a release below minLaunchTension drops the
/// bird back, any other launches it at launchVelocity times the tension.
/// </summary>
[Serializable]
public sealed class SlingshotSettings {
    public float grabRange = 0.15f;
    public float maxPullDistance = 0.5f;
    public float minLaunchTension = 0.2f;
    public float launchVelocity = 10.0f;
}

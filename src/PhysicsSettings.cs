using System;

using UnityEngine;

/// <summary>
/// Physical tuning of the level. Masses are volume times density times densityMultiplier; health
/// values are scaled the same way. Velocities and gravity are given for an unscaled level and are
/// scaled up with it.
/// </summary>
[Serializable]
public sealed class PhysicsSettings {
    public Vector3 gravity = new Vector3(0.0f, -9.81f, 0.0f);
    public float maxAngularVelocity = 7.0f;
    public float impactMagnitudeThreshold;
    public float densityMultiplier = 1.0f;

    [Header("Density")]
    public float iceDensity = 1.0f;
    public float woodDensity = 1.0f;
    public float rockDensity = 1.0f;
    public float pigDensity = 1.0f;
    public float tntDensity = 1.0f;
    public float fanDensity = 1.0f;
    public float balloonDensity = 1.0f;
    public float redDensity = 1.0f;
    public float yellowDensity = 1.0f;
    public float blueDensity = 1.0f;
    public float blackDensity = 1.0f;
    public float bossPigDensity = 1.0f;
    public float rockSphereDensity = 1.0f;

    [Header("Health")]
    public float iceHealth = 1.0f;
    public float woodHealth = 1.0f;
    public float rockHealth = 1.0f;
    public float pigHealth = 1.0f;
    public float tntHealth = 1.0f;
    public float fanHealth = 1.0f;
    public float balloonHealth = 1.0f;
    public float bossPigHealth = 1.0f;
    public float rockSphereHealth = 1.0f;

    [Header("Birds")]
    public float birdVelocityMultiplier = 1.0f;
    public float birdAirDragMul;
    public float yellowDashVelocityMul = 1.0f;
    public float yellowDashDensityMul = 1.0f;

    [Header("Air")]
    public float fanAirDragMul;
    public float balloonBuoyancyStartHeight;
    public float balloonAirDensityMul;
    public float balloonAirDragMul;
}

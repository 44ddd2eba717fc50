using System;

using UnityEngine;

/// <summary>
/// Damage tuning. Each bird has a damage multiplier per block kind it hits and the share of its
/// velocity it keeps after the hit (0 keeps the bounce, 1 flies on). Impact sounds pick light,
/// medium or heavy by the impact magnitude; scores are multiplied by scoreMultiplier.
/// </summary>
[Serializable]
public sealed class DamageSettings {
    public int scoreMultiplier = 1;

    [Header("Impact sounds")]
    public float impactLightMax = 5.0f;
    public float impactMediumMax = 10.0f;
    public float impactHeavyMax = 20.0f;

    [Header("Red bird")]
    public float redIceDamageMult = 1.0f;
    public float redWoodDamageMult = 1.0f;
    public float redRockDamageMult = 1.0f;
    public float redBossPigDamageMult = 1.0f;
    public float redIceVelocityRetain;
    public float redWoodVelocityRetain;
    public float redRockVelocityRetain;
    public float redBossPigVelocityRetain;
    public float redBalloonVelocityRetain;

    [Header("Yellow bird")]
    public float yellowIceDamageMult = 1.0f;
    public float yellowWoodDamageMult = 1.0f;
    public float yellowRockDamageMult = 1.0f;
    public float yellowBossPigDamageMult = 1.0f;
    public float yellowIceVelocityRetain;
    public float yellowWoodVelocityRetain;
    public float yellowRockVelocityRetain;
    public float yellowBossPigVelocityRetain;
    public float yellowBalloonVelocityRetain;

    [Header("Blue bird")]
    public float blueIceDamageMult = 1.0f;
    public float blueWoodDamageMult = 1.0f;
    public float blueRockDamageMult = 1.0f;
    public float blueBossPigDamageMult = 1.0f;
    public float blueIceVelocityRetain;
    public float blueWoodVelocityRetain;
    public float blueRockVelocityRetain;
    public float blueBossPigVelocityRetain;
    public float blueBalloonVelocityRetain;

    [Header("Black bird")]
    public float blackIceDamageMult = 1.0f;
    public float blackWoodDamageMult = 1.0f;
    public float blackRockDamageMult = 1.0f;
    public float blackBossPigDamageMult = 1.0f;
    public float blackIceVelocityRetain;
    public float blackWoodVelocityRetain;
    public float blackRockVelocityRetain;
    public float blackBossPigVelocityRetain;
    public float blackBalloonVelocityRetain;
}

using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// The running level: its spawned objects by kind, its scores and its spawn state. The lists are
/// filled by the level factory and cleared when the level is destroyed.
/// </summary>
public sealed class LevelContext {
    public PalazzoComponentLevel level;
    public int levelIndex;
    public WorldType world;
    /// <summary>
    /// The running spawn or despawn coroutine; null once it has finished.
    /// </summary>
    public Coroutine levelSpawnEffect;
    public bool isInitialized;

    public int pigScore;
    public int blockScore;
    public int unusedBirdScore;
    public int birdCountLaunched;

    public readonly List<PalazzoComponentLevelBlock> blocks = new List<PalazzoComponentLevelBlock>();
    public readonly List<DamageComponent> damages = new List<DamageComponent>();
    public readonly List<FanComponent> fans = new List<FanComponent>();
    public readonly List<BalloonComponent> balloons = new List<BalloonComponent>();
    public readonly List<PalazzoComponentPig> pigs = new List<PalazzoComponentPig>();
    public readonly List<PalazzoComponentBird> birds = new List<PalazzoComponentBird>();
    public readonly List<InteractiveCharacterComponent> characters = new List<InteractiveCharacterComponent>();
    public readonly List<TeleportationComponent> teleportationPoints = new List<TeleportationComponent>();
}

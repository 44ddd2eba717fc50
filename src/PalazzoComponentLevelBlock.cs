using UnityEngine;

/// <summary>
/// Base piece of a level. Each optional reference marks the behaviour this block has, and null
/// means it does not have that behaviour.
/// </summary>
[DisallowMultipleComponent]
[RequireComponent(typeof(Collider))]
public sealed class PalazzoComponentLevelBlock : MonoBehaviour {

    /// <summary>
    /// Records which prefab pool this block came from, so it can be returned to that pool.
    /// </summary>
    [HideInInspector]
    public int prefabPoolToken;


    public BlockType BlockType { get { return blockTypeData.type; } }

    // References.
    public BlockTypeData blockTypeData;

    //Has to be manually set since it can be a mesh collider
    //which is a child object and not available on the component script
    public Collider col;

    public Rigidbody optionalRigidbody;
    public DamageComponent optionalDamageComponent;
    public FanComponent optionalFanComponent;
    public BalloonComponent optionalBalloonComponent;
    public ExplosionComponent optionalExplosionComponent;
    public PalazzoComponentPig optionalPigComponent;
    public PalazzoComponentBird optionalBirdComponent;
    public TeleportationComponent optionalTeleportationComponent;
    public WindComponent optionalWindComponent;
}

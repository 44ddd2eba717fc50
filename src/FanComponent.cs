/*
 * Tuning and references for a fan, read each fixed step by EnvironmentPhysicsHandler to push the
 * bodies queued by its wind vortex.
 */
using UnityEngine;

[DisallowMultipleComponent]
[RequireComponent(typeof(Collider))]
[RequireComponent(typeof(Rigidbody))]
[RequireComponent(typeof(PalazzoComponentLevelBlock))]
public sealed class FanComponent : MonoBehaviour
{
    public PalazzoComponentLevelBlock levelBlock;
    public Transform windFX;
    public WindVortexComponent windVortex;
    /// <summary>
    /// Half of its x size is the vortex radius.
    /// </summary>
    public BoxCollider windVortexCol;
    public Rigidbody rb;
    public Transform optionalBlades;

    /// <summary>
    /// Distance from the vortex at which the wind falls to zero.
    /// </summary>
    public float range = 20f;
    public float outwardsForce = 5f;
    public float speed = 100f;
    public float speedVariationAmplitude = 2f;
    public float speedVariationFrequency = 100f;
}

/*
 * Explosion tuning for a level block: radius, damage, force and a multiplier for pigs. One per
 * object, alongside a collider, rigidbody and level block.
 */
using UnityEngine;

[DisallowMultipleComponent]
[RequireComponent(typeof(Collider))]
[RequireComponent(typeof(Rigidbody))]
[RequireComponent(typeof(PalazzoComponentLevelBlock))]
public sealed class ExplosionComponent : MonoBehaviour
{
    public float explosionRadius = 10f;
    public float explosionDamage = 1000f;
    public float explosionForce = 50000f;
    public float explosionMultiplierForPigs = 1f;
}

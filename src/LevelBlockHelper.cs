/*
 * Derives physical values for level blocks from their collider shape and PhysicsSettings, scaled
 * by arTransforms.physicalLevelScaleUp. Volume comes from the collider and the block's localScale.
 * Mass is densityMultiplier times volume times a per-type density. Health and explosion values
 * scale linearly with the level scale, while the impact threshold scales with its cube.
 * Unsupported inputs log an error and fall back to 1, or to a density of 1 for mass.
 */
using UnityEngine;

public sealed class LevelBlockHelper {
  /// <summary>
  /// This constant is 4/3·π, the volume factor for a sphere.
  /// </summary>
  private const float SPHERE_VOLUME_FACTOR = 4.188790205f;

  private readonly ARTransforms arTransforms;
  private readonly PhysicsSettings physicsSettings;

  public LevelBlockHelper(ARTransforms arTransforms, PhysicsSettings physicsSettings) {
    this.arTransforms = arTransforms;
    this.physicsSettings = physicsSettings;
  }

  public float CalcVolume(PalazzoComponentLevelBlock block) {
    Collider collider = block.col;
    if (collider == null) {
      PalazzoDebug.Error($"[LevelBlockHelper::CalcVolume] levelblock '{block.name}' missing collider");
      // A block without a collider logs an error and is treated as having volume 1.
      return 1.0f;
    }
    
    // Only the block's own localScale is used; parent scales are not included.
    Vector3 localScale = block.transform.localScale;

    BoxCollider boxCollider = collider as BoxCollider;
    if (boxCollider != null) {
      // For example, a box of size (1,2,1) with scale (2,1,1) becomes (2,2,1), giving a volume of
      // 4.
      Vector3 size = Vector3.Scale(boxCollider.size, localScale);
      return size.x*size.y*size.z;
    }
    SphereCollider sphereCollider = collider as SphereCollider;
    if (sphereCollider != null) {
      // Each axis scales the radius separately, so the result is an ellipsoid volume. For example,
      // radius 0.5 at unit scale gives about 0.524.
      Vector3 scaledRadius = sphereCollider.radius*localScale;
      return SPHERE_VOLUME_FACTOR*scaledRadius.x*scaledRadius.y*scaledRadius.z;
    }
    MeshCollider meshCollider = collider as MeshCollider;
    if (meshCollider != null) {
      Vector3 size = Vector3.Scale(meshCollider.sharedMesh.bounds.size, localScale);
      // The mesh volume is estimated as 0.7 of its scaled bounding box. For example, bounds of
      // (1,1,1) at scale 2 give 8 × 0.7 = 5.6.
      return 0.7f*size.x*size.y*size.z;
    }

    // Any other collider type logs an error and returns volume 1.
    PalazzoDebug.Error($"[LevelBlockHelper::CalcVolume] levelblock '{block.name}' invalid collider type '{collider.GetType()}'");
    return 1.0f;
  }

  public float CalcMass(PalazzoComponentLevelBlock block, float volume) {
    // Every case uses the same formula with a different density. For example, densityMultiplier 1,
    // volume 4 and woodDensity 0.5 give a mass of 2. Unlisted types log an error and use a density
    // of 1.
    switch (block.BlockType) {
    case BlockType.Ice:
      return physicsSettings.densityMultiplier*volume*physicsSettings.iceDensity;
    case BlockType.Wood:
      return physicsSettings.densityMultiplier*volume*physicsSettings.woodDensity;
    case BlockType.Rock:
      return physicsSettings.densityMultiplier*volume*physicsSettings.rockDensity;
    case BlockType.Pig:
      return physicsSettings.densityMultiplier*volume*physicsSettings.pigDensity;
    case BlockType.Tnt:
      return physicsSettings.densityMultiplier*volume*physicsSettings.tntDensity;
    case BlockType.Fan:
      return physicsSettings.densityMultiplier*volume*physicsSettings.fanDensity;
    case BlockType.Balloon:
      return physicsSettings.densityMultiplier*volume*physicsSettings.balloonDensity;
    case BlockType.Red:
      return physicsSettings.densityMultiplier*volume*physicsSettings.redDensity;
    case BlockType.Yellow:
      return physicsSettings.densityMultiplier*volume*physicsSettings.yellowDensity;
    case BlockType.Blue:
      return physicsSettings.densityMultiplier*volume*physicsSettings.blueDensity;
    case BlockType.Black:
      return physicsSettings.densityMultiplier*volume*physicsSettings.blackDensity;
    case BlockType.BossPig:
      return physicsSettings.densityMultiplier*volume*physicsSettings.bossPigDensity;
    case BlockType.RockSphere:
      return physicsSettings.densityMultiplier*volume*physicsSettings.rockSphereDensity;
    default:
      PalazzoDebug.Error($"[LevelBlockHelper::CalcLevelBlockMass] Unhandled block type '{block.BlockType}'");
      return physicsSettings.densityMultiplier*volume;
    }
  }

  public float CalcHealth(PalazzoComponentLevelBlock block) {
    // Health does not depend on volume. The bird types Red, Yellow, Blue and Black have no case
    // here, so they log an error and get 1.
    switch (block.BlockType) {
    case BlockType.Ice:
      return arTransforms.physicalLevelScaleUp*physicsSettings.densityMultiplier*physicsSettings.iceHealth;
    case BlockType.Rock:
      return arTransforms.physicalLevelScaleUp*physicsSettings.densityMultiplier*physicsSettings.rockHealth;
    case BlockType.Wood:
      return arTransforms.physicalLevelScaleUp*physicsSettings.densityMultiplier*physicsSettings.woodHealth;
    case BlockType.Pig:
      return arTransforms.physicalLevelScaleUp*physicsSettings.densityMultiplier*physicsSettings.pigHealth;
    case BlockType.Tnt:
      return arTransforms.physicalLevelScaleUp*physicsSettings.densityMultiplier*physicsSettings.tntHealth;
    case BlockType.Fan:
      return arTransforms.physicalLevelScaleUp*physicsSettings.densityMultiplier*physicsSettings.fanHealth;
    case BlockType.Balloon:
      return arTransforms.physicalLevelScaleUp*physicsSettings.densityMultiplier*physicsSettings.balloonHealth;
    case BlockType.BossPig:
      return arTransforms.physicalLevelScaleUp*physicsSettings.densityMultiplier*physicsSettings.bossPigHealth;
    case BlockType.RockSphere:
      return arTransforms.physicalLevelScaleUp*physicsSettings.densityMultiplier*physicsSettings.rockSphereHealth;
    default:
      PalazzoDebug.Error($"[LevelBlockHelper::CalcLevelBlockHealth] Unhandled block type '{block.BlockType}'");
      return 1.0f;
    }
  }

  public float CalcImpactMagnitudeThreshold() {
    // The threshold grows with the cube of the level scale. For example, a physicalLevelScaleUp of
    // 2 multiplies the setting by 8.
    return arTransforms.physicalLevelScaleUp*arTransforms.physicalLevelScaleUp*arTransforms.physicalLevelScaleUp*physicsSettings.impactMagnitudeThreshold;
  }

  public float CalcExplosionRadius(ExplosionComponent xpl) {
    // The explosion radius, damage and force all scale linearly with the level scale.
    return arTransforms.physicalLevelScaleUp*xpl.explosionRadius;
  }

  public float CalcExplosionDamage(ExplosionComponent xpl) {
    return arTransforms.physicalLevelScaleUp*xpl.explosionDamage;
  }

  public float CalcExplosionForce(ExplosionComponent xpl) {
    return arTransforms.physicalLevelScaleUp*xpl.explosionForce;
  }
}

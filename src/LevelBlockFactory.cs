/*
 * Builds level blocks by popping instances from per-prefab pools and resetting every optional
 * component to the prefab's values or to a starting state. This lets a reused instance behave like
 * a freshly spawned one. The pool is picked by using prefabPoolToken as an index into the lookup
 * array, and that pool's prefab supplies the reference values. The shared damage and bird-impact
 * queues are handed to each block's components. Destroy pushes the block back into the same pool
 * without resetting it, because all resetting happens in Create.
 */
using UnityEngine;

public sealed class LevelBlockFactory {
  private readonly ComponentPrefabPool<PalazzoComponentLevelBlock>[] levelBlockPrefabPoolLookup;
  private readonly DamageQueue damageQueue;
  private readonly BirdImpactQueue birdImpactQueue;
  private readonly HealthBarData healthBarData;

  /// <summary>
  /// This array of ten zero vectors is never written to, and is used to collapse a balloon's rope
  /// onto the origin.
  /// </summary>
  private Vector3[] zeroPositions = new Vector3[10];
  
  public LevelBlockFactory(ComponentPrefabPool<PalazzoComponentLevelBlock>[] levelBlockPrefabPoolLookup, DamageQueue damageQueue, BirdImpactQueue birdImpactQueue, HealthBarData healthBarData) {
    this.levelBlockPrefabPoolLookup = levelBlockPrefabPoolLookup;
    this.damageQueue = damageQueue;
    this.birdImpactQueue = birdImpactQueue;
    this.healthBarData = healthBarData;
  }

  public PalazzoComponentLevelBlock Create(PalazzoComponentLevelBlock prefab, Transform levelTransform, Vector3 localPosition, Quaternion localRotation) {
    // The token on the passed prefab selects the pool. The pool's own prefab, not the instance, is
    // the source for every value restored below.
    ComponentPrefabPool<PalazzoComponentLevelBlock> prefabPool = levelBlockPrefabPoolLookup[prefab.prefabPoolToken];
    PalazzoComponentLevelBlock levelBlock = prefabPool.Pop(levelTransform, localPosition, localRotation);
    PalazzoComponentLevelBlock prefabComponent = prefabPool.prefab;

    PalazzoComponentPig pigComponent = levelBlock.optionalPigComponent;
    Rigidbody rigidBody = levelBlock.optionalRigidbody;
    if (rigidBody != null) {
      // Mass is restored from the prefab, and any velocity left over from the instance's previous
      // use is cleared.
      rigidBody.mass = prefabComponent.optionalRigidbody.mass;
      rigidBody.velocity = Vector3.zero;
      rigidBody.angularVelocity = Vector3.zero;
    }
    DamageComponent damageComponent = levelBlock.optionalDamageComponent;
    if (damageComponent != null) {
      // The mesh is restored from the prefab only for blocks without a pig component. Pig blocks
      // keep their current mesh.
      if (pigComponent == null) {
        damageComponent.meshFilter.sharedMesh = prefabComponent.optionalDamageComponent.meshFilter.sharedMesh;
      }
      damageComponent.damageQueue = damageQueue;
      damageComponent.damageState = DamageState.Whole;
      damageComponent.maxHealth = prefabComponent.optionalDamageComponent.maxHealth;
      // Health restarts at the prefab's maxHealth, with no damage taken.
      damageComponent.health = damageComponent.maxHealth;
      damageComponent.damage = 0.0f;
      ProgressMeter healthBar = damageComponent.optionalHealthBar;
      if (healthBar != null) {
        healthBar.mainProgress = 1.0f;
        // The shared property block is set to full progress and then applied to this health bar's
        // renderer.
        healthBarData.properties.SetFloat(healthBarData.parameterIds.mainProgress, 1.0f);
        healthBar.renderer.SetPropertyBlock(healthBarData.properties);
      }
    }
    FanComponent fanComponent = levelBlock.optionalFanComponent;
    // A wind vortex impact queue with capacity 128 is created only the first time. It then stays
    // with the instance across reuses.
    if (fanComponent != null && fanComponent.windVortex.windVortexImpactQueue == null) {
      fanComponent.windVortex.windVortexImpactQueue = new WindVortexImpactQueue(128);
    }
    BalloonComponent balloon = levelBlock.optionalBalloonComponent;
    if (balloon != null) {
      // The balloon's centre of mass is set one unit up, its rope is flattened and its joint is
      // detached from any body.
      rigidBody.centerOfMass = 1.0f*Vector3.up;
      balloon.rope.SetPositions(zeroPositions);
      balloon.joint.connectedBody = null;
      balloon.joint.connectedAnchor = Vector3.zero;
    }
    PalazzoComponentBird birdComponent = levelBlock.optionalBirdComponent;
    if (birdComponent != null) {
      // Birds start kinematic with the collider off, in the OnGround/Init states, with all timers
      // and flags cleared and the scale set to birdStartScale.
      rigidBody.isKinematic = true;
      birdComponent.col.enabled = false;
      birdComponent.optionalSkinnedMeshRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On;
      birdComponent.winAnimationName = string.Empty;
      birdComponent.birdImpactQueue = birdImpactQueue;
      birdComponent.flightState = BirdFlightState.OnGround;
      birdComponent.moveState = BirdMoveState.Init;
      birdComponent.lastVelocity = Vector3.zero;
      birdComponent.animationToPlayAfterDelay = null;
      birdComponent.delayBeforeAnimation = 0.0f;
      birdComponent.stayAliveForSeconds = prefabComponent.optionalBirdComponent.stayAliveForSeconds;
      birdComponent.stayHiddenForSeconds = 0.0f;
      birdComponent.timeInHappyAnimation = 0.0f;
      birdComponent.impactMagnitude = 0.0f;
      birdComponent.velocityRetainValue = 0.0f;
      birdComponent.hasImpacted = false;
      birdComponent.hasUsedSpecialAbility = false;
      birdComponent.pidRotation.ResetCache();
      birdComponent.transform.localScale = Vector3.one*birdComponent.birdStartScale;
    }
    TeleportationComponent teleportationPoint = levelBlock.optionalTeleportationComponent;
    if (teleportationPoint != null) {
      teleportationPoint.state = TeleportationPointState.Idle;
      teleportationPoint.prevState = null;
      teleportationPoint.hidden = false;
    }
    WindComponent windForceComponent = levelBlock.optionalWindComponent;
    if (windForceComponent != null) {
      // Wind points are zeroed.
      windForceComponent.activeWindPoints = 0;
    }
    if (pigComponent != null) {
      // The pig branch runs last, so its settings (non-kinematic, centre of mass 0.5 down) win
      // over earlier branches on the same rigidbody. The pig's material is restored from the
      // prefab, and its scared particles are stopped and cleared.
      pigComponent.col.enabled = true;
      rigidBody.isKinematic = false;
      rigidBody.centerOfMass = 0.5f*Vector3.down;
      pigComponent.skinnedMeshRenderer.sharedMaterial = prefabComponent.optionalPigComponent.skinnedMeshRenderer.sharedMaterial;
      pigComponent.reactionState = PigReactionState.Wait;
      pigComponent.animationToPlayAfterDelay = null;
      pigComponent.delayBeforeAnimation = 0.0f;
      pigComponent.screaming = false;
      pigComponent.inFan = false;
      pigComponent.scaredParticleSystem.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
    }

    return levelBlock;
  }

  public void Destroy(PalazzoComponentLevelBlock levelBlock) {
    // The block is returned to the pool chosen by its own token.
    ComponentPrefabPool<PalazzoComponentLevelBlock> prefabPool = levelBlockPrefabPoolLookup[levelBlock.prefabPoolToken];
    prefabPool.Push(levelBlock);
  }
}

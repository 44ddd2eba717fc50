/*
 * Bundles references to a pig's animator, rigidbody, collider, level block, character and
 * rendering assets, plus per-run reaction and animation state. The RequireComponent attributes
 * make Unity add any missing required components when this one is added. Serialized fields are set
 * in the inspector; the NonSerialized ones live only at runtime.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(Animator))]
[RequireComponent(typeof(Rigidbody))]
[RequireComponent(typeof(SphereCollider))]
[RequireComponent(typeof(PalazzoComponentLevelBlock))]
[RequireComponent(typeof(DamageComponent))]
[RequireComponent(typeof(InteractiveCharacterComponent))]
[DisallowMultipleComponent]
public sealed class PalazzoComponentPig : MonoBehaviour {
  public PalazzoComponentLevelBlock levelBlock;
  public Rigidbody rb;
  public SphereCollider col;
  public Animator anim;
  public InteractiveCharacterComponent character;
  public SkinnedMeshRenderer skinnedMeshRenderer;
  public Material halfBrokenMaterial;
  public Material brokenMaterial;
  public MeshFilter optionalHatMesh;
  public MeshRenderer optionalHatMeshRenderer;
  public float optionalOtherBlockVelocityThreshold;
  public float optionalBossPigDamageMultiplier;
  public ParticleSystem scaredParticleSystem;
  /// <summary>
  /// These fields are not saved with the scene or prefab, so they start at their type defaults on
  /// each load.
  /// </summary>
  [NonSerialized]
  public PigReactionState reactionState;
  [NonSerialized]
  public int? animationToPlayAfterDelay;
  [NonSerialized]
  public float delayBeforeAnimation;
  [NonSerialized]
  public bool screaming;
  [NonSerialized]
  public bool inFan;

  void Awake() {
    // Stopping with StopEmittingAndClear on this system and its children removes any particles
    // already alive, so no scared effect shows when the pig spawns.
    scaredParticleSystem.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
  }
}

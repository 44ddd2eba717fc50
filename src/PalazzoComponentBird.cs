/*
 * A bird that flies as a physics body, with its effects, sound names and runtime flight state.
 * Awake hides the optional speed trail and fuse effect. FixedUpdate stores the body's velocity
 * each step. Each collision is handed to birdImpactQueue, which must be assigned before the bird
 * can hit anything.
 */
using UnityEngine;

[DisallowMultipleComponent]
[RequireComponent(typeof(Animator))]
[RequireComponent(typeof(ParticleSystem))]
[RequireComponent(typeof(Rigidbody))]
[RequireComponent(typeof(SphereCollider))]
[RequireComponent(typeof(PalazzoComponentLevelBlock))]
[RequireComponent(typeof(InteractiveCharacterComponent))]
public sealed class PalazzoComponentBird : MonoBehaviour {
    public PalazzoComponentLevelBlock levelBlock;
    public Rigidbody rb;
    public SphereCollider col;
    public Animator anim;
    public InteractiveCharacterComponent character;
    public ParticleSystem trail;
    public ParticleEffectComponent prefabLaunchFx;
    public ParticleEffectComponent prefabSpecialAbilityFx;
    public TrailRenderer optionalSpeedTrail;
    public ParticleSystem optionalFuseEffect;
    public SkinnedMeshRenderer optionalSkinnedMeshRenderer;
    public float birdStartScale = 1.0f;
    public float optionalExplosionCountdown;

    public string soundStretch = "bird/stretch";
    public string soundLaunch = "bird/release";
    public string soundJumpToSlingshot = "bird/select";
    public string soundSpecialAbility = "bird/special";
    public string soundHitTeleportationPoint = "bird/special";

    [System.NonSerialized]
    public readonly PalazzoAux.PidScalar pidRotation = new PalazzoAux.PidScalar { kp = 2.0f, ki = 0.0f, kd = 0.8f };
    [System.NonSerialized]
    public string winAnimationName;

    [System.NonSerialized]
    public BirdImpactQueue birdImpactQueue;
    [System.NonSerialized]
    public BirdFlightState flightState;
    [System.NonSerialized]
    public BirdMoveState moveState;
    [System.NonSerialized]
    public Vector3 lastVelocity;

    [System.NonSerialized]
    public string animationToPlayAfterDelay;
    [System.NonSerialized]
    public float delayBeforeAnimation;
    [System.NonSerialized]
    public float stayAliveForSeconds;
    [System.NonSerialized]
    public float stayHiddenForSeconds;
    [System.NonSerialized]
    public float timeInHappyAnimation;
    [System.NonSerialized]
    public float impactMagnitude;
    [System.NonSerialized]
    public float velocityRetainValue;
    [System.NonSerialized]
    public bool hasImpacted;
    [System.NonSerialized]
    public bool hasUsedSpecialAbility;

    void Awake() {
        if (optionalSpeedTrail != null) {
            optionalSpeedTrail.gameObject.SetActive(false);
        }

        if (optionalFuseEffect != null) {
            optionalFuseEffect.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// This runs before Unity's physics step, so during OnCollisionEnter the field still holds the
    /// velocity from before the impact response.
    /// </summary>
    void FixedUpdate() {
        lastVelocity = rb.velocity;
    }

    void OnCollisionEnter(Collision collision) {
        birdImpactQueue.Enqueue(this, collision);
    }
}

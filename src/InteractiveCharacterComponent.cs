/*
 * Holds inspector settings for a character's eye and neck look-at behaviour. The angle limit and
 * the Euler front rotations are converted lazily into radians and quaternions on the first call to
 * any of the three getters, and those values are cached from then on. LookAtPlayer and
 * StopLookingAtPlayer only toggle a bool parameter on the Animator. timeLooking and timeNotLooking
 * are runtime counters that are not serialized.
 */
using UnityEngine;

public sealed class InteractiveCharacterComponent : MonoBehaviour {
  public Transform leftEye;
  public Transform rightEye;
  public Transform neck;
  public Animator anim;
  public bool alsoLookBehind;

  public Vector3 frontDirectionEyes;
  public Vector3 upDirectionEyes;
  public Vector3 frontRotationEyes;

  [Tooltip("Number of seconds between switching targets")]
  public float targetSwitchDelay = 0.5f;
  [Tooltip("Variation in number of seconds between switching targets")]
  public float targetSwitchDelayVariation = 0.1f;

  [Tooltip("When the neck is automatically looking at a target, how much should that automatic look affect the join? 0=0%, 1=100% (looking straight at")]
  [Range(0.0f, 1.0f)]
  public float neckLookWeight = 0.5f;
  [Tooltip("How quickly should the neck look come into play. If you want to specify in seconds you use x=1/s where s is the number of seconds you want and x is the value you want. If you want it to take 2 seconds you specify 0.5 because 1/2=0.5. If you want it to take 4 seconds you specify 0.25 because 1/4=0.25 - This is used when switching from an animation that use automatick neck look to an animation that do NOT use automatic neck look.")]
  public float neckBlendSwitchTimescale = 1f;
  public Vector3 frontRotationNeck;

  public float neckLookDotMin = 0.5f;
  public float eyesLookDotMin = 0.5f;
  public float maxDegreesFromCenter = 40.0f;
  public bool useLocal = true;

  /// <summary>
  /// This holds -1 until Init runs. Read it through GetMaxRadiansFromCenter instead.
  /// </summary>
  private float maxRadiansFromCenter = -1.0f;
  [System.NonSerialized]
  public float timeLooking;
  [System.NonSerialized]
  public float timeNotLooking;

  public Vector3 rightEyeCenterRotation;
  public Vector3 leftEyeCenterRotation;

  private Quaternion frontEyeRotation;
  private Quaternion frontNeckRotation;
  /// <summary>
  /// Once this is set, Init never runs again. Later edits to maxDegreesFromCenter,
  /// frontRotationEyes or frontRotationNeck are not reflected in the cached values.
  /// </summary>
  private bool initialized = false;

  private void Init() {
    // This is a degrees-to-radians conversion (π/180). For example, the default 40 degrees gives
    // about 0.698 radians.
    maxRadiansFromCenter = (0.017453292f * maxDegreesFromCenter);
    frontEyeRotation = Quaternion.Euler(frontRotationEyes);
    frontNeckRotation = Quaternion.Euler(frontRotationNeck);
    initialized = true;
  }

  public float GetMaxRadiansFromCenter() {
    if (!initialized)
      Init();
    return (maxRadiansFromCenter);
  }

  public Quaternion GetFrontEyeRotation() {
    if (!initialized)
      Init();
    return (frontEyeRotation);
  }

  public Quaternion GetFrontNeckRotation() {
    if (!initialized)
      Init();
    return (frontNeckRotation);
  }

  public void LookAtPlayer() {
    // This needs anim to be assigned and its controller to have a bool parameter named
    // LookAtPlayer.
    anim.SetBool("LookAtPlayer", true);
  }

  public void StopLookingAtPlayer() {
    anim.SetBool("LookAtPlayer", false);
  }
}

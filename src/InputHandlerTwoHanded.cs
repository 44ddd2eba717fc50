/*
 * Drives a two-handed controller setup in which the left hand holds the slingshot and the right
 * hand holds the bird. The static constructor fills the shared handLookup table, mapping the head
 * input to the left hand as well. On each tick, the right-hand pose is copied onto the tension
 * hand object and its scale is animated: pressing the trigger grows it toward maxScale over
 * timeToScaleUp seconds, and releasing the trigger shrinks it back to 1. While aiming, the tension
 * hand is placed at a fixed offset below the slingshot hand.
 */
using UnityEngine;
using UnityEngine.XR;

public class InputHandlerTwoHanded : InputHandler {
  /// <summary>
  /// This offset is 0.13 units straight down. While aiming it is rotated by the slingshot hand's
  /// rotation, so it stays below that hand however it is tilted.
  /// </summary>
  private static readonly Vector3 slingshotHandTensionOffset = 0.13f*Vector3.down;

  private readonly TensionHandSettings tensionHandSettings;
  private readonly Transform tensionHandTransform;
  private readonly float timeNormalizer;

  private bool isAiming;
  private int scaling;
  private float scalingValueBasedOntime;

  static InputHandlerTwoHanded() {
    handLookup[(int) InputType.SlingshotHand] = XRNode.LeftHand;
    handLookup[(int) InputType.TensionHand] = XRNode.RightHand;
    handLookup[(int) InputType.Head] = XRNode.LeftHand;
  }

  public InputHandlerTwoHanded(ARTransforms arTransforms, PalazzoInputDevice inputDevice, PalazzoComponentSlingshot slingshot, LevelContext levelContext, TensionHandSettings tensionHandSettings, TensionHand tensionHand, PalazzoGameDataPersistent gameDataPersistent) : base(arTransforms, inputDevice, slingshot, levelContext, gameDataPersistent) {
    this.tensionHandSettings = tensionHandSettings;
    tensionHandTransform = tensionHand.transform;
    // This is the reciprocal of the grow time, so that elapsed time times it gives a lerp
    // parameter from 0 to 1. For example, a timeToScaleUp of 0.5 gives 2.
    timeNormalizer = 1.0f/tensionHandSettings.timeToScaleUp;
  }

  protected override void TickInternal() {
    tensionHandTransform.localPosition = GetHandLocalPosition(InputType.TensionHand);
    tensionHandTransform.localRotation = GetHandLocalRotation(InputType.TensionHand);

    // The scaling field works as a state: 1 means growing, -1 means shrinking and 0 means idle.
    // Shrinking only starts after a grow has begun and the trigger is no longer held.
    if (TriggerPressDown()) {
      scaling = 1;
    } else if (scaling == 1 && !TriggerPress()) {
      scaling = -1;
    }

    if (scaling != 0) {
      scalingValueBasedOntime += Time.deltaTime*scaling;
      // The clamp keeps the accumulated time between 0 and timeToScaleUp. For example, with
      // timeToScaleUp 0.5 and maxScale 2, holding for 0.25 s gives t = 0.5 and a scale of 1.5.
      scalingValueBasedOntime = Mathf.Clamp(scalingValueBasedOntime, 0.0f, tensionHandSettings.timeToScaleUp);
      float t = scalingValueBasedOntime*timeNormalizer;
      float scaleFactor = Mathf.Lerp(1.0f, tensionHandSettings.maxScale, t);

      // Once shrinking drives the time back to 0, Lerp returns exactly 1.0, so the state goes idle
      // and later ticks stop touching the scale.
      if (scaleFactor == 1.0f) {
        scaling = 0;
      }

      tensionHandTransform.localScale = Vector3.one*scaleFactor;
    }
  }

  public override Vector3 GetHandLocalPositionWhileAiming(InputType hand) {
    // Only the tension hand gets the rotated offset. Every other hand uses the base aiming
    // position unchanged.
    if (hand == InputType.TensionHand)
      return GetHandLocalRotation(InputType.SlingshotHand)*slingshotHandTensionOffset + base.GetHandLocalPositionWhileAiming(hand);
    return base.GetHandLocalPositionWhileAiming(hand);
  }
  public override Vector3 GetBirdWorldPositionWhileWaitingForAim() {
    // Before aiming starts, the bird sits at the tension hand's world position.
    return GetHandPalazzoWorldPosition(InputType.TensionHand);
  }
  public override InputType GetBirdHandWhileWaitingForAim() {
    return InputType.TensionHand;
  }
}

/*
 * Declares, with no behaviour or state of its own, what each platform binding must answer: down,
 * held and up queries for several buttons, a touchpad swipe velocity, head and hand poses,
 * recentering, and per-hand haptics that can be started, re-scaled and stopped.
 */
using UnityEngine;
using UnityEngine.XR;

/// <summary>
/// One platform's controllers and headset. Poses are in the camera root's local space, and Tick
/// runs once per frame before any query.
/// </summary>
public abstract class PalazzoInputDevice
{
    protected PalazzoInputDevice(ARTransforms arTransforms)
    {
    }


    public abstract void Tick();


    public abstract void Recenter();


    /// <summary>
    /// amplitude is nullable, so a caller may leave the strength to the implementation;
    /// playUntilStop pairs with StopHaptic for the same type and hand.
    /// </summary>
    public abstract void PlayHaptic(HapticType hapticType, XRNode hand, float? amplitude = null, bool playUntilStop = false);


    public abstract void SetHapticAmplitude(HapticType hapticType, XRNode hand, float amplitude);


    public abstract void StopHaptic(HapticType hapticType, XRNode hand);


    public abstract bool TriggerPressDown();


    public abstract bool TriggerPress();


    public abstract bool TriggerPressUp();


    public abstract bool MenuPressDown();


    public abstract bool MenuPress();


    public abstract bool MenuPressUp();


    public abstract bool SecondaryMenuPressDown();


    public abstract bool SecondaryMenuPress();


    public abstract bool SecondaryMenuPressUp();


    public abstract bool TouchpadPressDown();


    public abstract Vector3 TouchpadSwipeVelocity();


    public abstract Vector3 GetHeadLocalPosition();


    public abstract Quaternion GetHeadLocalRotation();


    public abstract Vector3 GetHandLocalPosition(XRNode hand);


    public abstract Quaternion GetHandLocalRotation(XRNode hand);


    /// <summary>
    /// A separate query, so an implementation may report a different point here than
    /// GetHandLocalPosition while the player aims.
    /// </summary>
    public abstract Vector3 GetHandLocalPositionWhileAiming(XRNode hand);
}

/*
 * Adapts two SteamVR tracked controllers to PalazzoInputDevice, covering buttons, head and hand
 * poses, recentering and haptics. Tick must run regularly, because it resolves each controller's
 * device once its tracked index appears and re-pulses held haptics. Button and trigger queries
 * read only the right controller. Held haptics live in a dictionary keyed by type and hand:
 * PlayHaptic or SetHapticAmplitude adds them, Tick pulses them and StopHaptic removes them.
 */
using System.Collections.Generic;
using System.Linq;
using Valve.VR;
using UnityEngine;
using UnityEngine.XR;

public sealed class SteamVRInputDevice : PalazzoInputDevice
{
    /// <summary>
    /// Describes one held haptic: the controller to pulse, its type for the default strength, and
    /// an optional fraction scaled by MAX_HAPTIC_AMPLITUDE that replaces that default.
    /// </summary>
    private struct HapticData
    {
        public SteamVR_Controller.Device device;
        public HapticType type;
        public float? amplitude;

        public HapticData(SteamVR_Controller.Device device, HapticType type, float? amplitude)
        {
            this.device = device;
            this.type = type;
            this.amplitude = amplitude;
        }
    }

    private readonly SteamVR_TrackedObject trackedObject;
    private readonly SteamVR_TrackedObject leftControllerTrackedObject;
    /// <summary>
    /// These stay null until Tick resolves them, and until then queries return false or a fallback
    /// pose.
    /// </summary>
    private SteamVR_Controller.Device device;
    private SteamVR_Controller.Device leftHandDevice;

    /// <summary>
    /// The constructor chooses these masks per headset model, so the menu methods read the matching
    /// buttons on each controller.
    /// </summary>
    private readonly ulong MENU_BUTTON;
    private readonly ulong SECONDARY_MENU_BUTTON;
    private readonly ulong TOUCHPAD_BUTTON;

    private const ushort MAX_HAPTIC_AMPLITUDE = 3999;
    private ushort[] hapticAmplitudes;
    private Dictionary<int, HapticData> haptics = new Dictionary<int, HapticData>();
    private const float HAPTICS_REFRESH_RATE = 0.01125f;
    /// <summary>
    /// The countdown starts at one full interval, so the first batch of held pulses waits that
    /// long.
    /// </summary>
    private float hapticsTimer = HAPTICS_REFRESH_RATE;

    public SteamVRInputDevice(SteamVR_TrackedObject rightControllerTrackedObject, SteamVR_TrackedObject leftControllerTrackedObject, ARTransforms arTransforms) : base(arTransforms)
    {
        trackedObject = rightControllerTrackedObject;
        this.leftControllerTrackedObject = leftControllerTrackedObject;
        // The array is sized by the number of HapticType names, and any type not assigned below
        // keeps amplitude 0.
        hapticAmplitudes = new ushort[System.Enum.GetNames(typeof(HapticType)).Length];
        hapticAmplitudes[(int) HapticType.LaserTouch] = 1250;
        hapticAmplitudes[(int) HapticType.LaserFire] = 1250;
        hapticAmplitudes[(int) HapticType.LaserLock] = 1000;
        hapticAmplitudes[(int) HapticType.LaserRelease] = 2000;
        hapticAmplitudes[(int) HapticType.AttractFire] = 2000;
        hapticAmplitudes[(int) HapticType.BallGrab] = 3000;
        hapticAmplitudes[(int) HapticType.Drag] = 2000;
        hapticAmplitudes[(int) HapticType.UiHover] = 750;
        hapticAmplitudes[(int) HapticType.UiClick] = 1250;
        hapticAmplitudes[(int) HapticType.UiConfirm] = 750;
        hapticAmplitudes[(int) HapticType.UiCancel] = 1000;

        // A null model counts as empty, so only a model name containing "Rift" selects the first
        // mapping.
        var model = XRDevice.model != null ? XRDevice.model : string.Empty;
        if (model.Contains("Rift"))
        {
            // In this mapping the A button is the menu and the application menu becomes secondary;
            // in the other, secondary and touchpad share the touchpad mask.
            MENU_BUTTON = 1ul << (int) EVRButtonId.k_EButton_A;
            SECONDARY_MENU_BUTTON = SteamVR_Controller.ButtonMask.ApplicationMenu;
            TOUCHPAD_BUTTON = SteamVR_Controller.ButtonMask.Touchpad;
        }
        else
        {
            MENU_BUTTON = SteamVR_Controller.ButtonMask.ApplicationMenu;
            SECONDARY_MENU_BUTTON = SteamVR_Controller.ButtonMask.Touchpad;
            TOUCHPAD_BUTTON = SteamVR_Controller.ButtonMask.Touchpad;
        }
    }

    public override void Tick()
    {
        // A device is fetched only once a valid index appears, and after that it is kept.
        if (device == null && trackedObject.index != SteamVR_TrackedObject.EIndex.None)
        {
            device = SteamVR_Controller.Input((int) trackedObject.index);
        }
        if (leftHandDevice == null && leftControllerTrackedObject.index != SteamVR_TrackedObject.EIndex.None)
        {
            leftHandDevice = SteamVR_Controller.Input((int)leftControllerTrackedObject.index);
        }

        hapticsTimer -= Time.deltaTime;
        // For example, with 0.005 s frames the timer runs 0.01125, 0.00625, 0.00125, −0.00375, so
        // held haptics pulse every third frame; the reset discards the overshoot.
        if (hapticsTimer < 0f)
        {
            hapticsTimer = HAPTICS_REFRESH_RATE;
            foreach (var haptic in haptics.Values)
            {
                // An explicit amplitude overrides the table value, e.g. 0.5 gives (ushort)(0.5 ×
                // 3999) = 1999.
                var amplitude = haptic.amplitude != null ? (ushort) (haptic.amplitude.Value * MAX_HAPTIC_AMPLITUDE) : hapticAmplitudes[(int) haptic.type];
                haptic.device.TriggerHapticPulse(amplitude);
            }
        }
    }

    public override void Recenter()
    {
        OpenVR.System.ResetSeatedZeroPose();
    }

    public override void PlayHaptic(HapticType hapticType, XRNode hand, float? amplitude = null, bool playUntilStop = false)
    {
        // Nothing plays until both controllers are resolved, even when only one hand is targeted.
        if (device != null && leftHandDevice != null) {
            // Any node other than LeftHand selects the right controller.
            var device = hand == XRNode.LeftHand ? leftHandDevice : this.device;
            if (!playUntilStop) {
                device.TriggerHapticPulse(amplitude != null ? (ushort) (amplitude.Value * MAX_HAPTIC_AMPLITUDE) : hapticAmplitudes[(int) hapticType]);
            } else {
                var haptic = new HapticData(device, hapticType, amplitude);
                // The id packs type and hand, e.g. type 3 on node value 5 gives 305; StopHaptic
                // and SetHapticAmplitude rebuild the same id.
                var id = (int) hapticType * 100 + (int) hand;
                // Dictionary.Add throws if this type is already held on this hand, whereas
                // SetHapticAmplitude overwrites it.
                haptics.Add(id, haptic);
            }
        }
    }

    public override void SetHapticAmplitude(HapticType hapticType, XRNode hand, float amplitude)
    {
        var id = (int) hapticType * 100 + (int) hand;
        var device = hand == XRNode.LeftHand ? leftHandDevice : this.device;
        // Nothing plays until that hand's controller has been found.
        if (device == null) {
            return;
        }
        var haptic = new HapticData(device, hapticType, amplitude);

        // The indexer adds or replaces, so this call both starts a held haptic and changes the
        // strength of one already playing.
        haptics[id] = haptic;
    }

    public override void StopHaptic(HapticType hapticType, XRNode hand)
    {
        var id = (int) hapticType * 100 + (int) hand;
        // Removing an id that is not held does nothing.
        haptics.Remove(id);
    }

    public override bool TriggerPressDown()
    {
        // The hair-trigger queries read only the right controller.
        return device != null && device.GetHairTriggerDown();
    }

    public override bool TriggerPress()
    {
        return device != null && device.GetHairTrigger();
    }

    public override bool TriggerPressUp()
    {
        return device != null && device.GetHairTriggerUp();
    }

    public override bool MenuPressDown()
    {
        return device != null && device.GetPressDown(MENU_BUTTON);
    }

    public override bool MenuPress()
    {
        return device != null && device.GetPress(MENU_BUTTON);
    }

    public override bool MenuPressUp()
    {
        return device != null && device.GetPressUp(MENU_BUTTON);
    }

    public override bool SecondaryMenuPressDown()
    {
        return device != null && device.GetPressDown(SECONDARY_MENU_BUTTON);
    }

    public override bool SecondaryMenuPress()
    {
        return device != null && device.GetPress(SECONDARY_MENU_BUTTON);
    }

    public override bool SecondaryMenuPressUp()
    {
        return device != null && device.GetPressUp(SECONDARY_MENU_BUTTON);
    }

    public override bool TouchpadPressDown()
    {
        return device != null && device.GetPressDown(TOUCHPAD_BUTTON);
    }

    public override Vector3 TouchpadSwipeVelocity()
    {
        // Swipe velocity is not reported and is always zero.
        return Vector3.zero;
    }

    public override Vector3 GetHeadLocalPosition()
    {
        return InputTracking.GetLocalPosition(XRNode.CenterEye);
    }

    public override Quaternion GetHeadLocalRotation()
    {
        return InputTracking.GetLocalRotation(XRNode.CenterEye);
    }

    public override Vector3 GetHandLocalPosition(XRNode hand)
    {
        switch (hand)
        {
            case XRNode.LeftHand:
                // An unresolved controller reports 1000 on every axis rather than the origin.
                return leftHandDevice == null ? Vector3.one * 1000f : leftHandDevice.transform.pos;
            case XRNode.RightHand:
                return device == null ? Vector3.one * 1000f : device.transform.pos;
            default:
                return InputTracking.GetLocalPosition(hand);
        }
    }

    public override Quaternion GetHandLocalRotation(XRNode hand)
    {
        switch (hand)
        {
            case XRNode.LeftHand:
                // Every branch tilts the rotation 45° about the local x axis, including the
                // InputTracking fallback.
                return leftHandDevice == null ? Quaternion.identity : leftHandDevice.transform.rot * Quaternion.Euler(45f, 0, 0);
            case XRNode.RightHand:
                return device == null ? Quaternion.identity : device.transform.rot * Quaternion.Euler(45f, 0, 0);
            default:
                return InputTracking.GetLocalRotation(hand) * Quaternion.Euler(45f, 0, 0);
        }
    }

    public override Vector3 GetHandLocalPositionWhileAiming(XRNode hand)
    {
        // There is no separate aiming pose, so this returns the ordinary hand position.
        return GetHandLocalPosition(hand);
    }
}

/*
 * Base for input handlers. It wraps a PalazzoInputDevice, maps InputType hands to XR nodes, and
 * converts head and hand poses between device-local, camera-root, world-root and level-root
 * spaces. Tick must run each frame: it polls the device first so later queries read fresh data. It
 * then keeps the slingshot on its hand while not aiming, snaps waiting birds to it, and calls
 * TickInternal for subclass work. Every haptic call depends on the persisted haptics setting.
 * Subclasses supply where a bird waits before aiming.
 */
using UnityEngine;
using UnityEngine.XR;

public abstract class InputHandler
{
    protected readonly ARTransforms arTransforms;
    protected readonly PalazzoInputDevice inputDevice;
    protected readonly PalazzoComponentSlingshot slingshot;
    readonly LevelContext levelContext;
    readonly Transform slingshotTransform;
    readonly PalazzoGameDataPersistent gameDataPersistent;
    /// <summary>
    /// Indexed by an InputType's integer value and sized to the enum's member count; this class
    /// only reads its entries.
    /// </summary>
    protected static readonly XRNode[] handLookup = new XRNode[PalazzoAux.EnumToArray<InputType>().Length];


    protected InputHandler(ARTransforms arTransforms,
                           PalazzoInputDevice inputDevice,
                           PalazzoComponentSlingshot slingshot,
                           LevelContext levelContext,
                           PalazzoGameDataPersistent gameDataPersistent)
    {
        this.arTransforms = arTransforms;
        this.inputDevice = inputDevice;
        this.slingshot = slingshot;
        this.levelContext = levelContext;
        this.gameDataPersistent = gameDataPersistent;

        slingshotTransform = slingshot.transform;
    }


    public void Tick()
    {
        // Polled before anything else so every pose read in this tick is current.
        inputDevice.Tick();

        // While aiming, the slingshot is left wherever the aiming code put it.
        if (!slingshot.isAiming) {
            slingshotTransform.localPosition = GetHandLocalPosition(InputType.SlingshotHand);
            slingshotTransform.localRotation = GetHandLocalRotation(InputType.SlingshotHand);

            var birds = levelContext.birds;
            for (int birdsIndex = 0, birdsCount = birds.Count; birdsIndex < birdsCount; birdsIndex++) {
                var bird = birds[birdsIndex];
                if (bird.flightState == BirdFlightState.InSlingshot) {
                    // Birds waiting in the slingshot follow its projectile location and take the
                    // hand's world rotation.
                    bird.transform.SetPositionAndRotation(slingshot.projectileLocation.position,
                                                          GetHandUnityWorldRotation(InputType.SlingshotHand));
                }
            }
        }

        // Hook for subclasses, run after the slingshot and birds are positioned.
        TickInternal();
    }


    protected virtual void TickInternal()
    {
    }


    public void Recenter()
    {
        inputDevice.Recenter();
    }


    public void PlayHapticOnce(HapticType hapticType, InputType hand, float? amplitude = null)
    {
        // With haptics disabled in the persisted settings, every haptic call here does nothing.
        if (gameDataPersistent.hapticsEnabled) {
            inputDevice.PlayHaptic(hapticType, handLookup[(int)hand], amplitude, false);
        }
    }


    public void PlayHapticUntilStop(HapticType hapticType, InputType hand, float? amplitude = null)
    {
        if (gameDataPersistent.hapticsEnabled) {
            // Differs from PlayHapticOnce only in passing true as the last argument to the device.
            inputDevice.PlayHaptic(hapticType, handLookup[(int)hand], amplitude, true);
        }
    }


    public void SetHapticAmplitude(HapticType hapticType, InputType hand, float amplitude)
    {
        if (gameDataPersistent.hapticsEnabled) {
            inputDevice.SetHapticAmplitude(hapticType, handLookup[(int)hand], amplitude);
        }
    }


    public void StopHaptic(HapticType hapticType, InputType hand)
    {
        if (gameDataPersistent.hapticsEnabled) {
            inputDevice.StopHaptic(hapticType, handLookup[(int)hand]);
        }
    }


    /// <summary>
    /// Virtual so a subclass can change what counts as a trigger press.
    /// </summary>
    public virtual bool TriggerPressDown()
    {
        return inputDevice.TriggerPressDown();
    }


    public bool TriggerPress()
    {
        return inputDevice.TriggerPress();
    }


    public bool TriggerPressUp()
    {
        return inputDevice.TriggerPressUp();
    }


    public bool MenuPressDown()
    {
        return inputDevice.MenuPressDown();
    }


    public bool MenuPress()
    {
        return inputDevice.MenuPress();
    }


    public bool MenuPressUp()
    {
        return inputDevice.MenuPressUp();
    }


    public bool SecondaryMenuPressDown()
    {
        return inputDevice.SecondaryMenuPressDown();
    }


    public bool SecondaryMenuPress()
    {
        return inputDevice.SecondaryMenuPress();
    }


    public bool SecondaryMenuPressUp()
    {
        return inputDevice.SecondaryMenuPressUp();
    }


    public bool TouchpadPressDown()
    {
        return inputDevice.TouchpadPressDown();
    }


    public Vector3 TouchpadSwipeVelocity()
    {
        return inputDevice.TouchpadSwipeVelocity();
    }


    /// <summary>
    /// Unlike the Palazzo world variant, this converts into ARLevelRoot space rather than
    /// ARWorldRoot space.
    /// </summary>
    public Vector3 GetHeadLevelPosition()
    {
        // ret = levelRootT * camRootT * localT
        return arTransforms.ARLevelRoot.InverseTransformPoint(
            arTransforms.ARCameraRoot.TransformPoint(
                inputDevice.GetHeadLocalPosition()));
    }


    public Vector3 GetHeadPalazzoWorldPosition()
    {
        // ret = worldRootT * camRootT * localT
        return arTransforms.ARWorldRoot.InverseTransformPoint(
            arTransforms.ARCameraRoot.TransformPoint(
                inputDevice.GetHeadLocalPosition()));
    }


    /// <summary>
    /// Combines the camera root's local rotation with the device head rotation. It leaves out the
    /// world root rotation, which GetHeadUnityWorldRotation adds.
    /// </summary>
    public Quaternion GetHeadPalazzoWorldRotation()
    {
        return arTransforms.ARCameraRoot.localRotation *
               inputDevice.GetHeadLocalRotation();
    }


    public Vector3 GetHandPalazzoWorldPosition(InputType hand)
    {
        // Takes the hand position from camera-root local space to Unity world space through the
        // camera root's transform.
        return arTransforms.ARCameraRoot.TransformPoint(
            GetHandLocalPosition(hand));
    }


    public Quaternion GetHandPalazzoWorldRotation(InputType hand)
    {
        // ret = cam.rotation * hand.rotation
        return arTransforms.ARCameraRoot.localRotation *
               inputDevice.GetHandLocalRotation(handLookup[(int)hand]);
    }


    public Vector3 GetHeadUnityWorldPosition()
    {
        return arTransforms.ARCameraRoot.TransformPoint(
            inputDevice.GetHeadLocalPosition());
    }


    public Quaternion GetHeadUnityWorldRotation()
    {
        // ret = world.rotation * cam.rotation * head.rotation
        return arTransforms.ARWorldRoot.localRotation *
               GetHeadPalazzoWorldRotation();
    }


    public Vector3 GetHandUnityWorldPosition(InputType hand)
    {
        return arTransforms.ARCameraRoot.TransformPoint(
            inputDevice.GetHandLocalPosition(handLookup[(int)hand]));
    }


    public Quaternion GetHandUnityWorldRotation(InputType hand)
    {
        // ret = world.rotation * cam.rotation * hand.rotation
        return arTransforms.ARWorldRoot.localRotation *
               arTransforms.ARCameraRoot.localRotation *
               GetHandLocalRotation(hand);
    }


    /// <summary>
    /// Raw device pose, with no root transform applied.
    /// </summary>
    public Vector3 GetHeadLocalPosition()
    {
        return inputDevice.GetHeadLocalPosition();
    }


    public Vector3 GetHandLocalPosition(InputType hand)
    {
        return inputDevice.GetHandLocalPosition(handLookup[(int)hand]);
    }


    public Quaternion GetHandLocalRotation(InputType hand)
    {
        return inputDevice.GetHandLocalRotation(handLookup[(int)hand]);
    }


    /// <summary>
    /// Virtual so a subclass can supply a different hand position while aiming.
    /// </summary>
    public virtual Vector3 GetHandLocalPositionWhileAiming(InputType hand)
    {
        return inputDevice.GetHandLocalPositionWhileAiming(handLookup[(int)hand]);
    }


    /// <summary>
    /// Where the bird is shown before aiming starts; each subclass defines it.
    /// </summary>
    public abstract Vector3 GetBirdWorldPositionWhileWaitingForAim();


    /// <summary>
    /// Which hand holds the bird before aiming; each subclass defines it.
    /// </summary>
    public abstract InputType GetBirdHandWhileWaitingForAim();
}

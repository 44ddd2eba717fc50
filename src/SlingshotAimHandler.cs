/*
 * Runs the slingshot's grab, pull and release cycle each frame, keyed on slingshot.isAiming. While
 * not aiming, Tick finds the bird waiting in the slingshot, pulses the FX as the tension hand
 * enters or leaves grab range, and starts an aim on a trigger press. From that same frame on, it
 * turns the hand's offset from the anchor into a tension and a launch velocity, previews the arc
 * while the trigger is held, and on release drops or launches the bird. LateTick pins the bird to
 * the pull point, and StopAim ends the aim on release or on Reset.
 */
using UnityEngine;

/// <summary>
/// Grabs, aims and launches the bird in the slingshot.
/// </summary>
public sealed class SlingshotAimHandler
{
    readonly ARTransforms arTransforms;
    readonly PhysicsSettings physicsSettings;
    readonly SlingshotSettings slingshotSettings;
    readonly PalazzoComponentSlingshot slingshot;
    readonly InputHandler inputHandler;
    readonly LevelContext levelContext;
    readonly PalazzoTriggers palazzoTriggers;
    readonly TrajectoryHandler trajectoryHandler;

    /// <summary>
    /// Set only while aiming. LateTick and StopAim both use it, so it is cleared only after StopAim
    /// has reported it.
    /// </summary>
    PalazzoComponentBird bird;
    /// <summary>
    /// anchor and pull are local to ARCameraRoot, as the hand position while aiming is; they are
    /// turned into world space only where a world value is needed.
    /// </summary>
    Vector3 anchor;
    Vector3 pull;


    public SlingshotAimHandler(ARTransforms arTransforms, PhysicsSettings physicsSettings, SlingshotSettings slingshotSettings, PalazzoComponentSlingshot slingshot, InputHandler inputHandler, LevelContext levelContext, PalazzoTriggers palazzoTriggers, TrajectoryHandler trajectoryHandler, TensionHand tensionHand)
    {
        this.arTransforms = arTransforms;
        this.physicsSettings = physicsSettings;
        this.slingshotSettings = slingshotSettings;
        this.slingshot = slingshot;
        this.inputHandler = inputHandler;
        this.levelContext = levelContext;
        this.palazzoTriggers = palazzoTriggers;
        this.trajectoryHandler = trajectoryHandler;
    }


    public void Tick()
    {
        if (!slingshot.isAiming)
        {
            PalazzoComponentBird waitingBird = null;
            var birds = levelContext.birds;
            // The loop keeps the last InSlingshot bird in list order, not the first.
            for (int i = 0, ni = birds.Count; i < ni; i++)
            {
                if (birds[i].flightState == BirdFlightState.InSlingshot)
                {
                    waitingBird = birds[i];
                }
            }

            // Measured from the bird itself, so a bird still jumping in cannot be grabbed.
            bool inRange = waitingBird != null && Vector3.Distance(inputHandler.GetHandPalazzoWorldPosition(InputType.TensionHand), waitingBird.transform.position) < slingshotSettings.grabRange;
            // The FX start or stop only when the range state flips, not on every frame.
            if (inRange != slingshot.isRubberbandInGrabRange)
            {
                slingshot.isRubberbandInGrabRange = inRange;
                if (inRange)
                {
                    slingshot.pulseFX.Play();
                }
                else
                {
                    slingshot.pulseFX.Stop();
                }
            }

            // A hovered teleport point takes the trigger press.
            if (!inRange || IsTeleportPointHovered() || !inputHandler.TriggerPressDown())
            {
                return;
            }

            bird = waitingBird;
            // The slingshot stops following the hand while aiming; the anchor is where the pull
            // started (one-handed, that is the slingshot hand frozen at the press).
            anchor = inputHandler.GetHandLocalPositionWhileAiming(InputType.TensionHand);
            slingshot.isAiming = true;
            palazzoTriggers.OnSlingshotTensionStart(slingshot);
            palazzoTriggers.OnSlingshotTensionStartBird(slingshot, bird);
            if (inputHandler.GetBirdHandWhileWaitingForAim() == InputType.TensionHand)
            {
                palazzoTriggers.OnBirdGrabbed(bird);
            }
            inputHandler.PlayHapticOnce(HapticType.BallGrab, InputType.TensionHand);
            inputHandler.PlayHapticUntilStop(HapticType.Drag, InputType.TensionHand, 0);
        }

        // An aim that starts this frame falls through to here with pull read right after anchor,
        // so its first tension is near 0.
        pull = inputHandler.GetHandLocalPositionWhileAiming(InputType.TensionHand);
        var pullVector = anchor - pull;
        // With the default maxPullDistance of 0.5, a 0.25 pull gives tension 0.5, and any pull
        // past 0.5 gives 1.
        float tension = Mathf.Clamp01(pullVector.magnitude / slingshotSettings.maxPullDistance);
        // The last argument is the change in tension per second, computed before tensionMagnitude
        // is overwritten on the next line.
        palazzoTriggers.OnSlingshotTensionTick(slingshot, tension, (tension - slingshot.tensionMagnitude) / Time.deltaTime);
        slingshot.tensionMagnitude = tension;
        inputHandler.SetHapticAmplitude(HapticType.Drag, InputType.TensionHand, tension);

        // The direction is anchor minus pull, so the bird flies opposite to the pull. With
        // launchVelocity 10 and tension 0.5, the speed is 5 times the scale-up and the velocity
        // multiplier.
        var velocity = arTransforms.physicalLevelScaleUp * physicsSettings.birdVelocityMultiplier * slingshotSettings.launchVelocity * tension * arTransforms.ARCameraRoot.TransformDirection(pullVector.normalized);
        // While the trigger stays held, only the preview arc updates, starting at the bird's world
        // position.
        if (inputHandler.TriggerPress())
        {
            trajectoryHandler.UpdateTrajectory(arTransforms.ARCameraRoot.TransformPoint(pull), velocity, Physics.gravity, physicsSettings.birdAirDragMul, Physics.Raycast);
            return;
        }

        // StopAim runs before bird is cleared, so the stop triggers still receive the bird.
        StopAim();
        // With the default minLaunchTension of 0.2, a 0.08 pull (tension 0.16) drops the bird,
        // while a 0.1 pull (tension 0.2) launches it.
        if (tension < slingshotSettings.minLaunchTension)
        {
            // The bird stays InSlingshot, so the input handler puts it back in the pouch.
            palazzoTriggers.OnBirdDropped(bird);
        }
        else
        {
            palazzoTriggers.OnBirdLaunch(bird);
            bird.rb.velocity = velocity;
            bird.flightState = BirdFlightState.InFlight;
            levelContext.birdCountLaunched++;
            palazzoTriggers.OnSlingshotLaunch(slingshot);
            inputHandler.PlayHapticOnce(HapticType.LaserRelease, InputType.TensionHand);
        }
        bird = null;
    }


    /// <summary>
    /// Final pose of the slingshot and the bird, after animation.
    /// </summary>
    public void LateTick()
    {
        // The bird follows the pull point, the same start point the preview arc uses.
        if (slingshot.isAiming)
        {
            bird.transform.position = arTransforms.ARCameraRoot.TransformPoint(pull);
        }
    }


    /// <summary>
    /// Cancels any aim. The bird stays in the slingshot.
    /// </summary>
    public void Reset()
    {
        if (slingshot.isAiming)
        {
            StopAim();
        }
        bird = null;
        slingshot.pulseFX.Stop();
    }


    /// <summary>
    /// Shared end of an aim for both release and Reset. It zeroes the tension so the next aim's
    /// rate starts from 0, and it stops the drag haptic started at the grab.
    /// </summary>
    void StopAim()
    {
        slingshot.isAiming = false;
        slingshot.tensionMagnitude = 0;
        palazzoTriggers.OnSlingshotTensionStop(slingshot);
        palazzoTriggers.OnSlingshotTensionStopBird(slingshot, bird);
        inputHandler.StopHaptic(HapticType.Drag, InputType.TensionHand);
    }


    /// <summary>
    /// True when any teleport point is in the Hover state that TeleportAimHandler sets.
    /// </summary>
    bool IsTeleportPointHovered()
    {
        var points = levelContext.teleportationPoints;
        for (int i = 0, ni = points.Count; i < ni; i++)
        {
            if (points[i].state == TeleportationPointState.Hover)
            {
                return true;
            }
        }
        return false;
    }
}

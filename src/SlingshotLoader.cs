using UnityEngine;

/// <summary>
/// Moves the bird waiting at the front of the platform into the slingshot.
/// </summary>
public sealed class SlingshotLoader
{
    const float JUMP_SECONDS = 0.5f;
    const float JUMP_HEIGHT = 0.4f;

    readonly LevelContext levelContext;
    readonly PalazzoTriggers palazzoTriggers;
    readonly InputHandler inputHandler;
    readonly PalazzoComponentSlingshot slingshot;

    PalazzoComponentBird jumpingBird;
    Vector3 jumpStart;
    float jumpTime;


    public SlingshotLoader(LevelContext levelContext, PalazzoTriggers palazzoTriggers, PalazzoComponentSlingshot slingshot, InputHandler inputHandler)
    {
        this.levelContext = levelContext;
        this.palazzoTriggers = palazzoTriggers;
        this.inputHandler = inputHandler;
        this.slingshot = slingshot;
    }


    public void Tick()
    {
        // A bird grabbed before it landed is the aim's to carry, and once launched flies on its own.
        if (jumpingBird != null && (slingshot.isAiming || jumpingBird.flightState != BirdFlightState.InSlingshot))
        {
            jumpingBird = null;
        }

        if (jumpingBird != null)
        {
            // The bird is already InSlingshot, so the input handler carries it; the jump arc
            // overrides that pose until it lands.
            jumpTime += Time.deltaTime;
            float t = Mathf.Clamp01(jumpTime / JUMP_SECONDS);
            var target = inputHandler.GetBirdWorldPositionWhileWaitingForAim();
            var up = JUMP_HEIGHT * Vector3.up;
            jumpingBird.transform.position = PalazzoAux.CalculateCubicBezierPoint(t, jumpStart, jumpStart + up, target + up, target);

            if (t == 1)
            {
                if (inputHandler.GetBirdHandWhileWaitingForAim() == InputType.TensionHand)
                {
                    palazzoTriggers.OnBirdLandInTensionHand(jumpingBird);
                }
                else
                {
                    palazzoTriggers.OnBirdLandInSlingshot(jumpingBird);
                }
                jumpingBird = null;
            }
            return;
        }

        var birds = levelContext.birds;
        PalazzoComponentBird waitingBird = null;
        for (int i = 0, ni = birds.Count; i < ni; i++)
        {
            var bird = birds[i];
            if (bird.flightState == BirdFlightState.InSlingshot)
            {
                return;
            }

            // Only a bird that has finished walking to the front slot jumps.
            if (bird.flightState == BirdFlightState.OnPlatform && bird.moveState == BirdMoveState.Idle)
            {
                waitingBird = bird;
            }
        }

        if (waitingBird != null)
        {
            jumpingBird = waitingBird;
            jumpStart = waitingBird.transform.position;
            jumpTime = 0;
            waitingBird.flightState = BirdFlightState.InSlingshot;
            palazzoTriggers.OnBirdJumpToSlingshot(waitingBird);
            inputHandler.PlayHapticOnce(HapticType.AttractFire, inputHandler.GetBirdHandWhileWaitingForAim());
        }
    }


    /// <summary>
    /// Aborts any load in progress and forgets the current bird.
    /// </summary>
    public void Reset()
    {
        jumpingBird = null;
    }
}

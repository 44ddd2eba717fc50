/*
 * Drives a camera fade through Idle, FadeOut and FadeIn states, with one Tick per frame moving the
 * fade component's alpha. Fade runs a full round trip and fires its callback at full opacity.
 * FadeOut holds the screen opaque until FadeIn releases it. Each state's entry actions run once,
 * detected by comparing state with prevState.
 */
using System;
using UnityEngine;

public class FadeHandler
{
    enum State
    {
        Idle,
        FadeOut,
        FadeIn,
    }

    readonly CameraFadeComponent cameraFadeComponent;
    readonly PalazzoTriggers palazzoTriggers;
    State state;
    /// <summary>
    /// The last state whose entry actions have run; a mismatch with state triggers them once on the
    /// next Tick.
    /// </summary>
    State prevState;
    /// <summary>
    /// While true, the FadeOut state holds at full opacity instead of moving on.
    /// </summary>
    bool waitForFadeIn;
    float duration;

    Action onFaded;


    public FadeHandler(CameraFadeComponent cameraFadeComponent, PalazzoTriggers palazzoTriggers)
    {
        this.cameraFadeComponent = cameraFadeComponent;
        this.palazzoTriggers = palazzoTriggers;
    }

    /// <summary>
    /// True only during a held fade-out once alpha has reached 1.
    /// </summary>
    public bool IsFaded => waitForFadeIn && Mathf.Approximately(cameraFadeComponent.currentAlpha, 1f);


    public void Fade(float duration = 0.4f, Action onFaded = null)
    {
        this.duration = duration;
        // The callback runs once at full opacity and is then cleared.
        this.onFaded = onFaded;
        state = State.FadeOut;
    }


    public void FadeOut(float duration = 0.4f)
    {
        this.duration = duration;
        waitForFadeIn = true;
        state = State.FadeOut;
    }


    /// <summary>
    /// Does not change state. It lets a held FadeOut finish, and its duration also sets the speed
    /// of the rest of the fade-out and of the fade-in. While Idle it has no visible effect.
    /// </summary>
    public void FadeIn(float duration = 0.2f)
    {
        this.duration = duration;
        waitForFadeIn = false;
    }


    public void Tick()
    {
        switch (state)
        {
            case State.Idle:
                if (state != prevState)
                {
                    prevState = state;
                    // The fade component is switched off once the fade is back at Idle.
                    cameraFadeComponent.enabled = false;
                }

                break;

            case State.FadeOut:
                if (state != prevState)
                {
                    prevState = state;
                    cameraFadeComponent.enabled = true;
                    palazzoTriggers.OnFadeOutStart(cameraFadeComponent);
                }

                // Dividing by half the duration makes each half of a round trip take duration/2:
                // with 0.4 seconds, alpha rises in 0.2 and falls in 0.2. Unscaled time keeps fades
                // running while the game's time scale is 0.
                cameraFadeComponent.currentAlpha =
                    Mathf.MoveTowards(cameraFadeComponent.currentAlpha, 1f, Time.unscaledDeltaTime / (duration / 2f));

                if (waitForFadeIn)
                {
                    break;
                }

                if (Mathf.Approximately(1f, cameraFadeComponent.currentAlpha))
                {
                    state = State.FadeIn;
                    onFaded?.Invoke();
                    onFaded = null;
                    palazzoTriggers.OnFadeInDone(cameraFadeComponent);
                }

                break;

            case State.FadeIn:
                if (state != prevState)
                {
                    prevState = state;
                }

                cameraFadeComponent.currentAlpha =
                    Mathf.MoveTowards(cameraFadeComponent.currentAlpha, 0f, Time.unscaledDeltaTime / (duration / 2f));

                if (Mathf.Approximately(0f, cameraFadeComponent.currentAlpha))
                {
                    state = State.Idle;
                }
                break;
        }
    }
}

/*
 * Plays the outro as a set of timed clips once Start is called. Each clip waits startAfterXSec,
 * then is shown for duration seconds, then hidden, with the triggers told when it starts and
 * stops. The outro ends only when every clip is done and the balloon animator's "CrashComplete"
 * bool is true. It then records that the outro was seen, saves, and calls OnOutroDone. Reset
 * rearms the clips, and the constructor calls it once.
 */
using UnityEngine;

public class OutroHandler {
    readonly InputHandler inputHandler;
    readonly PalazzoTriggers palazzoTriggers;
    readonly OutroSettings outroSettings;
    readonly OutroComponent outro;
    readonly PalazzoGameDataPersistent gameDataPersistent;
    readonly System.Action OnOutroDone;

    bool playing;

    public OutroHandler(InputHandler inputHandler, PalazzoTriggers palazzoTriggers, OutroSettings outroSettings, OutroComponent outro, PalazzoGameDataPersistent gameDataPersistent, System.Action OnOutroDone) {
        this.inputHandler = inputHandler;
        this.palazzoTriggers = palazzoTriggers;
        this.outroSettings = outroSettings;
        this.outro = outro;
        this.palazzoTriggers = palazzoTriggers;
        this.gameDataPersistent = gameDataPersistent;
        this.OnOutroDone = OnOutroDone;

        Reset();
    }

    public void Tick() {
        if (playing) {
            // Skipping with the trigger is only offered to players who have seen the outro before.
            if (inputHandler.TriggerPressDown() && gameDataPersistent.hasSeenOutro) {
                palazzoTriggers.OnOutroSkip(outro);
                OnOutroDone();
            }

            bool done = true;
            // Clips advance with scaled Time.deltaTime. Any clip not yet in Done keeps done false
            // for this frame. For example, a clip with startAfterXSec 2 and duration 3 is visible
            // from about 2s to 5s after Start.
            for (int i = 0, n = outroSettings.clips.Length; i < n; ++i) {
                var outroClip = outroSettings.clips[i];
                switch (outroClip.state) {
                    // On the switch to Playing the timer is reloaded with duration, so the same
                    // field times both phases.
                    case OutroClipState.Init:
                        done = false;
                        outroClip.timer -= Time.deltaTime;
                        if (outroClip.timer <= 0.0f) {
                            outroClip.obj.SetActive(true);
                            outroClip.timer = outroClip.duration;

                            palazzoTriggers.OnPlayOutroClip(outroClip.obj.transform, outroClip.sound);
                            outroClip.state = OutroClipState.Playing;
                        }
                        break;

                    case OutroClipState.Playing:
                        done = false;
                        outroClip.timer -= Time.deltaTime;
                        if (outroClip.timer <= 0.0f) {
                            outroClip.obj.SetActive(false);
                            outroClip.state = OutroClipState.Done;

                            palazzoTriggers.OnStopOutroClip(outroClip.obj.transform, outroClip.sound);
                        }
                        break;

                    case OutroClipState.Done:
                        break;
                }
            }

            // If the clips finish before the balloon animation reports the crash complete, the
            // outro keeps waiting.
            if (!outro.balloonAnimator.GetBool("CrashComplete")) {
                done = false;
            }

            // playing is cleared first, so this block runs only once per Start.
            if (done) {
                playing = false;
                gameDataPersistent.hasSeenOutro = true;
                PalazzoLoadSave.TrySave(gameDataPersistent);
                OnOutroDone();
            }
        }
    }

    /// <summary>
    /// Only sets the flag. The clip timers come from the last Reset, so Reset must run before a
    /// replay.
    /// </summary>
    public void Start() {
        playing = true;
    }

    /// <summary>
    /// Hides every clip object and puts its timer back to its start delay, so a later Start plays
    /// from the beginning.
    /// </summary>
    public void Reset() {
        playing = false;
        for (int i = 0, n = outroSettings.clips.Length; i < n; ++i) {
            var outroClip = outroSettings.clips[i];
            outroClip.obj.SetActive(false);
            outroClip.timer = outroClip.startAfterXSec;
            outroClip.state = OutroClipState.Init;
        }
    }
}

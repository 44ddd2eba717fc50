using System;

using UnityEngine;

using static PalazzoDebug;

/// <summary>
/// Shows the start screen at the fixed start-menu spot and hands the clicked button to the caller.
/// A click hides the screen and resets to Init, so the next showing starts over.
/// </summary>
public sealed class StartScreenHandler {
    readonly StartScreen startScreen;
    readonly MenuSettings menuSettings;

    readonly ButtonHandler<ScoreboardButton> buttonHandler;

    StartScreenState state = StartScreenState.Init;

    public StartScreenHandler(StartScreen startScreen, InputHandler inputHandler, PalazzoTriggers palazzoTriggers, TrajectoryHandler trajectoryHandler, MenuSettings menuSettings, Action<int> onClickPlay) {
        this.startScreen = startScreen;
        this.menuSettings = menuSettings;

        // None of the states that follow a click hides the screen, so the click does.
        buttonHandler = new ButtonHandler<ScoreboardButton>(inputHandler, palazzoTriggers, trajectoryHandler, startScreen.buttons, (i) => {
            startScreen.gameObject.SetActive(false);
            state = StartScreenState.Init;
            onClickPlay(i);
        }, null);
    }

    public void Reset() {
        state = StartScreenState.Init;
    }

    /// <summary>
    /// There are no AR transforms here, so the screen stands at the world menu start position,
    /// turned around, like the no-entitlement screen that can replace it.
    /// </summary>
    void PositionGui() {
        startScreen.transform.localPosition = menuSettings.worldMenuStartPosition;
        startScreen.transform.localRotation = Quaternion.Euler(0, -180, 0);
        buttonHandler.ResetButtons();
    }

    public void Tick() {
        switch (state) {
            case StartScreenState.Init:
                PositionGui();
                startScreen.gameObject.SetActive(true);
                state = StartScreenState.WaitForInput;
                break;

            case StartScreenState.WaitForInput:
                buttonHandler.TickButtons();
                break;

            default:
                Error($"[StartScreenHandler::Tick] unhandled state '{state}'");
                break;
        }
    }

    enum StartScreenState {
        Init,
        WaitForInput
    }
}

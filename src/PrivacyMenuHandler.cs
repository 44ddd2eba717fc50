using System;

using UnityEngine;

/// <summary>
/// Shows the privacy policy and reports when the player accepts it.
/// </summary>
public sealed class PrivacyMenuHandler {
    readonly PrivacyMenu privacyMenu;
    readonly MenuSettings menuSettings;

    readonly ButtonHandler<ScoreboardButton> buttonHandler;

    PrivacyMenuState state = PrivacyMenuState.Init;

    public PrivacyMenuHandler(InputHandler inputHandler, PalazzoTriggers palazzoTriggers, TrajectoryHandler trajectoryHandler, PrivacyMenu privacyMenu, MenuSettings menuSettings, PalazzoGameDataPersistent gameDataPersistent, Action onAcceptPrivacyPolicy) {
        this.privacyMenu = privacyMenu;
        this.menuSettings = menuSettings;

        // The accepted policy is saved at once, so the next start does not ask again.
        buttonHandler = new ButtonHandler<ScoreboardButton>(inputHandler, palazzoTriggers, trajectoryHandler, privacyMenu.buttons, (i) => {
            gameDataPersistent.acceptedPrivacyPolicy = true;
            PalazzoLoadSave.TrySave(gameDataPersistent);
            privacyMenu.gameObject.SetActive(false);
            state = PrivacyMenuState.Init;
            onAcceptPrivacyPolicy();
        }, null);
    }

    /// <summary>
    /// Stands at the start menu spot, like the start screen it follows.
    /// </summary>
    public void Tick() {
        switch (state) {
            case PrivacyMenuState.Init:
                privacyMenu.transform.localPosition = menuSettings.worldMenuStartPosition;
                privacyMenu.transform.localRotation = Quaternion.Euler(0, -180, 0);
                buttonHandler.ResetButtons();
                privacyMenu.gameObject.SetActive(true);
                state = PrivacyMenuState.WaitForInput;
                break;

            case PrivacyMenuState.WaitForInput:
                buttonHandler.TickButtons();
                break;
        }
    }

    enum PrivacyMenuState {
        Init,
        WaitForInput
    }
}

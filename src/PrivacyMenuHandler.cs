using System;

/// <summary>
/// Shows the privacy policy and reports when the player accepts it.
/// </summary>
public sealed class PrivacyMenuHandler {
    readonly InputHandler inputHandler;
    readonly PalazzoTriggers palazzoTriggers;
    readonly TrajectoryHandler trajectoryHandler;
    readonly PrivacyMenu privacyMenu;
    readonly MenuSettings menuSettings;
    readonly PalazzoGameDataPersistent gameDataPersistent;
    readonly Action onAcceptPrivacyPolicy;

    public PrivacyMenuHandler(InputHandler inputHandler, PalazzoTriggers palazzoTriggers, TrajectoryHandler trajectoryHandler, PrivacyMenu privacyMenu, MenuSettings menuSettings, PalazzoGameDataPersistent gameDataPersistent, Action onAcceptPrivacyPolicy) {
        this.inputHandler = inputHandler;
        this.palazzoTriggers = palazzoTriggers;
        this.trajectoryHandler = trajectoryHandler;
        this.privacyMenu = privacyMenu;
        this.menuSettings = menuSettings;
        this.gameDataPersistent = gameDataPersistent;
        this.onAcceptPrivacyPolicy = onAcceptPrivacyPolicy;
    }

    public void Tick() {
    }
}

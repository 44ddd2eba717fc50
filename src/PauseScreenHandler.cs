using System;
using System.Collections.Generic;

/// <summary>
/// Shows the pause menu while time is stopped and hands the clicked button to the caller.
/// </summary>
public sealed class PauseScreenHandler {
    readonly ARTransforms arTransforms;
    readonly InputHandler inputHandler;
    readonly PalazzoTriggers palazzoTriggers;
    readonly TrajectoryHandler trajectoryHandler;
    readonly LevelContext levelContext;
    readonly PauseScreen pauseScreen;
    readonly PalazzoGameDataPersistent gameDataPersistent;
    readonly MenuSettings menuSettings;
    readonly PalazzoWorld[] worldPrefabs;
    readonly List<string> levelGuids;
    readonly Action<ScoreboardButton> onClick;

    public PauseScreenHandler(ARTransforms arTransforms, InputHandler inputHandler, PalazzoTriggers palazzoTriggers, TrajectoryHandler trajectoryHandler, LevelContext levelContext, PauseScreen pauseScreen, PalazzoGameDataPersistent gameDataPersistent, MenuSettings menuSettings, PalazzoWorld[] worldPrefabs, List<string> levelGuids, Action<ScoreboardButton> onClick) {
        this.arTransforms = arTransforms;
        this.inputHandler = inputHandler;
        this.palazzoTriggers = palazzoTriggers;
        this.trajectoryHandler = trajectoryHandler;
        this.levelContext = levelContext;
        this.pauseScreen = pauseScreen;
        this.gameDataPersistent = gameDataPersistent;
        this.menuSettings = menuSettings;
        this.worldPrefabs = worldPrefabs;
        this.levelGuids = levelGuids;
        this.onClick = onClick;
    }

    public void PositionGui() {
    }

    public void Show() {
    }

    public void Hide() {
    }

    public void Tick() {
    }
}

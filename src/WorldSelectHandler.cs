using System;
using System.Collections.Generic;

/// <summary>
/// Drives the world picker: one button per world plus a settings button.
/// </summary>
public sealed class WorldSelectHandler {
    readonly ARTransforms arTransforms;
    readonly WorldSelect worldSelect;
    readonly InputHandler inputHandler;
    readonly PalazzoTriggers palazzoTriggers;
    readonly TrajectoryHandler trajectoryHandler;
    readonly PalazzoWorld[] worldPrefabs;
    readonly PalazzoGameDataPersistent gameDataPersistent;
    readonly WorldContext worldContext;
    readonly MenuSettings menuSettings;
    readonly List<string> levelSelectGuids;
    readonly Action<int> onClickWorldSelect;
    readonly Action onClickSettings;

    /// <summary>
    /// onClickWorldSelect receives the WorldType value of the chosen world.
    /// </summary>
    public WorldSelectHandler(ARTransforms arTransforms, WorldSelect worldSelect, InputHandler inputHandler, PalazzoTriggers palazzoTriggers, TrajectoryHandler trajectoryHandler, PalazzoWorld[] worldPrefabs, PalazzoGameDataPersistent gameDataPersistent, WorldContext worldContext, MenuSettings menuSettings, List<string> levelSelectGuids, Action<int> onClickWorldSelect, Action onClickSettings) {
        this.arTransforms = arTransforms;
        this.worldSelect = worldSelect;
        this.inputHandler = inputHandler;
        this.palazzoTriggers = palazzoTriggers;
        this.trajectoryHandler = trajectoryHandler;
        this.worldPrefabs = worldPrefabs;
        this.gameDataPersistent = gameDataPersistent;
        this.worldContext = worldContext;
        this.menuSettings = menuSettings;
        this.levelSelectGuids = levelSelectGuids;
        this.onClickWorldSelect = onClickWorldSelect;
        this.onClickSettings = onClickSettings;
    }

    public void Tick() {
    }
}

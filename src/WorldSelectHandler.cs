using System;
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// Drives the world picker: one button per world plus a settings button.
/// </summary>
public sealed class WorldSelectHandler {
    readonly ARTransforms arTransforms;
    readonly WorldSelect worldSelect;
    readonly InputHandler inputHandler;
    readonly PalazzoTriggers palazzoTriggers;
    readonly PalazzoWorld[] worldPrefabs;
    readonly PalazzoGameDataPersistent gameDataPersistent;
    readonly WorldContext worldContext;
    readonly MenuSettings menuSettings;
    readonly List<string> levelSelectGuids;
    readonly Action<int> onClickWorldSelect;

    readonly ButtonHandler<ScoreboardButton> buttonHandler;
    readonly ButtonHandler<WorldButton> worldButtonHandler;

    State state = State.Init;
    /// <summary>
    /// The lock of each world when last shown, null before the first showing.
    /// </summary>
    bool[] wasLocked;
    Vector3? startPosition;
    float? startRotation;

    /// <summary>
    /// onClickWorldSelect receives the WorldType value of the chosen world.
    /// </summary>
    public WorldSelectHandler(ARTransforms arTransforms, WorldSelect worldSelect, InputHandler inputHandler, PalazzoTriggers palazzoTriggers, TrajectoryHandler trajectoryHandler, PalazzoWorld[] worldPrefabs, PalazzoGameDataPersistent gameDataPersistent, WorldContext worldContext, MenuSettings menuSettings, List<string> levelSelectGuids, Action<int> onClickWorldSelect, Action onClickSettings) {
        this.arTransforms = arTransforms;
        this.worldSelect = worldSelect;
        this.inputHandler = inputHandler;
        this.palazzoTriggers = palazzoTriggers;
        this.worldPrefabs = worldPrefabs;
        this.gameDataPersistent = gameDataPersistent;
        this.worldContext = worldContext;
        this.menuSettings = menuSettings;
        this.levelSelectGuids = levelSelectGuids;
        this.onClickWorldSelect = onClickWorldSelect;
        buttonHandler = new ButtonHandler<ScoreboardButton>(inputHandler, palazzoTriggers, trajectoryHandler, worldSelect.buttons, (i) => {
            Reset();
            onClickSettings();
        }, null);
        worldButtonHandler = new ButtonHandler<WorldButton>(inputHandler, palazzoTriggers, trajectoryHandler, worldSelect.worldButtons, OnClickWorldButton, null);
    }

    void Reset() {
        worldSelect.gameObject.SetActive(false);
        state = State.Init;
    }

    void OnClickWorldButton(int buttonIndex) {
        var button = worldSelect.worldButtons[buttonIndex];
        if (IsLocked(button.buttonType)) {
            palazzoTriggers.OnDisabledButtonClick(button);
        }
        else {
            Reset();
            onClickWorldSelect((int)button.buttonType);
        }
    }

    /// <summary>
    /// Beach is always open; the other worlds open once marked unlocked, as their first level does
    /// in level select.
    /// </summary>
    bool IsLocked(WorldType world) {
        return world != WorldType.Beach && !gameDataPersistent.worldUnlocked[(int)world];
    }

    /// <summary>
    /// Shows each world's lock and its saved stars out of three per level. A world open now but
    /// locked at the last showing plays the unlock sound.
    /// </summary>
    void RefreshWorldButtons() {
        var isFirstShowing = wasLocked == null;
        if (isFirstShowing) {
            wasLocked = new bool[worldPrefabs.Length];
        }

        // The guid list is indexed by global level position: the worlds' levels in order.
        var levelIndex = 0;
        for (int i = 0, n = worldPrefabs.Length; i < n; ++i) {
            var starCount = 0;
            var levels = worldPrefabs[i].levels;
            for (int j = 0; j < levels.Length; ++j, ++levelIndex) {
                starCount += gameDataPersistent.GetStarCount(levelSelectGuids[levelIndex]);
            }

            var button = worldSelect.worldButtons[i];
            var isLocked = IsLocked(worldPrefabs[i].world);
            button.worldLock.SetActive(isLocked);
            button.starCountText.text = string.Format("{0}/{1}", starCount, 3 * levels.Length);
            if (!isFirstShowing && wasLocked[i] && !isLocked) {
                palazzoTriggers.OnUnlockWorld();
            }

            wasLocked[i] = isLocked;
        }
    }

    /// <summary>
    /// As level select: a fixed spot facing the start point in the start scene, otherwise in front
    /// of the head.
    /// </summary>
    void PositionGui() {
        PalazzoAux.PositionMenuGui(worldSelect.transform, arTransforms, inputHandler, menuSettings, worldContext, ref startPosition, ref startRotation);
        buttonHandler.ResetButtons();
        worldButtonHandler.ResetButtons();
    }

    public void Tick() {
        switch (state) {
            case State.Init:
                worldSelect.gameObject.SetActive(true);
                RefreshWorldButtons();
                PositionGui();
                state = State.WaitForInput;
                break;

            case State.WaitForInput:
                buttonHandler.TickButtons();
                worldButtonHandler.TickButtons();
                break;
        }

        if (inputHandler.MenuPressDown() && PalazzoAux.CalcLevelGuiTransformHasChanged(arTransforms, inputHandler, worldSelect.transform)) {
            PositionGui();
        }
    }

    enum State {
        Init,
        WaitForInput
    }
}

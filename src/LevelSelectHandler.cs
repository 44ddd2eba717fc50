/*
 * Drives the level-select menu for one world as a small state machine that Tick advances each
 * frame. On Init it fills one button per level of the current world with its number, stars and
 * lock, applies that world's materials, and places the menu. It then waits for a click and plays a
 * short transition out. After that it calls the matching callback to place a level, spawn a level
 * or go back to world select. Before each exit, Reset hides the menu and writes the chosen level
 * into levelContext, so the next Tick builds the menu again from scratch.
 */
using System.Collections.Generic;

using TMPro;

using UnityEngine;

using static PalazzoDebug;

public sealed class LevelSelectHandler {
    /// <summary>
    /// Delay between a click and leaving the menu. It is counted down in Tick with unscaled time.
    /// </summary>
    const float TRANSITION_OUT_SECONDS = 0.5f;

    readonly ARTransforms arTransforms;
    readonly InputHandler inputHandler;
    readonly PalazzoTriggers palazzoTriggers;
    readonly LevelContext levelContext;
    readonly LevelSelect levelSelect;
    /// <summary>
    /// Read in step with levelPrefabs: entry i is the GUID of levelPrefabs[i], and that GUID is
    /// looked up in the saved star data.
    /// </summary>
    readonly List<string> levelSelectGuids;
    readonly PalazzoGameDataPersistent gameDataPersistent;
    readonly WorldContext worldContext;
    readonly MenuSettings menuSettings;
    readonly PalazzoWorld[] worldPrefabs;
    readonly PalazzoComponentLevel[] levelPrefabs;
    readonly LevelSelectSettings levelSelectSettings;
    readonly System.Action onClickPlaceLevel;
    readonly System.Action<int> onClickSpawnLevel;
    readonly System.Action onClickWorldSelect;

    readonly ButtonHandler<LevelSelectButton> buttonHandler;
    readonly ButtonHandler<LevelButton> levelButtonHandler;

    /// <summary>
    /// Total level count across all worlds. Hover uses it to ignore buttons whose global index
    /// would fall past the end of levelPrefabs.
    /// </summary>
    readonly int numberOfLevels;

    /// <summary>
    /// Global index into levelPrefabs, not a button index. It stays 0 until a level button is
    /// clicked, and Reset copies it into levelContext on every exit.
    /// </summary>
    int selectedLevelIndex = 0;
    State state = State.Init;
    float transitionOutTimer;
    /// <summary>
    /// Filled once, on the first PositionGui call in the VR start scene, and reused afterwards.
    /// This keeps the menu at the same spot each time it opens there.
    /// </summary>
    Vector3? startPosition;
    float? startRotation;

    public LevelSelectHandler(ARTransforms arTransforms, InputHandler inputHandler, PalazzoTriggers palazzoTriggers, TrajectoryHandler trajectoryHandler, LevelContext levelContext, LevelSelect levelSelect, List<string> levelSelectGuids, PalazzoGameDataPersistent gameDataPersistent, WorldContext worldContext, MenuSettings menuSettings, PalazzoWorld[] worldPrefabs, PalazzoComponentLevel[] levelPrefabs, LevelSelectSettings levelSelectSettings, System.Action onClickPlaceLevel, System.Action<int> onClickSpawnLevel, System.Action onClickWorldSelect) {
        this.arTransforms = arTransforms;
        this.inputHandler = inputHandler;
        this.palazzoTriggers = palazzoTriggers;
        this.levelContext = levelContext;
        this.levelSelect = levelSelect;
        this.levelSelectGuids = levelSelectGuids;
        this.gameDataPersistent = gameDataPersistent;
        this.worldContext = worldContext;
        this.menuSettings = menuSettings;
        this.worldPrefabs = worldPrefabs;
        this.levelPrefabs = levelPrefabs;
        this.levelSelectSettings = levelSelectSettings;
        this.onClickPlaceLevel = onClickPlaceLevel;
        this.onClickSpawnLevel = onClickSpawnLevel;
        this.onClickWorldSelect = onClickWorldSelect;
        // The top-level buttons (exit and place) need no hover callback. The level buttons get
        // OnHoverLevelButton so the name text follows the pointer.
        buttonHandler = new ButtonHandler<LevelSelectButton>(inputHandler, palazzoTriggers, trajectoryHandler, levelSelect.levelSelectButtons, OnClickLevelSelectButton, null);
        levelButtonHandler = new ButtonHandler<LevelButton>(inputHandler, palazzoTriggers, trajectoryHandler, levelSelect.levelButtons, OnClickLevelButton, OnHoverLevelButton);
        numberOfLevels = levelPrefabs.Length;
    }

    /// <summary>
    /// Clearing levelName here means no stale hover text shows the next time the menu opens.
    /// Setting state to Init makes the next Tick rebuild the buttons.
    /// </summary>
    void Reset() {
        levelContext.levelIndex = selectedLevelIndex;
        levelSelect.levelName.text = string.Empty;
        levelSelect.gameObject.SetActive(false);
        state = State.Init;
    }

    /// <summary>
    /// Each recognised button only arms the transition timer. The actual callback fires from Tick
    /// once the timer runs out, so the click is not acted on in the same frame.
    /// </summary>
    void OnClickLevelSelectButton(int buttonIndex) {
        var button = levelSelect.levelSelectButtons[buttonIndex];
        switch (button.buttonType) {
            case LevelSelectButtonType.ExitToWorldSelect:
                state = State.TransitionOutToWorldSelect;
                transitionOutTimer = TRANSITION_OUT_SECONDS;
                break;

            case LevelSelectButtonType.PlaceLevel:
                state = State.TransitionOutToPlaceLevel;
                transitionOutTimer = TRANSITION_OUT_SECONDS;
                break;

            default:
                Error($"[LevelSelectHandler::OnClickLevelButton] Unhandled case '{button.buttonType}'");
                break;
        }
    }

    void OnClickLevelButton(int buttonIndex) {
        var button = levelSelect.levelButtons[buttonIndex];
        // A click on a locked button is only reported to the triggers. State and
        // selectedLevelIndex stay unchanged.
        if (button.levelLock.activeSelf) {
            palazzoTriggers.OnDisabledButtonClick(button);
        }
        else {
            selectedLevelIndex = ButtonIndexToLevelIndex(buttonIndex);
            state = State.TransitionOutToSpawnLevel;
            transitionOutTimer = TRANSITION_OUT_SECONDS;
        }
    }

    /// <summary>
    /// Locked levels show only their number and "?????". Unlocked ones show the localized name from
    /// that level's settings.
    /// </summary>
    void OnHoverLevelButton(int buttonIndex) {
        var levelIndex = ButtonIndexToLevelIndex(buttonIndex);
        if (levelIndex < numberOfLevels) {
            var button = levelSelect.levelButtons[buttonIndex];
            if (button.levelLock.gameObject.activeSelf) {
                // buttonIndex is zero-based, so button 2 shows "3. ?????".
                levelSelect.levelName.text = string.Format("{0}. ?????", buttonIndex + 1);
            }
            else {
                var level = levelPrefabs[levelIndex];
                levelSelect.levelName.text = PalazzoAux.CalcVisibleLevelName(buttonIndex, level.levelSettings.levelNameId, worldPrefabs);
            }
        }
    }

    /// <summary>
    /// Adds up the level counts of every world before levelSelect.world, then adds the button's
    /// offset. For example, if worlds 0 and 1 have 10 and 12 levels, button 3 in world 2 gives 10 +
    /// 12 + 3 = 25. The result lines up with levelPrefabs only when levelPrefabs lists levels world
    /// by world in the same order as worldPrefabs.
    /// </summary>
    int ButtonIndexToLevelIndex(int buttonIndex) {
        var result = 0;
        for (var i = 0; i < (int)levelSelect.world; ++i) {
            result += worldPrefabs[i].levels.Length;
        }

        result += buttonIndex;
        return result;
    }

    void PositionGui() {
        // In the VR start scene the menu goes to a fixed spot derived from
        // menuSettings.startMenuPosition. Anywhere else it is placed relative to the head.
        if (worldContext.activeWorldScene == "AdditiveVRStart") {
            if (!startPosition.HasValue || !startRotation.HasValue) {
                var startArgs = EvbeDex.SingleInstanceBehavior<PalazzoPlatformVR>.Instance.startPosition;
                startRotation = Vector3.Angle(startArgs.forward, levelSelect.transform.TransformVector(menuSettings.startMenuPosition));
                startPosition = levelSelect.transform.parent.TransformPoint(menuSettings.startMenuPosition);
            }

            // Vector3.Angle is unsigned (0 to 180), so the cached position is always turned the
            // same way around the world Y axis through the origin.
            var goalRot = Quaternion.Euler(0, -startRotation.Value, 0);
            levelSelect.transform.position = goalRot * startPosition.Value;
            // Flattening with x0z keeps the menu upright while it faces the platform's start
            // point.
            levelSelect.transform.forward = PalazzoAux.x0z(EvbeDex.SingleInstanceBehavior<PalazzoPlatformVR>.Instance.startPosition.position - levelSelect.transform.position);
        }
        else {
            levelSelect.transform.localPosition = PalazzoAux.CalcLevelGuiPosition(arTransforms, inputHandler, menuSettings);
            levelSelect.transform.localRotation = PalazzoAux.CalcLevelGuiRotation(arTransforms, inputHandler);
        }

        buttonHandler.ResetButtons();
    }

    /// <summary>
    /// Hides every button first, so buttons left over from a world with more levels stay hidden.
    /// Then it walks levelPrefabs in order and fills one button per level of this world, numbered
    /// from 1. levelButtons must hold at least as many buttons as the world has levels.
    /// </summary>
    void RefreshLevelButtons() {
        var levelButtons = levelSelect.levelButtons;
        for (int i = 0, n = levelButtons.Count; i < n; ++i) {
            levelButtons[i].gameObject.SetActive(false);
        }

        var levelButtonIndex = 0;
        var previousStarCount = 0;
        for (int i = 0, n = levelPrefabs.Length; i < n; ++i) {
            var levelPrefab = levelPrefabs[i];
            if (levelPrefab.levelSettings.world != levelSelect.world) {
                continue;
            }

            var levelButton = levelButtons[levelButtonIndex];
            levelButton.levelTextDefault.text = string.Format("{0}", levelButtonIndex + 1);
            levelButton.levelTextHover.text = string.Format("{0}", levelButtonIndex + 1);
            // A level with no saved entry (IndexOf returns -1) counts as 0 stars.
            var guid = levelSelectGuids[i];
            var guidIndex = gameDataPersistent.levelGuid.IndexOf(guid);
            var starCount = guidIndex < 0 ? 0 : gameDataPersistent.levelStarCount[guidIndex];

            bool isLocked;
            // A level is locked when the level before it in this world has no star. The first
            // level of a world is locked only when the world is not Beach and is not marked
            // unlocked. For example, with stars 3, 0, 2, the third button is locked because the
            // second has 0.
            if (levelButtonIndex > 0) {
                isLocked = previousStarCount < 1;
            }
            else {
                isLocked = levelPrefab.levelSettings.world != WorldType.Beach && !gameDataPersistent.worldUnlocked[(int)levelPrefab.levelSettings.world];
            }

            // The first starCount of the three stars get the lit material. All three stars are
            // hidden while the level is locked.
            for (int j = 0; j < 3; ++j) {
                var levelStar = levelButton.levelStars[j];
                levelStar.meshRenderer.sharedMaterial = j < starCount ? levelSelect.litStar : levelSelect.darkStar;
                levelStar.gameObject.SetActive(!isLocked);
            }

            levelButton.levelLock.SetActive(isLocked);
            previousStarCount = starCount;

            levelButton.gameObject.SetActive(true);
            ++levelButtonIndex;
        }
    }

    void SetMaterials() {
        Material buttonMat = null;
        Material borderMat = null;
        // For any other world both materials stay null and are still assigned below. The boss
        // sprite is left as it was.
        switch (levelSelect.world) {
            case WorldType.Beach:
                buttonMat = levelSelectSettings.beachButton;
                borderMat = levelSelectSettings.beachBorder;
                levelSelect.bossButton.optionalBossSprite.sprite = levelSelectSettings.beachBossSprite;
                break;

            case WorldType.Cliff:
                buttonMat = levelSelectSettings.cliffButton;
                borderMat = levelSelectSettings.cliffBorder;
                levelSelect.bossButton.optionalBossSprite.sprite = levelSelectSettings.cliffBossSprite;
                break;

            case WorldType.Snow:
                buttonMat = levelSelectSettings.snowButton;
                borderMat = levelSelectSettings.snowBorder;
                levelSelect.bossButton.optionalBossSprite.sprite = levelSelectSettings.snowBossSprite;
                break;

            case WorldType.Peak:
                buttonMat = levelSelectSettings.peakButton;
                borderMat = levelSelectSettings.peakBorder;
                levelSelect.bossButton.optionalBossSprite.sprite = levelSelectSettings.peakBossSprite;
                break;

            default:
                Log($"[LevelSelectHandler::SetMaterials] No level select materials set for {levelSelect.world}");
                break;
        }

        levelSelect.backDrop.material = borderMat;
        var levelButtons = levelSelect.levelButtons;
        for (int i = 0, n = levelButtons.Count; i < n; ++i) {
            var levelButton = levelButtons[i];
            levelButton.meshRenderer.material = buttonMat;
        }
    }

    public void Tick() {
        // Unscaled time lets the transition finish even when Time.timeScale is 0.
        var dt = Time.unscaledDeltaTime;
        switch (state) {
            case State.Init:
                // Reset runs first so leftover name text and state from the last visit are cleared
                // before the menu is rebuilt and shown.
                Reset();

                levelSelect.gameObject.SetActive(true);
                RefreshLevelButtons();
                SetMaterials();
                PositionGui();
                palazzoTriggers.OnEnterLevelSelect();
                state = State.WaitForInput;
                break;

            case State.WaitForInput:
                // When PlaceLevel() returns true the menu leaves at once with no transition.
                // Otherwise both button sets are ticked.
                if (PlaceLevel()) {
                    Reset();
                    onClickPlaceLevel();
                }
                else {
                    buttonHandler.TickButtons();
                    levelButtonHandler.TickButtons();
                }

                break;

            case State.TransitionOutToPlaceLevel:
                // The timer counts down until it drops below zero, about half a second after the
                // click. Reset then runs before the callback, so the menu is hidden and back at
                // Init if the callback reopens it.
                transitionOutTimer -= dt;
                if (transitionOutTimer < 0.0f) {
                    Reset();
                    onClickPlaceLevel();
                }
                break;

            case State.TransitionOutToWorldSelect:
                transitionOutTimer -= dt;
                if (transitionOutTimer < 0.0f) {
                    Reset();
                    onClickWorldSelect();
                }
                break;

            case State.TransitionOutToSpawnLevel:
                transitionOutTimer -= dt;
                if (transitionOutTimer < 0.0f) {
                    Reset();
                    onClickSpawnLevel(selectedLevelIndex);
                }
                break;
        }

        // A menu press re-places the menu in every state, including during a transition out.
        if (inputHandler.MenuPressDown()) {
            PositionGui();
        }
    }

    enum State {
        Init,
        WaitForInput,
        TransitionOutToPlaceLevel,
        TransitionOutToSpawnLevel,
        TransitionOutToWorldSelect
    }
}

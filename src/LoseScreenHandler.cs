/*
 * Shows the lose menu after a failed level, using a two-state machine that Tick advances. On Init
 * it places the menu in front of the head, shows it and fills in the level's name and description.
 * It also disables Next Level when the level has never earned a star. In WaitForInput it ticks the
 * buttons. A click hides the menu, returns to Init and passes the clicked button to the caller's
 * onClick.
 */
using System.Collections.Generic;

using TMPro;

using UnityEngine;

using static PalazzoDebug;

public sealed class LoseScreenHandler {
    readonly ARTransforms arTransforms;
    readonly InputHandler inputHandler;
    readonly PalazzoTriggers palazzoTriggers;
    readonly LevelContext levelContext;
    readonly LoseScreen loseScreen;
    readonly PalazzoGameDataPersistent gameDataPersistent;
    readonly MenuSettings menuSettings;
    readonly PalazzoWorld[] worldPrefabs;
    readonly List<string> levelGuids;

    readonly ButtonHandler<ScoreboardButton> buttonHandler;

    LoseScreenState state = LoseScreenState.Init;

    public LoseScreenHandler(ARTransforms arTransforms, InputHandler inputHandler, PalazzoTriggers palazzoTriggers, TrajectoryHandler trajectoryHandler, LevelContext levelContext, LoseScreen loseScreen, PalazzoGameDataPersistent gameDataPersistent, MenuSettings menuSettings, PalazzoWorld[] worldPrefabs, List<string> levelGuids, System.Action<ScoreboardButton> onClick) {
        this.arTransforms = arTransforms;
        this.inputHandler = inputHandler;
        this.palazzoTriggers = palazzoTriggers;
        this.levelContext = levelContext;
        this.loseScreen = loseScreen;
        this.gameDataPersistent = gameDataPersistent;
        this.menuSettings = menuSettings;
        this.worldPrefabs = worldPrefabs;
        this.levelGuids = levelGuids;

        // The title is set once here, not on each showing.
        loseScreen.menuTitle.text = EvbeDex.Singleton<EvbeDex.Locale>.Instance.GetString("Menu-Retry");
        // The state goes back to Init before onClick runs, so the next Tick rebuilds and re-places
        // the menu.
        buttonHandler = new ButtonHandler<ScoreboardButton>(inputHandler, palazzoTriggers, trajectoryHandler, loseScreen.buttons, (i) => {
            loseScreen.gameObject.SetActive(false);
            state = LoseScreenState.Init;
            onClick(loseScreen.buttons[i]);
        }, null);
    }

    public void PositionGui() {
        loseScreen.transform.localPosition = PalazzoAux.CalcLevelGuiPosition(arTransforms, inputHandler, menuSettings);
        loseScreen.transform.localRotation = PalazzoAux.CalcLevelGuiRotation(arTransforms, inputHandler);
        buttonHandler.ResetButtons();

        // levelContext.levelIndex is a global index, so levelGuids must be ordered like the full
        // level list.
        var guid = levelGuids[levelContext.levelIndex];
        var guidIndex = gameDataPersistent.levelGuid.IndexOf(guid);
        var starCount = guidIndex < 0 ? 0 : gameDataPersistent.levelStarCount[guidIndex];
        // With no stars saved for this level, only the first NextLevel button found is disabled.
        if (starCount == 0) {
            for (int i = 0; i < loseScreen.buttons.Length; i++) {
                var button = loseScreen.buttons[i];
                if (button.buttonType == ScoreBoardButtonType.NextLevel) {
                    button.isEnabled = false;
                    break;
                }
            }
        }
    }

    public void Tick() {
        switch (state) {
            case LoseScreenState.Init:
                PositionGui();
                loseScreen.gameObject.SetActive(true);
                loseScreen.levelName.text = PalazzoAux.CalcVisibleLevelName(levelContext.levelIndex, levelContext.level.levelSettings.levelNameId, worldPrefabs);
                loseScreen.levelDescription.text = PalazzoAux.GetLocalizedString(levelContext.level.levelSettings.levelDescriptionId);
                palazzoTriggers.OnScoreboardLose(loseScreen, levelContext.level);
                state = LoseScreenState.WaitForInput;
                break;

            case LoseScreenState.WaitForInput:
                buttonHandler.TickButtons();
                break;

            default:
                Error($"[LoseScreenHandler::Tick] unhandled state '{state}'");
                break;
        }

        if (inputHandler.MenuPressDown()) {
            // The menu is moved only when its rotation is more than 15 degrees away from where the
            // head now wants it. This avoids small jumps.
            if (PalazzoAux.CalcLevelGuiTransformHasChanged(arTransforms, inputHandler, loseScreen.transform)) {
                PositionGui();
            }
        }
    }

    enum LoseScreenState {
        Init,
        WaitForInput
    }
}

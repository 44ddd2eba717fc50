using System;
using System.Collections.Generic;

/// <summary>
/// Shows the pause menu while time is stopped and hands the clicked button to the caller.
/// </summary>
public sealed class PauseScreenHandler {
    readonly ARTransforms arTransforms;
    readonly InputHandler inputHandler;
    readonly LevelContext levelContext;
    readonly PauseScreen pauseScreen;
    readonly PalazzoGameDataPersistent gameDataPersistent;
    readonly MenuSettings menuSettings;
    readonly PalazzoWorld[] worldPrefabs;
    readonly List<string> levelGuids;

    readonly ButtonHandler<ScoreboardButton> buttonHandler;

    public PauseScreenHandler(ARTransforms arTransforms, InputHandler inputHandler, PalazzoTriggers palazzoTriggers, TrajectoryHandler trajectoryHandler, LevelContext levelContext, PauseScreen pauseScreen, PalazzoGameDataPersistent gameDataPersistent, MenuSettings menuSettings, PalazzoWorld[] worldPrefabs, List<string> levelGuids, Action<ScoreboardButton> onClick) {
        this.arTransforms = arTransforms;
        this.inputHandler = inputHandler;
        this.levelContext = levelContext;
        this.pauseScreen = pauseScreen;
        this.gameDataPersistent = gameDataPersistent;
        this.menuSettings = menuSettings;
        this.worldPrefabs = worldPrefabs;
        this.levelGuids = levelGuids;

        pauseScreen.menuTitle.text = EvbeDex.Singleton<EvbeDex.Locale>.Instance.GetString("Menu-Pause");
        // The entry point's Close path never hides the screen, so the click does.
        buttonHandler = new ButtonHandler<ScoreboardButton>(inputHandler, palazzoTriggers, trajectoryHandler, pauseScreen.buttons, (i) => {
            pauseScreen.gameObject.SetActive(false);
            onClick(pauseScreen.buttons[i]);
        }, null);
    }

    /// <summary>
    /// As the lose screen: places the menu and disables Next Level while the current level has no
    /// stars.
    /// </summary>
    public void PositionGui() {
        pauseScreen.transform.localPosition = PalazzoAux.CalcLevelGuiPosition(arTransforms, inputHandler, menuSettings);
        pauseScreen.transform.localRotation = PalazzoAux.CalcLevelGuiRotation(arTransforms, inputHandler);
        buttonHandler.ResetButtons();

        var starCount = gameDataPersistent.GetStarCount(levelGuids[levelContext.levelIndex]);
        if (starCount == 0) {
            for (int i = 0; i < pauseScreen.buttons.Length; i++) {
                var button = pauseScreen.buttons[i];
                if (button.buttonType == ScoreBoardButtonType.NextLevel) {
                    button.isEnabled = false;
                    break;
                }
            }
        }
    }

    public void Show() {
        PositionGui();
        pauseScreen.gameObject.SetActive(true);
        pauseScreen.levelName.text = PalazzoAux.CalcVisibleLevelName(levelContext.levelIndex, levelContext.level.levelSettings.levelNameId, worldPrefabs);
        pauseScreen.levelDescription.text = PalazzoAux.GetLocalizedString(levelContext.level.levelSettings.levelDescriptionId);
    }

    public void Hide() {
        pauseScreen.gameObject.SetActive(false);
    }

    /// <summary>
    /// The menu button resumes the game here (the entry point handles it), so it does not re-place
    /// the screen.
    /// </summary>
    public void Tick() {
        buttonHandler.TickButtons();
    }
}

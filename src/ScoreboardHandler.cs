/*
 * Turns a won level's snapshot into a timed display driven by a three-state machine. Init redraws
 * the board dark and empty and loads the star thresholds; Count alternates a pause with a count-up
 * for each of the three breakdown lines, carrying the running total in countedBefore; WaitForInput
 * forwards clicks while following the board's disableButtons flag. UpdateScoreboardContext and a
 * click both send the machine back to Init, and a menu press in any state re-places the board if
 * the player has moved.
 */
using System;

using UnityEngine;

using static PalazzoDebug;

/// <summary>
/// Shows the end-of-level board: counts the score up, lights the stars, then hands the clicked
/// button to the caller.
/// </summary>
public sealed class ScoreboardHandler {
    readonly ARTransforms arTransforms;
    readonly InputHandler inputHandler;
    readonly PalazzoTriggers palazzoTriggers;
    readonly ScoreboardContext scoreboardContext;
    readonly Scoreboard scoreboard;
    readonly ScoreboardSettings scoreboardSettings;
    readonly MenuSettings menuSettings;
    readonly PalazzoWorld[] worldPrefabs;
    readonly Action onAnimationDone;

    readonly ButtonHandler<ScoreboardButton> buttonHandler;
    readonly ScoreboardBreakdownComponent[] breakdowns;
    /// <summary>
    /// The shown level's star thresholds, filled at Init so counting does not allocate.
    /// </summary>
    readonly int[] thresholds = new int[3];

    ScoreboardState state = ScoreboardState.Init;
    /// <summary>
    /// item is the breakdown line being counted, countedBefore the sum of the lines already
    /// finished, and starsLit the number of stars lit so far, which also indexes the next
    /// threshold.
    /// </summary>
    int item, countedBefore, starsLit;
    float timer;
    /// <summary>
    /// counting tells whether timer is running a count-up or the pause before it; buttonsDisabled
    /// mirrors the last value of scoreboard.disableButtons that was applied.
    /// </summary>
    bool counting, buttonsDisabled;

    public ScoreboardHandler(ARTransforms arTransforms, InputHandler inputHandler, PalazzoTriggers palazzoTriggers, TrajectoryHandler trajectoryHandler, ScoreboardContext scoreboardContext, Scoreboard scoreboard, ScoreboardSettings scoreboardSettings, MenuSettings menuSettings, PalazzoWorld[] worldPrefabs, Action<ScoreboardButton> onClick, Action onAnimationDone) {
        this.arTransforms = arTransforms;
        this.inputHandler = inputHandler;
        this.palazzoTriggers = palazzoTriggers;
        this.scoreboardContext = scoreboardContext;
        this.scoreboard = scoreboard;
        this.scoreboardSettings = scoreboardSettings;
        this.menuSettings = menuSettings;
        this.worldPrefabs = worldPrefabs;
        this.onAnimationDone = onAnimationDone;

        // Same order as ScoreboardContext.scores, so item indexes both.
        breakdowns = new[] { scoreboard.pigScore, scoreboard.blockScore, scoreboard.unusedBirdScore };
        buttonHandler = new ButtonHandler<ScoreboardButton>(inputHandler, palazzoTriggers, trajectoryHandler, scoreboard.buttons, (i) => {
            scoreboard.gameObject.SetActive(false);
            // Back to Init, so the board is rebuilt from scratch the next time it is ticked.
            state = ScoreboardState.Init;
            onClick(scoreboard.buttons[i]);
        }, null);
    }

    /// <summary>
    /// Takes a snapshot of what the board shows, since the level is despawned while the board may
    /// still be up.
    /// </summary>
    public void UpdateScoreboardContext(LevelContext levelContext) {
        scoreboardContext.levelIndex = levelContext.levelIndex;
        scoreboardContext.levelSettings = levelContext.level.levelSettings;
        scoreboardContext.scores[0] = levelContext.pigScore;
        scoreboardContext.scores[1] = levelContext.blockScore;
        scoreboardContext.scores[2] = levelContext.unusedBirdScore;
        // Forces the next Tick to redraw, even when a board from an earlier win is still in a
        // later state.
        state = ScoreboardState.Init;
    }

    public void PositionGui() {
        scoreboard.transform.localPosition = PalazzoAux.CalcLevelGuiPosition(arTransforms, inputHandler, menuSettings);
        scoreboard.transform.localRotation = PalazzoAux.CalcLevelGuiRotation(arTransforms, inputHandler);
        buttonHandler.ResetButtons();
        // ResetButtons leaves the buttons usable, so the mirror is cleared; if disableButtons is
        // still set, the next WaitForInput tick disables them again.
        buttonsDisabled = false;
    }

    /// <summary>
    /// Init shows the board once per win; Count scales in each breakdown item after a pause and
    /// counts it up, lighting a star as the total passes its threshold; then the buttons run.
    /// </summary>
    public void Tick() {
        switch (state) {
            case ScoreboardState.Init:
                PositionGui();
                scoreboard.gameObject.SetActive(true);
                scoreboard.levelName.text = PalazzoAux.CalcVisibleLevelName(scoreboardContext.levelIndex, scoreboardContext.levelSettings.levelNameId, worldPrefabs);
                // Every star goes back to dark with its effect hidden; OnScoreboardStar is raised
                // for them again one by one during Count.
                for (int i = 0; i < scoreboard.stars.Length; i++) {
                    scoreboard.stars[i].starFX.SetActive(false);
                    scoreboard.stars[i].meshRenderer.sharedMaterial = scoreboard.darkStar;
                }
                for (int i = 0; i < breakdowns.Length; i++) {
                    breakdowns[i].scoreText.text = "";
                }
                scoreboard.totalScoreText.text = "0";
                var settings = scoreboardContext.levelSettings;
                thresholds[0] = settings.scoreStar1;
                thresholds[1] = settings.scoreStar2;
                thresholds[2] = settings.scoreStar3;
                palazzoTriggers.OnScoreboardWin(scoreboard, settings);
                item = countedBefore = starsLit = 0;
                counting = false;
                timer = scoreboardSettings.startDelay;
                state = ScoreboardState.Count;
                break;

            case ScoreboardState.Count:
                timer -= Time.deltaTime;
                if (!counting) {
                    // The first wait is startDelay and later ones are pauseBetweenItems; when a
                    // wait ends, the item scales in and its count-up starts.
                    if (timer <= 0.0f) {
                        counting = true;
                        timer = scoreboardSettings.countDuration;
                        palazzoTriggers.OnScaleScoreObject(breakdowns[item]);
                        palazzoTriggers.OnScoreboardCounterStart(scoreboard);
                    }
                    break;
                }

                var score = scoreboardContext.scores[item];
                // Linear count-up: score 3000, countDuration 1.5 and timer 0.5 show 3000 × (1 −
                // 0.5 / 1.5) = 2000; once timer reaches zero the exact score is shown, so
                // truncation never leaves the final figure short.
                ShowCount(timer <= 0.0f ? score : (int)(score * (1.0f - timer / scoreboardSettings.countDuration)));
                if (timer <= 0.0f) {
                    counting = false;
                    countedBefore += score;
                    timer = scoreboardSettings.pauseBetweenItems;
                    // After the third line the machine waits for input, and onAnimationDone is
                    // called once per count.
                    if (++item < breakdowns.Length) {
                        palazzoTriggers.OnScoreboardCounterPause(scoreboard);
                    }
                    else {
                        palazzoTriggers.OnScoreboardCounterStop(scoreboard);
                        state = ScoreboardState.WaitForInput;
                        onAnimationDone();
                    }
                }
                break;

            case ScoreboardState.WaitForInput:
                // Polled each tick: the flag is cleared once a post-level story has been shown.
                if (scoreboard.disableButtons != buttonsDisabled) {
                    buttonsDisabled = scoreboard.disableButtons;
                    if (buttonsDisabled) {
                        buttonHandler.DisableButtons();
                    }
                    else {
                        buttonHandler.ResetButtons();
                    }
                }
                buttonHandler.TickButtons();
                break;

            default:
                Error($"[ScoreboardHandler::Tick] unhandled state '{state}'");
                break;
        }

        // Runs in every state; PositionGui also resets the buttons, which WaitForInput corrects on
        // its next tick if they must stay disabled.
        if (inputHandler.MenuPressDown()) {
            if (PalazzoAux.CalcLevelGuiTransformHasChanged(arTransforms, inputHandler, scoreboard.transform)) {
                PositionGui();
            }
        }
    }

    void ShowCount(int count) {
        breakdowns[item].scoreText.text = count.ToString();
        var total = countedBefore + count;
        scoreboard.totalScoreText.text = total.ToString();
        // Several stars can light in one frame: with thresholds 1000, 2000 and 3000, a total
        // jumping from 900 to 2100 lights two. Stars light strictly in order, so a later one waits
        // for the earlier one's threshold.
        while (starsLit < scoreboard.stars.Length && total >= thresholds[starsLit]) {
            palazzoTriggers.OnScoreboardStar(scoreboard, scoreboard.stars[starsLit++]);
        }
    }

    enum ScoreboardState {
        Init,
        Count,
        WaitForInput
    }
}

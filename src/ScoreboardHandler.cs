using System;

/// <summary>
/// Shows the end-of-level board: counts the score up, lights the stars, then hands the clicked
/// button to the caller.
/// </summary>
public sealed class ScoreboardHandler {
    readonly ARTransforms arTransforms;
    readonly InputHandler inputHandler;
    readonly PalazzoTriggers palazzoTriggers;
    readonly TrajectoryHandler trajectoryHandler;
    readonly ScoreboardContext scoreboardContext;
    readonly Scoreboard scoreboard;
    readonly ScoreboardSettings scoreboardSettings;
    readonly MenuSettings menuSettings;
    readonly PalazzoWorld[] worldPrefabs;
    readonly Action<ScoreboardButton> onClick;
    readonly Action onAnimationDone;

    public ScoreboardHandler(ARTransforms arTransforms, InputHandler inputHandler, PalazzoTriggers palazzoTriggers, TrajectoryHandler trajectoryHandler, ScoreboardContext scoreboardContext, Scoreboard scoreboard, ScoreboardSettings scoreboardSettings, MenuSettings menuSettings, PalazzoWorld[] worldPrefabs, Action<ScoreboardButton> onClick, Action onAnimationDone) {
        this.arTransforms = arTransforms;
        this.inputHandler = inputHandler;
        this.palazzoTriggers = palazzoTriggers;
        this.trajectoryHandler = trajectoryHandler;
        this.scoreboardContext = scoreboardContext;
        this.scoreboard = scoreboard;
        this.scoreboardSettings = scoreboardSettings;
        this.menuSettings = menuSettings;
        this.worldPrefabs = worldPrefabs;
        this.onClick = onClick;
        this.onAnimationDone = onAnimationDone;
    }

    /// <summary>
    /// Takes a snapshot of what the board shows, since the level is despawned while the board may
    /// still be up.
    /// </summary>
    public void UpdateScoreboardContext(LevelContext levelContext) {
    }

    public void PositionGui() {
    }

    public void Tick() {
    }
}

/// <summary>
/// What the scoreboard shows, copied from the level when it is won; owned by ScoreboardHandler.
/// </summary>
public sealed class ScoreboardContext {
}

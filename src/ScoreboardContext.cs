/// <summary>
/// What the scoreboard shows, copied from the level when it is won; owned by ScoreboardHandler.
/// </summary>
public sealed class ScoreboardContext {
    public int levelIndex;
    public LevelSettings levelSettings;
    // Pigs, blocks and unused birds, in the order the breakdown counts them.
    public readonly int[] scores = new int[3];
}

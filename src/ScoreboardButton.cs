/// <summary>
/// Button whose type is given by ScoreBoardButtonType.
/// </summary>
public sealed class ScoreboardButton : PalazzoButton<ScoreBoardButtonType>
{
}

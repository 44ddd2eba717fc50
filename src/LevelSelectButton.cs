/// <summary>
/// A PalazzoButton typed by LevelSelectButtonType that adds no members of its own.
/// </summary>
public sealed class LevelSelectButton : PalazzoButton<LevelSelectButtonType>
{
}

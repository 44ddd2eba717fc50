/// <summary>
/// Buttons of the end-of-level and pause screens.
/// </summary>
public enum ScoreBoardButtonType {
    Close,
    LevelSelect,
    Retry,
    NextLevel,
}

/// <summary>
/// The level select buttons that are not level buttons.
/// </summary>
public enum LevelSelectButtonType {
    ExitToWorldSelect,
    PlaceLevel,
}

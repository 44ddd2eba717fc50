/// <summary>
/// Current is the point the player stands on. Hover and Selected are set while aiming at a point
/// and when the player picks it.
/// </summary>
public enum TeleportationPointState {
    Idle,
    Current,
    Hover,
    Selected,
}

/// <summary>
/// Steps of a bird's walk to its spot on the bird platform. The Enter states run once before the
/// state that follows them.
/// </summary>
public enum BirdMoveState {
    Init,
    Idle,
    RotateToMoveEnter,
    RotateToMove,
    Move,
    RotateToStopEnter,
    RotateToStop,
}

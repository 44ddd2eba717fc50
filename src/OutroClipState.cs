/// <summary>
/// Init counts down the start delay, Playing counts down the duration.
/// </summary>
public enum OutroClipState {
    Init,
    Playing,
    Done,
}

using System;

/// <summary>
/// Pacing of the scoreboard count-up: a wait before it starts, the time each breakdown item takes
/// to count, and the pause between items.
/// </summary>
[Serializable]
public sealed class ScoreboardSettings {
    public float startDelay = 0.5f;
    public float countDuration = 1.0f;
    public float pauseBetweenItems = 0.3f;
}

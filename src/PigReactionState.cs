/// <summary>
/// What a pig is reacting to. Wait means no reaction is running.
/// </summary>
public enum PigReactionState {
    Wait,
    Scared,
    Happy,
    Mad,
    ShowOff,
    Flinch,
    Scream,
    Fall,
    Taunt,
}

/// <summary>
/// Cancel closes the settings menu; the others toggle a setting in the saved profile.
/// </summary>
public enum SettingsMenuButtonType {
    Cancel,
    Music,
    Sound,
    Haptics,
}

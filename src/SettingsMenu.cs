using UnityEngine;

/// <summary>
/// Data holder for the settings menu: the music, sound and haptics toggles and the cancel button.
/// </summary>
[DisallowMultipleComponent]
public sealed class SettingsMenu : MonoBehaviour {
    public SettingsMenuButton[] buttons;
}

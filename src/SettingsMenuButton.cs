using UnityEngine;

/// <summary>
/// Button whose type is given by SettingsMenuButtonType. A toggle shows its on state with
/// optionalCheckmark.
/// </summary>
public sealed class SettingsMenuButton : PalazzoButton<SettingsMenuButtonType>
{
    public GameObject optionalCheckmark;
}

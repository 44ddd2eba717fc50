using TMPro;

using UnityEngine;

/// <summary>
/// Data holder for the pause screen shown during a level.
/// </summary>
[DisallowMultipleComponent]
public sealed class PauseScreen : MonoBehaviour {
    public TextMeshPro menuTitle, levelName, levelDescription;
    public ScoreboardButton[] buttons;
}

/*
 * Holds the lose menu's title, level name and description texts and its scoreboard buttons.
 */
using TMPro;

using UnityEngine;

[DisallowMultipleComponent]
public sealed class LoseScreen : MonoBehaviour {
    public TextMeshPro menuTitle, levelName, levelDescription;
    public ScoreboardButton[] buttons;
}

using UnityEngine;

/// <summary>
/// Data holder for the start screen; any of its buttons starts the game.
/// </summary>
[DisallowMultipleComponent]
public sealed class StartScreen : MonoBehaviour {
    public ScoreboardButton[] buttons;
}

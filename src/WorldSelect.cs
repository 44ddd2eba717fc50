using UnityEngine;

/// <summary>
/// Menu data for picking a world: one button per world, and the settings button in buttons.
/// </summary>
[DisallowMultipleComponent]
public sealed class WorldSelect : MonoBehaviour {
    public WorldButton[] worldButtons;
    public ScoreboardButton[] buttons;
}

using TMPro;
using UnityEngine;

/// <summary>
/// A world select button; its type is the world it opens. It shows a lock while the world is
/// locked and the stars earned in the world.
/// </summary>
public sealed class WorldButton : PalazzoButton<WorldType> {
    public GameObject worldLock;
    public TextMeshPro starCountText;
}

using TMPro;

using UnityEngine;

/// <summary>
/// The tutorial panel; it shows one hint at a time.
/// </summary>
[DisallowMultipleComponent]
public sealed class TutorialComponent : MonoBehaviour {
    public TextMeshPro hintText;
}

using UnityEngine;

/// <summary>
/// A health bar; its shader reads mainProgress through the shared property block.
/// </summary>
[DisallowMultipleComponent]
public sealed class ProgressMeter : MonoBehaviour {
    public Renderer renderer;
    public float mainProgress = 1.0f;
}

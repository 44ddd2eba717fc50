using UnityEngine;

/// <summary>
/// Marks the hand that pulls the slingshot in two-handed mode; the input handler moves and scales
/// it.
/// </summary>
[DisallowMultipleComponent]
public sealed class TensionHand : MonoBehaviour {
}

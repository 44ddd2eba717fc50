using UnityEngine;

/// <summary>
/// Lets fans push a body. Each collider of the body inside a fan's vortex is an active wind point;
/// the push grows with the square root of the active share of maxWindPoints and is applied
/// centerOffset from the body's centre.
/// </summary>
[DisallowMultipleComponent]
public sealed class WindComponent : MonoBehaviour {
    public PalazzoComponentLevelBlock levelBlock;
    public Rigidbody rb;
    public Vector3 centerOffset;
    public int maxWindPoints = 1;
    public float windMultiplier = 1.0f;

    [System.NonSerialized] public int activeWindPoints;
}

using System;

using UnityEngine;

/// <summary>
/// The clipping mask in front of the AR camera: its size, the field of view of its open window in
/// degrees, and its distance from the camera.
/// </summary>
[Serializable]
public sealed class FieldOfViewSettings {
    public GameObject ARClippingMask;
    public bool active;
    public float width;
    public float height;
    public float fovHorizontal;
    public float fovVertical;
    public float distanceToMask;
}

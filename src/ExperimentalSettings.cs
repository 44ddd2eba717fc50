using System;

using UnityEngine;

/// <summary>
/// Optional wind and drag on flying birds; the windsock shows the wind while it is on.
/// </summary>
[Serializable]
public sealed class ExperimentalSettings {
    public bool useBirdWindAndDrag;
    public Vector3 windVelocity;
    public Transform windsock;
}

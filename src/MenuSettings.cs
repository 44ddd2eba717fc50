using System;

using UnityEngine;

/// <summary>
/// Where menus stand: in a level, distanceFromFace from the head and heightOffset up; in the start
/// scene, at the fixed start positions.
/// </summary>
[Serializable]
public sealed class MenuSettings {
    public float distanceFromFace;
    public float heightOffset;
    public Vector3 startMenuPosition;
    public Vector3 worldMenuStartPosition;
}

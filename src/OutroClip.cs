using System;

using UnityEngine;

/// <summary>
/// One timed part of the outro: obj is shown startAfterXSec after the outro starts, with its
/// sound, and hidden again after duration. A class, so the outro handler changes it in place.
/// </summary>
[Serializable]
public sealed class OutroClip {
    public GameObject obj;
    public string sound;
    public float startAfterXSec;
    public float duration;

    [NonSerialized]
    public float timer;
    [NonSerialized]
    public OutroClipState state;
}

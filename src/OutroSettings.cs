using System;

/// <summary>
/// The clips of the outro.
/// </summary>
[Serializable]
public sealed class OutroSettings {
    public OutroClip[] clips = new OutroClip[0];
}

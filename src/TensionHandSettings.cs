using System;

/// <summary>
/// The tension hand grows to maxScale over timeToScaleUp seconds.
/// </summary>
[Serializable]
public sealed class TensionHandSettings {
    public float maxScale = 1.0f;
    public float timeToScaleUp = 1.0f;
}

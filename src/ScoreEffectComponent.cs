using System;

using TMPro;

using UnityEngine;

/// <summary>
/// A pooled score popup. Over stayAliveForSeconds the curves, sampled with the normalised elapsed
/// time, scale effectTransform, fade the text and move it forward and up.
/// </summary>
[DisallowMultipleComponent]
public sealed class ScoreEffectComponent : MonoBehaviour {
    /// <summary>
    /// Index into the score effect pool lookup.
    /// </summary>
    [HideInInspector] public int prefabPoolToken;
    public float stayAliveForSeconds = 1.0f;
    public Transform effectTransform;
    public TextMeshPro scoreText;
    public AnimationCurve scaleAnimation;
    public AnimationCurve alphaAnimation;
    public AnimationCurve forwardAnimation;
    public AnimationCurve heightAnimation;

    [NonSerialized] public float elapsedTimeNormalized;
}

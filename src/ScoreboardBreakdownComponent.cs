using TMPro;

using UnityEngine;

/// <summary>
/// One line of the scoreboard breakdown. When it scales in, animationTrigger is set on anim if
/// hasAnimation.
/// </summary>
[DisallowMultipleComponent]
public sealed class ScoreboardBreakdownComponent : MonoBehaviour {
    public TextMeshPro scoreText;
    public bool hasAnimation;
    public Animator anim;
    public string animationTrigger;
}

using TMPro;

using UnityEngine;

/// <summary>
/// Data holder for a story page: the speaker's portrait, the text and the next button.
/// </summary>
[DisallowMultipleComponent]
public sealed class StoryScreen : MonoBehaviour {
    public SpriteRenderer portrait;
    public TextMeshPro storyText;
    public ScoreboardButton[] buttons;
}

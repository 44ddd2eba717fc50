using UnityEngine;

/// <summary>
/// Data holder for the privacy policy question; its one button accepts the policy.
/// </summary>
[DisallowMultipleComponent]
public sealed class PrivacyMenu : MonoBehaviour {
    public ScoreboardButton[] buttons;
}

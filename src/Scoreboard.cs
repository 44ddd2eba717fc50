using System;

using TMPro;

using UnityEngine;

/// <summary>
/// Data holder for the end-of-level score screen: the score breakdown, the total, three stars and
/// the buttons. Stars show darkStar until they are earned, then litStar.
/// </summary>
[DisallowMultipleComponent]
public sealed class Scoreboard : MonoBehaviour {
    public TextMeshPro levelName, totalScoreText;
    public ScoreboardBreakdownComponent pigScore, blockScore, unusedBirdScore;
    public PalazzoComponentStar[] stars;
    public Material darkStar;
    public Material litStar;
    public ScoreboardButton[] buttons;

    /// <summary>
    /// Keeps the buttons disabled while a story is still due after the level.
    /// </summary>
    [NonSerialized]
    public bool disableButtons;
}

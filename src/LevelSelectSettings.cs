using System;

using UnityEngine;

/// <summary>
/// Per-world look of the level select screen: button and border materials and the boss sprite.
/// </summary>
[Serializable]
public sealed class LevelSelectSettings {
    public Material beachButton;
    public Material beachBorder;
    public Sprite beachBossSprite;

    public Material cliffButton;
    public Material cliffBorder;
    public Sprite cliffBossSprite;

    public Material snowButton;
    public Material snowBorder;
    public Sprite snowBossSprite;

    public Material peakButton;
    public Material peakBorder;
    public Sprite peakBossSprite;
}

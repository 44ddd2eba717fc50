using System;

/// <summary>
/// Per-level data on a level prefab. The running level holds a copy made with Clone.
/// </summary>
[Serializable]
public sealed class LevelSettings {
    public WorldType world;
    public string guid;
    public string levelNameId;
    public string levelDescriptionId;
    public string levelMusic;
    public int scoreStar1;
    public int scoreStar2;
    public int scoreStar3;
    public LevelBlockProxyTeleportationPoint startPoint;
    /// <summary>
    /// The level's story pages; empty for a level without a story.
    /// </summary>
    public StoryPage[] story = new StoryPage[0];

    /// <summary>
    /// Set on the running level's copy once the level is won.
    /// </summary>
    [NonSerialized]
    public bool finished;

    /// <summary>
    /// A shallow copy: the copy shares the start point and the story pages with the prefab.
    /// </summary>
    public LevelSettings Clone() {
        return (LevelSettings)MemberwiseClone();
    }
}

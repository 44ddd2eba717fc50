using System;
using System.Collections.Generic;

/// <summary>
/// The saved profile. levelGuid and levelStarCount are parallel lists holding the best star count
/// per level; worldUnlocked is indexed by WorldType.
/// </summary>
[Serializable]
public sealed class PalazzoGameDataPersistent {
    public List<string> levelGuid = new List<string>();
    public List<int> levelStarCount = new List<int>();
    public bool[] worldUnlocked = new bool[Enum.GetValues(typeof(WorldType)).Length];
    public bool acceptedPrivacyPolicy;
    public bool hapticsEnabled = true;
    public bool musicEnabled = true;
    public bool soundEnabled = true;
    public bool hasSeenOutro;

    /// <summary>
    /// The saved star count of the level with this guid; a level with no saved record has 0.
    /// </summary>
    public int GetStarCount(string guid) {
        var guidIndex = levelGuid.IndexOf(guid);
        return guidIndex < 0 ? 0 : levelStarCount[guidIndex];
    }
}

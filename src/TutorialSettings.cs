using System;
using System.Collections.Generic;

/// <summary>
/// Which levels, by guid, show the tutorial, and the string ids of its hints.
/// </summary>
[Serializable]
public sealed class TutorialSettings {
    public List<string> levelGuids = new List<string>();
    public string grabHintId;
    public string pullHintId;
    public string teleportHintId;
}

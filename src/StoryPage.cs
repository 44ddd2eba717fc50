using System;

/// <summary>
/// One page of a level's story: the speaker's portrait, as an index into the portrait lookup, and
/// the string id of the text.
/// </summary>
[Serializable]
public sealed class StoryPage {
    public int portraitIndex;
    public string textId;
}

/// <summary>
/// Size of the block type range used by the impact and damage tables.
/// </summary>
public static class BlockTypeHelper {
    /// <summary>
    /// One past the largest BlockType value (Water, 16).
    /// </summary>
    public const int blockTypeCount = (int)BlockType.Water + 1;
}

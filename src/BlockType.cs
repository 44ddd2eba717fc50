/// <summary>
/// Kinds of level blocks and of world colliders. The values are fixed: the damage tables index by
/// them (birds 8 to 11 on pigs 4 and boss pigs 14), and RockSphere (15) takes rock damage.
/// Invalid marks a collider without a block. Water (16) kills any pig it touches.
/// </summary>
public enum BlockType {
    Invalid = 0,
    Ice = 1,
    Wood = 2,
    Rock = 3,
    Pig = 4,
    Tnt = 5,
    Fan = 6,
    Balloon = 7,
    Red = 8,
    Yellow = 9,
    Blue = 10,
    Black = 11,
    BossPig = 14,
    RockSphere = 15,
    Water = 16,
}

/// <summary>
/// The worlds in play order. A level world's value is its index into the world prefabs, so Beach
/// is also the default. Start is the hub scene the game opens in and has no levels.
/// </summary>
public enum WorldType {
    Beach = 0,
    Cliff = 1,
    Snow = 2,
    Peak = 3,
    Start = 4,
}

/// <summary>
/// Which world scene is loaded, and the scene name of each world, indexed by WorldType.
/// </summary>
public sealed class WorldContext {
    public readonly string[] WorldNames = {
        "AdditiveVRBeach",
        "AdditiveVRCliff",
        "AdditiveVRSnow",
        "AdditiveVRPeak",
        "AdditiveVRStart",
    };

    public string activeWorldScene;
}

/// <summary>
/// Follows the real-world surroundings of the player. In VR there are none, so every member does
/// nothing; the platform trackers derive from this.
/// </summary>
public class WorldTracker
{
    public virtual void Tick()
    {
    }

    public virtual void OnLevelUnplaced()
    {
    }

    public virtual void OnPlaceLevel()
    {
    }

    public virtual void SetRenderMode(WorldTrackerRenderMode mode)
    {
    }
}

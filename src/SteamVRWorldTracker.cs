/// <summary>
/// An empty WorldTracker subclass, so all its behaviour comes from the base class.
/// </summary>
public sealed class SteamVRWorldTracker : WorldTracker
{

}

namespace EvbeDex
{
  /// <summary>
  /// Front end of the analytics trackers. Trackers register themselves, and Track sends one event
  /// to all of them through a single MultiTracker.
  /// </summary>
  public static class Tracking
  {
    public interface TrackingEvent
    {
      TrackingEvent AddParameter(string name, float value);
      TrackingEvent AddParameter(string name, bool value);
      TrackingEvent AddParameter(string name, double value);
      TrackingEvent AddParameter(string name, int value);
      TrackingEvent AddParameter(string name, string value);
      void Submit();
    }

    public interface Tracker
    {
      TrackingEvent Track(string eventName);
    }

    static readonly MultiTracker multiTracker = new MultiTracker();

    public static void RegisterTracker(Tracker tracker)
    {
      multiTracker.trackers.Add(tracker);
    }

    public static TrackingEvent Track(string eventName)
    {
      return multiTracker.Track(eventName);
    }
  }
}

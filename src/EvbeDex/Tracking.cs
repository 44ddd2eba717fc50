/*
 * Provides Tracking.Tracker implementations used through the call order Track(name), then chained
 * AddParameter calls, then Submit. DummyEvent ignores everything. ErrorCheckingTracker throws
 * Failure on misuse: a repeated parameter name, a second Submit, or a new Track before the last
 * event was submitted. HTTPTracking serves as its own event, building one URL at a time and
 * queuing it on Submit for a coroutine that sends them one by one. MultiTracker fans each call out
 * to a list of trackers and logs failures from Track or Submit instead of throwing.
 */
namespace EvbeDex
{
  using System;
  using System.Collections.Generic;
  using System.Globalization;
  using System.Text;

  using UnityEngine;

  /// <summary>
  /// Used by MultiTracker in place of a tracker whose Track threw, so chained calls on the combined
  /// event still work.
  /// </summary>
  public class DummyEvent : Tracking.TrackingEvent
  {
    public Tracking.TrackingEvent AddParameter(string name, float value)
    {
      // Nothing
      return this;
    }

    public Tracking.TrackingEvent AddParameter(string name, bool value)
    {
      // Nothing
      return this;
    }

    public Tracking.TrackingEvent AddParameter(string name, double value)
    {
      // Nothing
      return this;
    }

    public Tracking.TrackingEvent AddParameter(string name, int value)
    {
      // Nothing
      return this;
    }

    public Tracking.TrackingEvent AddParameter(string name, string value)
    {
      // Nothing
      return this;
    }

    public void Submit()
    {
      // Nothing
    }

    public override string ToString()
    {
      return "DummyEvent";
    }
  }

  /**
   * This Tracker is used during testing to find bugs in the tracking code.
   */
  public class ErrorCheckingTracker : Tracking.Tracker
  {
    public class Failure : ApplicationException {
      public Failure(string message) : base (message) {
      }
    };

    class ErrorCheckingEvent : Tracking.TrackingEvent
    {
      public readonly string eventName;

      bool revenueSet;

      /// <summary>
      /// Values are stored as strings only so that repeated names can be detected and reported with
      /// both values.
      /// </summary>
      Dictionary<string, string> parameters = new Dictionary<string, string>();

      public ErrorCheckingEvent(string eventName)
      {
        this.eventName = eventName;
      }

      public Tracking.TrackingEvent AddParameter(string name, string value)
      {
        if (isSubmitted)
        {
          throw new Failure("Event \"" + eventName + "\" already submitted");
        }
        string existing;
        if (parameters.TryGetValue(name, out existing))
        {
          // Example: AddParameter("level", 1) followed by AddParameter("level", 2) throws with the
          // values "1" and "2".
          throw new Failure("Parameter \"" + name + "\" set multiple times with values \"" +
            existing + "\" and \"" + value + "\"");
        }
        parameters[name] = value;
        return this;
      }

      public Tracking.TrackingEvent AddParameter(string name, float value)
      {
        // Non-string values are converted and passed through the string overload, so the duplicate
        // and submitted checks cover every type.
        AddParameter(name, value.ToString());
        return this;
      }

      public Tracking.TrackingEvent AddParameter(string name, double value)
      {
        AddParameter(name, value.ToString());
        return this;
      }

      public Tracking.TrackingEvent AddParameter(string name, int value)
      {
        AddParameter(name, value.ToString());
        return this;
      }

      public Tracking.TrackingEvent AddParameter(string name, bool value)
      {
        AddParameter(name, value.ToString());
        return this;
      }

      public bool isSubmitted;

      public void Submit()
      {
        if (this.isSubmitted)
        {
          throw new Failure("Event \"" + eventName + "\" submitted more than once");
        }
        isSubmitted = true;
      }

      public override string ToString()
      {
        return "ErrorCheckingTracker event " + eventName;
      }
    }

    /// <summary>
    /// Only the most recent event is checked. Older events can still be changed after a newer one
    /// starts.
    /// </summary>
    ErrorCheckingEvent currentEvent;

    public Tracking.TrackingEvent Track(string eventName)
    {
      // On the first call currentEvent is null, so no check is made.
      if (currentEvent != null && !currentEvent.isSubmitted)
      {
        throw new Failure("Starting new event \"" + eventName + "\" before " +
          "submitting previous event \"" + currentEvent.eventName + "\"" +
          " - did you forget to call Submit?");
      }
      currentEvent = new ErrorCheckingEvent(eventName);
      return currentEvent;
    }
  }

  public class FirebaseTracking : MonoBehaviour, Tracking.Tracker
  {
    /// <summary>
    /// Always throws. Inside MultiTracker the exception is logged and a DummyEvent takes this
    /// tracker's place.
    /// </summary>
    Tracking.TrackingEvent Tracking.Tracker.Track(string eventName)
    {
      throw new Exception("Trying to use Firebase without USE_FIREBASE defined!");
    }
  }

  /// <summary>
  /// Only one event can be built at a time, because eventURL holds it. Track must come before
  /// AddParameter and Submit, since Submit sets eventURL to null.
  /// </summary>
  public class HTTPTracking : MonoBehaviour, Tracking.Tracker, Tracking.TrackingEvent
  {
    [SerializeField] string address = "http://203.0.113.10/events/";
    StringBuilder eventURL;
    /// <summary>
    /// Holds finished event URLs until the Start coroutine sends them, in the order they were
    /// submitted.
    /// </summary>
    Queue<string> outgoingURLs = new Queue<string>();

    public Tracking.TrackingEvent AddParameter(string name, string value)
    {
      eventURL.Append('&');
      eventURL.Append(name);
      eventURL.Append('=');
      eventURL.Append(WWW.EscapeURL(value));
      return this;
    }

    public Tracking.TrackingEvent AddParameter(string name, float value)
    {
      // Invariant culture keeps "." as the decimal separator, so 0.5 is sent as "0.5" on every
      // device.
      return AddParameter(name, value.ToString(CultureInfo.InvariantCulture));
    }

    public Tracking.TrackingEvent AddParameter(string name, bool value)
    {
      return AddParameter(name, value.ToString());
    }

    public Tracking.TrackingEvent AddParameter(string name, double value)
    {
      return AddParameter(name, value.ToString(CultureInfo.InvariantCulture));
    }

    public Tracking.TrackingEvent AddParameter(string name, int value)
    {
      return AddParameter(name, value.ToString());
    }

    public void Submit()
    {
      outgoingURLs.Enqueue(eventURL.ToString());
      eventURL = null;
    }

    public Tracking.TrackingEvent Track(string eventName)
    {
      // The URL becomes the address, then a new GUID, then "?event_name=" and the name, then the
      // device id, all before any caller parameters.
      eventURL = new StringBuilder(address);
      eventURL.Append(Guid.NewGuid());
      eventURL.Append('?');
      eventURL.Append("event_name=");
      eventURL.Append(eventName);
      AddParameter("http_device_uid", SystemInfo.deviceUniqueIdentifier);
      return this;
    }

    public void Awake()
    {
      // Registering in Awake makes the tracker available before other objects' Start methods run.
      Tracking.RegisterTracker(this);
    }

    System.Collections.IEnumerator Start()
    {
      // When the queue is empty it checks again once per real-time second, unaffected by
      // Time.timeScale.
      var wait = new WaitForSecondsRealtime(1.0f);

      while (true)
      {
        while (outgoingURLs.Count == 0)
        {
          yield return wait;
        }

        var url = outgoingURLs.Dequeue();
        var request = new WWW(url);

        // Waits for each request to finish before dequeuing the next, so at most one request is in
        // flight.
        yield return request;
      }
    }
  }

  class MultiTracker : Tracking.Tracker
  {
    /// <summary>
    /// Holds one event per child tracker, in the same order as the trackers.
    /// </summary>
    class MultiEvent : Tracking.TrackingEvent
    {
      Tracking.TrackingEvent[] events;

      public MultiEvent(Tracking.TrackingEvent[] events)
      {
        this.events = events;
      }

      public Tracking.TrackingEvent AddParameter(string name, int value)
      {
        int count = events.Length;
        for (int i = 0; i < count; ++i)
        {
          // Exceptions from a child's AddParameter are not caught here, so they end the loop and
          // reach the caller.
          events[i].AddParameter(name, value);
        }
        return this;
      }

      public Tracking.TrackingEvent AddParameter(string name, double value)
      {
        int count = events.Length;
        for (int i = 0; i < count; ++i)
        {
          events[i].AddParameter(name, value);
        }
        return this;
      }

      public Tracking.TrackingEvent AddParameter(string name, bool value)
      {
        int count = events.Length;
        for (int i = 0; i < count; ++i)
        {
          events[i].AddParameter(name, value);
        }
        return this;
      }

      public Tracking.TrackingEvent AddParameter(string name, float value)
      {
        int count = events.Length;
        for (int i = 0; i < count; ++i)
        {
          events[i].AddParameter(name, value);
        }
        return this;
      }

      public Tracking.TrackingEvent AddParameter(string name, string value)
      {
        int count = events.Length;
        for (int i = 0; i < count; ++i)
        {
          events[i].AddParameter(name, value);
        }
        return this;
      }

      public void Submit()
      {
        // Each child event gets Submit even if an earlier one throws. Failures are logged only.
        int count = events.Length;
        for (int i = 0; i < count; ++i)
        {
          try
          {
            events[i].Submit();
          }
          catch (Exception e)
          {
            Debug.LogErrorFormat("Failed to submit event \"{0}\": {1}", events[i], e);
          }
        }
      }
    }

    /// <summary>
    /// The list is read when Track is called, so trackers added later do not receive events already
    /// started.
    /// </summary>
    public List<Tracking.Tracker> trackers = new List<Tracking.Tracker>();

    public Tracking.TrackingEvent Track(string eventName)
    {
      int count = trackers.Count;
      var events = new Tracking.TrackingEvent[count];
      for (int i = 0; i < count; ++i)
      {
        // A tracker that throws is logged and replaced by a DummyEvent, so the events array stays
        // aligned with trackers.
        try
        {
          events[i] = trackers[i].Track(eventName);
        }
        catch (Exception e)
        {
          Debug.LogErrorFormat("Failed to track using \"{0}\": {1}", trackers[i], e);
          events[i] = new DummyEvent();
        }
      }
      return new MultiEvent(events);
    }
  }
}

// Stand-in for the Fabric audio middleware's EventManager (Fabric): prints each posted sound event and parameter, and keeps them for tests.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace Fabric
{
    public enum EventAction
    {
        PlaySound,
        StopSound,
    }

    public class EventManager : MonoBehaviour
    {
        public static EventManager Instance { get; private set; }

        // The names of the events posted, in order.
        [NonSerialized] public readonly List<string> Posted = new List<string>();
        // Every line printed (events and parameters), in order, without the "sound: " prefix.
        [NonSerialized] public readonly List<string> Lines = new List<string>();

        static EventManager()
        {
            Engine.Resetting += () => Instance = null;
        }

        private void Awake()
        {
            Instance = this;
        }

        private void OnDestroy()
        {
            if (Instance == this)
            {
                Instance = null;
            }
        }

        /// <summary>
        /// Unlike Fabric, which plays the event, this stub only records and prints it and always
        /// returns true.
        /// </summary>
        public bool PostEvent(string eventName)
        {
            return Post(eventName, null, null);
        }

        public bool PostEvent(string eventName, GameObject parentGameObject)
        {
            return Post(eventName, null, parentGameObject);
        }

        public bool PostEvent(string eventName, EventAction eventAction)
        {
            return Post(eventName, eventAction, null);
        }

        public bool PostEvent(string eventName, EventAction eventAction, GameObject parentGameObject)
        {
            return Post(eventName, eventAction, parentGameObject);
        }

        public bool PostEvent(string eventName, EventAction eventAction, object parameter, GameObject parentGameObject)
        {
            return Post(eventName, eventAction, parentGameObject);
        }

        public bool SetParameter(string eventName, string parameterName, float value, GameObject parentGameObject)
        {
            Print(eventName + " " + parameterName + "=" + value.ToString(CultureInfo.InvariantCulture));
            return true;
        }

        private bool Post(string eventName, EventAction? action, GameObject parentGameObject)
        {
            Posted.Add(eventName);
            string line = eventName;
            if (action != null)
            {
                line += " " + action.Value;
            }
            if (parentGameObject != null)
            {
                line += " on " + parentGameObject.name;
            }
            Print(line);
            return true;
        }

        private void Print(string line)
        {
            Lines.Add(line);
            Console.Out.WriteLine("sound: " + line);
        }
    }
}

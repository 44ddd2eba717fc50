// Stand-in for the engine's Animator (UnityEngine): parameters by name or hash, recorded triggers, and host-given
// animation facts (a trigger sets a bool or raises an animation event after some seconds); no poses are animated.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        // What the animation assets would do: when `trigger` fires, after `afterSeconds` set `boolName` or raise `animationEvent`.
        [Serializable]
        private class Reaction
        {
            public string trigger;
            public int triggerHash;
            public float afterSeconds;
            public string boolName;
            public string animationEvent;
        }

        private class Pending
        {
            public Reaction reaction;
            public float remaining;
        }

        private static readonly Dictionary<int, string> names = new Dictionary<int, string>();

        private List<Reaction> reactions = new List<Reaction>();

        [NonSerialized] private Dictionary<int, bool> bools = new Dictionary<int, bool>();
        [NonSerialized] private List<int> triggers = new List<int>();
        [NonSerialized] private List<Pending> pending = new List<Pending>();
        [NonSerialized] private List<string> triggersSet = new List<string>();

        // Every trigger set on this animator, in order (read by tests).
        public IReadOnlyList<string> TriggersSet { get { return triggersSet; } }

        public static int StringToHash(string name)
        {
            int id = StableHash.Of(name);
            lock (names)
            {
                names[id] = name;
            }
            return id;
        }

        private static string NameOf(int id)
        {
            lock (names)
            {
                string name;
                return names.TryGetValue(id, out name) ? name : "#" + id;
            }
        }

        public void SetBool(string name, bool value) { bools[StringToHash(name)] = value; }
        public bool GetBool(string name) { return GetBool(StringToHash(name)); }
        public bool GetBool(int id) { bool value; return bools.TryGetValue(id, out value) && value; }

        public void SetTrigger(string name) { SetTrigger(StringToHash(name)); }

        // The trigger stays set until the animator's next update consumes it (or ResetTrigger clears it).
        public void SetTrigger(int id)
        {
            triggersSet.Add(NameOf(id));
            if (!triggers.Contains(id))
            {
                triggers.Add(id);
            }
        }

        // Scene data: when `trigger` fires, `boolName` becomes true after `afterSeconds` of scaled animator time.
        public void WhenTriggered(string trigger, string boolName, float afterSeconds)
        {
            reactions.Add(new Reaction { trigger = trigger, triggerHash = StableHash.Of(trigger), boolName = boolName, afterSeconds = afterSeconds });
        }

        // Scene data: when `trigger` fires, the animation event `animationEvent` (a public no-argument method on this
        // object's scripts) is raised after `afterSeconds` of scaled animator time.
        public void WhenTriggered(string trigger, float afterSeconds, string animationEvent)
        {
            reactions.Add(new Reaction { trigger = trigger, triggerHash = StableHash.Of(trigger), afterSeconds = afterSeconds, animationEvent = animationEvent });
        }

        // Deactivated, the animator starts over: parameters, unused triggers and coming events are dropped.
        private void OnDisable()
        {
            bools.Clear();
            triggers.Clear();
            pending.Clear();
        }

        private void Update()
        {
            if (triggers.Count == 0 && pending.Count == 0)
            {
                return;
            }
            foreach (int id in triggers)
            {
                // A trigger that starts a clip with events interrupts the clip before it, whose events no longer come.
                if (reactions.Exists(r => r.triggerHash == id))
                {
                    pending.Clear();
                }
                foreach (Reaction reaction in reactions)
                {
                    if (reaction.triggerHash == id)
                    {
                        pending.Add(new Pending { reaction = reaction, remaining = reaction.afterSeconds });
                    }
                }
            }
            triggers.Clear();

            float dt = Time.deltaTime;
            List<Pending> due = null;
            foreach (Pending p in pending)
            {
                p.remaining -= dt;
                if (p.remaining <= 0f)
                {
                    if (due == null)
                    {
                        due = new List<Pending>();
                    }
                    due.Add(p);
                }
            }
            if (due == null)
            {
                return;
            }
            foreach (Pending p in due)
            {
                pending.Remove(p);
                if (p.reaction.boolName != null)
                {
                    SetBool(p.reaction.boolName, true);
                }
                if (p.reaction.animationEvent != null)
                {
                    gameObject.SendMessageToScripts(p.reaction.animationEvent, null);
                }
            }
        }
    }
}

// Stand-in for the engine's coroutines and yield instructions (UnityEngine): a per-frame scheduler driven by Engine.Step.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waitFor;
        internal int yieldFrame;
        internal double waitUntil;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public void Reset()
        {
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private double waitUntil = -1;

        public WaitForSecondsRealtime(float time)
        {
            waitTime = time;
        }

        public float waitTime { get; set; }

        public override bool keepWaiting
        {
            get
            {
                if (waitUntil < 0)
                {
                    waitUntil = Time.unscaledTimeD + waitTime;
                }
                bool wait = Time.unscaledTimeD < waitUntil;
                if (!wait)
                {
                    waitUntil = -1;
                }
                return wait;
            }
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal bool done;
        internal float progressValue;
        private bool allowActivation = true;

        public bool isDone
        {
            get { return done; }
        }

        public float progress
        {
            get { return progressValue; }
        }

        public bool allowSceneActivation
        {
            get { return allowActivation; }
            // The flag is only stored; nothing here holds progress at 0.9 or keeps isDone false
            // while it is false, as Unity does for scene loads.
            set { allowActivation = value; }
        }

        /// <summary>
        /// A plain event: a handler added after Complete is never called, whereas Unity calls a
        /// handler registered after completion itself.
        /// </summary>
        public event Action<AsyncOperation> completed;

        internal void Complete()
        {
            done = true;
            progressValue = 1f;
            if (completed != null)
            {
                completed(this);
            }
        }
    }

    // A real HTTP GET (HttpClient), finished in the background; yielding it waits for the download.
    public class WWW : CustomYieldInstruction
    {
        /// <summary>
        /// Unity's WWW exposes the result through bytes, text, error and isDone; here data and
        /// errorText have no public getter.
        /// </summary>
        private static readonly HttpClient client = new HttpClient();
        private readonly Task task;
        private byte[] data;
        private string errorText;

        public WWW(string url)
        {
            task = Task.Run(async () =>
            {
                try
                {
                    using (HttpResponseMessage response = await client.GetAsync(url).ConfigureAwait(false))
                    {
                        data = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                        if (!response.IsSuccessStatusCode)
                        {
                            errorText = (int)response.StatusCode + " " + response.ReasonPhrase;
                        }
                    }
                }
                catch (Exception e)
                {
                    errorText = e.InnerException != null ? e.InnerException.Message : e.Message;
                }
            });
        }

        public override bool keepWaiting
        {
            get { return !task.IsCompleted; }
        }

        public static string EscapeURL(string s)
        {
            return Uri.EscapeDataString(s).Replace("%20", "+");
        }
    }

    internal static class Coroutines
    {
        private static readonly List<Coroutine> running = new List<Coroutine>();

        public static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine co = new Coroutine(owner, routine);
            running.Add(co);
            Advance(co);
            return co;
        }

        // Runs the coroutine until its next real wait (nested enumerators run inline).
        private static void Advance(Coroutine co)
        {
            while (!co.done)
            {
                if (co.stack.Count == 0)
                {
                    co.done = true;
                    return;
                }
                IEnumerator top = co.stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    co.done = true;
                    return;
                }
                if (co.done)
                {
                    return;
                }
                if (!moved)
                {
                    co.stack.Pop();
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested)
                {
                    co.stack.Push(nested);
                    continue;
                }
                co.waitFor = y;
                co.yieldFrame = Time.frameCount;
                if (y is WaitForSeconds w)
                {
                    co.waitUntil = Time.timeD + w.seconds;
                }
                return;
            }
        }

        private static bool Ready(Coroutine co)
        {
            if (Time.frameCount <= co.yieldFrame)
            {
                return false;
            }
            object w = co.waitFor;
            if (w is WaitForSeconds)
            {
                return Time.timeD >= co.waitUntil;
            }
            if (w is Coroutine c)
            {
                return c.done;
            }
            if (w is AsyncOperation op)
            {
                return op.isDone;
            }
            return true;
        }

        public static void ResumeAll()
        {
            foreach (Coroutine co in running.ToArray())
            {
                if (co.done)
                {
                    continue;
                }
                if (Object.IsNull(co.owner) || Object.IsNull(co.owner.gameObject) || !co.owner.gameObject.activeInHierarchy)
                {
                    co.done = true;
                    continue;
                }
                if (Ready(co))
                {
                    Advance(co);
                }
            }
            // A coroutine waiting for another one resumes in the frame that one finishes.
            bool progressed = true;
            while (progressed)
            {
                progressed = false;
                foreach (Coroutine co in running.ToArray())
                {
                    if (!co.done && co.waitFor is Coroutine inner && inner.done && Time.frameCount > co.yieldFrame
                        && !Object.IsNull(co.owner) && co.owner.gameObject.activeInHierarchy)
                    {
                        co.waitFor = null;
                        Advance(co);
                        progressed = true;
                    }
                }
            }
            running.RemoveAll(c => c.done);
        }

        public static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine co in running)
            {
                if (co.owner == (object)owner)
                {
                    co.done = true;
                }
            }
        }

        public static void StopAllOn(GameObject go)
        {
            foreach (Coroutine co in running)
            {
                if (!ReferenceEquals(co.owner, null) && ReferenceEquals(co.owner.go, go))
                {
                    co.done = true;
                }
            }
        }

        public static void Clear()
        {
            running.Clear();
        }
    }
}

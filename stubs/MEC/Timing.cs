// Stand-in for More Effective Coroutines (MEC: Timing, CoroutineHandle): IEnumerator<float> coroutines stepped on the engine's frames.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MEC
{
    public struct CoroutineHandle : IEquatable<CoroutineHandle>
    {
        readonly int id;
        internal CoroutineHandle(int id) { this.id = id; }
        public bool Equals(CoroutineHandle other) { return id == other.id; }
        public override bool Equals(object obj) { return obj is CoroutineHandle && Equals((CoroutineHandle)obj); }
        public override int GetHashCode() { return id; }
        public static bool operator ==(CoroutineHandle a, CoroutineHandle b) { return a.id == b.id; }
        public static bool operator !=(CoroutineHandle a, CoroutineHandle b) { return a.id != b.id; }
    }

    /// <summary>
    /// Runs coroutines whose yielded float is the time (Timing.LocalTime) to resume at. The first
    /// step runs inside RunCoroutine; later steps run in this component's Update, at most one per frame.
    /// </summary>
    public class Timing : MonoBehaviour
    {
        /// <summary>Yielding this resumes on the next frame.</summary>
        public const float WaitForOneFrame = float.NegativeInfinity;

        class Proc
        {
            public int id;
            public IEnumerator<float> routine;
            public string tag;
            public float resumeAt;
            public int lastFrame;
            public bool dead;
        }

        static Timing instance;
        static int lastId;
        static readonly List<Proc> procs = new List<Proc>();

        public static Timing Instance
        {
            get
            {
                if (instance == null)
                {
                    var go = new GameObject("Timing Controller");
                    go.hideFlags = HideFlags.HideAndDontSave;
                    DontDestroyOnLoad(go);
                    instance = go.AddComponent<Timing>();
                }
                return instance;
            }
        }

        /// <summary>
        /// Plain scaled Time.time, shared by every coroutine; MEC keeps a separate local time for
        /// each segment.
        /// </summary>
        public static float LocalTime { get { return Time.time; } }

        public static float WaitForSeconds(float waitTime)
        {
            return LocalTime + (float.IsNaN(waitTime) ? 0f : waitTime);
        }

        public static CoroutineHandle RunCoroutine(IEnumerator<float> coroutine) { return RunCoroutine(coroutine, null); }

        public static CoroutineHandle RunCoroutine(IEnumerator<float> coroutine, string tag)
        {
            if (coroutine == null) return default(CoroutineHandle);
            var unused = Instance;
            var p = new Proc { id = ++lastId, routine = coroutine, tag = tag };
            procs.Add(p);
            Step(p);
            return new CoroutineHandle(p.id);
        }

        public static int KillCoroutines(string tag)
        {
            return Kill(p => p.tag == tag);
        }

        static int Kill(Predicate<Proc> match)
        {
            int n = 0;
            foreach (var p in procs.ToArray())
            {
                if (p.dead || !match(p)) continue;
                p.dead = true;
                procs.Remove(p);
                n++;
            }
            return n;
        }

        static void Step(Proc p)
        {
            p.lastFrame = Time.frameCount;
            bool more;
            try
            {
                more = p.routine.MoveNext();
            }
            catch (Exception e)
            {
                string[] stack = (e.StackTrace ?? string.Empty).Split('\n');
                Debug.Log("Exception: " + e.GetType().Name + ": " + e.Message + "\n" + string.Join("\n", stack, 0, Math.Min(3, stack.Length)));
                more = false;
            }
            if (!more || p.dead)
            {
                p.dead = true;
                procs.Remove(p);
                return;
            }
            float v = p.routine.Current;
            // A NaN yield only resumes on the next frame here, while MEC itself treats NaN as the
            // signal to run its replacement hook, as WaitUntilDone does.
            p.resumeAt = float.IsNaN(v) ? float.NegativeInfinity : v;
        }

        void Update()
        {
            if (instance != this) return;
            float now = LocalTime;
            int frame = Time.frameCount;
            foreach (var p in procs.ToArray())
            {
                if (!p.dead && p.lastFrame != frame && p.resumeAt <= now)
                    Step(p);
            }
        }
    }
}

// Stand-in for the Loom threading utility: actions queued for the main thread run in a hidden component's Update; RunAsync runs on a thread.
using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

public class Loom : MonoBehaviour
{
    public static int maxThreads = 8;

    struct DelayedAction
    {
        public float time;
        public Action action;
    }

    static Loom current;
    static int numThreads;
    static readonly List<Action> actions = new List<Action>();
    static readonly List<DelayedAction> delayed = new List<DelayedAction>();

    public static Loom Current
    {
        get
        {
            Initialize();
            return current;
        }
    }

    /// <summary>Makes the hidden runner (not from Loom's own worker threads, which just queue).</summary>
    public static void Initialize()
    {
        if (Thread.CurrentThread.Name == "Loom" || current != null) return;
        var go = new GameObject("Loom");
        go.hideFlags = HideFlags.HideAndDontSave;
        DontDestroyOnLoad(go);
        current = go.AddComponent<Loom>();
    }

    /// <summary>Runs the action on the main thread during a coming frame, after `time` seconds when given.</summary>
    public static void QueueOnMainThread(Action action, float time = 0f)
    {
        if (action == null) return;
        Initialize();
        lock (actions)
        {
            if (time > 0f) delayed.Add(new DelayedAction { time = Time.time + time, action = action });
            else actions.Add(action);
        }
    }

    /// <summary>Runs the action on a worker thread (a foreground one, so a pending save finishes before exit).</summary>
    public static Thread RunAsync(Action action)
    {
        Initialize();
        while (Interlocked.CompareExchange(ref numThreads, 0, 0) >= maxThreads) Thread.Sleep(1);
        Interlocked.Increment(ref numThreads);
        var thread = new Thread(() =>
        {
            try { action(); }
            catch (Exception e) { Report(e); }
            finally { Interlocked.Decrement(ref numThreads); }
        });
        thread.Name = "Loom";
        thread.IsBackground = false;
        thread.Start();
        return thread;
    }

    /// <summary>For the host: lets the worker threads still running finish (as a device keeps running while the user leaves the app).</summary>
    public static void WaitForWorkers(int timeoutMs = 10000)
    {
        var end = DateTime.UtcNow.AddMilliseconds(timeoutMs);
        while (Interlocked.CompareExchange(ref numThreads, 0, 0) > 0 && DateTime.UtcNow < end) Thread.Sleep(5);
    }

    static void Report(Exception e)
    {
        string[] stack = (e.StackTrace ?? string.Empty).Split('\n');
        Debug.Log("Exception: " + e.GetType().Name + ": " + e.Message + "\n" + string.Join("\n", stack, 0, Math.Min(3, stack.Length)));
    }

    void Update()
    {
        if (current != this) return;
        var now = new List<Action>();
        lock (actions)
        {
            now.AddRange(actions);
            actions.Clear();
            float t = Time.time;
            for (int i = 0; i < delayed.Count; i++)
            {
                if (delayed[i].time > t) continue;
                now.Add(delayed[i].action);
                delayed.RemoveAt(i--);
            }
        }
        foreach (var a in now)
        {
            try { a(); }
            catch (Exception e) { Report(e); }
        }
    }
}

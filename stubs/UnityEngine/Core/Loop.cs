// Stand-in for the Unity engine (UnityEngine): the player loop, Time, coroutines, yield instructions, Invoke timers.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace UnityEngine;

/// <summary>Frame time, moved only by Host.Step.</summary>
public static class Time
{
    internal static double now, unscaledNow;
    internal static float delta, unscaledDelta;
    internal static int frames;

    public static float deltaTime => delta;
    public static float unscaledDeltaTime => unscaledDelta;
    public static float fixedDeltaTime { get; set; } = 0.02f;
    public static float time => (float)now;
    public static float unscaledTime => (float)unscaledNow;
    public static float timeScale { get; set; } = 1f;
}

public class YieldInstruction { }

/// <summary>A running coroutine: a stack of enumerators and what the top one waits for.</summary>
public sealed class Coroutine : YieldInstruction
{
    internal MonoBehaviour owner;
    internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
    internal object wait;
    internal double until;
    internal int frame;
    internal bool done;
}

public sealed class WaitForSeconds : YieldInstruction
{
    internal readonly float seconds;
    public WaitForSeconds(float seconds) { this.seconds = seconds; }
}

public sealed class WaitForEndOfFrame : YieldInstruction { }

/// <summary>A scene load or unload; done at once here.</summary>
public class AsyncOperation : YieldInstruction
{
    public bool isDone => true;
}

/// <summary>Keeps its coroutine waiting while keepWaiting is true, checked once a frame.</summary>
public abstract class CustomYieldInstruction : IEnumerator
{
    public abstract bool keepWaiting { get; }
    public object Current => null;
    public bool MoveNext() => keepWaiting;
    public virtual void Reset() { }
}

public sealed class WaitForSecondsRealtime : CustomYieldInstruction
{
    double until = -1;
    public float waitTime { get; set; }
    public WaitForSecondsRealtime(float time) { waitTime = time; }

    public override bool keepWaiting
    {
        get
        {
            if (until < 0) until = Time.unscaledNow + waitTime;
            bool wait = Time.unscaledNow < until - 1e-6;
            if (!wait) until = -1;
            return wait;
        }
    }
}

public sealed class WaitUntil : CustomYieldInstruction
{
    readonly Func<bool> predicate;
    public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
    public override bool keepWaiting => !predicate();
}

public sealed class WaitWhile : CustomYieldInstruction
{
    readonly Func<bool> predicate;
    public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
    public override bool keepWaiting => predicate();
}

/// <summary>Runs posted work in the loop, as the engine's main thread does.</summary>
internal sealed class LoopContext : SynchronizationContext
{
    internal readonly ConcurrentQueue<(SendOrPostCallback d, object state)> posts = new ConcurrentQueue<(SendOrPostCallback, object)>();
    public override void Post(SendOrPostCallback d, object state) => posts.Enqueue((d, state));
    public override SynchronizationContext CreateCopy() => this;

    /// <summary>Runs what was posted before this frame's turn; later posts wait for the next frame.</summary>
    internal void Run()
    {
        for (int n = posts.Count; n > 0 && posts.TryDequeue(out var p); n--)
        {
            try { p.d(p.state); }
            catch (Exception e) { Debug.LogException(e); }
        }
    }
}

internal static partial class Engine
{
    internal static readonly List<(MonoBehaviour owner, string method, double due)> invokes = new List<(MonoBehaviour, string, double)>();
    static readonly List<Coroutine> routines = new List<Coroutine>();
    internal static readonly LoopContext context = new LoopContext();
    internal static bool overUI;
    static double fixedTime;

    internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
    {
        if (routine == null) throw new NullReferenceException("routine is null");
        if (!owner.gameObject.activeInHierarchy)
        {
            Debug.LogError($"StartCoroutine on '{owner.name}' refused: its object is not active.");
            return null;
        }
        var c = new Coroutine { owner = owner };
        c.stack.Push(routine);
        routines.Add(c);
        Advance(c);
        return c;
    }

    internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
    {
        routines.Where(c => ReferenceEquals(c.owner, owner) && which(c)).ToList().ForEach(Finish);
    }

    static void Finish(Coroutine c)
    {
        c.done = true;
        routines.Remove(c);
    }

    /// <summary>Runs until the coroutine waits; nested enumerators run at once, waiters go on when it ends.</summary>
    static void Advance(Coroutine c)
    {
        c.frame = Time.frames;
        while (!c.done)
        {
            var top = c.stack.Peek();
            bool more;
            try { more = top.MoveNext(); }
            catch (Exception e) { Debug.LogException(e); Finish(c); return; }
            if (c.done) return;
            if (more && top.Current is IEnumerator inner) c.stack.Push(inner);
            else if (more)
            {
                c.wait = top.Current;
                c.until = Time.now + (c.wait as WaitForSeconds)?.seconds ?? 0;
                return;
            }
            else
            {
                c.stack.Pop();
                if (c.stack.Count > 0) continue;
                Finish(c);
                foreach (var waiter in routines.Where(w => w.wait == c).ToList()) Advance(waiter);
            }
        }
    }

    static bool Ready(Coroutine c) => c.wait switch
    {
        WaitForSeconds _ => Time.now >= c.until - 1e-6,
        Coroutine other => other.done,
        WaitForEndOfFrame _ => false,
        _ => true,
    };

    static void Resume(Func<Coroutine, bool> which)
    {
        foreach (var c in routines.ToList())
            if (!c.done && which(c)) Advance(c);
    }

    static void Each(string method)
    {
        foreach (var m in behaviours.ToList())
            if (!m.destroyed && m.onEnabled && m.started) Call(m, method);
    }

    /// <summary>Start, fixed steps, Update, coroutines, Invoke, LateUpdate, posts, end of frame.</summary>
    internal static void Frame()
    {
        SynchronizationContext.SetSynchronizationContext(context);
        Time.frames++;
        Time.unscaledDelta = Host.FrameTime;
        Time.delta = Host.FrameTime * Time.timeScale;
        Time.unscaledNow += Time.unscaledDelta;
        Time.now += Time.delta;
        List<MonoBehaviour> fresh;
        while ((fresh = behaviours.FindAll(m => !m.destroyed && m.onEnabled && !m.started)).Count > 0)
            foreach (var m in fresh.Where(m => !m.destroyed && m.onEnabled && !m.started))
            {
                m.started = true;
                if (Call(m, "Start") is IEnumerator e && m.gameObject.activeInHierarchy) StartCoroutine(m, e);
            }
        float frameDelta = Time.delta;
        // Fixed steps have no upper bound per frame here, so one long frame runs as many
        // FixedUpdate and Simulate rounds as its time allows, unlike Unity, which limits the time
        // one frame may add through Time.maximumDeltaTime.
        for (fixedTime += Time.delta; fixedTime >= Time.fixedDeltaTime - 1e-7 && Time.fixedDeltaTime > 0; fixedTime -= Time.fixedDeltaTime)
        {
            Time.delta = Time.fixedDeltaTime;
            Each("FixedUpdate");
            Physics2D.Simulate(Time.fixedDeltaTime);
        }
        Time.delta = frameDelta;
        Each("Update");
        Resume(c => c.frame != Time.frames && Ready(c));
        foreach (var i in invokes.FindAll(i => i.due <= Time.now + 1e-6))
            if (invokes.Remove(i) && !i.owner.destroyed) Call(i.owner, Method(i.owner.GetType(), i.method, 0));
        Each("LateUpdate");
        context.Run();
        Resume(c => c.wait is WaitForEndOfFrame);
        DestroyDue();
        Input.EndFrame();
    }

    /// <summary>Host.Reset: every object destroyed, every queue emptied, time back to 0.</summary>
    internal static void Reset()
    {
        for (int round = 0; round < 5 && gameObjects.Exists(g => !g.destroyed); round++)
            foreach (var g in gameObjects.ToList())
                if (!g.destroyed && g.transform.parent == null) DestroyNow(g);
        gameObjects.Clear();
        behaviours.Clear();
        scenes.Clear();
        pending.Clear();
        toDestroy.Clear();
        invokes.Clear();
        routines.Clear();
        Ddol = new SceneData { name = "DontDestroyOnLoad" };
        building = null;
        defer = 0;
        context.posts.Clear();
        Time.now = Time.unscaledNow = fixedTime = Time.delta = Time.unscaledDelta = Time.frames = 0;
        Time.timeScale = 1f;
        Time.fixedDeltaTime = 0.02f;
        overUI = false;
        Input.Reset();
        PlayerPrefs.DeleteAll();
        SynchronizationContext.SetSynchronizationContext(context);
    }
}

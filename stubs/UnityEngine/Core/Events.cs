// Stand-in for the Unity engine (UnityEngine.Events): UnityEvent and UnityAction.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events;

public delegate void UnityAction();
public delegate void UnityAction<T0>(T0 arg0);
public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

/// <summary>The listeners of an event, called in the order added.</summary>
[Serializable]
public abstract class UnityEventBase
{
    [NonSerialized] readonly List<Delegate> calls = new List<Delegate>();

    protected void Add(Delegate call) => calls.Add(call);
    protected Delegate[] Calls => calls.ToArray();

    /// <summary>A new event of the same type whose listeners on objects of the copied tree call the copies.</summary>
    internal UnityEventBase CloneFor(Dictionary<Object, Object> map)
    {
        var copy = (UnityEventBase)Activator.CreateInstance(GetType(), true);
        foreach (var d in calls)
            copy.calls.Add(d.Target is Object o && map.TryGetValue(o, out var n) ? Delegate.CreateDelegate(d.GetType(), n, d.Method) : d);
        return copy;
    }
}

[Serializable]
public class UnityEvent : UnityEventBase
{
    public void AddListener(UnityAction call) => Add(call);
    public void Invoke() { foreach (UnityAction call in Calls) call(); }
}

[Serializable]
public class UnityEvent<T0> : UnityEventBase
{
    public void AddListener(UnityAction<T0> call) => Add(call);
    public void Invoke(T0 arg0) { foreach (UnityAction<T0> call in Calls) call(arg0); }
}

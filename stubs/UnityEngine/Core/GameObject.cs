// Stand-in for the Unity engine (UnityEngine): GameObject.
using System;
using System.Collections.Generic;

namespace UnityEngine;

/// <summary>An object in a scene: a name, a tag, an active flag, a Transform and components.</summary>
public sealed class GameObject : Object
{
    [ThreadStatic] internal static GameObject constructing;
    [NonSerialized] internal readonly List<Component> components = new List<Component>();
    [NonSerialized] internal bool active = true, prefabRoot;
    [NonSerialized] internal SceneData home;

    public string tag { get; set; } = "Untagged";
    public int layer { get; set; }

    public GameObject(string name, params Type[] components)
    {
        this.name = name;
        Engine.Created(this);
        AddRaw(typeof(Transform));
        foreach (var t in components) AddComponent(t);
    }

    public Transform transform => components[0] as Transform;
    public bool activeSelf => active;
    public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
    public bool CompareTag(string tag) => this.tag == tag;

    public void SetActive(bool value)
    {
        if (active == value) return;
        bool was = activeInHierarchy;
        active = value;
        Engine.HierarchyChanged(this, was);
    }

    public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

    /// <summary>Adds the component, first adding what its [RequireComponent] names.</summary>
    public Component AddComponent(Type type)
    {
        foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
            foreach (var req in r.types)
                if (req != null && GetComponent(req) == null) AddComponent(req);
        if (type != typeof(RectTransform) || transform is RectTransform) return AddRaw(type);
        var old = transform;
        var rt = (RectTransform)AddRaw(type);
        components.Remove(rt);
        components[0] = rt;
        rt.localPosition = old.localPosition;
        rt.localRotation = old.localRotation;
        rt.localScale = old.localScale;
        if ((rt.parentT = old.parentT) != null) old.parentT.children[old.parentT.children.IndexOf(old)] = rt;
        rt.children.AddRange(old.children);
        rt.children.ForEach(c => c.parentT = rt);
        old.destroyed = true;
        return rt;
    }

    internal Component AddRaw(Type type)
    {
        var prev = constructing;
        constructing = this;
        try { components.Add((Component)Activator.CreateInstance(type, true)); }
        finally { constructing = prev; }
        var c = components[^1];
        c.go = this;
        if (c is MonoBehaviour m)
        {
            Engine.behaviours.Add(m);
            Engine.Sync(m);
        }
        return c;
    }

    public T GetComponent<T>()
    {
        foreach (var c in components) if (c is T t && !c.destroyed) return t;
        return default;
    }

    public Component GetComponent(Type type) => components.Find(c => type.IsInstanceOfType(c) && !c.destroyed);
    public T[] GetComponents<T>() => components.FindAll(c => c is T && !c.destroyed).ConvertAll(c => (T)(object)c).ToArray();

    public T GetComponentInChildren<T>(bool includeInactive = false)
    {
        var all = GetComponentsInChildren<T>(includeInactive);
        return all.Length > 0 ? all[0] : default;
    }

    /// <summary>Depth first, this object included; inactive ones only when asked.</summary>
    public T[] GetComponentsInChildren<T>(bool includeInactive = false)
    {
        var list = new List<T>();
        if (includeInactive || activeInHierarchy)
            foreach (var g in Engine.Subtree(this, includeInactive)) list.AddRange(g.GetComponents<T>());
        return list.ToArray();
    }

    public T GetComponentInParent<T>(bool includeInactive = false)
    {
        for (var t = transform; t != null; t = t.parent)
        {
            var c = includeInactive || t.gameObject.activeInHierarchy ? t.gameObject.GetComponent<T>() : default;
            if (c != null) return c;
        }
        return default;
    }

    /// <summary>Calls the method (private included) on every enabled MonoBehaviour of this object.</summary>
    public void SendMessage(string method, object value = null, SendMessageOptions options = 0)
    {
        bool received = false;
        foreach (var c in components.ToArray())
        {
            // Disabled scripts are passed over here, unlike Unity, whose SendMessage also calls
            // the method on MonoBehaviours whose enabled flag is off.
            var mi = c is MonoBehaviour m && m.enabled && !m.destroyed ? Engine.Method(m.GetType(), method, 1) ?? Engine.Method(m.GetType(), method, 0) : null;
            if (mi == null) continue;
            received = true;
            Engine.Call(c, mi, mi.GetParameters().Length == 1 ? new[] { value } : null);
        }
        if (!received && options == 0) Debug.LogError($"SendMessage: no script on {name} has a method {method}.");
    }

    /// <summary>The first active scene object of that name, or the end of a path like "A/B".</summary>
    public static GameObject Find(string name)
    {
        var parts = name.TrimStart('/').Split('/', 2);
        foreach (GameObject g in Engine.Find(typeof(GameObject), false, false))
        {
            var t = g.name != parts[0] ? null : parts.Length == 1 ? g.transform : g.transform.Find(parts[1]);
            if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
        }
        return null;
    }
}

// Stand-in for the Unity engine (UnityEngine): Object, Component, Behaviour, MonoBehaviour, ScriptableObject.
using System;
using System.Collections;

namespace UnityEngine;

/// <summary>Base of every engine object; a destroyed one equals null and converts to false.</summary>
public class Object
{
    static int lastId;
    [NonSerialized] readonly int id = ++lastId;
    [NonSerialized] internal bool destroyed;
    [NonSerialized] string objectName;

    public string name
    {
        get => this is Component c ? c.gameObject?.objectName : objectName;
        set { if (this is Component c) c.gameObject.objectName = value; else objectName = value; }
    }

    public int GetInstanceID() => id;
    internal static bool Alive(Object o) => !ReferenceEquals(o, null) && !o.destroyed;
    public static bool operator ==(Object a, Object b) => ReferenceEquals(a, b) || (!Alive(a) && !Alive(b));
    public static bool operator !=(Object a, Object b) => !(a == b);
    public static implicit operator bool(Object o) => Alive(o);
    public override bool Equals(object other) => other is Object o ? this == o : other == null && !Alive(this);
    public override int GetHashCode() => id;
    public override string ToString() => Alive(this) ? $"{name} ({GetType().FullName})" : "null";

    public static T Instantiate<T>(T original) where T : Object => (T)Engine.Clone(original, null, false);
    public static T Instantiate<T>(T original, Transform parent, bool worldSpace = false) where T : Object => (T)Engine.Clone(original, parent, worldSpace);

    /// <summary>At the end of the frame, or after t seconds of scaled time.</summary>
    public static void Destroy(Object obj, float t = 0f) => Engine.DestroyLater(obj, t);

    public static void DontDestroyOnLoad(Object target)
    {
        var go = target as GameObject ?? (target as Component)?.gameObject;
        if (go?.transform.parent != null) Debug.LogWarning($"DontDestroyOnLoad: {go.name} has a parent, so it is left in its scene.");
        else if (go != null) go.home = Engine.Ddol;
    }

    public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
    public static Object FindObjectOfType(Type type, bool includeInactive = false) => Engine.Find(type, includeInactive, true).Find(o => true);
    public static T[] FindObjectsOfType<T>(bool includeInactive = false) where T : Object => Engine.Find(typeof(T), includeInactive, false).ConvertAll(o => (T)o).ToArray();
}

/// <summary>A part of a GameObject.</summary>
public class Component : Object
{
    [NonSerialized] internal GameObject go = GameObject.constructing;

    public GameObject gameObject => go;
    public Transform transform => go?.transform;
    public string tag { get => go.tag; set => go.tag = value; }
    public bool CompareTag(string tag) => go.CompareTag(tag);
    public T GetComponent<T>() => go.GetComponent<T>();
    public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);
    public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
    public T GetComponentInParent<T>(bool includeInactive = false) => go.GetComponentInParent<T>(includeInactive);
    public void SendMessage(string method, object value = null, SendMessageOptions options = 0) => go.SendMessage(method, value, options);
}

/// <summary>A component that can be enabled; a MonoBehaviour gets OnEnable/OnDisable on toggling.</summary>
public class Behaviour : Component
{
    [NonSerialized] internal bool isEnabled = true;

    public bool enabled
    {
        get => isEnabled;
        set { if (isEnabled == value) return; isEnabled = value; if (this is MonoBehaviour m) Engine.Sync(m); }
    }

    public bool isActiveAndEnabled => isEnabled && go != null && go.activeInHierarchy;
}

/// <summary>Base of scripts: lifecycle methods found by reflection, coroutines and Invoke.</summary>
public class MonoBehaviour : Behaviour
{
    [NonSerialized] internal bool awoken, onEnabled, started;

    public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
    public void StopCoroutine(Coroutine routine) => Engine.StopCoroutines(this, c => c == routine);
    public void StopAllCoroutines() => Engine.StopCoroutines(this, c => true);

    /// <summary>Calls the named method (private included) after time seconds of scaled time.</summary>
    public void Invoke(string methodName, float time)
    {
        if (Engine.Method(GetType(), methodName, 0) == null) Debug.LogError($"Invoke: {GetType().Name} has no method {methodName} without parameters.");
        else Engine.invokes.Add((this, methodName, Time.now + time));
    }
}

/// <summary>A data asset.</summary>
public class ScriptableObject : Object
{
    public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
    /// <summary>
    /// Builds the instance through its constructor, private ones included, and sends it no Awake or
    /// OnEnable, unlike Unity, which calls both on a ScriptableObject when it creates it.
    /// </summary>
    public static ScriptableObject CreateInstance(Type type) => (ScriptableObject)Activator.CreateInstance(type, true);
}

public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

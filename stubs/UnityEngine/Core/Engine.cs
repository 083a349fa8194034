// Stand-in for the Unity engine (UnityEngine): the object world, lifecycle, Instantiate and Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Events;

namespace UnityEngine;

/// <summary>A loaded scene; root objects point at theirs.</summary>
internal sealed class SceneData
{
    internal string name;
}

/// <summary>Every live object and the rules that run them.</summary>
internal static partial class Engine
{
    const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
    internal static readonly List<GameObject> gameObjects = new List<GameObject>();
    internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
    internal static readonly List<SceneData> scenes = new List<SceneData>();
    internal static SceneData Ddol = new SceneData { name = "DontDestroyOnLoad" }, building;
    /// <summary>While above 0 (a builder or Instantiate runs), Awake and OnEnable wait in pending.</summary>
    internal static int defer;
    static readonly List<GameObject> pending = new List<GameObject>();
    static readonly List<(Object obj, double due)> toDestroy = new List<(Object, double)>();
    static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
    static readonly object Skip = new object();

    internal static void Created(GameObject go)
    {
        go.home = building ?? scenes.FirstOrDefault();
        gameObjects.Add(go);
    }

    internal static bool InPrefab(GameObject go) => go.transform.root.gameObject.prefabRoot;

    /// <summary>The named instance method of t or a base (private included) taking argc arguments.</summary>
    internal static MethodInfo Method(Type t, string name, int argc)
    {
        if (methods.TryGetValue((t, name, argc), out var mi)) return mi;
        for (var b = t; b != null && b != typeof(MonoBehaviour) && mi == null; b = b.BaseType)
            mi = b.GetMethods(Declared).FirstOrDefault(m => m.Name == name && m.GetParameters().Length == argc);
        return methods[(t, name, argc)] = mi;
    }

    /// <summary>Calls a script method; an exception is logged, as the engine does.</summary>
    internal static object Call(object target, MethodInfo mi, object[] args = null)
    {
        try { return mi?.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null); }
        catch (Exception e) { Debug.LogException(e); return null; }
    }

    static object Call(MonoBehaviour m, string name) => Call(m, Method(m.GetType(), name, 0));

    /// <summary>Brings a script's Awake/OnEnable/OnDisable in line with its object's state.</summary>
    internal static void Sync(MonoBehaviour m)
    {
        var go = m.gameObject;
        if (m.destroyed) return;
        if (!go.activeInHierarchy) StopCoroutines(m, c => true);
        bool live = go.activeInHierarchy && !InPrefab(go);
        if (live && !m.awoken)
        {
            if (defer > 0)
            {
                if (!pending.Contains(go)) pending.Add(go);
                return;
            }
            m.awoken = true;
            Call(m, "Awake");
            live = !m.destroyed && go.activeInHierarchy;
        }
        bool want = live && m.isEnabled;
        if (want == m.onEnabled) return;
        m.onEnabled = want;
        Call(m, want ? "OnEnable" : "OnDisable");
    }

    internal static void HierarchyChanged(GameObject go, bool wasActive)
    {
        if (go.activeInHierarchy != wasActive)
            foreach (var m in Subtree(go, true).SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList()) Sync(m);
    }

    /// <summary>After a builder or Instantiate: held-back Awake/OnEnable, object by object in creation order.</summary>
    internal static void EndDefer()
    {
        if (--defer > 0) return;
        var list = pending.OrderBy(g => g.GetInstanceID()).ToList();
        pending.Clear();
        foreach (var g in list)
            foreach (var m in g.components.OfType<MonoBehaviour>().ToList()) Sync(m);
    }

    /// <summary>The object and its descendants, depth first; inactive branches only when asked.</summary>
    internal static List<GameObject> Subtree(GameObject go, bool includeInactive)
    {
        var list = new List<GameObject>();
        void Walk(Transform t)
        {
            if (!includeInactive && !t.gameObject.active) return;
            list.Add(t.gameObject);
            t.children.ForEach(Walk);
        }
        Walk(go.transform);
        return list;
    }

    /// <summary>Scene objects (not prefabs) and their components of the type, in creation order.</summary>
    internal static List<Object> Find(Type type, bool includeInactive, bool first)
    {
        var list = new List<Object>();
        foreach (var g in gameObjects)
        {
            if (g.destroyed || (!includeInactive && !g.activeInHierarchy) || InPrefab(g)) continue;
            if (type.IsInstanceOfType(g)) list.Add(g);
            list.AddRange(g.components.Where(c => !c.destroyed && type.IsInstanceOfType(c)));
            if (first && list.Count > 0) break;
        }
        return list;
    }

    internal static void DestroyLater(Object obj, float t)
    {
        if (Object.Alive(obj)) toDestroy.Add((obj, Time.now + t));
    }

    static void DestroyDue()
    {
        var due = toDestroy.FindAll(d => d.due <= Time.now);
        toDestroy.RemoveAll(d => d.due <= Time.now);
        due.ForEach(d => DestroyNow(d.obj));
        gameObjects.RemoveAll(g => g.destroyed);
        behaviours.RemoveAll(m => m.destroyed);
    }

    /// <summary>OnDisable, then OnDestroy where Awake ran; then the object (and its children) is gone.</summary>
    internal static void DestroyNow(Object obj)
    {
        if (!Object.Alive(obj)) return;
        if (obj is Transform)
        {
            Debug.LogError("Destroy: a Transform goes only with its GameObject.");
            return;
        }
        var go = obj as GameObject;
        var comps = go != null ? Subtree(go, true).SelectMany(g => g.components).ToList() : new List<Component>();
        if (obj is Component one) comps.Add(one);
        var scripts = comps.OfType<MonoBehaviour>().ToList();
        foreach (var m in scripts)
            if (m.onEnabled) { m.onEnabled = false; Call(m, "OnDisable"); }
        foreach (var m in scripts)
            if (m.awoken && !m.destroyed) Call(m, "OnDestroy");
        if (go != null)
        {
            go.transform.parentT?.children.Remove(go.transform);
            Subtree(go, true).ForEach(g => g.destroyed = true);
        }
        (obj as Component)?.gameObject.components.Remove((Component)obj);
        comps.ForEach(c => c.destroyed = true);
        foreach (var m in scripts)
        {
            StopCoroutines(m, r => true);
            invokes.RemoveAll(i => ReferenceEquals(i.owner, m));
        }
        obj.destroyed = true;
    }

    /// <summary>Instantiate: a deep copy of the whole tree (or of the asset), then Awake/OnEnable.</summary>
    internal static Object Clone(Object original, Transform parent, bool worldSpace)
    {
        if (!Object.Alive(original)) throw new ArgumentException("Instantiate: the original is null or destroyed.");
        var map = new Dictionary<Object, Object>();
        var src = original as GameObject ?? (original as Component)?.gameObject;
        if (src == null)
        {
            var copy = map[original] = (Object)Activator.CreateInstance(original.GetType(), true);
            CopyFields(original, copy, map, 0);
            copy.name = original.name + "(Clone)";
            return copy;
        }
        defer++;
        try
        {
            var dst = CloneTree(src, map).transform;
            foreach (var pair in map.Where(p => p.Key is Component).ToList())
            {
                CopyFields(pair.Key, pair.Value, map, 0);
                if (pair.Key is Behaviour b) ((Behaviour)pair.Value).isEnabled = b.isEnabled;
            }
            dst.name = src.name + "(Clone)";
            if (worldSpace || parent == null)
            {
                dst.position = src.transform.position;
                dst.rotation = src.transform.rotation;
            }
            dst.SetParent(parent, worldSpace);
            return map[original];
        }
        finally { EndDefer(); }
    }

    static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
    {
        var dst = new GameObject(src.name) { tag = src.tag, layer = src.layer, active = src.active };
        if (src.transform is RectTransform) dst.AddComponent(typeof(RectTransform));
        map[src] = dst;
        map[src.transform] = dst.transform;
        foreach (var c in src.components.Skip(1)) map[c] = dst.AddRaw(c.GetType());
        foreach (var child in src.transform.children)
        {
            var t = CloneTree(child.gameObject, map).transform;
            t.parentT = dst.transform;
            dst.transform.children.Add(t);
        }
        return dst;
    }

    static bool CoreBase(Type t) => t == typeof(object) || t == typeof(Object) || t == typeof(Component)
        || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(ScriptableObject);

    internal static bool IsStub(Type t) => t.Assembly == typeof(Object).Assembly;

    /// <summary>Serialized fields: on stand-in types every field not [NonSerialized]; on project types
    /// the public or [SerializeField] ones that are not [NonSerialized] or readonly.</summary>
    internal static IEnumerable<FieldInfo> SerializedFields(Type type)
    {
        for (var t = type; t != null && !CoreBase(t); t = t.BaseType)
            foreach (var f in t.GetFields(Declared))
                if (!f.IsDefined(typeof(NonSerializedAttribute)) && (IsStub(t) || (!f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField))))))
                    yield return f;
    }

    /// <summary>A [Serializable] value type or class of the project or the stand-ins (not an event or delegate).</summary>
    internal static bool PlainSerializable(Type t) => t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract && !typeof(Delegate).IsAssignableFrom(t)
        && !typeof(UnityEventBase).IsAssignableFrom(t) && !(t.Namespace ?? "").StartsWith("System");

    /// <summary>A new value of the type, by its parameterless constructor when it has one.</summary>
    internal static object New(Type t) => t.IsValueType || t.GetConstructor(Declared & ~BindingFlags.DeclaredOnly, Type.EmptyTypes) == null
        ? RuntimeHelpers.GetUninitializedObject(t) : Activator.CreateInstance(t, true);

    static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
    {
        foreach (var f in SerializedFields(src.GetType()))
        {
            var v = CopyValue(f.GetValue(src), map, IsStub(f.DeclaringType), depth);
            if (v != Skip) f.SetValue(dst, v);
        }
    }

    /// <summary>Engine objects of the tree become their copies; lists, arrays, [Serializable] values are copied deeply;
    /// other values are shared on stand-in types and left out on project types.</summary>
    static object CopyValue(object v, Dictionary<Object, Object> map, bool stub, int depth)
    {
        if (v is Object o) return map.TryGetValue(o, out var copy) ? copy : o;
        if (v is UnityEventBase e) return e.CloneFor(map);
        var t = v?.GetType();
        if (v == null || v is string || t.IsPrimitive || t.IsEnum || (t.IsValueType && IsStub(t))) return v;
        if (depth > 10) return Skip;
        if (v is IList list && (t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))))
        {
            var items = list.Cast<object>().Select(x => CopyValue(x, map, stub, depth + 1)).ToList();
            if (items.Contains(Skip)) return stub ? v : Skip;
            var n = t.IsArray ? Array.CreateInstance(t.GetElementType(), items.Count) : (IList)Activator.CreateInstance(t);
            for (int i = 0; i < items.Count; i++)
                if (t.IsArray) n[i] = items[i]; else n.Add(items[i]);
            return n;
        }
        if (!PlainSerializable(t)) return stub ? v : Skip;
        var value = New(t);
        CopyFields(v, value, map, depth + 1);
        return value;
    }
}

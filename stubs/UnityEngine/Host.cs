// Stand-in for the Unity player around the scripts (UnityEngine): the host-facing calls Unity has no name for:
// step the loop, scene builders, prefabs, pointer, keys, clicks, pause, saved prefs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine.EventSystems;

namespace UnityEngine;

/// <summary>What the player and the scene files do around the scripts.</summary>
public static class Host
{
    /// <summary>Unscaled seconds that every Step advances.</summary>
    public const float FrameTime = 0.02f;

    internal static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();

    /// <summary>Destroys every object, unloads the scenes, empties the prefs and every queue, time back to 0;
    /// the registered scene builders stay.</summary>
    public static void Reset()
    {
        Engine.Reset();
        Random.Reset();
    }

    /// <summary>SceneManager.LoadScene(name) runs build, which makes the scene's objects.</summary>
    public static void RegisterScene(string name, Action build) => builders[name] = build;

    /// <summary>The root of an asset: it and everything under it get no lifecycle, are not found and survive
    /// scene unloads; Object.Instantiate of it gives a live scene object.</summary>
    public static GameObject NewPrefab(string name) => new GameObject(name) { prefabRoot = true, home = null };

    public static void Step(int frames = 1)
    {
        for (int i = 0; i < frames; i++) Engine.Frame();
    }

    /// <summary>Steps until that much unscaled time has passed.</summary>
    public static void Wait(float seconds) => Step((int)Math.Ceiling(seconds / FrameTime - 1e-3));

    /// <summary>Input.mousePosition and GetMouseButton(0); GetMouseButtonDown/Up hold for the next frame.</summary>
    public static void SetPointer(Vector2 screenPos, bool down) => Input.SetPointer(screenPos, down);

    /// <summary>Input.GetKeyDown(key) is true during the next frame.</summary>
    public static void PressKey(KeyCode key) => Input.PressKey(key);

    /// <summary>Pointer down, up and click on go (or its nearest parent handling each), as the event system sends
    /// them, unless a CanvasGroup over go blocks no raycasts; the pointer is over a UI object meanwhile. Returns
    /// whether any handler ran.</summary>
    public static bool Click(GameObject go)
    {
        if (go == null || !go.activeInHierarchy || !CanvasGroup.Allow(go.transform, g => g.blocksRaycasts)) return false;
        var data = new PointerEventData(EventSystem.current) { position = Input.mousePosition };
        Engine.overUI = true;
        try
        {
            var down = Handler<IPointerDownHandler>(go);
            var press = down ?? Handler<IPointerClickHandler>(go);
            int n = Send<IPointerDownHandler>(down, h => h.OnPointerDown(data)) + Send<IPointerUpHandler>(press, h => h.OnPointerUp(data));
            return n + (press == Handler<IPointerClickHandler>(go) ? Send<IPointerClickHandler>(press, h => h.OnPointerClick(data)) : 0) > 0;
        }
        finally { Engine.overUI = false; }
    }

    static bool Handles<T>(Component c) => c is T && (!(c is Behaviour b) || b.isActiveAndEnabled);

    static GameObject Handler<T>(GameObject go)
    {
        for (var t = go.transform; t != null; t = t.parent)
            if (t.gameObject.components.Exists(Handles<T>)) return t.gameObject;
        return null;
    }

    static int Send<T>(GameObject go, Action<T> call)
    {
        var handlers = go?.components.FindAll(Handles<T>) ?? new List<Component>();
        handlers.ForEach(c => call((T)(object)c));
        return handlers.Count;
    }

    /// <summary>OnApplicationPause(paused) to every active and enabled script.</summary>
    public static void Pause(bool paused)
    {
        foreach (var m in Engine.behaviours.FindAll(m => !m.destroyed && m.onEnabled))
            Engine.Call(m, Engine.Method(m.GetType(), "OnApplicationPause", 1), new object[] { paused });
    }

    record Prefs(Dictionary<string, int> Ints, Dictionary<string, float> Floats, Dictionary<string, string> Strings);

    /// <summary>Replaces PlayerPrefs with those saved in the file, if there is one.</summary>
    public static void LoadPrefs(string path)
    {
        if (!File.Exists(path)) return;
        var p = JsonSerializer.Deserialize<Prefs>(File.ReadAllText(path));
        (PlayerPrefs.ints, PlayerPrefs.floats, PlayerPrefs.strings) = (p.Ints ?? new(), p.Floats ?? new(), p.Strings ?? new());
    }

    public static void SavePrefs(string path)
    {
        var p = new Prefs(PlayerPrefs.ints, PlayerPrefs.floats, PlayerPrefs.strings);
        File.WriteAllText(path, JsonSerializer.Serialize(p, new JsonSerializerOptions { WriteIndented = true }));
    }
}

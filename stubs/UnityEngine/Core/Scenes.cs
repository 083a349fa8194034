// Stand-in for the Unity engine (UnityEngine.SceneManagement): a scene is made by the builder the host registered.
using System;
using System.Linq;

namespace UnityEngine.SceneManagement;

public enum LoadSceneMode { Single, Additive }

public struct Scene
{
    readonly SceneData data;
    internal Scene(SceneData data) { this.data = data; }
    public string name => data?.name;
}

/// <summary>Loads a scene by running its builder at once; unloading destroys its objects.</summary>
public static class SceneManager
{
    public static int sceneCount => Engine.scenes.Count;
    public static Scene GetSceneAt(int index) => new Scene(index >= 0 && index < sceneCount ? Engine.scenes[index] : throw new ArgumentException($"GetSceneAt: no loaded scene {index}"));

    public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
    {
        if (!Host.builders.TryGetValue(sceneName, out var build))
        {
            Debug.LogError($"LoadScene: no scene named '{sceneName}' is registered.");
            return;
        }
        if (mode == LoadSceneMode.Single) Engine.scenes.ToList().ForEach(Unload);
        var outer = Engine.building;
        Engine.scenes.Add(Engine.building = new SceneData { name = sceneName });
        Engine.defer++;
        // The builder runs at once, inside this call, so the scene's objects exist when LoadScene
        // returns, unlike Unity, where a scene loaded this way finishes in the next frame.
        try { build(); }
        finally
        {
            Engine.building = outer;
            Engine.EndDefer();
        }
    }

    public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
    {
        LoadScene(sceneName, mode);
        // The scene is already loaded here, unlike Unity, which loads it over later frames.
        return new AsyncOperation();
    }

    /// <summary>Unloads the oldest loaded scene of that name.</summary>
    public static AsyncOperation UnloadSceneAsync(string sceneName)
    {
        Unload(Engine.scenes.FirstOrDefault(s => s.name == sceneName) ?? throw new ArgumentException($"UnloadSceneAsync: {sceneName} is not loaded"));
        return new AsyncOperation();
    }

    static void Unload(SceneData scene)
    {
        Engine.scenes.Remove(scene);
        foreach (var g in Engine.gameObjects.ToList())
            if (!g.destroyed && g.transform.parent == null && g.home == scene) Engine.DestroyNow(g);
    }
}

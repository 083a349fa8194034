// The host's asset loading: each ScriptableObject asset is a JSON file in assets/ beside the program,
// read once with JsonUtility as the editor's saved asset would be, its art filled with blanks.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public static class GameAssets
{
    static readonly Dictionary<string, ScriptableObject> cache = new Dictionary<string, ScriptableObject>();

    /// <summary>References between assets, which JSON does not hold: set after loading by asset name.</summary>
    static readonly Dictionary<string, Action<ScriptableObject>> links = new Dictionary<string, Action<ScriptableObject>>
    {
        ["RewardSticker"] = a => ((UnlockableRewardDetails)a).UnlockableDetails = Get<BallDetails>("BallSticker"),
    };

    /// <summary>The folder of the asset files: assets/ beside the executable.</summary>
    public static string Folder => Path.Combine(AppContext.BaseDirectory, "assets");

    /// <summary>The asset of that name (assets/NAME.json), loaded once; loaded again after Host.Reset destroyed it.</summary>
    public static T Get<T>(string name) where T : ScriptableObject
    {
        if (cache.TryGetValue(name, out var asset) && asset != null)
        {
            return (T)asset;
        }
        asset = ScriptableObject.CreateInstance<T>();
        asset.name = name;
        JsonUtility.FromJsonOverwrite(File.ReadAllText(Path.Combine(Folder, name + ".json")), asset);
        // Each ball and pattern has its own look: a shop icon (and wall material) named after the asset.
        if (asset is BallDetails ball)
        {
            ball.MarketIcon = Art.Named(name);
        }
        if (asset is PatternDetails pattern)
        {
            pattern.MarketIcon = Art.Named(name);
            pattern.WallMaterial = new Material(Art.Material) { name = name };
        }
        Art.Fill(asset);
        cache[name] = asset;
        if (links.TryGetValue(name, out var link))
        {
            link(asset);
        }
        return (T)asset;
    }

    /// <summary>Several assets of one type by name.</summary>
    public static List<T> All<T>(params string[] names) where T : ScriptableObject
    {
        return new List<T>(Array.ConvertAll(names, n => Get<T>(n)));
    }
}

// Test helper: starts the game as a fresh app through the host's scenes and drives it as a player would.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Play
{
    /// <summary>What the game wrote to its log since the last Start.</summary>
    public static StringWriter Log = new StringWriter();

    /// <summary>
    /// A fresh app: the game's static state back to its first values (as a new process has it), the given
    /// PlayerPrefs saved beforehand, then the host's bootstrap scene.
    /// </summary>
    public static void Start(params (string key, object value)[] prefs)
    {
        Host.Reset();
        foreach (var (key, value) in prefs)
        {
            if (value is int i) PlayerPrefs.SetInt(key, i);
            else if (value is float f) PlayerPrefs.SetFloat(key, f);
            else PlayerPrefs.SetString(key, value.ToString());
        }
        Restart();
    }

    static Dictionary<FieldInfo, object> firstValues;

    /// <summary>The engine's own state, which Host.Reset restarts, as opposed to the outside SDKs' stand-ins.</summary>
    static bool IsEngine(string ns) => ns.StartsWith("DG") || ns.StartsWith("TMPro")
        || (ns.StartsWith("UnityEngine") && !ns.StartsWith("UnityEngine.Purchasing"));

    /// <summary>Static fields of the game and the SDKs back to the values they had before the first run.</summary>
    static void RestartStatics()
    {
        if (firstValues == null)
        {
            firstValues = new Dictionary<FieldInfo, object>();
            var sdks = typeof(MoPubManager).Assembly.GetTypes().Where(t => !IsEngine(t.Namespace ?? ""));
            foreach (var type in typeof(GameManager).Assembly.GetTypes().Concat(sdks).Where(t => !t.ContainsGenericParameters))
            {
                RuntimeHelpers.RunClassConstructor(type.TypeHandle);
                foreach (var field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (!field.IsLiteral && !field.IsInitOnly)
                    {
                        firstValues[field] = field.GetValue(null);
                    }
                }
            }
        }
        foreach (var (field, value) in firstValues)
        {
            field.SetValue(null, value);
        }
    }

    /// <summary>Clicks the named object now on screen (the topmost of that name) and lets a frame pass.</summary>
    public static void Click(string name)
    {
        var target = Program.Find(name);
        Assert.True(target != null, $"{name} is not on screen:\n{Program.Show()}");
        Assert.False(Program.Covered(target), $"{name} is covered");
        Assert.True(Host.Click(target), $"{name} did not respond");
        Host.Step();
    }

    /// <summary>Whether the named object is on screen.</summary>
    public static bool Shows(string name) => Program.Find(name) != null;

    /// <summary>Runs typed commands as the host's loop does.</summary>
    public static void Run(params string[] commands)
    {
        foreach (var command in commands)
        {
            Program.Run(command);
        }
    }

    /// <summary>The game wrote no exception to its log.</summary>
    public static void NoErrors() => Assert.False(Log.ToString().Contains("Exception:"), Log.ToString());

    /// <summary>Closes the app and opens it again (game statics fresh) on the PlayerPrefs it had saved.</summary>
    public static void Restart()
    {
        var file = Path.GetTempFileName();
        Host.SavePrefs(file);
        RestartStatics();
        Log = new StringWriter();
        Console.SetOut(Log);
        Scenes.Start(file);
        File.Delete(file);
    }
}

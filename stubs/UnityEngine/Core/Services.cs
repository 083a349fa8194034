// Stand-in for the Unity engine (UnityEngine): PlayerPrefs in memory, Debug to standard output, Application.
using System;
using System.Collections.Generic;

namespace UnityEngine;

/// <summary>Saved values in memory; Host.LoadPrefs/SavePrefs move them to and from a file.</summary>
public static class PlayerPrefs
{
    internal static Dictionary<string, int> ints = new Dictionary<string, int>();
    internal static Dictionary<string, float> floats = new Dictionary<string, float>();
    internal static Dictionary<string, string> strings = new Dictionary<string, string>();

    public static int GetInt(string key, int defaultValue = 0) => ints.GetValueOrDefault(key, defaultValue);
    public static string GetString(string key, string defaultValue = "") => strings.GetValueOrDefault(key, defaultValue);
    public static void SetInt(string key, int value) { DeleteKey(key); ints[key] = value; }
    public static void SetFloat(string key, float value) { DeleteKey(key); floats[key] = value; }
    public static void SetString(string key, string value) { DeleteKey(key); strings[key] = value; }
    public static void DeleteKey(string key) { ints.Remove(key); floats.Remove(key); strings.Remove(key); }
    public static void DeleteAll() { ints.Clear(); floats.Clear(); strings.Clear(); }
}

/// <summary>Log lines to standard output.</summary>
public static class Debug
{
    public static void Log(object message) => Console.WriteLine(message ?? "Null");
    public static void LogWarning(object message) => Log("Warning: " + (message ?? "Null"));
    public static void LogError(object message) => Log("Error: " + (message ?? "Null"));
    public static void LogErrorFormat(string format, params object[] args) => LogError(string.Format(format, args));
    public static void LogException(Exception exception) => Log("Exception: " + exception);
}

public enum RuntimePlatform { IPhonePlayer, LinuxPlayer }

/// <summary>The app's identity (settable here); OpenURL logs what was asked.</summary>
public static class Application
{
    /// <summary>
    /// These can be set here, while in Unity version, productName, identifier and platform are
    /// read-only values taken from the build.
    /// </summary>
    public static string version { get; set; } = "1.0";
    public static string productName { get; set; } = "Game";
    public static string identifier { get; set; } = "com.example.game";
    public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;
    public static int targetFrameRate { get; set; } = -1;

    public static void OpenURL(string url)
    {
        // Only writes the address to the log, unlike Unity, which hands it to the system's default
        // handler, such as a browser.
        Debug.Log("OpenURL: " + url);
    }
}

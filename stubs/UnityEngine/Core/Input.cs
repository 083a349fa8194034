// Stand-in for the Unity engine (UnityEngine): Input, set by the host through Host.SetPointer and Host.PressKey.
using System.Collections.Generic;

namespace UnityEngine;

/// <summary>The pointer (mouse button 0, one touch) and keys; the Down and Up states last one frame.</summary>
public static class Input
{
    static Vector3 pointer;
    static bool held, pressed, released;
    static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();

    public static bool multiTouchEnabled { get; set; } = true;
    public static bool simulateMouseWithTouches { get; set; } = true;
    public static Vector3 mousePosition => pointer;
    public static bool GetMouseButton(int button) => button == 0 && held;
    public static bool GetMouseButtonDown(int button) => button == 0 && pressed;
    public static bool GetMouseButtonUp(int button) => button == 0 && released;
    public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);

    internal static void SetPointer(Vector2 position, bool down)
    {
        pointer = new Vector3(position.x, position.y, 0f);
        pressed |= down && !held;
        released |= !down && held;
        held = down;
    }

    internal static void PressKey(KeyCode key) => keysDown.Add(key);

    internal static void EndFrame()
    {
        pressed = released = false;
        keysDown.Clear();
    }

    internal static void Reset()
    {
        EndFrame();
        held = false;
        pointer = Vector3.zero;
    }
}

/// <summary>The keys the game reads.</summary>
public enum KeyCode { F, G, U }

// Stand-in for the Unity engine (UnityEngine): script attributes. SerializeField and RequireComponent change what
// happens; the others only mark fields and classes for the editor.
using System;

namespace UnityEngine;

/// <summary>Makes a private field serialized (copied by Instantiate, read and written by JsonUtility).</summary>
[AttributeUsage(AttributeTargets.Field)]
public sealed class SerializeField : Attribute { }

/// <summary>AddComponent adds the named components first when the object lacks them.</summary>
[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
public sealed class RequireComponent : Attribute
{
    internal readonly Type[] types;
    public RequireComponent(Type type0, Type type1 = null, Type type2 = null) { types = new[] { type0, type1, type2 }; }
}

[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
public abstract class PropertyAttribute : Attribute { }

public sealed class HeaderAttribute : PropertyAttribute { public HeaderAttribute(string header) { } }
public sealed class TooltipAttribute : PropertyAttribute { public TooltipAttribute(string tooltip) { } }
public sealed class RangeAttribute : PropertyAttribute { public RangeAttribute(float min, float max) { } }
public sealed class SpaceAttribute : PropertyAttribute { public SpaceAttribute(float height = 8f) { } }

[AttributeUsage(AttributeTargets.Field)]
public sealed class HideInInspector : Attribute { }

[AttributeUsage(AttributeTargets.Class)]
public sealed class CreateAssetMenuAttribute : Attribute
{
    public string menuName { get; set; }
    public string fileName { get; set; }
}

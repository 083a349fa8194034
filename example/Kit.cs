// The host's part of a scene file: makes objects and sets their serialized fields, as the editor's
// saved scene would, and wires buttons to their handler methods as persistent listeners.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static class Kit
{
    /// <summary>A new object under parent (null: scene root), with components added in order.</summary>
    public static GameObject Go(string name, Transform parent = null, params Type[] components)
    {
        var go = new GameObject(name);
        if (parent != null)
        {
            go.transform.SetParent(parent, false);
        }
        foreach (var type in components)
        {
            go.AddComponent(type);
        }
        return go;
    }

    /// <summary>Adds T and sets its fields from name/value pairs: Add&lt;T&gt;(go, "field", value, ...).</summary>
    public static T Add<T>(GameObject go, params object[] fields) where T : Component
    {
        var component = go.GetComponent<T>() ?? go.AddComponent<T>();
        for (var i = 0; i + 1 < fields.Length; i += 2)
        {
            Set(component, (string)fields[i], fields[i + 1]);
        }
        return component;
    }

    /// <summary>Sets a field (private ones and base types' too) or a settable property, by name.</summary>
    public static T Set<T>(T target, string name, object value)
    {
        for (var type = target.GetType(); type != null; type = type.BaseType)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            var field = type.GetField(name, flags);
            if (field != null)
            {
                field.SetValue(target, Convert(value, field.FieldType));
                return target;
            }
            var property = type.GetProperty(name, flags);
            if (property != null && property.CanWrite)
            {
                property.SetValue(target, Convert(value, property.PropertyType));
                return target;
            }
        }
        throw new MissingMemberException(target.GetType().Name, name);
    }

    /// <summary>Reads a field or property by name (private ones too).</summary>
    public static object Get(object target, string name)
    {
        for (var type = target.GetType(); type != null; type = type.BaseType)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            var field = type.GetField(name, flags);
            if (field != null)
            {
                return field.GetValue(target);
            }
            var property = type.GetProperty(name, flags);
            if (property != null)
            {
                return property.GetValue(target);
            }
        }
        throw new MissingMemberException(target.GetType().Name, name);
    }

    /// <summary>Wires button.onClick to target's method by name, as a persistent listener.</summary>
    public static Button Wire(Button button, object target, string method)
    {
        var info = FindMethod(target.GetType(), method);
        button.onClick.AddListener((UnityAction)Delegate.CreateDelegate(typeof(UnityAction), target, info));
        return button;
    }

    static MethodInfo FindMethod(Type type, string name)
    {
        for (; type != null; type = type.BaseType)
        {
            var info = type.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            if (info != null)
            {
                return info;
            }
        }
        throw new MissingMethodException(name);
    }

    /// <summary>Lists (List&lt;T&gt;) and arrays from values, converted to the field's type.</summary>
    static object Convert(object value, Type type)
    {
        if (value == null || type.IsInstanceOfType(value))
        {
            return value;
        }
        if (value is System.Collections.IEnumerable items && !(value is string))
        {
            var element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
            var list = (System.Collections.IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(element));
            foreach (var item in items)
            {
                list.Add(Convert(item, element));
            }
            if (!type.IsArray)
            {
                return list;
            }
            var array = Array.CreateInstance(element, list.Count);
            list.CopyTo(array, 0);
            return array;
        }
        if (type.IsEnum)
        {
            return Enum.ToObject(type, value);
        }
        return System.Convert.ChangeType(value, type);
    }
}

// The host's art: one blank placeholder of each art type (sprites, materials, meshes, textures, clips, fonts,
// mixer groups), put into every empty art field as the editor's saved references would be.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;

public static class Art
{
    static readonly Dictionary<Type, UnityEngine.Object> blanks = new Dictionary<Type, UnityEngine.Object>();

    public static Sprite Sprite => Blank<Sprite>();
    public static Material Material => Blank<Material>();
    public static Mesh Mesh => Blank<Mesh>();
    public static Texture2D Texture2D => Blank<Texture2D>();
    public static AudioClip AudioClip => Blank<AudioClip>();
    public static TMP_FontAsset Font => Blank<TMP_FontAsset>();
    public static AudioMixerGroup AudioMixerGroup => Blank<AudioMixerGroup>();

    static readonly Dictionary<string, Sprite> named = new Dictionary<string, Sprite>();

    /// <summary>A blank sprite of its own, by name (icons that scripts swap, e.g. sound on and off).</summary>
    public static Sprite Named(string name)
    {
        if (!named.TryGetValue(name, out var sprite) || sprite == null)
        {
            sprite = named[name] = (Sprite)Activator.CreateInstance(typeof(Sprite), true);
            sprite.name = name;
        }
        return sprite;
    }

    /// <summary>The shared blank one of an art type (made again after Host.Reset destroyed it).</summary>
    public static T Blank<T>() where T : UnityEngine.Object
    {
        return (T)Blank(typeof(T));
    }

    static bool IsArt(Type type)
    {
        return type == typeof(Sprite) || type == typeof(Material) || type == typeof(Mesh) || type == typeof(Texture2D)
            || type == typeof(AudioClip) || type == typeof(TMP_FontAsset) || type == typeof(AudioMixerGroup);
    }

    static UnityEngine.Object Blank(Type type)
    {
        if (blanks.TryGetValue(type, out var blank) && blank != null)
        {
            return blank;
        }
        if (type == typeof(AudioClip))
        {
            blank = AudioClip.Create("Blank", 44100, 1, 44100, false); // one second
        }
        else if (typeof(ScriptableObject).IsAssignableFrom(type))
        {
            blank = ScriptableObject.CreateInstance(type);
        }
        else
        {
            blank = (UnityEngine.Object)Activator.CreateInstance(type, true);
        }
        blank.name = "Blank" + type.Name;
        return blanks[type] = blank;
    }

    /// <summary>
    /// Sets every empty serialized art field of target (a component, asset or [Serializable] object; a
    /// GameObject means every component of its tree) to the blank one, also inside [Serializable] fields,
    /// lists and arrays.
    /// </summary>
    public static void Fill(object target)
    {
        if (target is GameObject go)
        {
            foreach (var component in go.GetComponentsInChildren<MonoBehaviour>(true))
            {
                Fill(component, 0);
            }
            return;
        }
        Fill(target, 0);
    }

    static void Fill(object target, int depth)
    {
        if (target == null || depth > 4)
        {
            return;
        }
        for (var type = target.GetType(); type != null && type != typeof(MonoBehaviour) && type != typeof(ScriptableObject) && type != typeof(object); type = type.BaseType)
        {
            foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (field.IsNotSerialized || !(field.IsPublic || field.IsDefined(typeof(SerializeField), true)))
                {
                    continue;
                }
                var value = field.GetValue(target);
                if (IsArt(field.FieldType))
                {
                    if (value == null || (UnityEngine.Object)value == null)
                    {
                        field.SetValue(target, Blank(field.FieldType));
                    }
                }
                else if (value is IList list && !(value is string))
                {
                    for (var i = 0; i < list.Count; i++)
                    {
                        FillItem(list, i, depth);
                    }
                }
                else if (value != null && !(value is UnityEngine.Object) && field.FieldType.IsClass && field.FieldType.IsDefined(typeof(SerializableAttribute), false))
                {
                    Fill(value, depth + 1);
                }
            }
        }
    }

    static void FillItem(IList list, int i, int depth)
    {
        var item = list[i];
        var type = list.GetType();
        var element = type.IsArray ? type.GetElementType() : type.IsGenericType ? type.GetGenericArguments()[0] : typeof(object);
        if (IsArt(element))
        {
            if (item == null || (UnityEngine.Object)item == null)
            {
                list[i] = Blank(element);
            }
        }
        else if (item != null && !(item is UnityEngine.Object) && item.GetType().IsClass && item.GetType().IsDefined(typeof(SerializableAttribute), false))
        {
            Fill(item, depth + 1);
        }
    }
}

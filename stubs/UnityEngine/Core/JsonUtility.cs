// Stand-in for the Unity engine (UnityEngine): JsonUtility over the serialized fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine;

/// <summary>JSON of public and [SerializeField] fields: numbers, strings, bools, enums as numbers, lists,
/// arrays, nested [Serializable] values and engine structs as objects; engine object references are skipped.</summary>
public static class JsonUtility
{
    public static string ToJson(object obj, bool prettyPrint = false)
    {
        if (obj == null) return "";
        var ms = new MemoryStream();
        var options = new JsonWriterOptions { Indented = prettyPrint, IndentSize = 4, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
        using (var w = new Utf8JsonWriter(ms, options)) Write(w, obj, obj.GetType());
        return Encoding.UTF8.GetString(ms.ToArray());
    }

    public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));

    /// <summary>
    /// A type that derives from MonoBehaviour or ScriptableObject is built here like any other
    /// class, unlike Unity, where FromJson refuses such a type with an ArgumentException and
    /// FromJsonOverwrite must be used on an existing instance.
    /// </summary>
    public static object FromJson(string json, Type type)
    {
        if (string.IsNullOrEmpty(json)) return type.IsValueType ? Activator.CreateInstance(type) : null;
        using var doc = Parse(json);
        return Read(doc.RootElement, type, null);
    }

    public static void FromJsonOverwrite(string json, object objectToOverwrite)
    {
        if (string.IsNullOrEmpty(json)) return;
        using var doc = Parse(json);
        Read(doc.RootElement, objectToOverwrite.GetType(), objectToOverwrite);
    }

    static JsonDocument Parse(string json) => JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip });

    static bool Listed(Type t) => t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>));
    static Type ItemType(Type t) => t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];

    static bool Supported(Type t) => t.IsPrimitive || t.IsEnum || t == typeof(string)
        || (Listed(t) && Supported(ItemType(t))) || (t.IsValueType && Engine.IsStub(t)) || Engine.PlainSerializable(t);

    static IEnumerable<System.Reflection.FieldInfo> Fields(Type t) => Engine.SerializedFields(t).Where(f => Supported(f.FieldType));

    static void Write(Utf8JsonWriter w, object v, Type t)
    {
        if (t.IsEnum) JsonSerializer.Serialize(w, Convert.ToInt64(v));
        else if (t.IsPrimitive || t == typeof(string)) JsonSerializer.Serialize(w, v ?? "");
        else if (Listed(t))
        {
            w.WriteStartArray();
            foreach (var item in (IEnumerable)v ?? Array.Empty<object>()) Write(w, item, ItemType(t));
            w.WriteEndArray();
        }
        else
        {
            v ??= Engine.New(t);
            w.WriteStartObject();
            foreach (var f in Fields(t))
            {
                w.WritePropertyName(f.Name);
                Write(w, f.GetValue(v), f.FieldType);
            }
            w.WriteEndObject();
        }
    }

    static object Read(JsonElement e, Type t, object existing)
    {
        if (e.ValueKind == JsonValueKind.Array && Listed(t))
        {
            var items = e.EnumerateArray().Select(x => Read(x, ItemType(t), null)).ToList();
            var list = t.IsArray ? Array.CreateInstance(ItemType(t), items.Count) : (IList)Activator.CreateInstance(t);
            for (int i = 0; i < items.Count; i++)
                if (t.IsArray) list[i] = items[i]; else list.Add(items[i]);
            return list;
        }
        if (e.ValueKind == JsonValueKind.Object && !Listed(t) && !t.IsPrimitive && t != typeof(string))
        {
            var target = existing ?? Engine.New(t);
            var fields = Fields(target.GetType()).GroupBy(f => f.Name).ToDictionary(g => g.Key, g => g.First());
            foreach (var p in e.EnumerateObject())
                if (fields.TryGetValue(p.Name, out var f)) f.SetValue(target, Read(p.Value, f.FieldType, f.GetValue(target)));
            return target;
        }
        if (t.IsEnum && e.ValueKind == JsonValueKind.Number) return Enum.ToObject(t, e.GetInt64());
        return (t.IsPrimitive || t == typeof(string)) && e.ValueKind > JsonValueKind.Array && e.ValueKind < JsonValueKind.Null ? e.Deserialize(t) : existing;
    }
}

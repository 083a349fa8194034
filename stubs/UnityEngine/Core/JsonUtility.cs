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
    public static string ToJson(object obj) => ToJson(obj, false);

    public static string ToJson(object obj, bool prettyPrint)
    {
        if (obj == null) return "";
        var ms = new MemoryStream();
        var options = new JsonWriterOptions { Indented = prettyPrint, IndentSize = 4, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
        using (var w = new Utf8JsonWriter(ms, options)) Write(w, obj, obj.GetType());
        return Encoding.UTF8.GetString(ms.ToArray());
    }

    public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));

    public static object FromJson(string json, Type type)
    {
        if (typeof(Object).IsAssignableFrom(type)) throw new ArgumentException($"Cannot deserialize JSON to new instances of type '{type.Name}.'");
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
        if (t == typeof(string)) w.WriteStringValue((string)v ?? "");
        else if (t == typeof(bool)) w.WriteBooleanValue((bool)v);
        else if (t == typeof(float)) w.WriteNumberValue((float)v);
        else if (t == typeof(double)) w.WriteNumberValue((double)v);
        else if (t == typeof(ulong)) w.WriteNumberValue((ulong)v);
        else if (t.IsPrimitive || t.IsEnum) w.WriteNumberValue(Convert.ToInt64(v));
        else if (Listed(t))
        {
            w.WriteStartArray();
            if (v != null) foreach (var item in (IEnumerable)v) Write(w, item, ItemType(t));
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
        switch (e.ValueKind)
        {
            case JsonValueKind.String:
                return t == typeof(string) ? e.GetString() : existing;
            case JsonValueKind.True:
            case JsonValueKind.False:
                return t == typeof(bool) ? e.GetBoolean() : existing;
            case JsonValueKind.Number:
                if (t.IsEnum) return Enum.ToObject(t, e.TryGetInt64(out var n) ? n : (long)e.GetDouble());
                if (!t.IsPrimitive) return existing;
                if (t == typeof(float)) return e.GetSingle();
                if (t == typeof(double)) return e.GetDouble();
                return Convert.ChangeType(e.TryGetInt64(out var l) ? l : (object)e.GetDouble(), t, System.Globalization.CultureInfo.InvariantCulture);
            case JsonValueKind.Array:
                if (!Listed(t)) return existing;
                var items = e.EnumerateArray().Select(x => Read(x, ItemType(t), null)).ToList();
                if (t.IsArray)
                {
                    var a = Array.CreateInstance(ItemType(t), items.Count);
                    for (int i = 0; i < items.Count; i++) a.SetValue(items[i], i);
                    return a;
                }
                var list = (IList)Activator.CreateInstance(t);
                foreach (var item in items) list.Add(item);
                return list;
            case JsonValueKind.Object:
                if (t.IsPrimitive || t == typeof(string) || Listed(t)) return existing;
                var target = existing ?? Engine.New(t);
                var fields = Fields(target.GetType()).GroupBy(f => f.Name).ToDictionary(g => g.Key, g => g.First());
                foreach (var p in e.EnumerateObject())
                    if (fields.TryGetValue(p.Name, out var f)) f.SetValue(target, Read(p.Value, f.FieldType, f.GetValue(target)));
                return target;
            default:
                return existing;
        }
    }
}

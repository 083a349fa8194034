// Stand-in for the Unity engine (UnityEngine): Transform and RectTransform.
using System;
using System.Collections.Generic;

namespace UnityEngine;

/// <summary>Position, rotation and scale local to the parent; world values go through the parent chain.</summary>
public class Transform : Component
{
    [NonSerialized] internal Transform parentT;
    [NonSerialized] internal readonly List<Transform> children = new List<Transform>();
    Vector3 _localPosition;
    Quaternion _localRotation = Quaternion.identity;
    Vector3 _localScale = Vector3.one;

    public Vector3 localPosition { get => _localPosition; set => _localPosition = value; }
    public Quaternion localRotation { get => _localRotation; set => _localRotation = value; }
    public Vector3 localScale { get => _localScale; set => _localScale = value; }
    public Vector3 localEulerAngles { get => _localRotation.eulerAngles; set => _localRotation = Quaternion.Euler(value); }

    public Vector3 position
    {
        get => parentT == null ? _localPosition : parentT.TransformPoint(_localPosition);
        set => _localPosition = parentT == null ? value : parentT.InverseTransformPoint(value);
    }

    public Quaternion rotation
    {
        get => parentT == null ? _localRotation : parentT.rotation * _localRotation;
        set => _localRotation = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value;
    }

    public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
    public Vector3 lossyScale => parentT == null ? _localScale : Vector3.Scale(parentT.lossyScale, _localScale);
    public Vector3 up => rotation * Vector3.up;

    public Vector3 TransformPoint(Vector3 point)
    {
        var p = _localPosition + _localRotation * Vector3.Scale(_localScale, point);
        return parentT == null ? p : parentT.TransformPoint(p);
    }

    public Vector3 InverseTransformPoint(Vector3 point)
    {
        var p = Quaternion.Inverse(_localRotation) * ((parentT == null ? point : parentT.InverseTransformPoint(point)) - _localPosition);
        return Div(p, _localScale);
    }

    static Vector3 Div(Vector3 a, Vector3 b) => new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);

    public Transform parent { get => parentT; set => SetParent(value); }
    public Transform root => parentT == null ? this : parentT.root;
    public int childCount => children.Count;
    public Transform GetChild(int index) => children[index];
    public void SetParent(Transform p) => SetParent(p, true);

    /// <summary>Moves under p; with worldPositionStays the world position, rotation and scale are kept.</summary>
    public void SetParent(Transform p, bool worldPositionStays)
    {
        if (ReferenceEquals(p, parentT)) return;
        for (var t = p; t != null; t = t.parentT)
            if (t == this) { Debug.LogError($"SetParent: {name} would sit under itself; left where it was."); return; }
        Vector3 wp = position, ws = lossyScale;
        Quaternion wr = rotation;
        bool was = gameObject.activeInHierarchy;
        parentT?.children.Remove(this);
        parentT = p;
        p?.children.Add(this);
        if (worldPositionStays)
        {
            position = wp;
            rotation = wr;
            localScale = Div(ws, p == null ? Vector3.one : p.lossyScale);
        }
        Engine.HierarchyChanged(gameObject, was);
    }

    /// <summary>A child by name, or by a path of names like "A/B"; inactive ones included.</summary>
    public Transform Find(string path)
    {
        var t = this;
        foreach (var part in path.Split('/')) if ((t = t?.children.Find(c => c.name == part)) == null) return null;
        return t;
    }
}

/// <summary>A Transform of a UI element, plain state; anchoredPosition is the local position's x and y.</summary>
public sealed class RectTransform : Transform
{
    public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
    public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
    public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
    public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);

    public Vector2 anchoredPosition
    {
        // This is always the local x and y, whatever the anchors, unlike Unity, which measures
        // anchoredPosition from the anchor reference point inside the parent's rect, so the two
        // agree only when that point lies on the parent's pivot.
        get => localPosition;
        set => localPosition = new Vector3(value.x, value.y, localPosition.z);
    }

    public Vector2 offsetMin
    {
        get => anchoredPosition - Vector2.Scale(sizeDelta, pivot);
        set
        {
            var offset = value - offsetMin;
            sizeDelta -= offset;
            anchoredPosition += Vector2.Scale(offset, Vector2.one - pivot);
        }
    }

    public Vector2 offsetMax
    {
        get => anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - pivot);
        set
        {
            var offset = value - offsetMax;
            sizeDelta += offset;
            anchoredPosition += Vector2.Scale(offset, pivot);
        }
    }

    /// <summary>sizeDelta plus the anchors' share of the parent's rect, around the pivot.</summary>
    public Rect rect
    {
        get
        {
            var size = sizeDelta + Vector2.Scale(anchorMax - anchorMin, parent is RectTransform p ? p.rect.size : Vector2.zero);
            return new Rect(-pivot.x * size.x, -pivot.y * size.y, size.x, size.y);
        }
    }
}

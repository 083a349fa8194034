// Stand-in for the Unity engine (UnityEngine): renderers, materials, sprites, textures, meshes, the camera, the
// screen and animators. State only: nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>Named shader properties. Colours never set read white, as most shaders' defaults do.</summary>
    public class Material : Object
    {
        [NonSerialized] private Dictionary<string, object> properties = new Dictionary<string, object>();

        private Material() { }

        public Material(Material source)
        {
            name = source.name;
            properties = new Dictionary<string, object>(source.properties);
        }

        private T Get<T>(string name, T none) => properties.TryGetValue(name, out var v) && v is T t ? t : none;

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }

        public void SetColor(string name, Color value) => properties[name] = value;
        public Color GetColor(string name) => Get(name, Color.white);
        public void SetFloat(string name, float value) => properties[name] = value;
        public float GetFloat(string name) => Get(name, 0f);
        public void SetVector(string name, Vector4 value) => properties[name] = value;
        public Vector4 GetVector(string name) => Get(name, Vector4.zero);
        public void SetTextureOffset(string name, Vector2 value) => properties[name + "_Offset"] = value;
        public Vector2 GetTextureOffset(string name) => Get(name + "_Offset", Vector2.zero);
    }

    public class Texture2D : Object
    {
        private Texture2D() { }
    }

    /// <summary>A blank sprite (the host's placeholder art): no pixels, so its one physics shape is an outline of
    /// four corners at its pivot.</summary>
    public sealed class Sprite : Object
    {
        private Sprite() { }

        public int GetPhysicsShapeCount() => 1;

        public int GetPhysicsShape(int shapeIdx, List<Vector2> physicsShape)
        {
            physicsShape.Clear();
            physicsShape.AddRange(new Vector2[4]);
            return physicsShape.Count;
        }
    }

    /// <summary>Vertex data; the arrays read are copies. Colours must be one per vertex (or none).</summary>
    public sealed class Mesh : Object
    {
        private Vector3[] _vertices = new Vector3[0];
        private Color[] _colors = new Color[0];

        public Vector3[] vertices
        {
            get { return (Vector3[])_vertices.Clone(); }
            set
            {
                _vertices = (Vector3[])value.Clone();
                if (_colors.Length != _vertices.Length) _colors = new Color[0];
            }
        }

        public Color[] colors
        {
            get { return (Color[])_colors.Clone(); }
            set
            {
                if (value.Length != 0 && value.Length != _vertices.Length)
                    Debug.LogError($"Mesh.colors: {value.Length} colours for {_vertices.Length} vertices; the colours are left as they were.");
                else
                    _colors = (Color[])value.Clone();
            }
        }

        internal Mesh Copy() => new Mesh { name = name + " Instance", _vertices = _vertices, _colors = _colors };
    }

    public class MeshFilter : Component
    {
        [SerializeField] private Mesh _mesh;
        [NonSerialized] private bool owned;

        public Mesh sharedMesh { get { return _mesh; } set { _mesh = value; owned = false; } }

        /// <summary>This filter's own copy of the shared mesh, made on first access.</summary>
        public Mesh mesh
        {
            get
            {
                if (!owned && _mesh != null) _mesh = _mesh.Copy();
                owned = true;
                return _mesh;
            }
            set { _mesh = value; owned = true; }
        }
    }

    public class Renderer : Component
    {
        public Material sharedMaterial;
    }

    public class MeshRenderer : Renderer
    {
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Color color = Color.white;
    }

    /// <summary>Points of a line, its end colours and its width along it (widthCurve times widthMultiplier).</summary>
    public sealed class LineRenderer : Renderer
    {
        [SerializeField] private List<Vector3> _positions = new List<Vector3>();
        public Color startColor = Color.white;
        public Color endColor = Color.white;
        public AnimationCurve widthCurve = new AnimationCurve(new Keyframe(0f, 1f));
        public float widthMultiplier = 1f;

        public int positionCount
        {
            get { return _positions.Count; }
            set
            {
                while (_positions.Count > value) _positions.RemoveAt(_positions.Count - 1);
                while (_positions.Count < value) _positions.Add(Vector3.zero);
            }
        }

        public float startWidth { get { return widthCurve.Evaluate(0f) * widthMultiplier; } set { SetWidths(value, endWidth); } }
        public float endWidth { get { return widthCurve.Evaluate(1f) * widthMultiplier; } set { SetWidths(startWidth, value); } }

        private void SetWidths(float start, float end)
        {
            widthMultiplier = 1f;
            widthCurve = new AnimationCurve(new Keyframe(0f, start, 0f, end - start), new Keyframe(1f, end, end - start, 0f));
        }

        public void SetPositions(Vector3[] positions)
        {
            for (int i = 0; i < positions.Length && i < _positions.Count; i++) _positions[i] = positions[i];
        }
    }

    /// <summary>
    /// Projects between the world and the screen (Screen.width x Screen.height pixels) from its transform, looking
    /// along its forward axis: orthographic (half height orthographicSize) or perspective (fieldOfView).
    /// </summary>
    public class Camera : Behaviour
    {
        public bool orthographic = true;
        public float orthographicSize = 5f;
        public float fieldOfView = 60f;
        public bool usePhysicalProperties;
        public float nearClipPlane = 0.3f;

        /// <summary>The enabled camera tagged "MainCamera".</summary>
        public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera"));

        public int pixelWidth => Screen.width;
        public int pixelHeight => Screen.height;
        public float aspect => (float)Screen.width / Screen.height;

        private float HalfHeight(float distance) => orthographic ? orthographicSize : (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2f) * distance;

        /// <summary>Screen pixels (z: the distance in front) to world.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            float hy = HalfHeight(p.z), hx = hy * aspect;
            return transform.position + transform.rotation * new Vector3((p.x / pixelWidth * 2f - 1f) * hx, (p.y / pixelHeight * 2f - 1f) * hy, p.z);
        }

        /// <summary>0..1 across the screen; z: the distance in front.</summary>
        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            var local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            float hy = HalfHeight(local.z), hx = hy * aspect;
            return new Vector3((local.x / hx + 1f) / 2f, (local.y / hy + 1f) / 2f, local.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            var v = WorldToViewportPoint(p);
            return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);
        }

        /// <summary>From the near plane, along the view direction through that point.</summary>
        public Ray ScreenPointToRay(Vector3 p)
        {
            var origin = ScreenToWorldPoint(new Vector3(p.x, p.y, nearClipPlane));
            return new Ray(origin, orthographic ? transform.rotation * Vector3.forward : origin - transform.position);
        }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    /// <summary>A 1080 x 1920 portrait screen.</summary>
    public static class Screen
    {
        public static int width => 1080;
        public static int height => 1920;
        public static int sleepTimeout = SleepTimeout.SystemSetting;
    }

    /// <summary>Parameters and the state last played; nothing animates.</summary>
    public class Animator : Behaviour
    {
        [NonSerialized] private readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        [NonSerialized] private string state;

        public void SetBool(string name, bool value) => parameters[name] = value;
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) => state = stateName;
    }

    /// <summary>Editor drawing: nothing is drawn outside the editor.</summary>
    public static class Gizmos
    {
        public static Color color = Color.white;

        public static void DrawWireSphere(Vector3 center, float radius) { }
    }
}

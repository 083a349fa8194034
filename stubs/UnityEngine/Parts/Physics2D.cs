// Stand-in for the Unity engine (UnityEngine): 2D physics without a solver. Bodies move by velocity, gravity and
// forces; colliders (circle, box, polygon) report when they begin to overlap; queries test the same shapes.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum RigidbodyType2D { Dynamic = 0, Kinematic = 1, Static = 2 }

    public enum ForceMode2D { Force = 0, Impulse = 1 }

    /// <summary>Layer masks by layer name. Unity's built-in layers are fixed; a project layer gets the next free
    /// number (from 8) the first time its name is used, standing in for the project's layer settings.</summary>
    public struct LayerMask
    {
        private static readonly List<string> layers = new List<string> { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null };

        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName)) return -1;
            int i = layers.IndexOf(layerName);
            if (i >= 0) return i;
            if (layers.Count >= 32) return -1;
            layers.Add(layerName);
            return layers.Count - 1;
        }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (var n in layerNames)
            {
                int layer = NameToLayer(n);
                if (layer >= 0) mask |= 1 << layer;
            }
            return mask;
        }
    }

    public class PhysicsMaterial2D : Object
    {
        public float bounciness;
    }

    /// <summary>A body: Dynamic ones fall and take forces, Kinematic ones move by their velocity, Static ones stay.</summary>
    public sealed class Rigidbody2D : Component
    {
        public RigidbodyType2D bodyType = RigidbodyType2D.Dynamic;
        public float mass = 1f;
        public float gravityScale = 1f;
        public float drag;
        public bool simulated = true;
        /// <summary>Degrees per second, anticlockwise.</summary>
        [NonSerialized] public float angularVelocity;
        [NonSerialized] public Vector2 velocity;
        [NonSerialized] private Vector2 force;
        [NonSerialized] private float torque;

        public Vector2 position
        {
            get { return transform.position; }
            set { transform.position = new Vector3(value.x, value.y, transform.position.z); }
        }

        /// <summary>Of a disc of the body's circle collider (radius 1 when there is none).</summary>
        private float Inertia()
        {
            var circle = GetComponent<CircleCollider2D>();
            float r = circle != null ? circle.WorldShape().radius : 1f;
            return Mathf.Max(0.5f * mass * r * r, 1e-6f);
        }

        public void AddForce(Vector2 f, ForceMode2D mode = ForceMode2D.Force)
        {
            if (bodyType != RigidbodyType2D.Dynamic) return;
            if (mode == ForceMode2D.Impulse) velocity += f / mass;
            else force += f;
        }

        /// <summary>The force at a world point: also turns the body by the torque about its position.</summary>
        public void AddForceAtPosition(Vector2 f, Vector2 position, ForceMode2D mode = ForceMode2D.Force)
        {
            AddForce(f, mode);
            var r = position - this.position;
            AddTorque(r.x * f.y - r.y * f.x, mode);
        }

        public void AddTorque(float t, ForceMode2D mode = ForceMode2D.Force)
        {
            if (bodyType != RigidbodyType2D.Dynamic) return;
            if (mode == ForceMode2D.Impulse) angularVelocity += t / Inertia() * Mathf.Rad2Deg;
            else torque += t;
        }

        internal void Step(float dt)
        {
            Vector2 f = force;
            float t = torque;
            force = Vector2.zero;
            torque = 0f;
            if (!simulated || bodyType == RigidbodyType2D.Static) return;
            if (bodyType == RigidbodyType2D.Dynamic)
            {
                velocity = (velocity + (Physics2D.gravity * gravityScale + f / mass) * dt) / (1f + dt * drag);
                angularVelocity += t / Inertia() * Mathf.Rad2Deg * dt;
            }
            if (velocity != Vector2.zero) position += velocity * dt;
            if (angularVelocity != 0f) transform.rotation = Quaternion.AngleAxis(angularVelocity * dt, Vector3.forward) * transform.rotation;
        }
    }

    /// <summary>A collider's shape in world space: a circle, or polygons (closed paths) with a circle holding them
    /// all as center and radius (infinite when there is no outline).</summary>
    internal sealed class Shape2D
    {
        public Vector2 center;
        public float radius;
        public List<Vector2[]> polygons;

        public static Shape2D Polygons(List<Vector2[]> polygons)
        {
            var s = new Shape2D { polygons = polygons, radius = float.PositiveInfinity };
            var points = polygons.SelectMany(p => p).ToList();
            if (points.Count == 0) return s;
            s.center = new Vector2((points.Min(v => v.x) + points.Max(v => v.x)) / 2f, (points.Min(v => v.y) + points.Max(v => v.y)) / 2f);
            s.radius = points.Max(v => (v - s.center).magnitude);
            return s;
        }
    }

    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;
        public PhysicsMaterial2D sharedMaterial;

        public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();

        internal abstract Shape2D WorldShape();

        protected Vector2 World(Vector2 local) => transform.TransformPoint(new Vector3(local.x, local.y, 0f));

        /// <summary>The gap between the two outlines; negative when they overlap.</summary>
        public ColliderDistance2D Distance(Collider2D collider)
        {
            float d = Geometry2D.Gap(WorldShape(), collider.WorldShape(), out var a, out var b);
            return new ColliderDistance2D { distance = d, normal = (d < 0f ? a - b : b - a).normalized };
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        internal override Shape2D WorldShape()
        {
            var s = transform.lossyScale;
            return new Shape2D { center = World(offset), radius = radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y)) };
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;

        internal override Shape2D WorldShape()
        {
            var h = size / 2f;
            var corners = new[] { new Vector2(-h.x, -h.y), new Vector2(h.x, -h.y), new Vector2(h.x, h.y), new Vector2(-h.x, h.y) };
            return Shape2D.Polygons(new List<Vector2[]> { corners.Select(c => World(c + offset)).ToArray() });
        }
    }

    public class PolygonCollider2D : Collider2D
    {
        [SerializeField] private List<Vector2[]> _paths = new List<Vector2[]>();

        public int pathCount
        {
            get { return _paths.Count; }
            set { _paths = Enumerable.Range(0, value).Select(i => i < _paths.Count ? _paths[i] : new Vector2[0]).ToList(); }
        }

        public void SetPath(int index, Vector2[] points) => _paths[index] = (Vector2[])points.Clone();

        internal override Shape2D WorldShape()
        {
            return Shape2D.Polygons(_paths.Where(p => p.Length > 1).Select(p => p.Select(c => World(c + offset)).ToArray()).ToList());
        }
    }

    /// <summary>A joint's settings; no solver holds the bodies together. A collision of one of its bodies whose
    /// impulse over the step exceeds breakForce breaks it: OnJointBreak2D(joint) to its object, then it is destroyed.</summary>
    public abstract class Joint2D : Behaviour
    {
        public Rigidbody2D connectedBody;
        public float breakForce = float.PositiveInfinity;

        public Rigidbody2D attachedRigidbody => GetComponent<Rigidbody2D>();
    }

    public struct ColliderDistance2D
    {
        public float distance;
        /// <summary>Points from the first collider towards the second (apart or overlapping).</summary>
        public Vector2 normal;
    }

    public struct ContactPoint2D
    {
        public Vector2 point;
        /// <summary>Points from `collider` (the other object's) towards `otherCollider` (the receiver's).</summary>
        public Vector2 normal;
        public Collider2D collider;
        public Collider2D otherCollider;
    }

    /// <summary>What the receiving object is told: `collider` is the other object's, `otherCollider` its own.</summary>
    public class Collision2D
    {
        internal ContactPoint2D contact;

        public Collider2D collider => contact.collider;
        public Collider2D otherCollider => contact.otherCollider;
        public Rigidbody2D rigidbody => collider.attachedRigidbody;
        public Rigidbody2D otherRigidbody => otherCollider.attachedRigidbody;
        public GameObject gameObject => collider.gameObject;
        public ContactPoint2D[] contacts => new[] { contact };
    }

    public struct RaycastHit2D
    {
        public Vector2 point;
        public Vector2 normal;
        public float distance;
        public Collider2D collider;
    }

    public static class Physics2D
    {
        public const int DefaultRaycastLayers = -5;

        public static Vector2 gravity = new Vector2(0f, -9.81f);

        private static HashSet<(int, int)> touching = new HashSet<(int, int)>();

        /// <summary>The enabled colliders not on an unsimulated body, each with its attachedRigidbody.</summary>
        private static List<(Collider2D collider, Rigidbody2D body)> Live()
        {
            var live = new List<(Collider2D, Rigidbody2D)>();
            foreach (var c in Object.FindObjectsOfType<Collider2D>())
            {
                var rb = c.attachedRigidbody;
                if (c.enabled && (rb?.simulated ?? true)) live.Add((c, rb));
            }
            return live;
        }

        private static bool IsDynamic(Rigidbody2D rb) => rb != null && rb.bodyType == RigidbodyType2D.Dynamic;
        private static bool Moves(Rigidbody2D rb) => rb != null && rb.bodyType != RigidbodyType2D.Static;

        /// <summary>
        /// One physics step: moves the bodies, then sends OnTriggerEnter2D / OnCollisionEnter2D for every pair of
        /// colliders that began to overlap (a pair needs a moving body; a collision needs a Dynamic one).
        /// </summary>
        public static bool Simulate(float step)
        {
            foreach (var body in Object.FindObjectsOfType<Rigidbody2D>()) body.Step(step);
            var live = Live();
            var colliders = live.Select(l => l.collider).ToList();
            var shapes = colliders.Select(c => c.WorldShape()).ToList();
            var now = new HashSet<(int, int)>();
            var begun = new List<(int, int)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider2D a = colliders[i], b = colliders[j];
                    Rigidbody2D ra = live[i].body, rb = live[j].body;
                    if ((!Moves(ra) && !Moves(rb)) || (ra != null && ReferenceEquals(ra, rb))) continue;
                    if (!a.isTrigger && !b.isTrigger && !IsDynamic(ra) && !IsDynamic(rb)) continue;
                    if (!Geometry2D.Overlap(shapes[i], shapes[j])) continue;
                    var pair = (Math.Min(a.GetInstanceID(), b.GetInstanceID()), Math.Max(a.GetInstanceID(), b.GetInstanceID()));
                    now.Add(pair);
                    if (!touching.Contains(pair)) begun.Add((i, j));
                }
            }
            touching = now;
            foreach (var (i, j) in begun)
            {
                Collider2D a = colliders[i], b = colliders[j];
                if (!a || !b) continue;
                Rigidbody2D ra = live[i].body, rb = live[j].body;
                if (a.isTrigger || b.isTrigger)
                {
                    Send(a, ra, "OnTriggerEnter2D", b);
                    Send(b, rb, "OnTriggerEnter2D", a);
                    continue;
                }
                Geometry2D.Gap(shapes[i], shapes[j], out var pa, out var pb);
                Vector2 point = (pa + pb) / 2f, normal = (pb - pa).normalized;
                var va = ra != null ? ra.velocity : Vector2.zero;
                var vb = rb != null ? rb.velocity : Vector2.zero;
                Send(a, ra, "OnCollisionEnter2D", new Collision2D { contact = new ContactPoint2D { point = point, normal = normal, collider = b, otherCollider = a } });
                Send(b, rb, "OnCollisionEnter2D", new Collision2D { contact = new ContactPoint2D { point = point, normal = -normal, collider = a, otherCollider = b } });
                BreakJoints(ra, rb, (vb - va).magnitude, step);
            }
            return true;
        }

        /// <summary>To the collider's object and to its body's object when that is another.</summary>
        private static void Send(Collider2D to, Rigidbody2D rb, string message, object arg)
        {
            if (!to) return;
            to.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
            if (rb != null && rb.gameObject != to.gameObject) rb.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
        }

        /// <summary>Breaks the joints of either body whose breakForce is below the collision's impulse over the step.</summary>
        private static void BreakJoints(Rigidbody2D ra, Rigidbody2D rb, float speed, float step)
        {
            float ma = IsDynamic(ra) ? ra.mass : 0f, mb = IsDynamic(rb) ? rb.mass : 0f;
            float reduced = ma > 0f && mb > 0f ? ma * mb / (ma + mb) : ma + mb;
            float force = reduced * speed / step;
            foreach (var joint in Object.FindObjectsOfType<Joint2D>())
            {
                if (!joint || !joint.enabled || force <= joint.breakForce) continue;
                var own = joint.attachedRigidbody;
                bool involved = (ra != null && (own == ra || joint.connectedBody == ra)) || (rb != null && (own == rb || joint.connectedBody == rb));
                if (!involved) continue;
                joint.gameObject.SendMessage("OnJointBreak2D", joint, SendMessageOptions.DontRequireReceiver);
                Object.Destroy(joint);
            }
        }

        private static bool InMask(Collider2D c, int layerMask) => (layerMask & (1 << c.gameObject.layer)) != 0;

        /// <summary>Every hit of a circle (radius 0: a ray) swept from origin along direction, nearest first.</summary>
        private static List<RaycastHit2D> Cast(Vector2 origin, float radius, Vector2 direction, float distance, int layerMask)
        {
            var dir = direction.normalized;
            var hits = new List<RaycastHit2D>();
            foreach (var (c, _) in Live())
            {
                if (!InMask(c, layerMask)) continue;
                if (!Geometry2D.Cast(c.WorldShape(), origin, radius, dir, distance, out float t, out var point, out var normal)) continue;
                hits.Add(new RaycastHit2D { collider = c, distance = t, point = point, normal = normal });
            }
            return hits.OrderBy(h => h.distance).ToList();
        }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return Cast(origin, 0f, direction, distance, layerMask).FirstOrDefault();
        }

        /// <summary>Fills results with the hits, nearest first, and returns how many it holds.</summary>
        public static int CircleCastNonAlloc(Vector2 origin, float radius, Vector2 direction, RaycastHit2D[] results, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            var hits = Cast(origin, radius, direction, distance, layerMask);
            int n = Math.Min(hits.Count, results.Length);
            for (int i = 0; i < n; i++) results[i] = hits[i];
            return n;
        }

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = DefaultRaycastLayers)
        {
            var circle = new Shape2D { center = point, radius = radius };
            return Live().Select(l => l.collider).Where(c => InMask(c, layerMask) && Geometry2D.Overlap(c.WorldShape(), circle)).ToArray();
        }

    }

    /// <summary>Overlap, contact and sweep tests of world shapes.</summary>
    internal static class Geometry2D
    {
        private static Vector2 Closest(Vector2 p, Vector2 a, Vector2 b)
        {
            var ab = b - a;
            float len = ab.sqrMagnitude;
            return len == 0f ? a : a + ab * Mathf.Clamp01(Vector2.Dot(p - a, ab) / len);
        }

        private static bool Inside(Vector2 p, Vector2[] poly)
        {
            bool inside = false;
            for (int i = 0, j = poly.Length - 1; i < poly.Length; j = i++)
            {
                if ((poly[i].y > p.y) != (poly[j].y > p.y) && p.x < (poly[j].x - poly[i].x) * (p.y - poly[i].y) / (poly[j].y - poly[i].y) + poly[i].x) inside = !inside;
            }
            return inside;
        }

        /// <summary>The nearest point on the polygon outlines.</summary>
        private static Vector2 Nearest(Vector2 p, List<Vector2[]> polys)
        {
            var best = p;
            float bestSq = float.PositiveInfinity;
            foreach (var poly in polys)
            {
                for (int i = 0; i < poly.Length; i++)
                {
                    var q = Closest(p, poly[i], poly[(i + 1) % poly.Length]);
                    if ((q - p).sqrMagnitude < bestSq) { bestSq = (q - p).sqrMagnitude; best = q; }
                }
            }
            return best;
        }

        private static bool Inside(Vector2 p, List<Vector2[]> polys) => polys.Any(poly => Inside(p, poly));

        private static bool Cross(Vector2 a, Vector2 b, Vector2 c, Vector2 d)
        {
            Vector2 r = b - a, s = d - c;
            float den = r.x * s.y - r.y * s.x;
            if (den == 0f) return false;
            float t = ((c.x - a.x) * s.y - (c.y - a.y) * s.x) / den, u = ((c.x - a.x) * r.y - (c.y - a.y) * r.x) / den;
            return t >= 0f && t <= 1f && u >= 0f && u <= 1f;
        }

        private static IEnumerable<(Vector2, Vector2)> Edges(List<Vector2[]> polys)
        {
            foreach (var poly in polys)
                for (int i = 0; i < poly.Length; i++) yield return (poly[i], poly[(i + 1) % poly.Length]);
        }

        /// <summary>Signed distance from p to the shape's outline (negative inside) and the nearest outline point.</summary>
        private static float Signed(Vector2 p, Shape2D s, out Vector2 q)
        {
            if (s.polygons == null)
            {
                var dir = (p - s.center).normalized;
                q = s.center + (dir == Vector2.zero ? Vector2.right : dir) * s.radius;
                return (p - s.center).magnitude - s.radius;
            }
            q = Nearest(p, s.polygons);
            return Inside(p, s.polygons) ? -(p - q).magnitude : (p - q).magnitude;
        }

        /// <summary>The gap between two outlines (negative: they overlap, by the deepest point found) and the nearest
        /// points of each; pb - pa then points from b towards a.</summary>
        public static float Gap(Shape2D a, Shape2D b, out Vector2 pa, out Vector2 pb)
        {
            if (a.polygons == null || b.polygons == null)
            {
                bool swap = a.polygons != null;
                Shape2D circle = swap ? b : a, other = swap ? a : b;
                float d = Signed(circle.center, other, out var q) - circle.radius;
                var onCircle = circle.center + (q - circle.center).normalized * (d + circle.radius < 0f ? -circle.radius : circle.radius);
                pa = swap ? q : onCircle;
                pb = swap ? onCircle : q;
                return d;
            }
            bool crossing = Edges(a.polygons).Any(e => Edges(b.polygons).Any(f => Cross(e.Item1, e.Item2, f.Item1, f.Item2)));
            float best = crossing ? -1e-6f : float.PositiveInfinity;
            pa = pb = a.polygons.SelectMany(p => p).FirstOrDefault();
            foreach (var (from, to, flip) in new[] { (a, b, false), (b, a, true) })
            {
                foreach (var v in from.polygons.SelectMany(p => p))
                {
                    float d = Signed(v, to, out var q);
                    if (d < best)
                    {
                        best = d;
                        pa = flip ? q : v;
                        pb = flip ? v : q;
                    }
                }
            }
            return best;
        }

        /// <summary>Shapes whose bounding circles are apart cannot overlap; only the others take the full test.</summary>
        public static bool Overlap(Shape2D a, Shape2D b)
        {
            return (a.center - b.center).magnitude <= a.radius + b.radius + 1e-4f && Gap(a, b, out _, out _) < 0f;
        }

        /// <summary>First contact of a circle of radius r moving from o along unit d, within max; distance 0 when it
        /// starts overlapping (point o, normal -d).</summary>
        public static bool Cast(Shape2D s, Vector2 o, float r, Vector2 d, float max, out float t, out Vector2 point, out Vector2 normal)
        {
            t = float.PositiveInfinity;
            point = o;
            normal = -d;
            if (Signed(o, s, out _) < r)
            {
                t = 0f;
                return true;
            }
            if (s.polygons == null)
            {
                if (Circle(s.center, s.radius + r, o, d, ref t))
                {
                    normal = (o + d * t - s.center).normalized;
                    point = s.center + normal * s.radius;
                }
                return t <= max;
            }
            foreach (var (a, b) in Edges(s.polygons))
            {
                var n = new Vector2(a.y - b.y, b.x - a.x).normalized;
                if (Vector2.Dot(o - a, n) < 0f) n = -n;
                float den = Vector2.Dot(d, n), te = (r - Vector2.Dot(o - a, n)) / den;
                var q = o + d * te - n * r;
                float u = Vector2.Dot(q - a, b - a) / (b - a).sqrMagnitude;
                if (den < 0f && te < t && u >= 0f && u <= 1f) { t = te; point = q; normal = n; }
                foreach (var v in new[] { a, b })
                {
                    if (Circle(v, r, o, d, ref t)) { point = v; normal = (o + d * t - v).normalized; }
                }
            }
            return t <= max;
        }

        /// <summary>Where a ray from o along unit d first enters the circle, if before t.</summary>
        private static bool Circle(Vector2 c, float radius, Vector2 o, Vector2 d, ref float t)
        {
            var oc = o - c;
            float b = Vector2.Dot(oc, d), cc = oc.sqrMagnitude - radius * radius, disc = b * b - cc;
            if (disc < 0f || b > 0f) return false;
            float hit = Math.Max(0f, -b - (float)Math.Sqrt(disc));
            if (hit >= t) return false;
            t = hit;
            return true;
        }
    }
}

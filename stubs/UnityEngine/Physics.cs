// Plain stand-in for the Unity engine (UnityEngine): colliders, rigidbodies, trigger and collision messages, raycasts, overlaps, layers. Geometry is simple:
// spheres and axis-aligned boxes (a capsule is a box) at transform.TransformPoint(center), no rotation or scale; bodies fall and land on top of
// solid colliders, where the default material's dynamic friction slows their sliding (a car on the RCC stand-in's wheels rolls); nothing else
// pushes them (no bounce or side contacts).
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;

        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody rb = t.GetComponent<Rigidbody>();
                    if (rb != null)
                    {
                        return rb;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// The bounds carry only a centre here; Unity's Bounds also hold the collider's world-space
        /// extents, which this struct has no field for.
        /// </summary>
        public Bounds bounds => new Bounds { center = transform.TransformPoint(Offset) };

        internal virtual Vector3 Offset => Vector3.zero;
        internal virtual Vector3 Half => Vector3.zero;
        internal virtual float Radius => 0f;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        internal override Vector3 Offset => center;
        internal override Vector3 Half => size * 0.5f;
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        internal override Vector3 Offset => center;
        internal override Vector3 Half => new Vector3(radius, radius, radius);
        internal override float Radius => radius;
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        public float height = 2f;
        internal override Vector3 Offset => center;
        internal override Vector3 Half => new Vector3(radius, MathF.Max(height * 0.5f, radius), radius);
    }

    public enum RigidbodyConstraints
    {
        None = 0,
        FreezeRotation = 112
    }

    public class Rigidbody : Component
    {
        [NonSerialized] private Vector3 linearVelocity;
        /// <summary>
        /// Never applied by this stub, so no body turns, while Unity rotates a non-kinematic body
        /// by its angular velocity each physics step.
        /// </summary>
        [NonSerialized] public Vector3 angularVelocity;
        public bool isKinematic;
        public bool useGravity = true;
        /// <summary>
        /// Not read by this stub: falling, landing and AddExplosionForce ignore mass, whereas in
        /// Unity mass scales how much a force changes velocity.
        /// </summary>
        public float mass = 1f;
        /// <summary>
        /// Stored but never read by this stub's simulation, so freezing changes nothing here; Unity
        /// enforces the frozen axes.
        /// </summary>
        public RigidbodyConstraints constraints;

        // As in the engine, a velocity set on a kinematic body is ignored.
        public Vector3 velocity
        {
            get { return linearVelocity; }
            set
            {
                if (!isKinematic)
                {
                    linearVelocity = value;
                }
            }
        }

        // A velocity change away from position, scaled by 1 - distance / radius; nothing beyond radius or on a kinematic body.
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius)
        {
            Vector3 away = transform.position - explosionPosition;
            float distance = away.magnitude;
            // A radius of 0 makes every call return here; in Unity a zero radius applies the full
            // force at any distance.
            if (isKinematic || distance >= explosionRadius)
            {
                return;
            }
            // The scaled force is added straight to velocity, with no time step or mass; Unity's
            // default force mode instead changes velocity by force times the physics time step
            // divided by mass.
            velocity += (distance > 0f ? away / distance : Vector3.up) * (explosionForce * (1f - distance / explosionRadius));
        }
    }

    /// <summary>
    /// Only the other collider and what follows from it are kept; Unity's Collision also reports
    /// contact points, impulse and relative velocity.
    /// </summary>
    public class Collision
    {
        internal Collision(Collider other)
        {
            collider = other;
            rigidbody = other.attachedRigidbody;
        }

        public Collider collider { get; }
        public Rigidbody rigidbody { get; }
        public GameObject gameObject => rigidbody != null ? rigidbody.gameObject : collider.gameObject;
        public Transform transform => gameObject.transform;
    }

    public struct Bounds
    {
        public Vector3 center;
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public Vector3 normal;
        public Collider collider;
    }

    public struct LayerMask
    {
        private static readonly Dictionary<string, int> layers = new Dictionary<string, int>();

        public int value;

        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string layerName in layerNames)
            {
                int layer = NameToLayer(layerName);
                if (layer >= 0)
                {
                    mask |= 1 << layer;
                }
            }
            return mask;
        }

        // A name that is not a built-in layer gets the next free layer from 8 the first time it is named (-1 when all are taken).
        public static int NameToLayer(string layerName)
        {
            if (layers.Count == 0)
            {
                ResetNames();
            }
            if (!layers.TryGetValue(layerName, out int layer))
            {
                // Unity instead returns -1 for any name not defined in the project's layer
                // settings; it never assigns a layer on request.
                layer = 8;
                while (layers.ContainsValue(layer))
                {
                    layer++;
                }
                if (layer > 31)
                {
                    return -1;
                }
                layers[layerName] = layer;
            }
            return layer;
        }

        internal static void ResetNames()
        {
            layers.Clear();
            layers["Default"] = 0;
            layers["TransparentFX"] = 1;
            layers["Ignore Raycast"] = 2;
            layers["Water"] = 4;
            layers["UI"] = 5;
        }
    }

    public static class Physics
    {
        private const int DefaultRaycastLayers = ~(1 << 2);
        private const int AllLayers = ~0;
        /// <summary>
        /// Fixed here; in Unity gravity is the settable Physics.gravity vector.
        /// </summary>
        private const float Gravity = -9.81f;
        private const float ContactSlack = 0.01f;
        private const float DynamicFriction = 0.6f;

        // Touching pairs from the last step (order as first seen); true for a trigger pair, false for a collision pair.
        private static readonly Dictionary<(Collider, Collider), bool> pairs = new Dictionary<(Collider, Collider), bool>(new PairComparer());

        private struct Shape
        {
            public Collider c;
            public Rigidbody rb;
            public Vector3 p;
            public Vector3 h;
            public float r;
        }

        private sealed class PairComparer : IEqualityComparer<(Collider, Collider)>
        {
            public bool Equals((Collider, Collider) a, (Collider, Collider) b) => ReferenceEquals(a.Item1, b.Item1) && ReferenceEquals(a.Item2, b.Item2);
            public int GetHashCode((Collider, Collider) a) => RuntimeHelpers.GetHashCode(a.Item1) * 31 + RuntimeHelpers.GetHashCode(a.Item2);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return Raycast(origin, direction, out RaycastHit _, maxDistance, layerMask);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask);
        }

        // The nearest enabled collider on a layer in the mask (triggers too); one the ray starts strictly inside is not hit.
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = default;
            if (direction.sqrMagnitude == 0f)
            {
                return false;
            }
            Vector3 d = direction.normalized;
            bool found = false;
            float best = maxDistance;
            foreach (Collider c in Host.SceneComponents<Collider>())
            {
                if (!c.enabled || (layerMask & (1 << c.gameObject.layer)) == 0)
                {
                    continue;
                }
                float t = Enter(Place(c, null), origin, d, out Vector3 normal);
                if (t >= 0f && t <= best)
                {
                    best = t;
                    found = true;
                    hitInfo = new RaycastHit { point = origin + d * t, normal = normal, collider = c };
                }
            }
            return found;
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers)
        {
            var sphere = new Shape { p = position, h = new Vector3(radius, radius, radius), r = radius };
            var found = new List<Collider>();
            foreach (Collider c in Host.SceneComponents<Collider>())
            {
                if (c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0 && Touch(sphere, Place(c, null), 0f))
                {
                    found.Add(c);
                }
            }
            return found.ToArray();
        }

        internal static void Reset()
        {
            pairs.Clear();
            LayerMask.ResetNames();
        }

        internal static void Simulate(float dt)
        {
            var shapes = new List<Shape>();
            foreach (Collider c in Host.SceneComponents<Collider>())
            {
                if (c.enabled)
                {
                    shapes.Add(new Shape { c = c, rb = c.attachedRigidbody });
                }
            }
            List<Rigidbody> bodies = Host.SceneComponents<Rigidbody>();
            bodies.Sort((a, b) => Depth(a.transform) - Depth(b.transform));
            var starts = bodies.ConvertAll(b => b.transform.position);
            for (int i = 0; i < bodies.Count; i++)
            {
                if (!bodies[i].isKinematic)
                {
                    Move(bodies[i], starts[i], dt, shapes);
                }
            }
            Contacts(shapes);
        }

        // Gravity and velocity, then the body is stopped on the highest solid top that its own solid colliders sank into
        // this step while falling with their centre above it, and friction takes from its horizontal speed (parents move
        // first; each body moves from where it started).
        private static void Move(Rigidbody body, Vector3 start, float dt, List<Shape> shapes)
        {
            if (body.useGravity)
            {
                body.velocity += new Vector3(0f, Gravity * dt, 0f);
            }
            Vector3 move = body.velocity * dt;
            Vector3 target = start + move;
            Vector3 shift = target - body.transform.position;
            float lift = 0f;
            foreach (Shape ownRef in shapes)
            {
                if (!ReferenceEquals(ownRef.rb, body) || ownRef.c.isTrigger || move.y > 0f)
                {
                    continue;
                }
                Shape own = Place(ownRef.c, body);
                own.p += shift;
                float bottom = own.p.y - own.h.y;
                foreach (Shape otherRef in shapes)
                {
                    if (ReferenceEquals(otherRef.rb, body) || otherRef.c.isTrigger)
                    {
                        continue;
                    }
                    Shape other = Place(otherRef.c, otherRef.rb);
                    float top = other.p.y + other.h.y;
                    if (bottom < top && own.p.y - move.y >= top
                        && MathF.Abs(own.p.x - other.p.x) < own.h.x + other.h.x && MathF.Abs(own.p.z - other.p.z) < own.h.z + other.h.z)
                    {
                        lift = MathF.Max(lift, top - bottom);
                    }
                }
            }
            if (lift > 0f)
            {
                target.y += lift;
                float speed = MathF.Sqrt(body.velocity.x * body.velocity.x + body.velocity.z * body.velocity.z);
                // A car that the RCC stand-in's wheels carry rolls instead of sliding.
                float keep = speed > 0f && body.GetComponent<RCCCarControllerV2>() == null ? MathF.Max(speed + DynamicFriction * Gravity * dt, 0f) / speed : 1f;
                body.velocity = new Vector3(body.velocity.x * keep, MathF.Max(body.velocity.y, 0f), body.velocity.z * keep);
            }
            body.transform.position = target;
        }

        // Enter and exit messages for pairs that start or stop touching. Pairs whose collider is gone, disabled or inactive are dropped without a message.
        private static void Contacts(List<Shape> shapes)
        {
            for (int i = 0; i < shapes.Count; i++)
            {
                shapes[i] = Place(shapes[i].c, shapes[i].rb);
            }
            var now = new Dictionary<(Collider, Collider), bool>(new PairComparer());
            var entered = new List<(Collider, Collider)>();
            for (int i = 0; i < shapes.Count; i++)
            {
                for (int j = i + 1; j < shapes.Count; j++)
                {
                    Shape a = shapes[i], b = shapes[j];
                    if (ReferenceEquals(a.rb, b.rb))
                    {
                        continue;
                    }
                    bool trigger = a.c.isTrigger || b.c.isTrigger;
                    bool dynamic = (a.rb != null && !a.rb.isKinematic) || (b.rb != null && !b.rb.isKinematic);
                    if (!(trigger || dynamic) || !Touch(a, b, trigger ? 0f : ContactSlack))
                    {
                        continue;
                    }
                    var key = pairs.ContainsKey((b.c, a.c)) ? (b.c, a.c) : (a.c, b.c);
                    now[key] = trigger;
                    if (!pairs.ContainsKey(key))
                    {
                        entered.Add(key);
                    }
                }
            }
            var present = new HashSet<Collider>(shapes.ConvertAll(s => s.c));
            var exited = new List<(Collider, Collider)>();
            foreach (KeyValuePair<(Collider, Collider), bool> pair in pairs)
            {
                // Only trigger pairs can exit: this stub sends no OnCollisionExit and no Stay
                // messages, whereas Unity sends OnCollisionExit when a collision pair separates
                // and Stay messages each step while touching.
                if (pair.Value && !now.ContainsKey(pair.Key) && present.Contains(pair.Key.Item1) && present.Contains(pair.Key.Item2))
                {
                    exited.Add(pair.Key);
                }
            }
            pairs.Clear();
            foreach (KeyValuePair<(Collider, Collider), bool> pair in now)
            {
                pairs.Add(pair.Key, pair.Value);
            }
            foreach ((Collider a, Collider b) in exited)
            {
                Send(a, "OnTriggerExit", b);
                Send(b, "OnTriggerExit", a);
            }
            foreach ((Collider a, Collider b) in entered)
            {
                if (now[(a, b)])
                {
                    Send(a, "OnTriggerEnter", b);
                    Send(b, "OnTriggerEnter", a);
                }
                else
                {
                    Send(a, "OnCollisionEnter", new Collision(b));
                    Send(b, "OnCollisionEnter", new Collision(a));
                }
            }
        }

        private static void Send(Collider to, string message, object value)
        {
            to.gameObject.SendMessage(message, value);
            Rigidbody rb = to.attachedRigidbody;
            if (rb != null && rb.gameObject != to.gameObject)
            {
                rb.gameObject.SendMessage(message, value);
            }
        }

        private static int Depth(Transform t)
        {
            int depth = 0;
            for (Transform p = t.parent; p != null; p = p.parent)
            {
                depth++;
            }
            return depth;
        }

        private static Shape Place(Collider c, Rigidbody rb)
        {
            return new Shape { c = c, rb = rb, p = c.bounds.center, h = c.Half, r = c.Radius };
        }

        private static Vector3 Closest(Shape s, Vector3 p)
        {
            if (s.r > 0f)
            {
                Vector3 d = p - s.p;
                return d.sqrMagnitude <= s.r * s.r ? p : s.p + d.normalized * s.r;
            }
            return new Vector3(Math.Clamp(p.x, s.p.x - s.h.x, s.p.x + s.h.x), Math.Clamp(p.y, s.p.y - s.h.y, s.p.y + s.h.y), Math.Clamp(p.z, s.p.z - s.h.z, s.p.z + s.h.z));
        }

        private static bool Touch(Shape a, Shape b, float slack)
        {
            if (a.r > 0f)
            {
                return (Closest(b, a.p) - a.p).magnitude <= a.r + slack;
            }
            if (b.r > 0f)
            {
                return (Closest(a, b.p) - b.p).magnitude <= b.r + slack;
            }
            return MathF.Abs(a.p.x - b.p.x) <= a.h.x + b.h.x + slack && MathF.Abs(a.p.y - b.p.y) <= a.h.y + b.h.y + slack
                && MathF.Abs(a.p.z - b.p.z) <= a.h.z + b.h.z + slack;
        }

        // Distance along the unit direction d to where the ray enters the shape, or -1 (a miss, or the origin strictly inside).
        private static float Enter(Shape s, Vector3 o, Vector3 d, out Vector3 normal)
        {
            normal = Vector3.zero;
            if (s.r > 0f)
            {
                Vector3 m = o - s.p;
                float c = m.sqrMagnitude - s.r * s.r, b = Vector3.Dot(m, d), disc = b * b - c;
                float t = disc < 0f ? -1f : -b - MathF.Sqrt(disc);
                if (c < 0f || t < 0f)
                {
                    return -1f;
                }
                normal = (o + d * t - s.p).normalized;
                return t;
            }
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            bool inside = true;
            int axis = -1;
            if (!Slab(0, o.x, d.x, s.p.x, s.h.x, ref near, ref far, ref inside, ref axis) || !Slab(1, o.y, d.y, s.p.y, s.h.y, ref near, ref far, ref inside, ref axis)
                || !Slab(2, o.z, d.z, s.p.z, s.h.z, ref near, ref far, ref inside, ref axis) || inside || near < 0f || axis < 0)
            {
                return -1f;
            }
            float sign = -MathF.Sign(axis == 0 ? d.x : axis == 1 ? d.y : d.z);
            normal = new Vector3(axis == 0 ? sign : 0f, axis == 1 ? sign : 0f, axis == 2 ? sign : 0f);
            return near;
        }

        private static bool Slab(int index, float o, float d, float c, float h, ref float near, ref float far, ref bool inside, ref int axis)
        {
            if (o <= c - h || o >= c + h)
            {
                inside = false;
            }
            if (MathF.Abs(d) < 1e-9f)
            {
                return o >= c - h && o <= c + h;
            }
            float t1 = (c - h - o) / d, t2 = (c + h - o) / d;
            if (t1 > t2)
            {
                (t1, t2) = (t2, t1);
            }
            if (t1 > near)
            {
                near = t1;
                axis = index;
            }
            far = MathF.Min(far, t2);
            return near <= far;
        }
    }
}

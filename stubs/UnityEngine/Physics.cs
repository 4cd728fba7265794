// Stand-in for UnityEngine's physics (not the real engine, no physics library): axis-aligned box
// colliders, raycasts, sphere overlaps, rigidbodies that fall, move and are pushed out of solid
// colliders, and OnTriggerEnter.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;

        internal virtual (Vector3 min, Vector3 max) Bounds => (transform.position, transform.position);

        internal bool Live => enabled && !destroyed && !gameObject.isPrefab && gameObject.activeInHierarchy;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        /// <summary>
        /// The box stays axis-aligned: rotation moves only the offset centre, never the size.
        /// Unity's BoxCollider turns with its transform, so a rotated box covers different space
        /// than these bounds.
        /// </summary>
        internal override (Vector3 min, Vector3 max) Bounds
        {
            get
            {
                Vector3 scale = transform.lossyScale;
                Vector3 c = transform.position + transform.rotation * Vector3.Scale(center, scale);
                Vector3 half = Vector3.Scale(size, scale) / 2f;
                half = new Vector3(Mathf.Abs(half.x), Mathf.Abs(half.y), Mathf.Abs(half.z));
                return (c - half, c + half);
            }
        }
    }

    public enum ForceMode { Force = 0, VelocityChange = 2 }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public bool isKinematic;
        public bool useGravity = true;
        public float mass = 1f;

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic)
                return;
            velocity += mode == ForceMode.VelocityChange ? force : force / mass * Time.fixedDeltaTime;
        }
    }

    public struct RaycastHit
    {
        public Vector3 point, normal;
        public float distance;
        public Collider collider;
        public Transform transform => collider?.transform;
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2), AllLayers = -1;
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
        internal static readonly HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        static List<Collider> Colliders(int layerMask) =>
            Engine.Running<Collider>().Where(c => c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0).ToList();

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return Raycast(origin, direction, out _, maxDistance, layerMask);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = default;
            Vector3 dir = direction.normalized;
            float nearest = maxDistance;
            foreach (var c in Colliders(layerMask))
            {
                var (min, max) = c.Bounds;
                if (Inside(origin, min, max) || !Slab(origin, dir, min, max, out float t, out Vector3 normal) || t > nearest)
                    continue;
                nearest = t;
                hitInfo = new RaycastHit { collider = c, distance = t, point = origin + dir * t, normal = normal };
            }
            return hitInfo.collider != null;
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers)
        {
            return Colliders(layerMask).Where(c =>
            {
                var (min, max) = c.Bounds;
                var closest = new Vector3(Mathf.Clamp(position.x, min.x, max.x), Mathf.Clamp(position.y, min.y, max.y), Mathf.Clamp(position.z, min.z, max.z));
                return Vector3.Distance(closest, position) <= radius;
            }).ToArray();
        }

        static bool Inside(Vector3 p, Vector3 min, Vector3 max) =>
            p.x > min.x && p.x < max.x && p.y > min.y && p.y < max.y && p.z > min.z && p.z < max.z;

        static bool Slab(Vector3 o, Vector3 d, Vector3 min, Vector3 max, out float enter, out Vector3 normal)
        {
            enter = 0f;
            normal = Vector3.zero;
            float exit = float.PositiveInfinity;
            float[] os = { o.x, o.y, o.z }, ds = { d.x, d.y, d.z }, mins = { min.x, min.y, min.z }, maxs = { max.x, max.y, max.z };
            for (int i = 0; i < 3; i++)
            {
                if (Mathf.Abs(ds[i]) < 1e-8f)
                {
                    if (os[i] < mins[i] || os[i] > maxs[i])
                        return false;
                    continue;
                }
                float t1 = (mins[i] - os[i]) / ds[i], t2 = (maxs[i] - os[i]) / ds[i];
                float near = Mathf.Min(t1, t2);
                if (near > enter)
                {
                    enter = near;
                    var n = new float[3];
                    n[i] = ds[i] > 0 ? -1 : 1;
                    normal = new Vector3(n[0], n[1], n[2]);
                }
                exit = Mathf.Min(exit, Mathf.Max(t1, t2));
            }
            return enter <= exit;
        }

        static bool Overlap((Vector3 min, Vector3 max) a, (Vector3 min, Vector3 max) b) =>
            a.min.x < b.max.x && a.max.x > b.min.x && a.min.y < b.max.y && a.max.y > b.min.y && a.min.z < b.max.z && a.max.z > b.min.z;

        /// <summary>One fixed step: dynamic bodies fall and move, solid colliders push them out, triggers report.</summary>
        internal static void Step(float dt)
        {
            var all = Colliders(AllLayers);
            var solid = all.Where(c => !c.isTrigger).ToList();
            foreach (var rb in Engine.Running<Rigidbody>().ToList())
            {
                if (rb.isKinematic || rb.destroyed)
                    continue;
                if (rb.useGravity)
                    rb.velocity += gravity * dt;
                rb.transform.position += rb.velocity * dt;
                foreach (var own in rb.gameObject.components.OfType<Collider>().Where(c => c.Live && !c.isTrigger))
                    foreach (var other in solid.Where(o => o.transform.root != rb.transform.root))
                        PushOut(rb, own, other);
            }
            // Pairs are built from any two colliders on different roots where one is a trigger,
            // with no Rigidbody needed. Unity sends trigger messages only when one of the pair has
            // a Rigidbody.
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < all.Count; i++)
                for (int j = i + 1; j < all.Count; j++)
                {
                    Collider a = all[i], b = all[j];
                    if ((a.isTrigger || b.isTrigger) && a.transform.root != b.transform.root && Overlap(a.Bounds, b.Bounds))
                        now.Add((a, b));
                }
            // Only OnTriggerEnter is sent, when a pair first overlaps. Unity also sends
            // OnTriggerStay and OnTriggerExit, and nothing here sends any OnCollision message for
            // solid contacts.
            foreach (var (a, b) in now.Where(p => !touching.Contains(p)).ToList())
            {
                if (a.Live && b.Live)
                {
                    a.gameObject.SendMessage("OnTriggerEnter", b);
                    b.gameObject.SendMessage("OnTriggerEnter", a);
                }
            }
            touching.Clear();
            touching.UnionWith(now);
        }

        /// <summary>
        /// Contact is resolved only by the shortest single-axis push and by removing velocity into
        /// the surface. No friction or bounce is applied, while Unity's default physic material has
        /// friction.
        /// </summary>
        static void PushOut(Rigidbody rb, Collider own, Collider other)
        {
            var a = own.Bounds;
            var b = other.Bounds;
            if (!Overlap(a, b))
                return;
            var pushes = new[]
            {
                new Vector3(b.max.x - a.min.x, 0, 0), new Vector3(b.min.x - a.max.x, 0, 0),
                new Vector3(0, b.max.y - a.min.y, 0), new Vector3(0, b.min.y - a.max.y, 0),
                new Vector3(0, 0, b.max.z - a.min.z), new Vector3(0, 0, b.min.z - a.max.z),
            };
            Vector3 push = pushes.OrderBy(p => p.magnitude).First();
            rb.transform.position += push;
            Vector3 n = push.normalized;
            float into = Vector3.Dot(rb.velocity, n);
            if (into < 0)
                rb.velocity -= n * into;
        }
    }
}

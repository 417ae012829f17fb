// Stand-in for Unity's physics and camera (UnityEngine): colliders as axis-aligned boxes,
// a CharacterController whose Move is stopped by solid colliders (it climbs up to stepOffset),
// Rigidbodies that fall, take impulses, land and raise OnTriggerEnter, overlap and ray queries
// with layer masks, and a Camera that turns screen points into rays.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

    [Flags]
    public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

    public struct RaycastHit
    {
        public Vector3 point, normal;
        public float distance;
        public Collider collider;
    }

    public class Collider : Component
    {
        public bool isTrigger;
        public bool enabled = true;

        /// <summary>The world-space box the collider fills.</summary>
        public virtual Bounds bounds => new Bounds(transform.position, transform.lossyScale);

        /// <summary>Is anything of this collider inside the box from min to max?</summary>
        public virtual bool OverlapsBox(Vector3 min, Vector3 max)
        {
            var b = bounds;
            return b.min.x < max.x && b.max.x > min.x && b.min.y < max.y && b.max.y > min.y && b.min.z < max.z && b.max.z > min.z;
        }

        /// <summary>Does the point of this collider nearest to centre lie within radius?</summary>
        public virtual bool OverlapsSphere(Vector3 centre, float radius) => Physics.InSphere(bounds, centre, radius);

        public virtual bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default;
            var b = bounds;
            float near = 0, far = maxDistance;
            var normal = Vector3.zero;
            for (int i = 0; i < 3; i++)
            {
                float o = ray.origin[i], d = ray.direction[i];
                if (Mathf.Abs(d) < 1e-8f)
                {
                    if (o < b.min[i] || o > b.max[i]) return false;
                    continue;
                }
                float t1 = (b.min[i] - o) / d, t2 = (b.max[i] - o) / d;
                var n = Vector3.zero;
                n[i] = d > 0 ? -1 : 1;
                if (t1 > t2) (t1, t2) = (t2, t1);
                if (t1 > near) { near = t1; normal = n; }
                far = Mathf.Min(far, t2);
                if (near > far) return false;
            }
            // A ray that starts inside the box hits it at distance 0 here, whereas Unity's
            // raycasts do not report a collider that contains the ray's origin.
            hitInfo = new RaycastHit { point = ray.GetPoint(near), normal = normal, distance = near, collider = this };
            return true;
        }

        internal bool Active => enabled && !destroyed && gameObject.activeInHierarchy;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        public override Bounds bounds => new Bounds(transform.TransformPoint(center), Vector3.Scale(size, transform.lossyScale));
    }

    public class CharacterController : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        public float height = 2;
        public float stepOffset = 0.3f;
        public bool isGrounded { get; private set; }
        public CollisionFlags collisionFlags { get; private set; }
        public Vector3 velocity { get; private set; }

        /// <summary>
        /// The controller is an axis-aligned box, radius*2 wide and height tall, unlike Unity's
        /// capsule, so its corners catch on edges that Unity's rounded shape would slide past.
        /// </summary>
        public override Bounds bounds => new Bounds(transform.position + center, new Vector3(radius * 2, height, radius * 2));

        /// <summary>The solid colliders, gathered once per Move.</summary>
        [NonSerialized] List<Collider> solids;

        bool Free(Vector3 offset)
        {
            var b = bounds;
            var skin = new Vector3(0.01f, 0.01f, 0.01f);
            return !solids.Any(c => c.OverlapsBox(b.min + offset + skin, b.max + offset - skin));
        }

        /// <summary>The largest share of the motion that stays free, found by halving.</summary>
        float Sweep(Vector3 motion)
        {
            if (Free(motion)) return 1;
            float lo = 0, hi = 1;
            for (int i = 0; i < 12; i++)
            {
                var mid = (lo + hi) / 2;
                if (Free(motion * mid)) lo = mid; else hi = mid;
            }
            return lo;
        }

        /// <summary>
        /// Unlike Unity's single swept move with sliding and slopeLimit, the motion here is applied
        /// along x, then z, then y. Each part is cut short by 12 halvings of a box test, so it
        /// stops within 1/4096 of the blocked step. A blocked sideways step is climbed in 0.05
        /// rises up to stepOffset.
        /// </summary>
        public CollisionFlags Move(Vector3 motion)
        {
            solids = Physics.Solids(this).ToList();
            var start = transform.position;
            var flags = CollisionFlags.None;
            foreach (var axis in new[] { Vector3.right, Vector3.forward })
            {
                var step = axis * Vector3.Dot(motion, axis);
                if (step.sqrMagnitude < 1e-12f) continue;
                var share = Sweep(step);
                if (share < 1)
                {
                    for (float rise = 0.05f; rise <= stepOffset + 1e-4f; rise += 0.05f)
                        if (Free(Vector3.up * rise) && Free(Vector3.up * rise + step))
                        {
                            transform.position += Vector3.up * rise;
                            share = 1;
                            break;
                        }
                }
                if (share < 1) flags |= CollisionFlags.Sides;
                transform.position += step * share;
            }
            var vertical = Vector3.up * motion.y;
            var free = Sweep(vertical);
            if (free < 1) flags |= motion.y < 0 ? CollisionFlags.Below : CollisionFlags.Above;
            transform.position += vertical * free;
            isGrounded = (flags & CollisionFlags.Below) != 0;
            collisionFlags = flags;
            velocity = Time.deltaTime > 0 ? (transform.position - start) / Time.deltaTime : Vector3.zero;
            return flags;
        }
    }

    public class Rigidbody : Component
    {
        public float mass = 1;
        public bool isKinematic;
        public bool useGravity = true;
        public Vector3 velocity;

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic) return;
            // Velocity changes at once here. Unity gathers forces and applies them in the next
            // physics step, so velocity read straight after AddForce differs.
            velocity += mode switch
            {
                ForceMode.Impulse => force / mass,
                ForceMode.VelocityChange => force,
                ForceMode.Acceleration => force * Time.fixedDeltaTime,
                _ => force / mass * Time.fixedDeltaTime
            };
        }
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
        public const int DefaultRaycastLayers = ~4;
        static readonly HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        static Physics()
        {
            EngineLoop.PhysicsStep += Step;
        }

        static IEnumerable<Collider> All => GameObject.all.ToList().SelectMany(g => g.components.OfType<Collider>()).Where(c => c.Active);
        static bool InMask(Collider c, int mask) => (mask & (1 << c.gameObject.layer)) != 0;

        internal static IEnumerable<Collider> Solids(Component self) =>
            All.Where(c => !c.isTrigger && c.gameObject.transform.root != self.transform.root && !(c is CharacterController && self is Rigidbody));

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = default;
            var best = float.PositiveInfinity;
            foreach (var c in All.Where(c => InMask(c, layerMask)))
                if (c.Raycast(ray, out var h, maxDistance) && h.distance < best)
                {
                    best = h.distance;
                    hitInfo = h;
                }
            return best < float.PositiveInfinity;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) =>
            Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask);

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = DefaultRaycastLayers) =>
            All.Where(c => InMask(c, layerMask) && c.OverlapsSphere(position, radius)).ToArray();

        /// <summary>Does the point of the box nearest to centre lie within radius?</summary>
        internal static bool InSphere(Bounds box, Vector3 centre, float radius)
        {
            var nearest = centre;
            for (int i = 0; i < 3; i++) nearest[i] = Mathf.Clamp(centre[i], box.min[i], box.max[i]);
            return (nearest - centre).sqrMagnitude <= radius * radius;
        }

        public static int OverlapSphereNonAlloc(Vector3 position, float radius, Collider[] results, int layerMask = DefaultRaycastLayers)
        {
            var found = OverlapSphere(position, radius, layerMask);
            int n = Math.Min(found.Length, results.Length);
            Array.Copy(found, results, n);
            return n;
        }

        /// <summary>One physics step: non-kinematic bodies fall and move, then trigger contacts are raised.</summary>
        static void Step(float dt)
        {
            foreach (var rb in GameObject.all.ToList().SelectMany(g => g.components.OfType<Rigidbody>()).ToList())
            {
                if (rb.isKinematic || rb.destroyed || !rb.gameObject.activeInHierarchy) continue;
                if (rb.useGravity) rb.velocity += gravity * dt;
                var body = rb.GetComponentsInChildren<Collider>().Where(c => c.Active && !c.isTrigger).ToList();
                var move = rb.velocity * dt;
                foreach (var axis in new[] { Vector3.right, Vector3.up, Vector3.forward })
                {
                    var step = axis * Vector3.Dot(move, axis);
                    if (step.sqrMagnitude < 1e-12f) continue;
                    if (body.Any(b => Solids(rb).Any(s => s.OverlapsBox(b.bounds.min + step, b.bounds.max + step))))
                    {
                        rb.velocity -= axis * Vector3.Dot(rb.velocity, axis);
                        // A blocked vertical step also halves the whole remaining velocity here.
                        // This is a fixed damping, where Unity takes friction and bounce from
                        // physic materials.
                        if (axis == Vector3.up) rb.velocity *= 0.5f;
                        continue;
                    }
                    rb.transform.position += step;
                }
            }

            var colliders = All.ToList();
            foreach (var a in colliders.Where(c => c.isTrigger))
                foreach (var b in colliders)
                {
                    if (a == b || a.transform.root == b.transform.root || (b.isTrigger && b.GetInstanceID() < a.GetInstanceID())) continue;
                    if (!(b is CharacterController) && a.GetComponentInParent<Rigidbody>() == null && b.GetComponentInParent<Rigidbody>() == null) continue;
                    var box = a.bounds;
                    // A contact that ends is only forgotten here. Unity raises OnTriggerExit, and
                    // OnTriggerStay while it lasts.
                    if (!b.OverlapsBox(box.min, box.max)) touching.Remove((a, b));
                    else if (touching.Add((a, b)))
                    {
                        Notify(a, b);
                        Notify(b, a);
                    }
                }
        }

        static void Notify(Collider a, Collider other)
        {
            foreach (var m in a.gameObject.GetComponents<MonoBehaviour>())
                if (!a.destroyed && a.gameObject.activeInHierarchy) EngineLoop.Send(m, "OnTriggerEnter", other);
        }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000;
        /// <summary>
        /// This aspect is read-only and taken from the screen size, whereas Unity's Camera.aspect
        /// can also be set.
        /// </summary>
        public float aspect => (float)Screen.width / Screen.height;

        public static Camera main => GameObject.all.Where(g => g.activeInHierarchy && g.tag == "MainCamera")
            .Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c && c.enabled);

        public Ray ViewportPointToRay(Vector3 p)
        {
            var tan = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            var dir = transform.rotation * new Vector3((2 * p.x - 1) * tan * aspect, (2 * p.y - 1) * tan, 1);
            return new Ray(transform.position + dir * nearClipPlane, dir);
        }

        public Ray ScreenPointToRay(Vector3 p) => ViewportPointToRay(new Vector3(p.x / Screen.width, p.y / Screen.height, 0));
    }
}

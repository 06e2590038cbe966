// Stand-in for Unity's physics (Rigidbody, colliders, Physics queries, Collision): no solver.
// Bodies move by their velocity each fixed step; casts test the colliders' world bounds; triggers
// enter, stay and exit from bounds overlap. Collision messages come from the host.
namespace UnityEngine
{
    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }
    public enum RigidbodyInterpolation { None, Interpolate, Extrapolate }
    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }
    public enum PhysicMaterialCombine { Average, Minimum, Multiply, Maximum }

    public class PhysicMaterial : Object
    {
        public float staticFriction { get; set; } = 0.6f;
        public PhysicMaterialCombine frictionCombine { get; set; }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        /// <summary>
        /// Mass is fixed at 1 with no public property, unlike Unity's settable Rigidbody.mass, so
        /// Force and Impulse act like Acceleration and VelocityChange here.
        /// </summary>
        float mass = 1f;
        public bool useGravity { get; set; } = true;
        public bool isKinematic { get; set; }
        public RigidbodyInterpolation interpolation { get; set; }
        /// <summary>
        /// Reads and writes the Transform directly, whereas in Unity a set Rigidbody.position
        /// reaches the Transform only after the next physics step.
        /// </summary>
        public Vector3 position { get => transform.position; set => transform.position = value; }
        public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }

        /// <summary>
        /// Teleports at once, even a non-kinematic body, whereas Unity moves a kinematic body there
        /// during the next physics step.
        /// </summary>
        public void MovePosition(Vector3 target) => transform.position = target;
        public void AddForce(Vector3 force) => AddForce(force, ForceMode.Force);
        public void AddForce(float x, float y, float z, ForceMode mode = ForceMode.Force) => AddForce(new Vector3(x, y, z), mode);
        public void AddForce(Vector3 force, ForceMode mode)
        {
            // Velocity changes at once here; in Unity an added force changes velocity only when
            // the next simulation step runs.
            if (!isKinematic) velocity += Change(force, mode);
        }
        /// <summary>
        /// The position is ignored, so no torque results, whereas Unity adds torque when the point
        /// is off the centre of mass.
        /// </summary>
        public void AddForceAtPosition(Vector3 force, Vector3 position) => AddForce(force, ForceMode.Force);
        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            // Torque is divided by the fixed mass of 1, not by the inertia tensor Unity uses.
            if (!isKinematic) angularVelocity += Change(torque, mode);
        }

        /// <summary>The change of speed a force or torque makes in one fixed step, by its mode.</summary>
        Vector3 Change(Vector3 amount, ForceMode mode) => mode switch
        {
            ForceMode.Force => amount * (Time.fixedDeltaTime / mass),
            ForceMode.Acceleration => amount * Time.fixedDeltaTime,
            ForceMode.Impulse => amount / mass,
            _ => amount
        };
        public void AddTorque(float x, float y, float z, ForceMode mode = ForceMode.Force) => AddTorque(new Vector3(x, y, z), mode);
        public void AddRelativeTorque(float x, float y, float z, ForceMode mode = ForceMode.Force) => AddTorque(transform.TransformDirection(new Vector3(x, y, z)), mode);

        internal void Integrate(float dt)
        {
            if (isKinematic) return;
            // No drag, angular drag, collision response or interpolation is applied here, unlike
            // Unity.
            if (useGravity) velocity += Physics.gravity * dt;
            transform.position += velocity * dt;
            if (angularVelocity != Vector3.zero)
                transform.rotation = Quaternion.Euler(angularVelocity * (Mathf.Rad2Deg * dt)) * transform.rotation;
        }
    }

    public abstract class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public PhysicMaterial material { get; set; } = new PhysicMaterial();
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();
        public abstract Bounds bounds { get; }

        internal bool Live => enabled && !destroyed && gameObject.activeInHierarchy;

        protected Bounds WorldBox(Vector3 center, Vector3 size)
        {
            Vector3 half = size * 0.5f;
            Bounds b = new Bounds(transform.TransformPoint(center), Vector3.zero);
            for (int i = 0; i < 8; i++)
                b.Encapsulate(transform.TransformPoint(center + new Vector3((i & 1) == 0 ? -half.x : half.x, (i & 2) == 0 ? -half.y : half.y, (i & 4) == 0 ? -half.z : half.z)));
            return b;
        }
        protected float MaxScale { get { Vector3 s = transform.lossyScale; return Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z)); } }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        public override Bounds bounds => WorldBox(center, size);
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public override Bounds bounds => new Bounds(transform.TransformPoint(center), Vector3.one * (2 * radius * MaxScale));
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public override Bounds bounds
        {
            get
            {
                // Always upright along local y and ignores rotation, whereas Unity's capsule
                // bounds follow its direction property and the rotation.
                float r = radius * MaxScale, h = Mathf.Max(height * Mathf.Abs(transform.lossyScale.y), 2 * r);
                return new Bounds(transform.TransformPoint(center), new Vector3(2 * r, h, 2 * r));
            }
        }
    }

    public class SpringJoint : Component
    {
        public Vector3 connectedAnchor { get; set; }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; set; }
        /// <summary>
        /// Always the collider's Transform, whereas Unity returns the attached Rigidbody's
        /// Transform when there is one.
        /// </summary>
        public Transform transform => collider?.transform;
        public Rigidbody rigidbody => collider?.attachedRigidbody;
    }

    public struct ContactPoint
    {
        public ContactPoint(Vector3 point, Vector3 normal) { this.point = point; this.normal = normal; }
        public Vector3 point { get; }
        public Vector3 normal { get; }
    }

    /// <summary>Built by the host (a test) and sent as OnCollisionEnter/Stay: there is no solver.</summary>
    public class Collision
    {
        public Collision(Collider collider, Vector3 relativeVelocity, params ContactPoint[] contacts)
        {
            this.collider = collider;
            this.relativeVelocity = relativeVelocity;
            this.contacts = contacts;
        }
        public Collider collider { get; }
        public GameObject gameObject => collider.gameObject;
        public Transform transform => collider.transform;
        public Rigidbody rigidbody => collider.attachedRigidbody;
        public Vector3 relativeVelocity { get; }
        public ContactPoint[] contacts { get; }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        static readonly HashSet<(int, int)> ignoredLayers = new HashSet<(int, int)>();
        static readonly HashSet<(Collider, Collider)> ignoredPairs = new HashSet<(Collider, Collider)>();
        static readonly HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        public static Vector3 gravity { get; set; } = new Vector3(0, -9.81f, 0);

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            var key = (Math.Min(layer1, layer2), Math.Max(layer1, layer2));
            if (ignore) ignoredLayers.Add(key); else ignoredLayers.Remove(key);
        }
        public static bool GetIgnoreLayerCollision(int layer1, int layer2) => ignoredLayers.Contains((Math.Min(layer1, layer2), Math.Max(layer1, layer2)));
        public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore = true)
        {
            if (ignore) { ignoredPairs.Add((collider1, collider2)); ignoredPairs.Add((collider2, collider1)); }
            else { ignoredPairs.Remove((collider1, collider2)); ignoredPairs.Remove((collider2, collider1)); }
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
            Cast(origin, direction, Vector3.zero, maxDistance, layerMask, queryTriggerInteraction, out _);
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
            Cast(origin, direction, Vector3.zero, maxDistance, layerMask, queryTriggerInteraction, out hitInfo);
        public static bool Raycast(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
            Cast(ray.origin, ray.direction, Vector3.zero, maxDistance, layerMask, queryTriggerInteraction, out _);
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
            Cast(ray.origin, ray.direction, Vector3.zero, maxDistance, layerMask, queryTriggerInteraction, out hitInfo);
        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
            Cast(origin, direction, Vector3.one * radius, maxDistance, layerMask, queryTriggerInteraction, out hitInfo);
        public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
            Cast(ray.origin, ray.direction, Vector3.one * radius, maxDistance, layerMask, queryTriggerInteraction, out hitInfo);
        /// <summary>
        /// The orientation is ignored and the box is swept axis-aligned, unlike Unity's BoxCast.
        /// </summary>
        public static bool BoxCast(Vector3 center, Vector3 halfExtents, Vector3 direction, out RaycastHit hitInfo, Quaternion orientation, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
            Cast(center, direction, halfExtents, maxDistance, layerMask, queryTriggerInteraction, out hitInfo);
        public static bool Linecast(Vector3 start, Vector3 end, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
            Cast(start, end - start, Vector3.zero, (end - start).magnitude, layerMask, queryTriggerInteraction, out _);

        /// <summary>Sweeps a box of the given half extents along the ray against every live
        /// collider's world bounds; a collider the sweep starts inside is not hit, as in Unity.</summary>
        static bool Cast(Vector3 origin, Vector3 direction, Vector3 halfExtents, float maxDistance, int layerMask, QueryTriggerInteraction qti, out RaycastHit hit)
        {
            hit = default;
            if (direction == Vector3.zero) return false;
            Vector3 dir = direction.normalized;
            // UseGlobal always counts as Collide here, and there is no Physics.queriesHitTriggers
            // setting to change that.
            bool hitTriggers = qti == QueryTriggerInteraction.Collide || qti == QueryTriggerInteraction.UseGlobal;
            float best = float.PositiveInfinity;
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
            {
                if (!c.Live || (c.isTrigger && !hitTriggers) || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
                // Tests the world bounds box, not the real shape, so spheres and capsules are hit
                // at their box corners, and a sphere cast sweeps a cube.
                Bounds b = c.bounds;
                b.Expand(halfExtents * 2);
                if (b.Contains(origin)) continue;
                if (!b.IntersectRay(new Ray(origin, dir), out float d) || d > maxDistance || d >= best) continue;
                best = d;
                Vector3 p = origin + dir * d;
                // The normal is the box face's axis normal, not the surface normal Unity reports
                // for round shapes.
                hit = new RaycastHit { point = p, distance = d, collider = c, normal = FaceNormal(b, p) };
            }
            return hit.collider != null;
        }

        static Vector3 FaceNormal(Bounds b, Vector3 p)
        {
            Vector3 local = p - b.center, e = b.extents;
            float x = e.x == 0 ? 0 : Mathf.Abs(local.x / e.x), y = e.y == 0 ? 0 : Mathf.Abs(local.y / e.y), z = e.z == 0 ? 0 : Mathf.Abs(local.z / e.z);
            if (y >= x && y >= z) return new Vector3(0, Mathf.Sign(local.y), 0);
            return x >= z ? new Vector3(Mathf.Sign(local.x), 0, 0) : new Vector3(0, 0, Mathf.Sign(local.z));
        }

        internal static void ResetState()
        {
            ignoredLayers.Clear(); ignoredPairs.Clear(); touching.Clear();
            gravity = new Vector3(0, -9.81f, 0);
        }

        /// <summary>One fixed step: bodies move, then trigger pairs enter, stay and exit.</summary>
        internal static void Step()
        {
            foreach (Rigidbody body in Object.FindObjectsOfType<Rigidbody>()) body.Integrate(Time.fixedDeltaTime);
            Collider[] live = Object.FindObjectsOfType<Collider>().Where(c => c.Live).ToArray();
            Rigidbody[] bodies = live.Select(c => c.attachedRigidbody).ToArray();
            Bounds[] boxes = live.Select(c => c.bounds).ToArray();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < live.Length; i++)
                for (int j = i + 1; j < live.Length; j++)
                {
                    Collider a = live[i], b = live[j];
                    if (!a.isTrigger && !b.isTrigger) continue;
                    Rigidbody ra = bodies[i], rb = bodies[j];
                    if ((ra == null && rb == null) || (ra != null && ra == rb)) continue;
                    if (GetIgnoreLayerCollision(a.gameObject.layer, b.gameObject.layer) || ignoredPairs.Contains((a, b))) continue;
                    if (boxes[i].Intersects(boxes[j])) now.Add((a, b));
                }
            foreach (var pair in now)
                SendPair(pair, touching.Contains(pair) || touching.Contains((pair.Item2, pair.Item1)) ? "OnTriggerStay" : "OnTriggerEnter");
            foreach (var pair in touching.ToList())
                if (!now.Contains(pair) && !now.Contains((pair.Item2, pair.Item1)) && pair.Item1.Live && pair.Item2.Live)
                    SendPair(pair, "OnTriggerExit");
            touching.Clear();
            touching.UnionWith(now);
        }

        static void SendPair((Collider a, Collider b) pair, string message)
        {
            SendTo(pair.a, pair.b, message);
            SendTo(pair.b, pair.a, message);
        }

        static void SendTo(Collider self, Collider other, string message)
        {
            EngineHost.Message(self.gameObject, message, other);
            Rigidbody body = self.attachedRigidbody;
            if (body != null && body.gameObject != self.gameObject) EngineHost.Message(body.gameObject, message, other);
        }
    }
}

// Stand-in for the engine's physics (UnityEngine): plain, with no solver and no collision
// response. After each fixed step non-kinematic rigidbodies move by their velocity (gravity,
// forces) and stop on the top of a fixed collider they come down onto; wheels that touch one
// drive, brake and steer their body (no suspension, no slip, no tipping over); colliders overlap
// by their world bounds and get the trigger / collision messages (one side needs a Rigidbody or a
// CharacterController, as in the engine); Raycast, BoxCast and SphereCast test the same boxes.
// Not the engine's code.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Impulse = 1, Acceleration = 5 }
    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }
    public enum RigidbodyInterpolation { Interpolate = 1 }
    public enum CollisionDetectionMode { ContinuousDynamic = 2 }
    [Flags] public enum CollisionFlags { Below = 4 }

    public abstract class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();
        /// <summary>The world box the overlap and cast tests use.</summary>
        public abstract Bounds bounds { get; }
        internal bool Live => enabled && !destroyed && gameObject.activeInHierarchy;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        public override Bounds bounds => Renderer.WorldBox(transform, new Bounds(center, size));
    }
    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        public override Bounds bounds
        {
            get
            {
                var s = transform.lossyScale;
                float r = radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
                return new Bounds(transform.TransformPoint(center), Vector3.one * (2f * r));
            }
        }
    }
    public class CapsuleCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f, height = 2f;
        public int direction = 1;
        public override Bounds bounds
        {
            get
            {
                var size = Vector3.one * (2f * radius);
                size[direction] = Mathf.Max(height, 2f * radius);
                return Renderer.WorldBox(transform, new Bounds(center, size));
            }
        }
    }

    public class CharacterController : Collider
    {
        public Vector3 center;
        public float radius = 0.5f, height = 2f;
        public Vector3 velocity { get; private set; }
        /// <summary>
        /// This is always true in the stub and Move never changes it, unlike Unity, where it tells
        /// whether the last move touched ground below.
        /// </summary>
        public bool isGrounded { get; private set; } = true;
        public override Bounds bounds
        {
            get
            {
                var size = new Vector3(2f * radius, Mathf.Max(height, 2f * radius), 2f * radius);
                return Renderer.WorldBox(transform, new Bounds(center, size));
            }
        }
        /// <summary>Moves the transform at once by motion.</summary>
        public CollisionFlags Move(Vector3 motion)
        {
            // Unity's Move stops at colliders, slides along them and returns the sides it hit;
            // here the transform moves the whole way through anything, and Below is always
            // returned.
            transform.position += motion;
            velocity = Time.deltaTime > 0 ? motion / Time.deltaTime : Vector3.zero;
            return CollisionFlags.Below;
        }
        /// <summary>Moves by speed for this frame's time (no gravity: nothing here to land on).</summary>
        public bool SimpleMove(Vector3 speed)
        {
            speed.y = 0;
            Move(speed * Time.deltaTime);
            return isGrounded;
        }
    }

    [Serializable]
    public struct WheelFrictionCurve
    {
        public float stiffness;
    }
    public class WheelCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        public float motorTorque, brakeTorque, steerAngle;
        public WheelFrictionCurve forwardFriction = new WheelFrictionCurve { stiffness = 1f };
        public WheelFrictionCurve sidewaysFriction = new WheelFrictionCurve { stiffness = 1f };
        public override Bounds bounds => new Bounds(transform.TransformPoint(center), Vector3.one * (2f * radius));
        /// <summary>The wheel's transform pose, turned by the steer angle.</summary>
        public void GetWorldPose(out Vector3 pos, out Quaternion quat)
        {
            pos = transform.TransformPoint(center);
            // Unlike Unity's pose, this leaves out the wheel's spin about its axle and any
            // suspension travel.
            quat = transform.rotation * Quaternion.Euler(0, steerAngle, 0);
        }
    }
    public struct SoftJointLimit { public float limit; }

    public class Joint : Component
    {
        public Rigidbody connectedBody;
        public Vector3 axis = Vector3.right;
    }
    public class CharacterJoint : Joint
    {
        public SoftJointLimit lowTwistLimit, highTwistLimit, swing1Limit, swing2Limit;
        public bool enableProjection;
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity, angularVelocity, centerOfMass;
        public float mass = 1f, drag, angularDrag = 0.05f;
        public bool useGravity = true, isKinematic;
        public RigidbodyInterpolation interpolation;
        public CollisionDetectionMode collisionDetectionMode;
        internal Vector3 force, torque;
        public Vector3 worldCenterOfMass => transform.TransformPoint(centerOfMass);

        static Vector3 Change(Vector3 f, ForceMode mode, float mass, float dt) =>
            mode == ForceMode.Force ? f * (dt / mass) : mode == ForceMode.Acceleration ? f * dt
            : mode == ForceMode.Impulse ? f / mass : f;
        public void AddForce(Vector3 f, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic) return;
            // The velocity changes at once here, while Unity gathers forces and applies them
            // during the next physics step.
            velocity += Change(f, mode, Mathf.Max(1e-4f, mass), Time.fixedDeltaTime);
        }
        public void AddTorque(Vector3 t, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic) return;
            // The angular change is divided by mass here, not by the inertia tensor as in Unity.
            angularVelocity += Change(t, mode, Mathf.Max(1e-4f, mass), Time.fixedDeltaTime);
        }
        public void AddForceAtPosition(Vector3 f, Vector3 point, ForceMode mode = ForceMode.Force)
        {
            AddForce(f, mode);
            AddTorque(Vector3.Cross(point - worldCenterOfMass, f), mode);
        }
        public void MoveRotation(Quaternion r) => transform.rotation = r;
    }

    public class Collision
    {
        public Collider collider { get; internal set; }
        public Rigidbody rigidbody => collider?.attachedRigidbody;
        public Transform transform => collider?.transform;
    }

    public struct RaycastHit
    {
        public Vector3 point, normal;
        public float distance;
        public Collider collider { get; set; }
        public Rigidbody rigidbody => collider?.attachedRigidbody;
        public Transform transform => collider?.transform;
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
        public static bool queriesHitTriggers = true;
        public const int DefaultRaycastLayers = -5;
        static readonly Dictionary<(Collider, Collider), bool> _contacts = new Dictionary<(Collider, Collider), bool>();

        internal static void Reset() { _contacts.Clear(); gravity = new Vector3(0, -9.81f, 0); queriesHitTriggers = true; }
        internal static void Forget(GameObject go)
        {
            foreach (var k in _contacts.Keys.Where(k => k.Item1.gameObject == go || k.Item2.gameObject == go).ToArray())
                _contacts.Remove(k);
        }

        static Collider[] LiveColliders() =>
            Object.FindObjectsOfType<Collider>().Where(c => c.Live).ToArray();

        /// <summary>One physics step: move the bodies, then send the overlap messages.</summary>
        internal static void Simulate(float dt)
        {
            var cols = LiveColliders();
            var solid = cols.Where(c => !c.isTrigger).ToLookup(c => c.attachedRigidbody);
            var floors = solid[null].Where(c => !(c is CharacterController)).ToArray();
            foreach (var rb in Object.FindObjectsOfType<Rigidbody>())
            {
                if (rb.isKinematic) continue;
                var own = solid[rb].ToArray();
                Drive(rb, own.OfType<WheelCollider>().ToArray(), floors, dt);
                if (rb.useGravity) rb.velocity += gravity * dt;
                if (rb.drag > 0) rb.velocity *= 1f / (1f + rb.drag * dt);
                if (rb.angularDrag > 0) rb.angularVelocity *= 1f / (1f + rb.angularDrag * dt);
                var v = rb.velocity;
                rb.transform.position += v * dt;
                var w = rb.angularVelocity;
                if (w.sqrMagnitude > 1e-10f)
                    rb.transform.rotation = Quaternion.AngleAxis(w.magnitude * dt * Mathf.Rad2Deg, w) * rb.transform.rotation;
                // A body that came down onto a floor this step stops on its top.
                float lift = 0;
                foreach (var c in own)
                {
                    var b = c.bounds;
                    foreach (var f in floors)
                    {
                        float top = f.bounds.max.y;
                        if (Over(b, f.bounds) && b.min.y < top && b.min.y - v.y * dt >= top - Touch) lift = Mathf.Max(lift, top - b.min.y);
                    }
                }
                if (lift > 0)
                {
                    rb.transform.position += Vector3.up * lift;
                    if (rb.velocity.y < 0) rb.velocity = new Vector3(rb.velocity.x, 0, rb.velocity.z);
                }
            }

            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < cols.Length; i++)
                for (int j = i + 1; j < cols.Length; j++)
                {
                    Collider a = cols[i], b = cols[j];
                    var ra = a.attachedRigidbody; var rb = b.attachedRigidbody;
                    if (ra != null && ra == rb) continue;
                    bool aMoves = ra != null || a is CharacterController, bMoves = rb != null || b is CharacterController;
                    if (!aMoves && !bMoves) continue;
                    bool trigger = a.isTrigger || b.isTrigger;
                    if (!trigger && !(ra != null && !ra.isKinematic) && !(rb != null && !rb.isKinematic)) continue;
                    if (!a.bounds.Intersects(b.bounds)) continue;
                    var key = a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a);
                    now.Add(key);
                    bool known = _contacts.ContainsKey(key);
                    _contacts[key] = trigger;
                    // Trigger pairs get Enter and then Stay on every step, but solid pairs get
                    // only OnCollisionEnter: unlike Unity, this stub never sends OnCollisionStay
                    // or OnCollisionExit.
                    if (trigger) Pair(key.Item1, key.Item2, known ? "OnTriggerStay" : "OnTriggerEnter");
                    else if (!known) CollisionEnter(key.Item1, key.Item2);
                }
            foreach (var k in _contacts.Keys.ToArray())
            {
                if (now.Contains(k)) continue;
                bool trig = _contacts[k];
                _contacts.Remove(k);
                if (trig && k.Item1.Live && k.Item2.Live) Pair(k.Item1, k.Item2, "OnTriggerExit");
            }
        }

        const float Touch = 0.01f;
        static bool Over(Bounds a, Bounds b) =>
            a.min.x <= b.max.x && a.max.x >= b.min.x && a.min.z <= b.max.z && a.max.z >= b.min.z;

        /// <summary>The wheels that touch a floor push their body along their heading with
        /// motorTorque / radius, brake it down to a stop with brakeTorque / radius, and turn it
        /// toward the steered wheels at forward speed × tan(steer) / wheelbase.</summary>
        static void Drive(Rigidbody rb, WheelCollider[] wheels, Collider[] floors, float dt)
        {
            var grounded = wheels.Where(w => floors.Any(f => Over(w.bounds, f.bounds) && Mathf.Abs(w.bounds.min.y - f.bounds.max.y) <= Touch)).ToArray();
            if (grounded.Length == 0) return;
            float mass = Mathf.Max(1e-4f, rb.mass), brake = 0, steer = 0;
            foreach (var w in grounded)
            {
                rb.velocity += w.transform.rotation * Quaternion.Euler(0, w.steerAngle, 0) * Vector3.forward * (w.motorTorque / w.radius * dt / mass);
                brake += w.brakeTorque / w.radius * dt / mass;
                if (Mathf.Abs(w.steerAngle) > Mathf.Abs(steer)) steer = w.steerAngle;
            }
            var v = rb.velocity;
            var planar = new Vector3(v.x, 0, v.z);
            planar = planar.magnitude <= brake ? Vector3.zero : planar - planar.normalized * brake;
            rb.velocity = planar + Vector3.up * v.y;
            var z = wheels.Select(w => rb.transform.InverseTransformPoint(w.transform.position).z).ToArray();
            float wheelbase = z.Max() - z.Min();
            if (steer == 0 || wheelbase <= 0) return;
            float yaw = Vector3.Dot(rb.velocity, rb.transform.forward) * Mathf.Tan(steer * Mathf.Deg2Rad) / wheelbase * dt * Mathf.Rad2Deg;
            var turn = Quaternion.Euler(0, yaw, 0);
            rb.transform.rotation = turn * rb.transform.rotation;
            rb.velocity = turn * rb.velocity;
        }

        static void Pair(Collider a, Collider b, string message)
        {
            Deliver(a, message, b);
            Deliver(b, message, a);
        }
        static void Deliver(Collider self, string message, object arg)
        {
            if (!self.Live) return;
            var targets = new List<GameObject> { self.gameObject };
            var rb = self.attachedRigidbody;
            if (rb != null && rb.gameObject != self.gameObject) targets.Add(rb.gameObject);
            foreach (var go in targets)
                foreach (var mb in go.GetComponents<MonoBehaviour>())
                    if (mb.enabled && !go.destroyed && go.activeInHierarchy) Host.Send(mb, message, arg);
        }
        static void CollisionEnter(Collider a, Collider b)
        {
            Deliver(a, "OnCollisionEnter", new Collision { collider = b });
            Deliver(b, "OnCollisionEnter", new Collision { collider = a });
        }

        // ----- queries -----
        static bool HitsTriggers(QueryTriggerInteraction q) => q == QueryTriggerInteraction.Collide || (q == QueryTriggerInteraction.UseGlobal && queriesHitTriggers);

        /// <summary>Ray against a box (slab test). A ray that starts inside the box does not hit it.</summary>
        static bool RayBox(Vector3 o, Vector3 d, Bounds b, float max, out float dist, out Vector3 normal)
        {
            dist = 0; normal = Vector3.zero;
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            int axisHit = 0; float sign = 0;
            for (int i = 0; i < 3; i++)
            {
                float oi = o[i], di = d[i], lo = b.min[i], hi = b.max[i];
                if (Math.Abs(di) < 1e-8f) { if (oi < lo || oi > hi) return false; continue; }
                float t1 = (lo - oi) / di, t2 = (hi - oi) / di;
                float s = -1f;
                if (t1 > t2) { var tmp = t1; t1 = t2; t2 = tmp; s = 1f; }
                if (t1 > tmin) { tmin = t1; axisHit = i; sign = s; }
                if (t2 < tmax) tmax = t2;
                if (tmin > tmax) return false;
            }
            if (tmin < 0 || tmin > max) return false;
            dist = tmin;
            normal = Vector3.zero; normal[axisHit] = sign;
            return true;
        }

        static List<RaycastHit> Cast(Vector3 origin, Vector3 direction, Vector3 halfExtents, float maxDistance, QueryTriggerInteraction q, bool includeStartOverlaps)
        {
            var dir = direction.normalized;
            var hits = new List<RaycastHit>();
            bool triggers = HitsTriggers(q);
            foreach (var c in LiveColliders())
            {
                if (c.isTrigger && !triggers) continue;
                var b = c.bounds;
                b.extents += halfExtents;
                if (b.Contains(origin))
                {
                    if (includeStartOverlaps) hits.Add(new RaycastHit { collider = c, distance = 0, point = Vector3.zero, normal = -dir });
                    continue;
                }
                if (RayBox(origin, dir, b, maxDistance, out var dist, out var n))
                {
                    var center = origin + dir * dist;
                    hits.Add(new RaycastHit { collider = c, distance = dist, normal = n, point = c.bounds.ClosestPoint(center) });
                }
            }
            hits.Sort((x, y) => x.distance.CompareTo(y.distance));
            return hits;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            // layerMask is ignored here and every live collider is tested, unlike Unity, which
            // skips colliders on layers outside the mask.
            var hits = Cast(origin, direction, Vector3.zero, maxDistance, queryTriggerInteraction, false);
            hitInfo = hits.FirstOrDefault();
            return hits.Count > 0;
        }

        static int Fill(List<RaycastHit> hits, RaycastHit[] results)
        {
            int n = Math.Min(hits.Count, results.Length);
            for (int i = 0; i < n; i++) results[i] = hits[i];
            return n;
        }
        /// <summary>A box swept along direction; colliders it overlaps at the start count at distance 0.</summary>
        public static int BoxCastNonAlloc(Vector3 center, Vector3 halfExtents, Vector3 direction, RaycastHit[] results, Quaternion orientation, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            var box = new Bounds(Vector3.zero, Vector3.zero);
            for (int i = 0; i < 8; i++)
                box.Encapsulate(orientation * new Vector3((i & 1) == 0 ? -halfExtents.x : halfExtents.x, (i & 2) == 0 ? -halfExtents.y : halfExtents.y, (i & 4) == 0 ? -halfExtents.z : halfExtents.z));
            // The rotated box is widened to an axis-aligned box before the sweep, where Unity
            // sweeps the oriented box. The results also come sorted by distance, while Unity
            // leaves the order of NonAlloc results undefined.
            return Fill(Cast(center, direction, box.extents, maxDistance, queryTriggerInteraction, true), results);
        }
        /// <summary>A sphere swept along direction; colliders it overlaps at the start count at distance 0.</summary>
        public static int SphereCastNonAlloc(Vector3 origin, float radius, Vector3 direction, RaycastHit[] results, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
            Fill(Cast(origin, direction, Vector3.one * radius, maxDistance, queryTriggerInteraction, true), results);
    }
}

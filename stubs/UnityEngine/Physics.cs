// Stand-in for the Unity engine: colliders as boxes, ray/sphere casts, CharacterController, Rigidbody, triggers.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct LayerMask
    {
        int mask;
        public int value { get => mask; set => mask = value; }
        public static implicit operator int(LayerMask m) => m.mask;
        public static implicit operator LayerMask(int v) => new LayerMask { mask = v };
    }

    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; internal set; }
        public Transform transform => collider != null ? collider.transform : null;
    }

    // Every collider is taken as a box in its object's space (sphere and capsule by their bounding box),
    // placed in the world by the object's position, rotation and lossy scale.
    public abstract class Collider : Component
    {
        protected Collider() { Physics.colliders.Add(this); }

        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        internal abstract void LocalBox(out Vector3 center, out Vector3 size);

        internal bool Usable => enabled && !destroyed && go.activeInHierarchy && go.InScene;

        internal void WorldBox(out Vector3 center, out Quaternion rot, out Vector3 half)
        {
            LocalBox(out var c, out var s);
            var t = transform;
            center = t.TransformPoint(c);
            rot = t.rotation;
            Vector3 ls = t.lossyScale;
            half = new Vector3(Math.Abs(s.x * ls.x), Math.Abs(s.y * ls.y), Math.Abs(s.z * ls.z)) * 0.5f;
        }

        internal void WorldAabb(out Vector3 min, out Vector3 max)
        {
            WorldBox(out var c, out var r, out var h);
            Vector3 ax = r * new Vector3(h.x, 0f, 0f), ay = r * new Vector3(0f, h.y, 0f), az = r * new Vector3(0f, 0f, h.z);
            var e = new Vector3(Math.Abs(ax.x) + Math.Abs(ay.x) + Math.Abs(az.x), Math.Abs(ax.y) + Math.Abs(ay.y) + Math.Abs(az.y), Math.Abs(ax.z) + Math.Abs(ay.z) + Math.Abs(az.z));
            min = c - e;
            max = c + e;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        internal override void LocalBox(out Vector3 c, out Vector3 s) { c = center; s = size; }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        internal override void LocalBox(out Vector3 c, out Vector3 s) { c = center; s = Vector3.one * (2f * radius); }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public int direction { get; set; } = 1;
        internal override void LocalBox(out Vector3 c, out Vector3 s)
        {
            c = center;
            float d = 2f * radius, l = Math.Max(height, d);
            s = direction == 0 ? new Vector3(l, d, d) : direction == 2 ? new Vector3(d, d, l) : new Vector3(d, l, d);
        }
    }

    public class CharacterController : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public float stepOffset { get; set; } = 0.3f;
        public float slopeLimit { get; set; } = 45f;
        public bool isGrounded { get; private set; }
        public Vector3 velocity { get; private set; }

        internal override void LocalBox(out Vector3 c, out Vector3 s)
        {
            c = center;
            s = new Vector3(2f * radius, Math.Max(height, 2f * radius), 2f * radius);
        }

        // Moves horizontally until a wall (a non-walkable surface) stops it, sliding along it; then
        // vertically, standing on the highest walkable surface met within the step offset and the fall.
        public void Move(Vector3 motion)
        {
            // Move returns nothing in this stub, while Unity's CharacterController.Move returns
            // CollisionFlags naming the sides that were hit.
            if (!enabled || destroyed || !go.activeInHierarchy) return;
            var t = transform;
            Vector3 ls = t.lossyScale;
            float r = radius * Math.Max(Math.Abs(ls.x), Math.Abs(ls.z));
            float h = Math.Max(height, 2f * radius) * Math.Abs(ls.y);
            Vector3 start = t.position;
            Vector3 pos = start;
            float feetOffset = center.y * ls.y - h * 0.5f;

            Vector3 horiz = new Vector3(motion.x, 0f, motion.z);
            for (int i = 0; i < 3 && horiz.sqrMagnitude > 1e-10f; i++)
            {
                float len = horiz.magnitude;
                Vector3 dir = horiz / len;
                if (!Physics.WallAhead(this, pos, feetOffset, h, stepOffset, dir, len + r, slopeLimit, out float dist, out Vector3 normal))
                {
                    pos += horiz;
                    break;
                }
                float allowed = Math.Clamp(dist - r - 0.01f, 0f, len);
                pos += dir * allowed;
                Vector3 rest = dir * (len - allowed);
                Vector3 n = new Vector3(normal.x, 0f, normal.z).normalized;
                horiz = rest - n * Vector3.Dot(rest, n);
            }

            float feet = pos.y + feetOffset, target = feet + motion.y;
            isGrounded = false;
            if (motion.y <= 0f && Physics.GroundBelow(this, pos, feet + stepOffset + 0.05f, target - 0.02f, r * 0.7f, out float ground))
            {
                target = ground;
                isGrounded = true;
            }
            pos.y = target - feetOffset;
            t.position = pos;
            velocity = Time.deltaTime > 0f ? (pos - start) / Time.deltaTime : Vector3.zero;
            Physics.CheckTriggers(this, this);
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 linearVelocity { get; set; }
        public Vector3 velocity { get => linearVelocity; set => linearVelocity = value; }
        public Vector3 angularVelocity { get; set; }
        public float mass { get; set; } = 1f;
        public bool useGravity { get; set; } = true;
        public bool isKinematic { get; set; }

        public Rigidbody() { Physics.bodies.Add(this); }

        public void AddForce(Vector3 force) => AddForce(force, ForceMode.Force);
        public void AddForce(Vector3 force, ForceMode mode)
        {
            if (isKinematic) return;
            float m = mass > 0f ? mass : 1f;
            switch (mode)
            {
                // Every mode changes the velocity at once, and Force and Acceleration are scaled
                // by this frame's Time.deltaTime. Unity accumulates forces and applies them in its
                // next fixed physics step.
                case ForceMode.Force: linearVelocity += force / m * Time.deltaTime; break;
                case ForceMode.Acceleration: linearVelocity += force * Time.deltaTime; break;
                case ForceMode.Impulse: linearVelocity += force / m; break;
                case ForceMode.VelocityChange: linearVelocity += force; break;
            }
        }

        // One step: gravity, then the move; walls stop the horizontal motion, and the body comes to
        // rest on a surface it falls onto.
        internal void Step(float dt)
        {
            if (isKinematic || dt <= 0f) return;
            if (useGravity) linearVelocity += Physics.gravity * dt;
            Vector3 v = linearVelocity;
            if (v.sqrMagnitude < 1e-12f) return;
            var t = transform;
            Vector3 pos = t.position;
            Collider own = GetComponent<Collider>();
            float bottom = pos.y, halfWidth = 0f;
            if (own != null)
            {
                own.WorldAabb(out var min, out var max);
                bottom = min.y;
                halfWidth = Math.Max(max.x - min.x, max.z - min.z) * 0.5f;
            }
            Vector3 horiz = new Vector3(v.x, 0f, v.z) * dt;
            float len = horiz.magnitude;
            if (len > 1e-6f)
            {
                Vector3 dir = horiz / len;
                Vector3 origin = new Vector3(pos.x, (bottom + pos.y) * 0.5f + 0.01f, pos.z);
                if (Physics.Cast(origin, dir, len + halfWidth, Physics.DefaultRaycastLayers, 0f, c => !c.isTrigger && !Physics.SameBody(c, t), out var hit)
                    && hit.normal.y < 0.7f)
                {
                    float allowed = Math.Clamp(hit.distance - halfWidth - 0.01f, 0f, len);
                    horiz = dir * allowed;
                    linearVelocity = new Vector3(0f, linearVelocity.y, 0f);
                }
            }
            pos += horiz;
            float dy = v.y * dt;
            if (dy <= 0f && Physics.GroundBelow(this, pos, bottom + 0.05f, bottom + dy - 0.01f, 0f, out float ground))
            {
                pos.y += ground - bottom;
                linearVelocity = Vector3.zero;
            }
            else pos.y += dy;
            t.position = pos;
            if (own != null) Physics.CheckTriggers(own, this);
        }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        /// <summary>
        /// Gravity is a fixed, read-only value here, whereas Unity's Physics.gravity is a public
        /// property that scripts can set.
        /// </summary>
        internal static readonly Vector3 gravity = new Vector3(0f, -9.81f, 0f);
        internal static readonly List<Collider> colliders = new List<Collider>();
        internal static readonly List<Rigidbody> bodies = new List<Rigidbody>();
        static readonly Dictionary<Collider, HashSet<Collider>> touching = new Dictionary<Collider, HashSet<Collider>>();

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance) =>
            Cast(origin, direction, maxDistance, DefaultRaycastLayers, 0f, null, out hitInfo);
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask) =>
            Cast(ray.origin, ray.direction, maxDistance, layerMask, 0f, null, out hitInfo);

        public static RaycastHit[] SphereCastAll(Ray ray, float radius, float maxDistance, int layerMask)
        {
            var hits = new List<RaycastHit>();
            ForEachHit(ray.origin, ray.direction.normalized, maxDistance, layerMask, radius, null, hits.Add);
            // Results are sorted nearest first here, while Unity documents no order for
            // SphereCastAll results.
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits.ToArray();
        }

        // Nearest hit along the ray. With radius > 0 the boxes are grown by the radius (a swept sphere).
        internal static bool Cast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask, float radius, Func<Collider, bool> filter, out RaycastHit hit)
        {
            RaycastHit best = default;
            bool any = false;
            ForEachHit(origin, direction.normalized, maxDistance, layerMask, radius, filter, h =>
            {
                if (!any || h.distance < best.distance) { best = h; any = true; }
            });
            hit = best;
            return any;
        }

        static void ForEachHit(Vector3 o, Vector3 d, float maxDistance, int layerMask, float radius, Func<Collider, bool> filter, Action<RaycastHit> found)
        {
            if (d == Vector3.zero) return;
            foreach (var c in colliders)
            {
                if (!c.Usable || (layerMask & (1 << c.go.layer)) == 0 || (filter != null && !filter(c))) continue;
                c.WorldBox(out var center, out var rot, out var half);
                half += Vector3.one * radius;
                Quaternion inv = Quaternion.Inverse(rot);
                Vector3 lo = inv * (o - center), ld = inv * d;
                float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
                int axis = -1;
                float sign = 0f;
                bool miss = false;
                for (int i = 0; i < 3 && !miss; i++)
                {
                    if (Math.Abs(ld[i]) < 1e-9f) { if (Math.Abs(lo[i]) > half[i]) miss = true; continue; }
                    float t1 = (-half[i] - lo[i]) / ld[i], t2 = (half[i] - lo[i]) / ld[i];
                    float s = -Math.Sign(ld[i]);
                    if (t1 > t2) (t1, t2) = (t2, t1);
                    if (t1 > tmin) { tmin = t1; axis = i; sign = s; }
                    if (t2 < tmax) tmax = t2;
                    if (tmin > tmax) miss = true;
                }
                if (miss || tmax < 0f) continue;
                if (tmin < 0f)
                {
                    // Rays ignore a collider they start inside; a sphere cast reports it at distance 0.
                    if (radius > 0f) found(new RaycastHit { point = Vector3.zero, normal = -d, distance = 0f, collider = c });
                    continue;
                }
                if (tmin > maxDistance) continue;
                Vector3 ln = Vector3.zero;
                ln[axis] = sign;
                Vector3 n = rot * ln;
                found(new RaycastHit { point = o + d * tmin - n * radius, normal = n, distance = tmin, collider = c });
            }
        }

        internal static bool SameBody(Collider c, Transform mover)
        {
            for (var t = c.transform; t is not null; t = t.parentTr) if (ReferenceEquals(t, mover)) return true;
            return false;
        }

        // Nearest solid surface ahead at foot (above the step offset), waist and head height; surfaces
        // flat enough to walk on do not count as walls.
        internal static bool WallAhead(Collider self, Vector3 pos, float feetOffset, float height, float stepOffset, Vector3 dir, float length, float slopeLimit, out float dist, out Vector3 normal)
        {
            dist = float.PositiveInfinity;
            normal = Vector3.zero;
            float feet = pos.y + feetOffset;
            float walkable = Mathf.Cos(slopeLimit * Mathf.Deg2Rad);
            var t = self.transform;
            foreach (float y in new[] { feet + Math.Min(stepOffset + 0.05f, height * 0.5f), feet + height * 0.5f, feet + height - 0.05f })
            {
                if (!Cast(new Vector3(pos.x, y, pos.z), dir, length, DefaultRaycastLayers, 0f, c => !c.isTrigger && !SameBody(c, t), out var hit)) continue;
                if (hit.normal.y >= walkable) continue;
                if (hit.distance < dist) { dist = hit.distance; normal = hit.normal; }
            }
            return dist < float.PositiveInfinity;
        }

        // Highest solid surface under pos (probed at the centre and, with spread > 0, four points around
        // it) between 'from' and 'to' heights.
        internal static bool GroundBelow(Component self, Vector3 pos, float from, float to, float spread, out float ground)
        {
            ground = float.NegativeInfinity;
            var t = self.transform;
            float length = from - to;
            if (length <= 0f) return false;
            var offsets = spread > 0f
                ? new[] { Vector3.zero, new Vector3(spread, 0f, 0f), new Vector3(-spread, 0f, 0f), new Vector3(0f, 0f, spread), new Vector3(0f, 0f, -spread) }
                : new[] { Vector3.zero };
            foreach (var off in offsets)
            {
                if (Cast(new Vector3(pos.x + off.x, from, pos.z + off.z), Vector3.down, length, DefaultRaycastLayers, 0f, c => !c.isTrigger && !SameBody(c, t), out var hit))
                    ground = Math.Max(ground, from - hit.distance);
            }
            return ground > float.NegativeInfinity;
        }

        // Sends OnTriggerEnter when the mover first overlaps a trigger collider: to the trigger's
        // object (with the mover's collider) and to the mover's object (with the trigger).
        internal static void CheckTriggers(Collider moverCollider, Component mover)
        {
            // Only OnTriggerEnter is ever sent, and no Rigidbody is required. Unity also sends
            // OnTriggerStay and OnTriggerExit, and it reports trigger contacts only when one of
            // the two objects has a Rigidbody.
            if (!moverCollider.Usable) return;
            moverCollider.WorldAabb(out var mn, out var mx);
            if (!touching.TryGetValue(moverCollider, out var was)) touching[moverCollider] = was = new HashSet<Collider>();
            var now = new HashSet<Collider>();
            foreach (var c in colliders)
            {
                if (!c.isTrigger || !c.Usable || SameBody(c, mover.transform)) continue;
                c.WorldAabb(out var cmn, out var cmx);
                if (mn.x <= cmx.x && mx.x >= cmn.x && mn.y <= cmx.y && mx.y >= cmn.y && mn.z <= cmx.z && mx.z >= cmn.z) now.Add(c);
            }
            touching[moverCollider] = now;
            foreach (var c in now)
            {
                if (was.Contains(c)) continue;
                SendTrigger(c.go, moverCollider);
                SendTrigger(mover.go, c);
            }
        }

        static void SendTrigger(GameObject go, Collider other)
        {
            if (!Object.Alive(go)) return;
            foreach (var comp in go.components.ToArray())
                if (comp is MonoBehaviour mb && mb.awoken && !mb.pendingDestroy && !mb.destroyed) World.Send(mb, "OnTriggerEnter", other);
        }

        internal static void StepBodies()
        {
            foreach (var b in bodies.ToArray())
                if (!b.destroyed && !b.pendingDestroy && b.go.activeInHierarchy && b.go.InScene) b.Step(Time.deltaTime);
        }

        internal static void Compact()
        {
            colliders.RemoveAll(c => c.destroyed);
            bodies.RemoveAll(b => b.destroyed);
            var stale = new List<Collider>();
            foreach (var pair in touching)
                if (pair.Key.destroyed) stale.Add(pair.Key);
                else pair.Value.RemoveWhere(c => c.destroyed);
            foreach (var k in stale) touching.Remove(k);
        }

        internal static void ClearContacts() => touching.Clear();
    }
}

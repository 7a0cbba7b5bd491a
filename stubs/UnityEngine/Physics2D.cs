// A stand-in for the Unity engine: 2D physics. Rigidbody2D gravity and velocity, colliders that stop
// bodies (boxes on both axes, polygons as ground from above), trigger enter/exit messages,
// IsTouchingLayers, OverlapPoint, bounds and Physics2D.Raycast. Plain and deterministic; no rotation
// or scale (the stand-in Transform has none).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class PhysicsMaterial2D : Object
    {
        public float friction = 0.4f;

        public PhysicsMaterial2D(string name) { this.name = name; }
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity { get; set; }
        public float gravityScale { get; set; } = 1f;
        public PhysicsMaterial2D sharedMaterial { get; set; }
    }

    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
        public Vector2 offset { get; set; }

        /// <summary>The Rigidbody2D on this object or on a parent, else null.</summary>
        public Rigidbody2D attachedRigidbody => gameObject == null ? null : GetComponentInParent<Rigidbody2D>();

        public virtual Bounds bounds
        {
            get
            {
                var (min, max) = Aabb();
                return new Bounds(new Vector3((min.x + max.x) * 0.5f, (min.y + max.y) * 0.5f, 0f), new Vector3(max.x - min.x, max.y - min.y, 0f));
            }
        }

        /// <summary>Overlapping, or touching within a small skin, a solid collider on a layer in the mask.</summary>
        public bool IsTouchingLayers(int layerMask = ~0)
        {
            // This stub tests overlap against the colliders' current positions at the moment of
            // the call, while Unity answers from the contacts found in the last physics update, so
            // a collider moved since that update can give a different answer here.
            if (!isActiveAndEnabled) return false;
            var body = attachedRigidbody;
            foreach (var other in PhysicsWorld.LiveColliders())
            {
                if (ReferenceEquals(other, this) || other.isTrigger) continue;
                if ((layerMask & (1 << other.gameObject.layer)) == 0) continue;
                if (body != null && ReferenceEquals(other.attachedRigidbody, body)) continue;
                if (PhysicsWorld.Overlaps(this, other, PhysicsWorld.TouchSkin)) return true;
            }
            return false;
        }

        public virtual bool OverlapPoint(Vector2 point)
        {
            var (min, max) = Aabb();
            return point.x >= min.x && point.x <= max.x && point.y >= min.y && point.y <= max.y;
        }

        internal Vector2 WorldOrigin => (Vector2)transform.position + offset;

        /// <summary>The collider's world-space axis-aligned box.</summary>
        internal abstract (Vector2 min, Vector2 max) Aabb();

        /// <summary>The outline in world space; boxes give their four corners.</summary>
        internal virtual Vector2[] WorldOutline()
        {
            var (min, max) = Aabb();
            return PhysicsWorld.Corners(min, max);
        }

        internal virtual bool IsPolygon => false;

        /// <summary>A box of the given size centred on the collider's origin.</summary>
        private protected (Vector2 min, Vector2 max) CentredBox(Vector2 size)
        {
            var centre = WorldOrigin;
            var half = new Vector2(Mathf.Abs(size.x), Mathf.Abs(size.y)) * 0.5f;
            return (centre - half, centre + half);
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;

        internal override (Vector2 min, Vector2 max) Aabb() => CentredBox(size);
    }

    /// <summary>Treated as its axis-aligned box.</summary>
    public class CapsuleCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = new Vector2(0.5f, 1f);

        internal override (Vector2 min, Vector2 max) Aabb() => CentredBox(size);
    }

    public class PolygonCollider2D : Collider2D
    {
        private Vector2[] pointsValue = Array.Empty<Vector2>();

        /// <summary>The outline in local space (relative to the transform position plus offset).</summary>
        public Vector2[] points
        {
            get => (Vector2[])pointsValue.Clone();
            set => pointsValue = value == null ? Array.Empty<Vector2>() : (Vector2[])value.Clone();
        }

        internal override bool IsPolygon => true;

        internal override Vector2[] WorldOutline()
        {
            var origin = WorldOrigin;
            return pointsValue.Select(p => p + origin).ToArray();
        }

        internal override (Vector2 min, Vector2 max) Aabb()
        {
            var outline = WorldOutline();
            if (outline.Length == 0) return (WorldOrigin, WorldOrigin);
            return (new Vector2(outline.Min(p => p.x), outline.Min(p => p.y)), new Vector2(outline.Max(p => p.x), outline.Max(p => p.y)));
        }

        public override bool OverlapPoint(Vector2 point) => PhysicsWorld.PointInPolygon(point, WorldOutline());
    }

    public struct RaycastHit2D
    {
        internal Collider2D colliderValue;

        public Vector2 normal { get; set; }

        public static implicit operator bool(RaycastHit2D hit) => hit.colliderValue != null;
    }

    public static class Physics2D
    {
        public static Vector2 gravity { get; set; } = new Vector2(0f, -9.81f);

        /// <summary>
        /// The nearest solid collider on a layer in the mask: boxes give the normal of the face hit
        /// (distance 0 and -direction from inside), polygons the edge's own outward normal.
        /// </summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            var best = default(RaycastHit2D);
            if (direction.sqrMagnitude == 0f) return best;
            var dir = direction.normalized;
            var bestDistance = float.PositiveInfinity;
            foreach (var collider in PhysicsWorld.LiveColliders())
            {
                // This stub always skips trigger colliders, while Unity's Physics2D.Raycast also
                // hits triggers whenever Physics2D.queriesHitTriggers is true, which is its
                // default.
                if (collider.isTrigger || (layerMask & (1 << collider.gameObject.layer)) == 0) continue;
                if (!PhysicsWorld.RayCast(collider, origin, dir, distance, out var t, out var normal)) continue;
                if (t < bestDistance)
                {
                    bestDistance = t;
                    // The hit holds only the collider and normal, and the distance found is used
                    // just to pick the nearest collider, while Unity's RaycastHit2D also reports
                    // point, distance and fraction.
                    best = new RaycastHit2D { colliderValue = collider, normal = normal };
                }
            }
            return best;
        }
    }

    /// <summary>The fixed step: moves bodies, stops them at solid colliders, and sends trigger messages.</summary>
    internal static class PhysicsWorld
    {
        internal const float TouchSkin = 0.02f;
        private const float Eps = 0.01f;
        private const float StepHeight = 0.5f;
        private const float RayStartTolerance = 0.05f;

        private static readonly List<(Collider2D a, Collider2D b)> overlapping = new List<(Collider2D, Collider2D)>();

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Join()
        {
            Engine.FixedStep += Step;
            Engine.ResetHooks += overlapping.Clear;
        }

        internal static Collider2D[] LiveColliders() =>
            Object.FindObjectsOfType<Collider2D>().Where(c => c.isActiveAndEnabled).ToArray();

        private static void Step()
        {
            var dt = Time.fixedDeltaTime;
            var colliders = LiveColliders();
            var owners = colliders.ToDictionary(c => c, c => c.attachedRigidbody);
            var solids = colliders.Where(c => !c.isTrigger && owners[c] == null).ToArray();
            var solidsByBody = colliders.Where(c => !c.isTrigger && owners[c] != null).ToLookup(c => owners[c]);

            foreach (var body in Object.FindObjectsOfType<Rigidbody2D>())
            {
                var velocity = body.velocity + Physics2D.gravity * body.gravityScale * dt;
                var own = solidsByBody[body].ToArray();
                if (own.Length == 0)
                {
                    body.transform.position += (Vector3)(velocity * dt);
                    body.velocity = velocity;
                    continue;
                }
                MoveBody(body, own, solids, ref velocity, dt);
                body.velocity = velocity;
            }

            SendTriggerMessages(colliders, owners);
        }

        private static (Vector2 min, Vector2 max) Combined(Collider2D[] own)
        {
            var (min, max) = own[0].Aabb();
            foreach (var collider in own.Skip(1))
            {
                var (cmin, cmax) = collider.Aabb();
                min = new Vector2(Math.Min(min.x, cmin.x), Math.Min(min.y, cmin.y));
                max = new Vector2(Math.Max(max.x, cmax.x), Math.Max(max.y, cmax.y));
            }
            return (min, max);
        }

        /// <summary>
        /// The sharedMaterial friction is never read during the move, so bodies slide along and
        /// stop against surfaces with no friction or bounce, while in Unity the physics materials
        /// change how bodies respond at a contact.
        /// </summary>
        private static void MoveBody(Rigidbody2D body, Collider2D[] own, Collider2D[] solids, ref Vector2 velocity, float dt)
        {
            var transform = body.transform;
            var (min, max) = Combined(own);

            // x first
            var dx = velocity.x * dt;
            if (dx != 0f)
            {
                foreach (var solid in solids)
                {
                    if (solid.IsPolygon) continue;
                    var (smin, smax) = solid.Aabb();
                    if (Math.Min(max.y, smax.y) - Math.Max(min.y, smin.y) <= Eps) continue;
                    if (dx > 0f && max.x <= smin.x + Eps && max.x + dx > smin.x)
                    {
                        dx = smin.x - max.x;
                        velocity.x = 0f;
                    }
                    else if (dx < 0f && min.x >= smax.x - Eps && min.x + dx < smax.x)
                    {
                        dx = smax.x - min.x;
                        velocity.x = 0f;
                    }
                }
                transform.position += new Vector3(dx, 0f, 0f);
                min.x += dx;
                max.x += dx;
            }

            // then y
            var dy = velocity.y * dt;
            if (dy != 0f)
            {
                foreach (var solid in solids)
                {
                    if (solid.IsPolygon) continue;
                    var (smin, smax) = solid.Aabb();
                    if (Math.Min(max.x, smax.x) - Math.Max(min.x, smin.x) <= Eps) continue;
                    if (dy < 0f && min.y >= smax.y - Eps && min.y + dy < smax.y)
                    {
                        dy = smax.y - min.y;
                        velocity.y = 0f;
                    }
                    else if (dy > 0f && max.y <= smin.y + Eps && max.y + dy > smin.y)
                    {
                        dy = smin.y - max.y;
                        velocity.y = 0f;
                    }
                }
                transform.position += new Vector3(0f, dy, 0f);
                min.y += dy;
                max.y += dy;
            }

            // polygons are ground from above: snap the bottom-centre onto the top surface when the
            // body sank into it by no more than a step
            var footX = (min.x + max.x) * 0.5f;
            var bottom = min.y;
            float? surface = null;
            foreach (var solid in solids)
            {
                if (!solid.IsPolygon) continue;
                var height = TopSurfaceAt(solid.WorldOutline(), footX, bottom);
                if (height.HasValue && (!surface.HasValue || height.Value > surface.Value)) surface = height;
            }
            if (surface.HasValue)
            {
                transform.position += new Vector3(0f, surface.Value - bottom, 0f);
                if (velocity.y < 0f) velocity.y = 0f;
            }
        }

        /// <summary>The highest upward-facing edge at x that lies between bottom and bottom + step.</summary>
        private static float? TopSurfaceAt(Vector2[] outline, float x, float bottom)
        {
            if (outline.Length < 3) return null;
            var ccw = SignedArea(outline) > 0f;
            float? best = null;
            for (var i = 0; i < outline.Length; i++)
            {
                var p0 = outline[i];
                var p1 = outline[(i + 1) % outline.Length];
                if (p0.x == p1.x) continue;
                var normal = OutwardNormal(p0, p1, ccw);
                if (normal.y <= 0f) continue;
                var lo = Math.Min(p0.x, p1.x);
                var hi = Math.Max(p0.x, p1.x);
                if (x < lo || x > hi) continue;
                var y = p0.y + (p1.y - p0.y) * (x - p0.x) / (p1.x - p0.x);
                if (y < bottom || y - bottom > StepHeight) continue;
                if (!best.HasValue || y > best.Value) best = y;
            }
            return best;
        }

        private static float SignedArea(Vector2[] outline)
        {
            var area = 0f;
            for (var i = 0; i < outline.Length; i++)
            {
                var p0 = outline[i];
                var p1 = outline[(i + 1) % outline.Length];
                area += p0.x * p1.y - p1.x * p0.y;
            }
            return area * 0.5f;
        }

        private static Vector2 OutwardNormal(Vector2 p0, Vector2 p1, bool ccw)
        {
            var edge = p1 - p0;
            var normal = ccw ? new Vector2(edge.y, -edge.x) : new Vector2(-edge.y, edge.x);
            return normal.normalized;
        }

        internal static bool PointInPolygon(Vector2 point, Vector2[] outline)
        {
            if (outline.Length < 3) return false;
            var inside = false;
            for (int i = 0, j = outline.Length - 1; i < outline.Length; j = i++)
            {
                var a = outline[i];
                var b = outline[j];
                if ((a.y > point.y) != (b.y > point.y) && point.x < (b.x - a.x) * (point.y - a.y) / (b.y - a.y) + a.x) inside = !inside;
            }
            return inside;
        }

        private static bool SegmentsIntersect(Vector2 p1, Vector2 p2, Vector2 q1, Vector2 q2)
        {
            float Cross(Vector2 o, Vector2 a, Vector2 b) => (a.x - o.x) * (b.y - o.y) - (a.y - o.y) * (b.x - o.x);
            bool OnSegment(Vector2 a, Vector2 b, Vector2 p) =>
                Math.Min(a.x, b.x) <= p.x && p.x <= Math.Max(a.x, b.x) && Math.Min(a.y, b.y) <= p.y && p.y <= Math.Max(a.y, b.y);
            var d1 = Cross(q1, q2, p1);
            var d2 = Cross(q1, q2, p2);
            var d3 = Cross(p1, p2, q1);
            var d4 = Cross(p1, p2, q2);
            if (((d1 > 0 && d2 < 0) || (d1 < 0 && d2 > 0)) && ((d3 > 0 && d4 < 0) || (d3 < 0 && d4 > 0))) return true;
            return (d1 == 0 && OnSegment(q1, q2, p1)) || (d2 == 0 && OnSegment(q1, q2, p2)) ||
                   (d3 == 0 && OnSegment(p1, p2, q1)) || (d4 == 0 && OnSegment(p1, p2, q2));
        }

        private static bool OutlinesOverlap(Vector2[] a, Vector2[] b)
        {
            if (a.Length == 0 || b.Length == 0) return false;
            if (a.Any(p => PointInPolygon(p, b)) || b.Any(p => PointInPolygon(p, a))) return true;
            for (var i = 0; i < a.Length; i++)
            {
                for (var j = 0; j < b.Length; j++)
                {
                    if (SegmentsIntersect(a[i], a[(i + 1) % a.Length], b[j], b[(j + 1) % b.Length])) return true;
                }
            }
            return false;
        }

        /// <summary>Whether two colliders overlap; skin grows the first one (touching counts then).</summary>
        internal static bool Overlaps(Collider2D a, Collider2D b, float skin)
        {
            var (amin, amax) = a.Aabb();
            var (bmin, bmax) = b.Aabb();
            var grow = new Vector2(skin, skin);
            amin -= grow;
            amax += grow;
            var boxesOverlap = amin.x < bmax.x && bmin.x < amax.x && amin.y < bmax.y && bmin.y < amax.y;
            if (!a.IsPolygon && !b.IsPolygon) return boxesOverlap;
            if (!(amin.x <= bmax.x && bmin.x <= amax.x && amin.y <= bmax.y && bmin.y <= amax.y)) return false;
            var outlineA = a.IsPolygon ? Grow(a.WorldOutline(), skin) : Corners(amin, amax);
            return OutlinesOverlap(outlineA, b.WorldOutline());
        }

        internal static Vector2[] Corners(Vector2 min, Vector2 max) => new[] { min, new Vector2(max.x, min.y), max, new Vector2(min.x, max.y) };

        private static Vector2[] Grow(Vector2[] outline, float skin)
        {
            if (skin == 0f || outline.Length == 0) return outline;
            var centre = new Vector2(outline.Average(p => p.x), outline.Average(p => p.y));
            return outline.Select(p =>
            {
                var away = p - centre;
                return away.sqrMagnitude == 0f ? p : p + away.normalized * skin;
            }).ToArray();
        }

        internal static bool RayCast(Collider2D collider, Vector2 origin, Vector2 dir, float maxDistance, out float distance, out Vector2 normal)
        {
            distance = 0f;
            normal = -dir;
            if (!collider.IsPolygon)
            {
                var (min, max) = collider.Aabb();
                if (origin.x > min.x && origin.x < max.x && origin.y > min.y && origin.y < max.y) return true;
                var tEnter = float.NegativeInfinity;
                var tExit = float.PositiveInfinity;
                var enterNormal = Vector2.zero;
                if (!Slab(origin.x, dir.x, min.x, max.x, new Vector2(1f, 0f), ref tEnter, ref tExit, ref enterNormal)) return false;
                if (!Slab(origin.y, dir.y, min.y, max.y, new Vector2(0f, 1f), ref tEnter, ref tExit, ref enterNormal)) return false;
                if (tEnter > tExit || tEnter < 0f || tEnter > maxDistance) return false;
                distance = tEnter;
                normal = enterNormal;
                return true;
            }

            var outline = collider.WorldOutline();
            if (outline.Length < 3) return false;
            var ccw = SignedArea(outline) > 0f;
            var found = false;
            var best = float.PositiveInfinity;
            for (var i = 0; i < outline.Length; i++)
            {
                var p0 = outline[i];
                var p1 = outline[(i + 1) % outline.Length];
                var edgeNormal = OutwardNormal(p0, p1, ccw);
                if (Vector2.Dot(edgeNormal, dir) >= 0f) continue;
                var edge = p1 - p0;
                var denominator = dir.x * edge.y - dir.y * edge.x;
                if (denominator == 0f) continue;
                var diff = p0 - origin;
                var t = (diff.x * edge.y - diff.y * edge.x) / denominator;
                var u = (diff.x * dir.y - diff.y * dir.x) / denominator;
                if (u < 0f || u > 1f || t < -RayStartTolerance || t > maxDistance) continue;
                t = Math.Max(t, 0f);
                if (t < best)
                {
                    best = t;
                    normal = edgeNormal;
                    found = true;
                }
            }
            if (found)
            {
                distance = best;
                return true;
            }
            if (PointInPolygon(origin, outline))
            {
                distance = 0f;
                normal = -dir;
                return true;
            }
            return false;
        }

        private static bool Slab(float origin, float dir, float min, float max, Vector2 axis, ref float tEnter, ref float tExit, ref Vector2 enterNormal)
        {
            if (dir == 0f) return origin >= min && origin <= max;
            var t1 = (min - origin) / dir;
            var t2 = (max - origin) / dir;
            var near = Math.Min(t1, t2);
            var far = Math.Max(t1, t2);
            if (near > tEnter)
            {
                tEnter = near;
                enterNormal = dir > 0f ? -axis : axis;
            }
            if (far < tExit) tExit = far;
            return true;
        }

        private static void SendTriggerMessages(Collider2D[] colliders, Dictionary<Collider2D, Rigidbody2D> owners)
        {
            var now = new List<(Collider2D a, Collider2D b)>();
            for (var i = 0; i < colliders.Length; i++)
            {
                for (var j = i + 1; j < colliders.Length; j++)
                {
                    var a = colliders[i];
                    var b = colliders[j];
                    if (!a.isTrigger && !b.isTrigger) continue;
                    var bodyA = owners[a];
                    var bodyB = owners[b];
                    if (bodyA == null && bodyB == null) continue;
                    if (ReferenceEquals(bodyA, bodyB)) continue;
                    if (Overlaps(a, b, 0f)) now.Add((a, b));
                }
            }

            var ended = overlapping.Where(old => !now.Any(pair => Same(pair, old))).ToArray();
            var started = now.Where(pair => !overlapping.Any(old => Same(pair, old))).ToArray();
            overlapping.Clear();
            overlapping.AddRange(now);

            // This step sends only enter and exit messages, while Unity also sends OnTriggerStay2D
            // for pairs that keep overlapping, and OnCollisionEnter2D, OnCollisionStay2D and
            // OnCollisionExit2D for contacts between solid colliders.
            foreach (var (a, b) in ended) Send("OnTriggerExit2D", a, b);
            foreach (var (a, b) in started) Send("OnTriggerEnter2D", a, b);
        }

        private static bool Same((Collider2D a, Collider2D b) x, (Collider2D a, Collider2D b) y) =>
            ReferenceEquals(x.a, y.a) && ReferenceEquals(x.b, y.b) || ReferenceEquals(x.a, y.b) && ReferenceEquals(x.b, y.a);

        private static void Send(string message, Collider2D a, Collider2D b)
        {
            SendTo(message, a, b);
            SendTo(message, b, a);
        }

        /// <summary>To the scripts of the collider's object, and of its body's object when that differs.</summary>
        private static void SendTo(string message, Collider2D self, Collider2D other)
        {
            if (self.destroyed || self.gameObject == null || self.gameObject.destroyed) return;
            var target = self.gameObject;
            var body = self.attachedRigidbody;
            target.SendMessage(message, other);
            if (body != null && !ReferenceEquals(body.gameObject, target) && !body.gameObject.destroyed) body.gameObject.SendMessage(message, other);
        }
    }
}

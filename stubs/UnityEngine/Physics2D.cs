// Stand-in for UnityEngine's 2D physics (Physics2D, Physics): a plain, in-process simulation, not Unity's code.
// Every collider is an axis-aligned box; dynamic bodies move on X then on Y and are stopped by solid colliders.
// The bodies, colliders and joints are in Physics2DBodies.cs; contacts, pairs and messages in Physics2DContacts.cs.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum RigidbodyType2D
    {
        Dynamic = 0,
        Kinematic = 1,
        Static = 2
    }

    public enum RigidbodyInterpolation2D
    {
        None = 0,
        Interpolate = 1
    }

    // 3D physics: only the gravity setting is kept (nothing simulates in 3D).
    public static class Physics
    {
        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);
    }

    internal struct PhysicsBox
    {
        public float MinX;
        public float MinY;
        public float MaxX;
        public float MaxY;

        public PhysicsBox(float centerX, float centerY, float halfX, float halfY)
        {
            MinX = centerX - halfX;
            MaxX = centerX + halfX;
            MinY = centerY - halfY;
            MaxY = centerY + halfY;
        }

        public float Min(int axis) => axis == 0 ? MinX : MinY;

        public float Max(int axis) => axis == 0 ? MaxX : MaxY;

        public float Center(int axis) => (Min(axis) + Max(axis)) * 0.5f;

        public float Half(int axis) => (Max(axis) - Min(axis)) * 0.5f;

        // Length of the overlap with another box on one axis (negative = gap).
        public float Overlap(PhysicsBox other, int axis) =>
            MathF.Min(Max(axis), other.Max(axis)) - MathF.Max(Min(axis), other.Min(axis));

        public bool Overlaps(PhysicsBox other) => Overlap(other, 0) > 0f && Overlap(other, 1) > 0f;

        public PhysicsBox Shifted(Vector2 delta) =>
            new PhysicsBox { MinX = MinX + delta.x, MaxX = MaxX + delta.x, MinY = MinY + delta.y, MaxY = MaxY + delta.y };
    }

    public static partial class Physics2D
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;

        // Overlaps smaller than this are ignored by the sweeps (floating-point noise).
        private const float Epsilon = 1e-4f;

        private static readonly uint[] s_layerMasks = Enumerable.Repeat(uint.MaxValue, 32).ToArray();

        public static Vector2 gravity { get; set; } = new Vector2(0f, -9.81f);

        public static bool queriesHitTriggers { get; set; } = true;

        // Colliders closer than this count as touching (contacts persist while resting).
        public static float defaultContactOffset { get; set; } = 0.01f;

        // ---- layer collision matrix ----

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            SetBit(layer1 & 31, layer2 & 31, !ignore);
            SetBit(layer2 & 31, layer1 & 31, !ignore);
        }

        internal static bool LayersCollide(int layer1, int layer2) => (s_layerMasks[layer1 & 31] & (1u << (layer2 & 31))) != 0;

        private static void SetBit(int row, int column, bool on)
        {
            if (on)
            {
                s_layerMasks[row] |= 1u << column;
            }
            else
            {
                s_layerMasks[row] &= ~(1u << column);
            }
        }

        // ---- the step ----

        // One physics step: pending exit messages, velocities (gravity, forces, angular drag), kinematic moves, dynamic moves
        // (X then Y, stopped by solid colliders, then pushed out of overlaps), rotations, joints, then contacts,
        // trigger overlaps and the Enter/Stay/Exit messages.
        public static void Simulate(float step)
        {
            // Unity's Simulate returns a bool telling whether the step ran; this one returns
            // nothing.
            if (step <= 0f)
            {
                return;
            }
            FlushPendingExits();
            var world = new World();
            foreach (Rigidbody2D body in world.Bodies)
            {
                body.IntegrateVelocity(step);
            }
            foreach (Rigidbody2D body in world.Bodies.Where(b => b.bodyType == RigidbodyType2D.Kinematic))
            {
                world.Translate(body, body.TakeDisplacement(step));
            }
            foreach (Rigidbody2D body in world.Bodies.Where(b => b.bodyType == RigidbodyType2D.Dynamic))
            {
                Vector2 delta = body.TakeDisplacement(step);
                world.MoveAxis(body, 0, delta.x);
                world.MoveAxis(body, 1, delta.y);
                world.Depenetrate(body);
            }
            foreach (Rigidbody2D body in world.Bodies.Where(b => b.bodyType != RigidbodyType2D.Static))
            {
                body.IntegrateRotation(step);
            }
            foreach (AnchoredJoint2D joint in EngineRuntime.AllLive<AnchoredJoint2D>().Where(j => j.enabled).ToArray())
            {
                joint.Solve();
            }
            world.Refresh();
            UpdatePairs(world);
        }

        // A snapshot of the simulated colliders and bodies for one step.
        private sealed class World
        {
            public readonly List<Entry> Entries = new List<Entry>();
            public readonly List<Rigidbody2D> Bodies;
            // Contacts made by the moves of this step, reported even when the bodies part before the step ends.
            public readonly Dictionary<(int, int), Pair> Hits = new Dictionary<(int, int), Pair>();
            private readonly Dictionary<Rigidbody2D, List<Entry>> _byBody = new Dictionary<Rigidbody2D, List<Entry>>();

            public World()
            {
                Bodies = EngineRuntime.AllLive<Rigidbody2D>().Where(b => b.simulated).ToList();
                foreach (Collider2D collider in EngineRuntime.AllLive<Collider2D>())
                {
                    if (!collider.enabled)
                    {
                        continue;
                    }
                    Rigidbody2D body = collider.attachedRigidbody;
                    if (body != null && !body.simulated)
                    {
                        continue;
                    }
                    var entry = new Entry(collider, body);
                    Entries.Add(entry);
                    if (body != null)
                    {
                        if (!_byBody.TryGetValue(body, out List<Entry> list))
                        {
                            _byBody[body] = list = new List<Entry>();
                        }
                        list.Add(entry);
                    }
                }
            }

            private IEnumerable<Entry> SolidsOf(Rigidbody2D body) =>
                _byBody.TryGetValue(body, out List<Entry> list) ? list.Where(e => !e.Trigger) : Enumerable.Empty<Entry>();

            public void Refresh()
            {
                foreach (Entry entry in Entries)
                {
                    entry.Refresh();
                }
            }

            public void Translate(Rigidbody2D body, Vector2 delta)
            {
                if (delta.x == 0f && delta.y == 0f)
                {
                    return;
                }
                body.position += delta;
                if (_byBody.TryGetValue(body, out List<Entry> list))
                {
                    foreach (Entry entry in list)
                    {
                        entry.Box = entry.Box.Shifted(delta);
                    }
                }
            }

            // Can obstacle stop the collider own of a dynamic body?
            private static bool Blocks(Entry own, Entry obstacle) =>
                !obstacle.Trigger && !ReferenceEquals(obstacle.Body, own.Body) && LayersCollide(own.Layer, obstacle.Layer);

            // Moves a dynamic body along one axis, stopping at the first solid collider in the way.
            public void MoveAxis(Rigidbody2D body, int axis, float delta)
            {
                if (delta == 0f)
                {
                    return;
                }
                int across = 1 - axis;
                float allowed = delta;
                Entry hit = null;
                Entry hitBy = null;
                foreach (Entry own in SolidsOf(body))
                {
                    foreach (Entry other in Entries)
                    {
                        if (!Blocks(own, other) || own.Box.Overlap(other.Box, across) <= Epsilon)
                        {
                            continue;
                        }
                        if (delta > 0f)
                        {
                            float gap = other.Box.Min(axis) - own.Box.Max(axis);
                            if (gap >= -Epsilon && gap < allowed)
                            {
                                allowed = MathF.Max(gap, 0f);
                                hit = other;
                                hitBy = own;
                            }
                        }
                        else
                        {
                            float gap = other.Box.Max(axis) - own.Box.Min(axis);
                            if (gap <= Epsilon && gap > allowed)
                            {
                                allowed = MathF.Min(gap, 0f);
                                hit = other;
                                hitBy = own;
                            }
                        }
                    }
                }
                Vector2 move = Vector2.zero;
                move[axis] = allowed;
                Translate(body, move);
                if (hit != null)
                {
                    if (TryTouch(hitBy, hit, out Pair pair))
                    {
                        Hits[KeyOf(hitBy.Collider, hit.Collider)] = pair;
                    }
                    StopAgainst(body, hit.Body, axis, MathF.Sign(delta));
                }
            }

            // Pushes a dynamic body out of the solid colliders it sinks into (half the way against another dynamic body).
            public void Depenetrate(Rigidbody2D body)
            {
                foreach (Entry own in SolidsOf(body).ToArray())
                {
                    foreach (Entry other in Entries)
                    {
                        if (!Blocks(own, other))
                        {
                            continue;
                        }
                        float overlapX = own.Box.Overlap(other.Box, 0);
                        float overlapY = own.Box.Overlap(other.Box, 1);
                        if (overlapX <= Epsilon || overlapY <= Epsilon)
                        {
                            continue;
                        }
                        int axis = overlapX < overlapY ? 0 : 1;
                        float direction = own.Box.Center(axis) >= other.Box.Center(axis) ? 1f : -1f;
                        float depth = axis == 0 ? overlapX : overlapY;
                        bool otherDynamic = other.Body != null && other.Body.bodyType == RigidbodyType2D.Dynamic;
                        Vector2 push = Vector2.zero;
                        push[axis] = direction * (otherDynamic ? depth * 0.5f : depth);
                        Translate(body, push);
                        Vector2 velocity = body.velocity;
                        if (velocity[axis] * direction < 0f)
                        {
                            velocity[axis] = 0f;
                            body.velocity = velocity;
                        }
                    }
                }
            }

            // Velocity after a hit along axis: stopped (or moving with a kinematic obstacle); two dynamic bodies share
            // their momentum on that axis.
            private static void StopAgainst(Rigidbody2D body, Rigidbody2D other, int axis, float direction)
            {
                // Contacts here neither bounce nor slide: the hit body simply stops or shares
                // momentum. Unity applies the bounciness and friction of the colliders'
                // PhysicsMaterial2D instead.
                Vector2 velocity = body.velocity;
                float otherSpeed = other == null ? 0f : other.velocity[axis];
                if ((velocity[axis] - otherSpeed) * direction <= 0f)
                {
                    return;
                }
                if (other != null && other.bodyType == RigidbodyType2D.Dynamic)
                {
                    float mass = body.EffectiveMass, otherMass = other.EffectiveMass;
                    float shared = (mass * velocity[axis] + otherMass * otherSpeed) / (mass + otherMass);
                    Vector2 otherVelocity = other.velocity;
                    otherVelocity[axis] = shared;
                    other.velocity = otherVelocity;
                    velocity[axis] = shared;
                }
                else
                {
                    velocity[axis] = otherSpeed;
                }
                body.velocity = velocity;
            }
        }

        private sealed class Entry
        {
            public readonly Collider2D Collider;
            public readonly Rigidbody2D Body;
            public PhysicsBox Box;
            public int Layer;
            public bool Trigger;

            public Entry(Collider2D collider, Rigidbody2D body)
            {
                Collider = collider;
                Body = body;
                Refresh();
            }

            public void Refresh()
            {
                Box = Collider.WorldBox();
                Layer = Collider.gameObject.layer;
                Trigger = Collider.isTrigger;
            }
        }

        // ---- queries ----

        // Colliders a query can see: enabled, simulated, on a layer of the mask, triggers if queriesHitTriggers.
        private static IEnumerable<Collider2D> QueryColliders(int layerMask)
        {
            foreach (Collider2D collider in EngineRuntime.AllLive<Collider2D>().ToArray())
            {
                if (!collider.enabled || (collider.isTrigger && !queriesHitTriggers) || (layerMask & (1 << (collider.gameObject.layer & 31))) == 0)
                {
                    continue;
                }
                Rigidbody2D body = collider.attachedRigidbody;
                if (body == null || body.simulated)
                {
                    yield return collider;
                }
            }
        }

        private static int Fill(IEnumerable<Collider2D> found, Collider2D[] results)
        {
            int count = 0;
            foreach (Collider2D collider in found)
            {
                if (count >= results.Length)
                {
                    break;
                }
                results[count++] = collider;
            }
            return count;
        }

        // Colliders overlapping a box of size around point, turned by angle degrees.
        public static int OverlapBoxNonAlloc(Vector2 point, Vector2 size, float angle, Collider2D[] results, int layerMask = DefaultRaycastLayers) =>
            Fill(QueryColliders(layerMask).Where(c => BoxOverlaps(point, size * 0.5f, angle, c.WorldBox())), results);

        // Colliders whose box comes closer than radius to point.
        public static int OverlapCircleNonAlloc(Vector2 point, float radius, Collider2D[] results, int layerMask = DefaultRaycastLayers) =>
            Fill(QueryColliders(layerMask).Where(c => CircleOverlaps(point, radius, c.WorldBox())), results);

        // Hits along a ray, nearest first; a ray starting inside a collider hits it at distance 0.
        public static int RaycastNonAlloc(Vector2 origin, Vector2 direction, RaycastHit2D[] results, float distance = float.PositiveInfinity,
            int layerMask = DefaultRaycastLayers)
        {
            List<RaycastHit2D> hits = RaycastAllHits(origin, direction, distance, layerMask);
            int count = Math.Min(hits.Count, results.Length);
            for (int i = 0; i < count; i++)
            {
                results[i] = hits[i];
            }
            return count;
        }

        private static List<RaycastHit2D> RaycastAllHits(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            var hits = new List<RaycastHit2D>();
            if (direction.sqrMagnitude == 0f || distance < 0f)
            {
                return hits;
            }
            direction = direction.normalized;
            foreach (Collider2D collider in QueryColliders(layerMask))
            {
                if (RayBox(origin, direction, distance, collider.WorldBox(), out float at))
                {
                    hits.Add(new RaycastHit2D(collider, at));
                }
            }
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits;
        }

        // Slab test: at = where the ray enters the box (0 when it starts inside).
        private static bool RayBox(Vector2 origin, Vector2 direction, float distance, PhysicsBox box, out float at)
        {
            float enter = float.NegativeInfinity;
            float exit = float.PositiveInfinity;
            at = 0f;
            for (int axis = 0; axis < 2; axis++)
            {
                if (MathF.Abs(direction[axis]) < 1e-8f)
                {
                    if (origin[axis] < box.Min(axis) || origin[axis] > box.Max(axis))
                    {
                        return false;
                    }
                    continue;
                }
                float t1 = (box.Min(axis) - origin[axis]) / direction[axis];
                float t2 = (box.Max(axis) - origin[axis]) / direction[axis];
                if (t1 > t2)
                {
                    (t1, t2) = (t2, t1);
                }
                if (t1 > enter)
                {
                    enter = t1;
                }
                exit = MathF.Min(exit, t2);
            }
            if (enter > exit || exit < 0f)
            {
                return false;
            }
            if (enter < 0f)
            {
                return true;
            }
            at = enter;
            return enter <= distance;
        }

        // Separating-axis test between a turned box and an axis-aligned box (touching is not overlapping).
        private static bool BoxOverlaps(Vector2 center, Vector2 half, float angle, PhysicsBox box)
        {
            float radians = angle * Mathf.Deg2Rad;
            var u = new Vector2(MathF.Cos(radians), MathF.Sin(radians));
            var v = new Vector2(-u.y, u.x);
            var boxCenter = new Vector2(box.Center(0), box.Center(1));
            var boxHalf = new Vector2(box.Half(0), box.Half(1));
            Vector2 between = center - boxCenter;
            foreach (Vector2 axis in new[] { Vector2.right, Vector2.up, u, v })
            {
                float turned = half.x * MathF.Abs(Vector2.Dot(u, axis)) + half.y * MathF.Abs(Vector2.Dot(v, axis));
                float aligned = boxHalf.x * MathF.Abs(axis.x) + boxHalf.y * MathF.Abs(axis.y);
                if (MathF.Abs(Vector2.Dot(between, axis)) >= turned + aligned)
                {
                    return false;
                }
            }
            return true;
        }

        private static bool CircleOverlaps(Vector2 center, float radius, PhysicsBox box)
        {
            float dx = center.x - Math.Clamp(center.x, box.MinX, box.MaxX);
            float dy = center.y - Math.Clamp(center.y, box.MinY, box.MaxY);
            return dx * dx + dy * dy < radius * radius || (dx == 0f && dy == 0f);
        }
    }
}

// Stand-in for UnityEngine's 2D physics contacts and messages (ContactPoint2D, Collision2D, RaycastHit2D,
// OnCollision*2D / OnTrigger*2D): plain, in-process; not Unity's code.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    // A contact seen from one side: collider/rigidbody = the other side, normal points from it towards this side.
    public struct ContactPoint2D
    {
        /// <summary>
        /// Unity's ContactPoint2D also reports separation, normal and tangent impulses, relative
        /// velocity and otherRigidbody; a contact here carries only the point, the normal, both
        /// colliders and the other side's body.
        /// </summary>
        internal ContactPoint2D(Vector2 point, Vector2 normal, Collider2D collider, Collider2D otherCollider, Rigidbody2D rigidbody)
        {
            this.point = point;
            this.normal = normal;
            this.collider = collider;
            this.otherCollider = otherCollider;
            this.rigidbody = rigidbody;
        }

        public Vector2 point { get; }

        public Vector2 normal { get; }

        public Collider2D collider { get; }

        public Collider2D otherCollider { get; }

        public Rigidbody2D rigidbody { get; }
    }

    // What OnCollision*2D receives: collider/rigidbody/gameObject = the other side.
    public class Collision2D
    {
        /// <summary>
        /// Unity's Collision2D also gives otherCollider, otherRigidbody, relativeVelocity and the
        /// contacts (contactCount, GetContact, GetContacts); this stub keeps only the other side's
        /// collider and body.
        /// </summary>
        internal Collision2D(Collider2D collider, Rigidbody2D rigidbody)
        {
            this.collider = collider;
            this.rigidbody = rigidbody;
        }

        public Collider2D collider { get; }

        public Rigidbody2D rigidbody { get; }

        // The other body's object, or the other collider's when it has no body.
        public GameObject gameObject => rigidbody != null ? rigidbody.gameObject : collider.gameObject;
    }

    /// <summary>
    /// Unity's RaycastHit2D also gives point, normal, fraction and transform, and converts to bool
    /// (true when something was hit) so it can be tested with if; this stub holds only the collider
    /// and distance and has no such conversion.
    /// </summary>
    public struct RaycastHit2D
    {
        internal RaycastHit2D(Collider2D collider, float distance)
        {
            this.collider = collider;
            this.distance = distance;
        }

        public Collider2D collider { get; }

        public float distance { get; }
    }

    public static partial class Physics2D
    {
        // Two colliders touching (collision) or overlapping (trigger) during the last step.
        private sealed class Pair
        {
            public Collider2D A;
            public Collider2D B;
            public Rigidbody2D BodyA;
            public Rigidbody2D BodyB;
            public bool Trigger;
            public ContactPoint2D[] ContactsA = Array.Empty<ContactPoint2D>();
            public ContactPoint2D[] ContactsB = Array.Empty<ContactPoint2D>();
        }

        private static Dictionary<(int, int), Pair> s_collisions = new Dictionary<(int, int), Pair>();
        private static Dictionary<(int, int), Pair> s_triggers = new Dictionary<(int, int), Pair>();
        private static readonly List<Pair> s_pendingExits = new List<Pair>();
        private static readonly List<Collider2D> s_contactColliders = new List<Collider2D>();
        private static readonly List<Rigidbody2D> s_contactBodies = new List<Rigidbody2D>();

        private static (int, int) KeyOf(Collider2D a, Collider2D b)
        {
            int x = a.GetInstanceID(), y = b.GetInstanceID();
            return x < y ? (x, y) : (y, x);
        }

        private static bool IsDynamic(Rigidbody2D body) => body != null && body.bodyType == RigidbodyType2D.Dynamic;

        private static bool CanMove(Rigidbody2D body) => body != null && body.bodyType != RigidbodyType2D.Static;

        // Finds the touching pairs (at least one dynamic body, both solid; touching now or hit by a move of the step) and the
        // trigger overlaps (at least one dynamic or kinematic body), fills the contact lists, then sends Exit, then Enter/Stay messages.
        private static void UpdatePairs(World world)
        {
            foreach (Collider2D collider in s_contactColliders)
            {
                collider.ContactList.Clear();
            }
            foreach (Rigidbody2D body in s_contactBodies)
            {
                body.ContactList.Clear();
            }
            s_contactColliders.Clear();
            s_contactBodies.Clear();

            var collisions = new Dictionary<(int, int), Pair>();
            var triggers = new Dictionary<(int, int), Pair>();
            List<Entry> entries = world.Entries;
            for (int i = 0; i < entries.Count; i++)
            {
                Entry a = entries[i];
                for (int j = i + 1; j < entries.Count; j++)
                {
                    Entry b = entries[j];
                    if (!(CanMove(a.Body) || CanMove(b.Body)) || ReferenceEquals(a.Body, b.Body) || !LayersCollide(a.Layer, b.Layer))
                    {
                        continue;
                    }
                    if (a.Trigger || b.Trigger)
                    {
                        if (a.Box.Overlaps(b.Box))
                        {
                            triggers[KeyOf(a.Collider, b.Collider)] =
                                new Pair { A = a.Collider, B = b.Collider, BodyA = a.Body, BodyB = b.Body, Trigger = true };
                        }
                    }
                    else if ((IsDynamic(a.Body) || IsDynamic(b.Body))
                             && (TryTouch(a, b, out Pair pair) || world.Hits.TryGetValue(KeyOf(a.Collider, b.Collider), out pair)))
                    {
                        collisions[KeyOf(a.Collider, b.Collider)] = pair;
                        Record(pair.A, pair.BodyA, pair.ContactsA);
                        Record(pair.B, pair.BodyB, pair.ContactsB);
                    }
                }
            }

            Dictionary<(int, int), Pair> oldCollisions = s_collisions;
            Dictionary<(int, int), Pair> oldTriggers = s_triggers;
            s_collisions = collisions;
            s_triggers = triggers;
            foreach (KeyValuePair<(int, int), Pair> old in oldCollisions.Where(kv => !collisions.ContainsKey(kv.Key)).ToArray())
            {
                Send(old.Value, "OnCollisionExit2D");
            }
            foreach (KeyValuePair<(int, int), Pair> old in oldTriggers.Where(kv => !triggers.ContainsKey(kv.Key)).ToArray())
            {
                Send(old.Value, "OnTriggerExit2D");
            }
            foreach (KeyValuePair<(int, int), Pair> now in collisions.ToArray())
            {
                if (s_collisions.TryGetValue(now.Key, out Pair still) && ReferenceEquals(still, now.Value))
                {
                    Send(now.Value, oldCollisions.ContainsKey(now.Key) ? "OnCollisionStay2D" : "OnCollisionEnter2D");
                }
            }
            foreach (KeyValuePair<(int, int), Pair> now in triggers.ToArray())
            {
                if (s_triggers.TryGetValue(now.Key, out Pair still) && ReferenceEquals(still, now.Value))
                {
                    Send(now.Value, oldTriggers.ContainsKey(now.Key) ? "OnTriggerStay2D" : "OnTriggerEnter2D");
                }
            }
        }

        // Two solid boxes touch when they overlap or are closer than defaultContactOffset. The face is on the axis of
        // least overlap; the contact points are the two ends of the shared part of that face.
        private static bool TryTouch(Entry a, Entry b, out Pair pair)
        {
            pair = null;
            float skin = defaultContactOffset;
            float overlapX = a.Box.Overlap(b.Box, 0);
            float overlapY = a.Box.Overlap(b.Box, 1);
            if (overlapX < -skin || overlapY < -skin || MathF.Max(overlapX, overlapY) <= Epsilon)
            {
                return false;
            }
            int axis = overlapX < overlapY ? 0 : 1;
            int across = 1 - axis;
            float side = a.Box.Center(axis) >= b.Box.Center(axis) ? 1f : -1f;
            float face = side > 0f ? (a.Box.Min(axis) + b.Box.Max(axis)) * 0.5f : (a.Box.Max(axis) + b.Box.Min(axis)) * 0.5f;
            float from = MathF.Max(a.Box.Min(across), b.Box.Min(across));
            float to = MathF.Min(a.Box.Max(across), b.Box.Max(across));
            float[] along = to - from > Epsilon ? new[] { from, to } : new[] { (from + to) * 0.5f };
            Vector2 normalA = Vector2.zero;
            Vector2 normalB = Vector2.zero;
            normalA[axis] = side;
            normalB[axis] = -side;
            pair = new Pair
            {
                A = a.Collider,
                B = b.Collider,
                BodyA = a.Body,
                BodyB = b.Body,
                ContactsA = new ContactPoint2D[along.Length],
                ContactsB = new ContactPoint2D[along.Length],
            };
            for (int i = 0; i < along.Length; i++)
            {
                Vector2 point = Vector2.zero;
                point[axis] = face;
                point[across] = along[i];
                pair.ContactsA[i] = new ContactPoint2D(point, normalA, b.Collider, a.Collider, b.Body);
                pair.ContactsB[i] = new ContactPoint2D(point, normalB, a.Collider, b.Collider, a.Body);
            }
            return true;
        }

        private static void Record(Collider2D collider, Rigidbody2D body, ContactPoint2D[] contacts)
        {
            collider.ContactList.AddRange(contacts);
            s_contactColliders.Add(collider);
            if (body != null)
            {
                body.ContactList.AddRange(contacts);
                s_contactBodies.Add(body);
            }
        }

        // Sends a pair's message to both sides (Collision2D or the other Collider2D).
        private static void Send(Pair pair, string message)
        {
            if (pair.Trigger)
            {
                Deliver(pair.A, pair.BodyA, message, pair.B);
                Deliver(pair.B, pair.BodyB, message, pair.A);
                return;
            }
            Deliver(pair.A, pair.BodyA, message, new Collision2D(pair.B, pair.BodyB));
            Deliver(pair.B, pair.BodyB, message, new Collision2D(pair.A, pair.BodyA));
        }

        // To the collider's object, and to its body's object when that is another (parent) object; active objects only.
        private static void Deliver(Collider2D self, Rigidbody2D body, string message, object argument)
        {
            GameObject target = self.gameObject;
            SendTo(target, message, argument);
            if (!ReferenceEquals(body, null) && !ReferenceEquals(body.gameObject, target))
            {
                SendTo(body.gameObject, message, argument);
            }
        }

        private static void SendTo(GameObject target, string message, object argument)
        {
            if (!ReferenceEquals(target, null) && target.activeInHierarchy)
            {
                target.SendMessage(message, argument, SendMessageOptions.DontRequireReceiver);
            }
        }

        // ---- colliders leaving the world (disabled, deactivated, destroyed, body no longer simulated) ----

        // Ends the collider's pairs now; their Exit messages are sent at the start of the next step.
        internal static void ColliderLeft(Collider2D collider) =>
            EndPairs(p => ReferenceEquals(p.A, collider) || ReferenceEquals(p.B, collider));

        internal static void BodyLeft(Rigidbody2D body)
        {
            EndPairs(p => ReferenceEquals(p.BodyA, body) || ReferenceEquals(p.BodyB, body));
            body.ContactList.Clear();
        }

        private static void EndPairs(Func<Pair, bool> match)
        {
            foreach (Dictionary<(int, int), Pair> pairs in new[] { s_collisions, s_triggers })
            {
                foreach (KeyValuePair<(int, int), Pair> ended in pairs.Where(kv => match(kv.Value)).ToArray())
                {
                    pairs.Remove(ended.Key);
                    s_pendingExits.Add(ended.Value);
                    if (!ended.Value.Trigger)
                    {
                        ForgetContacts(ended.Value.A, ended.Value.BodyA, ended.Value.B);
                        ForgetContacts(ended.Value.B, ended.Value.BodyB, ended.Value.A);
                    }
                }
            }
        }

        private static void ForgetContacts(Collider2D self, Rigidbody2D body, Collider2D other)
        {
            Predicate<ContactPoint2D> between = c => ReferenceEquals(c.collider, other) && ReferenceEquals(c.otherCollider, self);
            self.ContactList.RemoveAll(between);
            if (!ReferenceEquals(body, null))
            {
                body.ContactList.RemoveAll(between);
            }
        }

        private static void FlushPendingExits()
        {
            Pair[] exits = s_pendingExits.ToArray();
            s_pendingExits.Clear();
            foreach (Pair pair in exits)
            {
                Send(pair, pair.Trigger ? "OnTriggerExit2D" : "OnCollisionExit2D");
            }
        }
    }
}

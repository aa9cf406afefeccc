// Stand-in for UnityEngine's 2D physics components (Rigidbody2D, Collider2D, BoxCollider2D, CircleCollider2D, Joint2D,
// AnchoredJoint2D, HingeJoint2D): plain, in-process; not Unity's code. Physics2D.Simulate moves them.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Rigidbody2D : Component
    {
        private RigidbodyType2D _bodyType = RigidbodyType2D.Dynamic;
        private bool _simulated = true;
        private Vector2 _velocity;
        private float _angularVelocity;
        private float _rotation;
        private Vector2 _force;
        private float _torque;
        private Vector2? _movePosition;
        private List<ContactPoint2D> _contacts = new List<ContactPoint2D>();

        public RigidbodyType2D bodyType
        {
            get => _bodyType;
            set
            {
                _bodyType = value;
                if (value == RigidbodyType2D.Static)
                {
                    _velocity = Vector2.zero;
                    _angularVelocity = 0f;
                }
            }
        }

        public bool isKinematic
        {
            get => _bodyType == RigidbodyType2D.Kinematic;
            set => bodyType = value ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic;
        }

        // A body that is not simulated leaves the world: no moves, contacts or messages (exits are sent).
        public bool simulated
        {
            get => _simulated;
            set
            {
                if (_simulated == value)
                {
                    return;
                }
                _simulated = value;
                if (!value)
                {
                    Physics2D.BodyLeft(this);
                }
            }
        }

        public Vector2 velocity
        {
            get => _velocity;
            set
            {
                if (_bodyType != RigidbodyType2D.Static)
                {
                    _velocity = value;
                }
            }
        }

        // Degrees per second.
        public float angularVelocity
        {
            get => _angularVelocity;
            set
            {
                if (_bodyType != RigidbodyType2D.Static)
                {
                    _angularVelocity = value;
                }
            }
        }

        public float mass { get; set; } = 1f;

        public float angularDrag { get; set; } = 0.05f;

        public float gravityScale { get; set; } = 1f;

        // Kept only: nothing is drawn between steps here.
        public RigidbodyInterpolation2D interpolation { get; set; }

        public Vector2 position
        {
            get => transform.position;
            set => transform.position = new Vector3(value.x, value.y, transform.position.z);
        }

        // Degrees around Z, written to the transform; not wrapped to 0..360 while the transform agrees.
        public float rotation
        {
            get
            {
                float z = transform.eulerAngles.z;
                if (MathF.Abs(Mathf.DeltaAngle(z, _rotation)) > 1e-3f)
                {
                    _rotation = z > 180f ? z - 360f : z;
                }
                return _rotation;
            }
            set
            {
                _rotation = value;
                Vector3 euler = transform.eulerAngles;
                transform.eulerAngles = new Vector3(euler.x, euler.y, value);
            }
        }

        // Applied at the next step as force * step / mass.
        public void AddForce(Vector2 force)
        {
            if (_bodyType == RigidbodyType2D.Dynamic)
            {
                _force += force;
            }
        }

        // AddForce plus the torque of the force around the body's position.
        public void AddForceAtPosition(Vector2 force, Vector2 position)
        {
            if (_bodyType != RigidbodyType2D.Dynamic)
            {
                return;
            }
            AddForce(force);
            Vector2 arm = position - this.position;
            _torque += arm.x * force.y - arm.y * force.x;
        }

        // The body goes to position during the next step (dynamic bodies still collide).
        public void MovePosition(Vector2 position) => _movePosition = position;

        public int GetContacts(ContactPoint2D[] contacts) => Collider2D.CopyContacts(_contacts, contacts);

        internal List<ContactPoint2D> ContactList => _contacts;

        internal float EffectiveMass => mass > 1e-4f ? mass : 1e-4f;

        // Box inertia of the body's solid colliders.
        private float Inertia
        {
            get
            {
                Collider2D[] solids = GetComponentsInChildren<Collider2D>().Where(c => !c.isTrigger && c.attachedRigidbody == this).ToArray();
                if (solids.Length == 0)
                {
                    return EffectiveMass / 12f;
                }
                PhysicsBox box = solids[0].WorldBox();
                foreach (Collider2D collider in solids.Skip(1))
                {
                    PhysicsBox other = collider.WorldBox();
                    box.MinX = MathF.Min(box.MinX, other.MinX);
                    box.MinY = MathF.Min(box.MinY, other.MinY);
                    box.MaxX = MathF.Max(box.MaxX, other.MaxX);
                    box.MaxY = MathF.Max(box.MaxY, other.MaxY);
                }
                float width = box.MaxX - box.MinX, height = box.MaxY - box.MinY;
                return MathF.Max(EffectiveMass * (width * width + height * height) / 12f, 1e-4f);
            }
        }

        internal void IntegrateVelocity(float step)
        {
            if (_bodyType == RigidbodyType2D.Dynamic && !_movePosition.HasValue)
            {
                float inverseMass = 1f / EffectiveMass;
                _velocity += (Physics2D.gravity * gravityScale + _force * inverseMass) * step;
                if (_torque != 0f)
                {
                    _angularVelocity += _torque * step / Inertia * Mathf.Rad2Deg;
                }
                _angularVelocity *= 1f / (1f + angularDrag * step);
            }
            _force = Vector2.zero;
            _torque = 0f;
        }

        // Where the body wants to go this step: to its MovePosition target, else velocity * step.
        internal Vector2 TakeDisplacement(float step)
        {
            if (_movePosition.HasValue)
            {
                Vector2 target = _movePosition.Value;
                _movePosition = null;
                return target - position;
            }
            return _velocity * step;
        }

        internal void IntegrateRotation(float step)
        {
            if (_angularVelocity != 0f)
            {
                rotation += _angularVelocity * step;
            }
        }

        internal override void OnCloned(Component source)
        {
            _contacts = new List<ContactPoint2D>();
        }
    }

    // A collider; every shape is an axis-aligned box here (rotation is ignored).
    public class Collider2D : Behaviour
    {
        private List<ContactPoint2D> _contacts = new List<ContactPoint2D>();

        public bool isTrigger { get; set; }

        public Vector2 offset { get; set; }

        // The Rigidbody2D on this object or the nearest parent.
        public Rigidbody2D attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody2D body = t.gameObject.GetComponent<Rigidbody2D>();
                    if (body != null)
                    {
                        return body;
                    }
                }
                return null;
            }
        }

        // World box around position + offset * lossyScale.
        public Bounds bounds
        {
            get
            {
                PhysicsBox box = WorldBox();
                return new Bounds(new Vector3(box.Center(0), box.Center(1), transform.position.z),
                    new Vector3(box.MaxX - box.MinX, box.MaxY - box.MinY, 0f));
            }
        }

        // The contact points of the last step on this collider (collider = the other collider).
        public int GetContacts(ContactPoint2D[] contacts) => CopyContacts(_contacts, contacts);

        internal static int CopyContacts(List<ContactPoint2D> from, ContactPoint2D[] to)
        {
            int count = Math.Min(to.Length, from.Count);
            from.CopyTo(0, to, 0, count);
            return count;
        }

        internal List<ContactPoint2D> ContactList => _contacts;

        // Half size of the shape in world units.
        internal virtual Vector2 HalfExtents(Vector3 lossyScale) => Vector2.zero;

        internal PhysicsBox WorldBox()
        {
            Vector3 scale = transform.lossyScale;
            Vector3 position = transform.position;
            Vector2 half = HalfExtents(scale);
            return new PhysicsBox(position.x + offset.x * scale.x, position.y + offset.y * scale.y, half.x, half.y);
        }

        internal override void OnBecameInactiveOrDisabled() => Physics2D.ColliderLeft(this);

        internal override void OnDestroyedInternal() => Physics2D.ColliderLeft(this);

        internal override void OnCloned(Component source)
        {
            _contacts = new List<ContactPoint2D>();
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;

        internal override Vector2 HalfExtents(Vector3 lossyScale) =>
            new Vector2(MathF.Abs(size.x * lossyScale.x) * 0.5f, MathF.Abs(size.y * lossyScale.y) * 0.5f);
    }

    // A circle, simulated as its bounding box.
    public class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;

        internal override Vector2 HalfExtents(Vector3 lossyScale)
        {
            float r = MathF.Abs(radius) * MathF.Max(MathF.Abs(lossyScale.x), MathF.Abs(lossyScale.y));
            return new Vector2(r, r);
        }
    }

    public class Joint2D : Behaviour
    {
        public Rigidbody2D attachedRigidbody => GetComponent<Rigidbody2D>();
    }

    // Holds its body so that anchor (local to the body) stays on connectedAnchor (a world point): a plain position
    // constraint applied after each step.
    public class AnchoredJoint2D : Joint2D
    {
        public Vector2 anchor { get; set; }

        public Vector2 connectedAnchor { get; set; }

        // When true, connectedAnchor is set to where the anchor is at the moment the joint becomes enabled.
        public bool autoConfigureConnectedAnchor { get; set; } = true;

        internal override void OnBecameActiveAndEnabled()
        {
            if (autoConfigureConnectedAnchor && attachedRigidbody != null)
            {
                connectedAnchor = transform.TransformPoint(anchor);
            }
        }

        // Moves the body back onto the connected anchor and removes the velocity that pulled it away.
        internal void Solve()
        {
            Rigidbody2D body = attachedRigidbody;
            if (body == null || !body.simulated || body.bodyType != RigidbodyType2D.Dynamic)
            {
                return;
            }
            Vector2 drift = (Vector2)transform.TransformPoint(anchor) - connectedAnchor;
            if (drift.sqrMagnitude < 1e-12f)
            {
                return;
            }
            body.position -= drift;
            Vector2 away = drift.normalized;
            float speed = Vector2.Dot(body.velocity, away);
            if (speed > 0f)
            {
                body.velocity -= away * speed;
            }
        }
    }

    public class HingeJoint2D : AnchoredJoint2D
    {
    }
}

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
        private Vector2 _impulse;
        private float _torque;
        private float _angularImpulse;
        private Vector2? _movePosition;
        private float? _moveRotation;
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

        /// <summary>A body that is not simulated leaves the world: no moves, contacts or messages (exits are sent).</summary>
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

        /// <summary>Degrees per second.</summary>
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

        public float drag { get; set; }

        public float angularDrag { get; set; } = 0.05f;

        public float gravityScale { get; set; } = 1f;

        /// <summary>Kept only: nothing is drawn between steps here.</summary>
        public RigidbodyInterpolation2D interpolation { get; set; }

        /// <summary>The transform's position (reads and writes it at once).</summary>
        public Vector2 position
        {
            get => transform.position;
            set => transform.position = new Vector3(value.x, value.y, transform.position.z);
        }

        /// <summary>Degrees around Z, written to the transform; not wrapped to 0..360 while the transform agrees.</summary>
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

        /// <summary>Applied at the next step: Force as force * step / mass, Impulse as impulse / mass.</summary>
        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            if (_bodyType != RigidbodyType2D.Dynamic)
            {
                return;
            }
            if (mode == ForceMode2D.Force)
            {
                _force += force;
            }
            else
            {
                _impulse += force;
            }
        }

        /// <summary>AddForce plus the torque of the force around the body's position.</summary>
        public void AddForceAtPosition(Vector2 force, Vector2 position, ForceMode2D mode = ForceMode2D.Force)
        {
            if (_bodyType != RigidbodyType2D.Dynamic)
            {
                return;
            }
            AddForce(force, mode);
            Vector2 arm = position - this.position;
            float torque = arm.x * force.y - arm.y * force.x;
            if (mode == ForceMode2D.Force)
            {
                _torque += torque;
            }
            else
            {
                _angularImpulse += torque;
            }
        }

        /// <summary>The body goes to <paramref name="position"/> during the next step (dynamic bodies still collide).</summary>
        public void MovePosition(Vector2 position) => _movePosition = position;

        public void MoveRotation(float angle) => _moveRotation = angle;

        /// <summary>The contact points of the last step on this body's colliders (collider = the other collider).</summary>
        public int GetContacts(ContactPoint2D[] contacts)
        {
            int count = Math.Min(contacts.Length, _contacts.Count);
            _contacts.CopyTo(0, contacts, 0, count);
            return count;
        }

        internal List<ContactPoint2D> ContactList => _contacts;

        /// <summary>The velocity after forces and before collisions of the current step.</summary>
        internal Vector2 StepVelocity { get; private set; }

        internal float EffectiveMass => mass > 1e-4f ? mass : 1e-4f;

        /// <summary>Box inertia of the body's solid colliders.</summary>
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
                float width = box.MaxX - box.MinX;
                float height = box.MaxY - box.MinY;
                return MathF.Max(EffectiveMass * (width * width + height * height) / 12f, 1e-4f);
            }
        }

        internal void IntegrateVelocity(float step)
        {
            if (_bodyType == RigidbodyType2D.Dynamic && !_movePosition.HasValue)
            {
                float inverseMass = 1f / EffectiveMass;
                _velocity += (Physics2D.gravity * gravityScale + _force * inverseMass) * step + _impulse * inverseMass;
                _velocity *= 1f / (1f + drag * step);
                if (_torque != 0f || _angularImpulse != 0f)
                {
                    _angularVelocity += (_torque * step + _angularImpulse) / Inertia * Mathf.Rad2Deg;
                }
                _angularVelocity *= 1f / (1f + angularDrag * step);
            }
            _force = _impulse = Vector2.zero;
            _torque = _angularImpulse = 0f;
            StepVelocity = _velocity;
        }

        /// <summary>Where the body wants to go this step: to its MovePosition target, else velocity * step.</summary>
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
            if (_moveRotation.HasValue)
            {
                rotation = _moveRotation.Value;
                _moveRotation = null;
            }
            else if (_angularVelocity != 0f)
            {
                rotation += _angularVelocity * step;
            }
        }

        internal override void OnCloned(Component source)
        {
            _contacts = new List<ContactPoint2D>();
        }
    }

    /// <summary>A collider; every shape is an axis-aligned box here (rotation is ignored).</summary>
    public class Collider2D : Behaviour
    {
        private List<ContactPoint2D> _contacts = new List<ContactPoint2D>();

        public bool isTrigger { get; set; }

        public Vector2 offset { get; set; }

        /// <summary>The Rigidbody2D on this object or the nearest parent.</summary>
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

        /// <summary>World box around position + offset * lossyScale.</summary>
        public Bounds bounds
        {
            get
            {
                PhysicsBox box = WorldBox();
                return new Bounds(new Vector3(box.Center(0), box.Center(1), transform.position.z),
                    new Vector3(box.MaxX - box.MinX, box.MaxY - box.MinY, 0f));
            }
        }

        /// <summary>The contact points of the last step on this collider (collider = the other collider).</summary>
        public int GetContacts(ContactPoint2D[] contacts)
        {
            int count = Math.Min(contacts.Length, _contacts.Count);
            _contacts.CopyTo(0, contacts, 0, count);
            return count;
        }

        internal List<ContactPoint2D> ContactList => _contacts;

        /// <summary>Half size of the shape in world units.</summary>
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

    /// <summary>A circle, simulated as its bounding box.</summary>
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
        public Rigidbody2D connectedBody { get; set; }

        public Rigidbody2D attachedRigidbody => GetComponent<Rigidbody2D>();
    }

    /// <summary>
    /// Holds its body so that <see cref="anchor"/> (local to the body) stays on <see cref="connectedAnchor"/>
    /// (a world point without connectedBody, else local to it): a plain position constraint applied after each step.
    /// </summary>
    public class AnchoredJoint2D : Joint2D
    {
        public Vector2 anchor { get; set; }

        public Vector2 connectedAnchor { get; set; }

        /// <summary>When true, connectedAnchor is set to where the anchor is at the moment the joint becomes enabled.</summary>
        public bool autoConfigureConnectedAnchor { get; set; } = true;

        private Vector2 ConnectedWorld => connectedBody != null ? (Vector2)connectedBody.transform.TransformPoint(connectedAnchor) : connectedAnchor;

        internal override void OnBecameActiveAndEnabled()
        {
            if (!autoConfigureConnectedAnchor || attachedRigidbody == null)
            {
                return;
            }
            Vector3 world = transform.TransformPoint(anchor);
            connectedAnchor = connectedBody != null ? (Vector2)connectedBody.transform.InverseTransformPoint(world) : (Vector2)world;
        }

        /// <summary>Moves the body back onto the connected anchor and removes the velocity that pulled it away.</summary>
        internal void Solve()
        {
            Rigidbody2D body = attachedRigidbody;
            if (body == null || !body.simulated || body.bodyType != RigidbodyType2D.Dynamic)
            {
                return;
            }
            Vector2 drift = (Vector2)transform.TransformPoint(anchor) - ConnectedWorld;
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

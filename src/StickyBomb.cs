/*
 * A bomb that sticks to the first collider it hits, other than its owner. The hit records its
 * offset and rotation relative to that collider and makes the body kinematic and still.
 * OnAnimatorMove then rebuilds position and rotation from the collider on each call, and
 * Initialize unsticks the bomb for reuse.
 */
using UnityEngine;

public class StickyBomb : BombBehavior
{
    private Vector3 _offset;
    private float _stickRotation;
    private Transform _parent;

    public override void Initialize()
    {
        base.Initialize();
        _parent = null;
        RigidBody.isKinematic = false;
        RigidBody.rotation = 0;
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        PlayerController player = collision.collider.GetComponent<PlayerController>();
        if (player == Owner)
        {
            return;
        }

        _animator.SetBool(AnimatorConsts.FirstContactDone, true);
        _parent = collision.collider.transform;

        _offset = transform.position - _parent.position;
        _stickRotation = RigidBody.rotation;
        RigidBody.isKinematic = true;
        RigidBody.velocity = Vector2.zero;
        RigidBody.angularVelocity = 0;
        if (CollisionSoundId != 0)
        {
            AudioHelpers.PlaySound(CollisionSoundId, gameObject);
        }
    }

    private void OnAnimatorMove()
    {
        if (_parent != null)
        {
            // The offset is rotated by the parent's rotation, so the bomb circles with a parent
            // that spins.
            RigidBody.position = _parent.position + _parent.rotation * _offset;
            RigidBody.rotation = _parent.eulerAngles.z + _stickRotation;
        }
    }
}

/*
 * Lets a PlayerPlatform character catch platforms through a trigger collider. Entering a trigger
 * stores its transform as the platform to grab, and grabs at once if the character is willing and
 * able; leaving any trigger clears it. A coroutine compares the rigidbody position saved in
 * FixedUpdate with its value before a Yielders.FixedUpdate wait. When that movement qualifies,
 * FixedUpdate casts a ray along it, so a platform crossed between steps is handled as if it had
 * been entered.
 */
using System.Collections;
using UnityEngine;

public class CatchBox : MonoBehaviour
{
    public PlayerPlatform Character;

    [ConditionalField(nameof(_transform))]
    [SerializeField]
    private Transform _transform;

    [ConditionalField(nameof(_collider))]
    [SerializeField]
    private Collider2D _collider;

    private readonly RaycastHit2D[] _hits = new RaycastHit2D[1];

    private bool _directionValid = false;

    public Transform Transform
    {
        get { return _transform; }
    }

    public Collider2D Collider
    {
        get { return _collider; }
    }

    private void Start()
    {
        StartCoroutine(LateFixedUpdate());
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        // Skips the current target if it comes again, which the per-step raycast would otherwise
        // keep sending.
        if (Character.PlatformToGrab == other.transform)
        {
            return;
        }

        Character.PlatformToGrab = other.transform;
        if (Character.WillingToGrabPlatform && Character.CanGrabPlatform)
        {
            Character.GrabPlatform();
        }
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        Character.PlatformToGrab = null;
    }

    public Vector2 CurrentPos { get; private set; }
    private void FixedUpdate()
    {
        CurrentPos = _collider.attachedRigidbody.position;

        if (!Character.WillingToGrabPlatform)
        {
            return;
        }

        if (!_directionValid)
        {
            return;
        }

        // The ray starts at the earlier position and is as long as the movement, and the one-slot
        // buffer keeps only the first hit.
        if (Physics2D.RaycastNonAlloc(PreviousPos , Direction , _hits , Direction.magnitude , GetRaycastLayer()) > 0)
        {
            OnTriggerEnter2D(_hits[0].collider);
        }
    }

    private IEnumerator LateFixedUpdate()
    {
        while (true)
        {
            PreviousPos = CurrentPos;
            yield return Yielders.FixedUpdate;
            var movement = CurrentPos - PreviousPos;
            // Needs more than 0.1 of vertical movement: a step of (0.3, 0.05) is rejected, while
            // (0, 0.2) passes both tests.
            if (Mathf.Abs(movement.y) > 0.1f && movement.sqrMagnitude > 0.001f)
            {
                Direction = movement;
                _directionValid = true;
            }
            else
            {
                _directionValid = false;
            }
        }
    }

    public Vector2 Direction { get; private set; }

    private int GetRaycastLayer()
    {
        // A zero mask makes the raycast hit nothing while this object is on the IgnoreRaycast
        // layer.
        if (gameObject.layer == (int)LayerValue.IgnoreRaycast)
        {
            return 0;
        }
        return LayerMask.GetMask(LayerValue.Platform.ToString());
    }

    public Vector2 PreviousPos { get; private set; }
    public void SetPreviousPos()
    {
        PreviousPos = _collider.attachedRigidbody.position;
        Direction = Vector2.zero;
    }
}

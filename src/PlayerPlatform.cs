/*
 * Lets a player grab a platform by pinning a HingeJoint2D to an anchor point on it, then swing and
 * release with a push. Initialize must run before anything else, because it supplies the
 * controller, animator, actions and joint. UpdatePlatformInput is the per-frame driver: holding
 * Grab attaches to PlatformToGrab, Jump while attached or letting go of Grab releases, and while
 * attached the joint anchor follows the platform. _lastPlatform blocks re-grabbing the same
 * platform until Grab is let go.
 */
using System;
using UnityEngine;
using InControl;

[Serializable]
public class PlayerPlatform
{
    private PlayerController _playerController;
    private HingeJoint2D _cachedJoint;
    private PlayerActions _playerActions;
    private Animator _animator;
    private Transform _lastPlatform;
    
    public AnimationCurve ReleaseJumpForceByMotorSpeed;

    [NonSerialized]
    public Transform PlatformToGrab;

    private Transform _anchorPoint;

    public CatchBox CatchBox;

    [ReadOnly]
    public float MotorSpeed;
    private bool _attachedToPlatform;

    public void Initialize(PlayerController playerController, Animator animator,PlayerActions playerActions)
    {
        _playerController = playerController;
        _animator         = animator;
        _playerActions    = playerActions;
        _cachedJoint      = _playerController.GetComponent<HingeJoint2D>();
    }

    [Range(0, 1)] 
    public float EndJumpVerticality = 0.5f; // When players release from the platform they jump at a 45 deg angle

    public float ReleaseForceFactor = 100;

    [Range(0, 10)]
    public float SpeedFactorCatchingPlatform = 1;

    public float ReleaseForce = 0.4f;

    /// <summary>
    /// _lastPlatform is cleared only on a frame where Grab is not pressed. So after a release the
    /// same platform stays ungrabbable while the button is held.
    /// </summary>
    public bool CanGrabPlatform => PlatformToGrab != null && PlatformToGrab != _lastPlatform;

    public bool IsCatchingPlatform => _attachedToPlatform;

    public bool WillingToGrabPlatform => _playerActions.Grab.IsPressed;

    public void GrabPlatform()
    {
        if(!CanGrabPlatform)
            return;
        
        if (_anchorPoint == null)
        {
            // The anchor object is created once and reused. It is parented to each platform
            // grabbed, so it moves with that platform.
            _anchorPoint = new GameObject("Anchor Point").transform;
        }

        _anchorPoint.SetParent(PlatformToGrab);

        var colliderBounds = CatchBox.Collider.bounds;

        var thisSideCenter = (Vector2)colliderBounds.center;
        // The two points define a line through the catch box centre, running along the platform's
        // right axis. It is intersected with the catch box's line from CurrentPos along Direction
        // to find the grab point.
        var left = thisSideCenter + (Vector2)PlatformToGrab.right;

        bool areSegmentsCollinear;
        _anchorPoint.position = MathsHelpers.GetIntersectionPointCoordinates(
            thisSideCenter,left,
            CatchBox.CurrentPos, CatchBox.CurrentPos + CatchBox.Direction,
            out areSegmentsCollinear
        );

        // The point is clamped into the platform collider's bounds so the anchor lies within the
        // platform's box.
        _anchorPoint.position = _anchorPoint.position.Clamp(PlatformToGrab.GetComponent<Collider2D>().bounds);

        _lastPlatform = PlatformToGrab;

        _cachedJoint.connectedAnchor = _anchorPoint.position;
        _cachedJoint.enabled = true;
        // The catch box is on IgnoreRaycast while attached, and ReleaseFromPlatform puts it back
        // on the CatchBox layer.
        CatchBox.gameObject.layer = (int)LayerValue.IgnoreRaycast;
        AttachedToPlatform = true;
    }

    /// <summary>
    /// Write-only property. It sets the animator's Rotate flag only when the attached state
    /// actually changes.
    /// </summary>
    bool AttachedToPlatform
    {
        set
        {
            if (value != _attachedToPlatform)
            {
                _attachedToPlatform = value;
                _animator.SetBool(AnimatorConsts.Rotate, _attachedToPlatform);
            }
        }
    }

    private void UpdatePlatform()
    {
        _cachedJoint.connectedAnchor = _anchorPoint.position;
        // Refreshing the anchor every update keeps the joint following a moving platform.
        // MotorSpeed is simply the rigidbody's speed.
        MotorSpeed = _playerController.Rigidbody.velocity.magnitude;
    }

    internal void UpdatePlatformInput()
    {
        // The speed sent here was measured on the previous update.
        _animator.SetFloat(AnimatorConsts.RotationSpeed, MotorSpeed);
        
        if (_playerActions.Grab.IsPressed)
        {
            if (_attachedToPlatform && _playerActions.Jump.WasPressed)
            {
                ReleaseFromPlatform();
                
                _playerController.Jump(0.25f);
            }
            else
            {
                if (_playerActions.Grab.WasPressed)
                {
                    // The player switches to the grabbing layer on the frame Grab is first
                    // pressed, and back to Player on the frame it is released.
                    _playerController.gameObject.layer = (int)LayerValue.PlayerGrabbing;
                }

                if (!_attachedToPlatform)
                {
                    GrabPlatform();
                }
            }
        }
        else
        {
            _lastPlatform = null;

            if (_playerActions.Grab.WasReleased)
            {
                _playerController.gameObject.layer = (int)LayerValue.Player;
            }
            
            if (_attachedToPlatform)
            {
                ReleaseFromPlatform();
            }
        }

        if (_attachedToPlatform)
        {
            UpdatePlatform();
        }
    }

    public void ReleaseFromPlatform()
    {
        AttachedToPlatform = false;
        _cachedJoint.enabled = false;
        CatchBox.gameObject.layer = (int)LayerValue.CatchBox;

        MotorSpeed = _playerController.Rigidbody.velocity.magnitude;

        // The release force is read from the curve at the current speed. The direction blends the
        // player's right axis toward world up by EndJumpVerticality. Example: right (1,0), up
        // (0,1) and 0.5 give (0.5,0.5), which is not normalized.
        float force = ReleaseJumpForceByMotorSpeed.Evaluate(Mathf.Abs(MotorSpeed));
        float finalForce    = _playerController.GlobalPhysicsFactor * force;
        
        var   directionForce = Vector2.Lerp(_playerController.transform.right, Vector2.up, EndJumpVerticality) * finalForce * ReleaseForceFactor;
        // The player's move input adds a second push, scaled by ReleaseForce rather than
        // ReleaseForceFactor.
        directionForce += _playerController.GlobalPhysicsFactor * _playerController.MoveDirection * force * ReleaseForce;

        _playerController.Rigidbody.AddForce(directionForce);

        // The target is cleared, so PlatformToGrab must be set again before another grab.
        PlatformToGrab = null;
        MotorSpeed = 0;
    }
}

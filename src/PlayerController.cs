/*
 * Drives one player character through input, movement, jumping, gravity, bumping, screen wrap and
 * death. Start registers the controller with the player registry and managers, builds
 * PlayerActions from the descriptor, initializes the jump, catch box and bomb-throwing helpers,
 * then starts a contact loop that sets buffered ground, platform and wall flags. Update turns
 * input into MoveDirection, PlayerDirection and a buffered jump request, and FixedUpdate consumes
 * them together with those contact flags. Gravity is the product of several factors recomputed in
 * one place. Death comes either as a Photon RPC carrying a view id or as a direct call, and is
 * announced through the static PlayerDied event.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MyBox;
using UnityEngine;

public class PlayerController : Photon.Pun.MonoBehaviourPunCallbacks, IDeviceHolder, IPlayerCustomizationAppliant, ICustomizationAppliant
{
    #region Public Members

    [ConditionalField(nameof(Model), true)] public InheritableId Model;
    public CopyPosition CopyPosition;
    public PlayerDescriptor PlayerDescriptor;
    public CatchBox CatchBox;

    public Color Color;

    [NonSerialized]
    public PlayerController PlayerShootingMe;

    #endregion

    #region Inspector Visible Members

    [ConditionalField(nameof(_lightSprite), null), SerializeField]
    private SpriteRenderer _lightSprite;

    [ConditionalField(nameof(_shadowSprite), null), SerializeField]
    private SpriteRenderer _shadowSprite;

    [ConditionalField(nameof(_spawnFXHaloSprite), null), SerializeField]
    private SpriteRenderer _spawnFXHaloSprite;

    [ConditionalField(nameof(_directionFeedbackSprite), null), SerializeField]
    private SpriteRenderer _directionFeedbackSprite;

    [ConditionalField(nameof(_bumpFeedbackAreaSprite), null), SerializeField]
    private SpriteRenderer _bumpFeedbackAreaSprite;

    [ConditionalField(nameof(_tauntSprite), null), SerializeField]
    private SpriteRenderer _tauntSprite;

    [ConditionalField(nameof(_bombEmptySprite), null), SerializeField]
    private SpriteRenderer _bombEmptySprite;

    [ConditionalField(nameof(_shootDirectionSprite), null), SerializeField]
    private SpriteRenderer _shootDirectionSprite;

    [ConditionalField(nameof(_explosion), null), SerializeField]
    private ParticleSystem _trail;

    [ConditionalField(nameof(_explosion), null), SerializeField]
    private ParticleSystem _explosion;

    [SerializeField] private PlayerBombThrowing _playerBombThrowing;

    [SerializeField] private PlayerJump _jump;

    [SerializeField, ConditionalField(nameof(_animator), null)]
    private Animator _animator;

    [SerializeField, ConditionalField(nameof(_collider), null)]
    private Collider2D _collider;

    [SerializeField, ConditionalField(nameof(_directionMask), null)]
    private SpriteMask _directionMask;

    [SerializeField, ConditionalField(nameof(_rigidbody), null)]
    private Rigidbody2D _rigidbody;

    [SerializeField]
    public SpriteRenderer _playerSprite;

    public Animator CursorAnimator;

    #endregion

    #region Properties

    public PlayerNumber PlayerNumber => PlayerDescriptor.PlayerNumber;
    public int PlayerIndex => PlayerDescriptor.PlayerIndex;
    public PlayerCustomization PlayerCustomization => PlayerDescriptor?.PlayerCustomization;

    internal string GetName()
    {
        return PlayerDescriptor.PlayerCustomization.MainName;
    }

    public PlayerActions PlayerActions { get; private set; }
    public PlayerController Controller => this;
    public SpriteRenderer PlayerSprite => _playerSprite;
    public SpriteRenderer LightSprite => _lightSprite;
    public SpriteRenderer ShadowSprite => _shadowSprite;
    public SpriteRenderer SpawnFXHaloSprite => _spawnFXHaloSprite;
    public SpriteRenderer DirectionFeedbackSprite => _directionFeedbackSprite;
    public SpriteRenderer BumpFeedbackAreaSprite => _bumpFeedbackAreaSprite;
    public SpriteRenderer TauntSprite => _tauntSprite;
    public SpriteRenderer BombEmptySprite => _bombEmptySprite;
    public SpriteRenderer ShootDirectionSprite => _shootDirectionSprite;
    public ParticleSystem Trail => _trail;
    public ParticleSystem Explosion => _explosion;
    public PlayerBombThrowing PlayerBombThrowing => _playerBombThrowing;

    #region Events

    /// <summary>
    /// When raised from Die, killer is never null, because Die substitutes the dead player for a
    /// missing killer.
    /// </summary>
    public delegate void PlayerDiedDelegate(PlayerController deadPlayer, PlayerController killer);

    #endregion

    /// <summary>
    /// Static, so each subscriber hears about the deaths of every player. It is raised only after
    /// IsDead and KilledBy are set.
    /// </summary>
    public static event PlayerDiedDelegate PlayerDied;
    public static event Action<PlayerController> PlayerAchievedPerfectShield;

    #region Components

    public Animator Animator => _animator;
    public Rigidbody2D Rigidbody => _rigidbody;

    /// <summary>
    /// Reached from Die when CanDie is false and the animator is not already in its
    /// PerfectShielding state.
    /// </summary>
    internal void OnExplosionDodged()
    {
        _animator.SetTrigger(AnimatorConsts.PerfectShield);
        AchievementHelpers.SetAchievement(Achievement.Unbreakable);
        PlayerAchievedPerfectShield?.Invoke(this);
    }

    #endregion

    #endregion

    #region Unity Callbacks

    /// <summary>
    /// Half extents of the playfield around the origin; FixedUpdate wraps a player who crosses an
    /// edge to the opposite edge.
    /// </summary>
    static readonly Vector2 _mapBounds = new Vector2(6.449f, 3.6f);

    Transform _transform;

    /// <summary>
    /// PlayerActions is null until Start has run, hence the null-conditional call.
    /// </summary>
    protected override void OnDisable()
    {
        base.OnDisable();
        PlayerActions?.Destroy();
    }

    public bool IsReady { get; private set; }

    void Start()
    {
        // Cached for MoveHorizontally, which pushes along this transform's right axis.
        _transform = transform;
        PlayerActions = new PlayerActions(PlayerDescriptor.PlayerActions);

        PlayerManager.Players[PlayerIndex].PlayerController = this;
        CopyPosition.Transform.SetParent(SpawnManager.Instance.SpawnTarget); // Fixes invisible sprites
        _contactAnalyzer = new PlayerContactAnalyzer(this);

        _jump.Initialize(this, _contactAnalyzer);
        CatchBox?.Character.Initialize(this, _animator, PlayerActions);

        // Set after the helpers are initialized but before the dispenser and party manager are
        // told about this player.
        IsReady = true;

        GameManagers.DeviceDispenser.AddPlayer(this);
        PartyManager.Instance.RegisterPlayer(this);

        // Captured from the rigidbody's configured value before UpdateGravity starts multiplying
        // factors into it; CalculateGravityScale always starts again from this base.
        _initGravityScale = Rigidbody.gravityScale;

        if (ShowSpawn)
        {
            _animator.SetTrigger(AnimatorConsts.Spawn);
        }

        _animator.SetFloat(AnimatorConsts.BumpDurationConst, BumpDuration);
        _animator.SetBool(AnimatorConsts.NightMode, PartyConfig.Condition == GameCondition.ByNight);

        var maxGroundMargin = Mathf.Max(_collider.bounds.size.ToArray());

        _playerBombThrowing.Initialize(PlayerActions);

        // Runs for the life of the component and is the only place that sets the ground, platform
        // and wall flags.
        StartCoroutine(CheckContacts());
    }

    void OnDestroy()
    {
        // Clears the descriptor's back-reference so it does not keep pointing at a destroyed
        // controller.
        if (PlayerDescriptor != null)
        {
            PlayerDescriptor.PlayerController = null;
        }
    }

    #region DeviceHolder Implementation

    public InControl.InputDevice Device { get; private set; }

    /// <summary>
    /// Throws if PlayerActions already holds a device, and limits IncludeDevices to the single new
    /// device. RemoveDevice clears PlayerActions.Device, which is what allows a later SetDevice
    /// call to succeed.
    /// </summary>
    public void SetDevice(InControl.InputDevice inputDevice)
    {
        if (PlayerActions.Device != null) throw new Exception("Already have a device");
        Device = inputDevice;
        PlayerManager.Players[PlayerIndex].InputDevice = inputDevice;
        PlayerActions.Device = inputDevice;
        PlayerActions.IncludeDevices.Clear();
        PlayerActions.IncludeDevices.Add(inputDevice);
    }

    /// <summary>
    /// Leaves IncludeDevices and the PlayerManager entry unchanged; only the two device references
    /// are cleared.
    /// </summary>
    public void RemoveDevice()
    {
        Device = null;
        PlayerActions.Device = null;
    }

    #endregion

    void Update()
    {
        // Only MoveDirection is zeroed here, so FixedUpdate stops driving movement while
        // PlayerDirection keeps the last facing.
        if (!InputActive)
        {
            MoveDirection = Vector2.zero;
            return;
        }

        UpdateInput();
    }

    [ContextMenu("RestDevice")]
    public void RestDevice()
    {
        PlayerActions?.Destroy();
        PlayerActions = new PlayerActions(false);
        PlayerActions.IncludeDevices.Clear();
        PlayerActions.IncludeDevices.Add(InControl.InputManager.Devices.FirstOrDefault());
    }

    void UpdateInput()
    {
        // _lastBump starts at float.MinValue, so the very first press always passes the cooldown.
        // With a cooldown of 1.5 and a bump at 10.0, a press at 11.0 is ignored and a press at
        // 11.6 bumps. Invincible players cannot bump.
        if (PlayerActions.Bump.WasPressed &&
            Time.time - _lastBump > BumpCooldown &&
            !IsInvincible)
        {
            Bump();
        }

        _playerBombThrowing.UpdateInput();

        // update throwing bomb arrow feedback (but not when throwing bomb with bump)
        if (PlayerActions.Fire.IsPressed && !PlayerActions.Bump.IsPressed)
        {
            UpdateThrowingDirectionFeedback(_playerBombThrowing.Direction);
        }

        if (!InputActive)
        {
            return;
        }

        if (PlayerActions.Taunt.WasPressed)
        {
            _animator.SetTrigger(AnimatorConsts.Taunt);
            if (PartyManager.IsBetweenEndScoringAndEndParty)
            {
                AchievementHelpers.SetAchievement(Achievement.KingTroll);
            }
        }

        if (CanMove)
        {
            // A 0.2 stick dead zone guards only facing. PlayerDirection keeps its last value when
            // the stick is released, while MoveDirection below follows the raw vector.
            if (PlayerActions.Move.Vector.magnitude > 0.2f)
            {
                if (GppConfig.LimitedDirectionsCount)
                {
                    // 360 / DirectionsCount is integer division, so 8 directions give a 45 degree
                    // step but 7 give 51, not 51.43.
                    PlayerDirection =
                        PlayerActions.Move.Vector.GetVector2ModuloAngle
                            ((360 / GppConfig.DirectionsCount));
                }
                else
                {
                    PlayerDirection = PlayerActions.Move.Vector;
                }
            }

            MoveDirection = PlayerActions.Move.Vector;
        }

        _animator.SetFloat(AnimatorConsts.PlayerDirectionX, PlayerDirection.x);

        var maskTrans = _directionMask.transform;
        var eulers = maskTrans.eulerAngles;
        // The 90 degree offset turns the angle from ToAngle into a rotation of the mask's up axis.
        // An angle of 90 leaves the mask unrotated, and an angle of 0 gives a rotation of -90.
        eulers.z = PlayerDirection.ToAngle() - 90f;
        maskTrans.eulerAngles = eulers;

        if (CanMove)
        {
            // Holding down past half deflection while standing on a platform turns the jump press
            // into a drop-through, so no jump is buffered.
            if (OnPlatform && MoveDirection.normalized.y < -0.5f && PlayerActions.Jump.WasPressed)
            {
                // Crossing the platforms with a double jump was exploitable
                _onPlatform.Unset();
                StartCoroutine(GoThroughPlatforms());
            }
            else if (PlayerActions.Jump.WasPressed)
            {
                _jumpPressed.Set();
            }

            CatchBox?.Character.UpdatePlatformInput();
        }
    }

    /// <summary>
    /// Re-tests the overlap on every step for BumpDuration seconds. _bumpedObjects is cleared only
    /// in Bump, so each body is pushed at most once per bump. A BumpDuration of 0 runs no step at
    /// all.
    /// </summary>
    IEnumerator Bumping()
    {
        var startTime = Time.time;

        while (Time.time - startTime < BumpDuration)
        {
            yield return Yielders.FixedUpdate;

            var bumpPos = Rigidbody.position;
            bumpPos.y += BumpOffsetY;

            BumpObjects(bumpPos);
        }
    }

    public float PlayerSpeed = 300;
    public float MaxHorizontalSpeed = 100;
    public float GetUpSpeed = 10;

    public bool ShowSpawn = true;

    public float BumpOffsetY;
    public float BumpDuration;
    public float BumpCooldown = 1.5f;
    public float BumpRadius = 1;
    public float BumpForce = 10;
    float _lastBump = float.MinValue;

    void Bump()
    {
        _animator.SetTrigger(AnimatorConsts.Bump);
        _lastBump = Time.time;
        _bumpedObjects.Clear();
        StartCoroutine(Bumping());
    }

    readonly List<Rigidbody2D> _bumpedObjects = new List<Rigidbody2D>();
    /// <summary>
    /// OverlapCircleNonAlloc fills at most 64 colliders; further overlaps in the same step are not
    /// reported.
    /// </summary>
    readonly Collider2D[] _cacheColliders = new Collider2D[64];

    void BumpObjects(Vector2 bumpPos)
    {
        DebugUtils.DebugDrawCircle(bumpPos, BumpRadius, Color.cyan);

        int count = Physics2D.OverlapCircleNonAlloc(bumpPos, BumpRadius, _cacheColliders);

        for (var i = 0; i < count; i++)
        {
            Collider2D other = _cacheColliders[i];
            Rigidbody2D body = other.attachedRigidbody;

            // Skips the player's own body, colliders without a rigidbody, and bodies already
            // pushed during this bump.
            if (body == null || body == Rigidbody || _bumpedObjects.Contains(body))
            {
                continue;
            }

            _bumpedObjects.Add(body);

            #region Force directionnelle

            const int maxContactPoints = 5;
            var contactPoints = new ContactPoint2D[maxContactPoints];
            // Uses the first contact the other collider reports, whatever it is touching, and
            // falls back to the body's position when it has no contacts.
            Vector2 contactPoint = other.GetContacts(contactPoints) > 0 ? contactPoints[0].point : body.position;

            float force = GlobalPhysicsFactor * BumpForce;
            // The push points from the bump centre toward the contact. For example,
            // GlobalPhysicsFactor 1 and BumpForce 10 apply a force of 10 along that unit
            // direction. A contact exactly at the centre normalizes to zero and gives no push.
            Vector2 dir = (contactPoint - bumpPos).normalized;
            body.AddForceAtPosition(dir * force, contactPoint);
            Debug.DrawRay(bumpPos, dir, Color.green);

            #endregion

            if (body.GetComponent<BombBehavior>() != null)
            {
                AudioHelpers.PlaySound(WwiseID.PLAY_WEAPON_EJECT, body.gameObject);
            }
        }
    }

    /// <summary>
    /// Set by Update and consumed in FixedUpdate only when CanJump holds, which bridges the gap
    /// between frame input and physics steps.
    /// </summary>
    private readonly BufferedEvent _jumpPressed = new BufferedEvent();

    public bool JumpPressed => _jumpPressed.IsSet;

    /// <summary>
    /// Delta velocity between two fixed update calls -> Acceleration.
    /// </summary>
    Vector2 _previousVelocity;

    /// <summary>
    /// Difference between the current and previous rigidbody velocity. A y velocity going from 0 to
    /// -0.2 over a 0.02 s step makes Acceleration.y equal to -10.
    /// </summary>
    Vector2 _deltaVelocity;

    public Vector2 Acceleration => _deltaVelocity / Time.fixedDeltaTime;

    public Vector2 PlayerDirection = Vector2.right;
    public Vector2 MoveDirection = Vector2.zero;

    public float OnWallGravity = 0.2f;
    public float QuickFallGravity = 1.5f;
    public float QuickFallDeadZone = 0.4f;
    public float CrouchDeadzone = 0.3f;

    /// <summary>
    /// Gravity multipliers combined by CalculateGravityScale; a value of 1 leaves the base scale
    /// unchanged.
    /// </summary>
    float _wallGravity = 1;
    float _quickFallGravity = 1;
    float _gravityScale = 1;

    /// <summary>
    /// Multiplies MaxHorizontalSpeed while airborne, so 100 with 0.5 allows 50 in the air.
    /// </summary>
    [Range(0, 2)] public float AirControl = 0.5f;
    public Vector2 Forward = new Vector2(1, 0);
    public float StopSpeed = 0.5f;
    public float MoveDeadzone = 0.15f;

    [Range(0, 1)] public float SlowdownMovingThrowingFactor;
    [Range(0, 1)] public float JumpThrowingFactor;

    /// <summary>
    /// Before an air jump, downward speed is capped at this value so the jump does not have to
    /// cancel a fast fall.
    /// </summary>
    [ConditionalField(nameof(DoubleJump), true)]
    public float AirJumpResetThreshold;

    /// <summary>
    /// Holds at most 12 contacts per step; CheckContacts passes only the filled part to the
    /// analyzer.
    /// </summary>
    readonly ContactPoint2D[] _contacts = new ContactPoint2D[12];
    readonly BufferedEvent _onGround = new BufferedEvent();
    readonly BufferedEvent _onPlatform = new BufferedEvent();
    readonly BufferedEvent _onWall = new BufferedEvent();

    [Tooltip("Pourcentage de la taille du joueur pour la marge de considération contact sol/mur.")]
    public float ContactMargin = 0.01f;

    /// <summary>
    /// Places a wrapped player just inside the opposite edge so the wrap does not fire again.
    /// Leaving at x = -6.45 lands at 6.449 - 0.01 = 6.439.
    /// </summary>
    const float TeleportPlus = 0.01f;

    void FixedUpdate()
    {
        // Nothing moves until the gameplay configuration exists, because GppConfig and
        // GlobalPhysicsFactor read from it.
        if (GameplayConfigManager.Instance == null)
        {
            return;
        }

        _deltaVelocity = (Rigidbody.velocity - _previousVelocity);
        _previousVelocity = Rigidbody.velocity;

        GetUp();

        UpdateGravity();

        #region Jump

        // On a wall, vertical speed is zeroed so a wall jump's height does not depend on slide
        // speed. In the air, a velocity of -7 with a threshold of 2 becomes -2 before jumping,
        // while upward speed is kept.
        if (JumpPressed && CanJump)
        {
            if (OnWall)
            {
                Vector2 velocity = Rigidbody.velocity;
                velocity.y = 0;
                Rigidbody.velocity = velocity;
            }

            if (!OnWall && !OnGround)
            {
                Vector2 velocity = Rigidbody.velocity;
                if (velocity.y < -AirJumpResetThreshold)
                {
                    velocity.y = -AirJumpResetThreshold;
                }

                Rigidbody.velocity = velocity;
            }

            if (_playerBombThrowing.IsThrowing)
            {
                Jump(JumpThrowingFactor);
            }
            else
            {
                Jump();
            }

            // Only air jumps count. With DoubleJump, CanJump allows one air jump until
            // CheckContacts resets the counter on ground.
            if (!OnWall && !OnGround)
            {
                _jumpCounter++;
            }

            _jumpPressed.Unset();
            // Dropping the contact flags stops a second jump off the same contact until
            // CheckContacts sees it again.
            _onWall.Unset();
            _onGround.Unset();
        }

        #endregion

        #region Crouch

        // Reads as (_crouch && !OnGround) || stick not held down. With a dead zone of 0.3, a y of
        // -0.5 on the ground crouches, while a y of -0.2 or leaving the ground stands the player
        // up.
        if (_crouch && !OnGround || MoveDirection.y >= -CrouchDeadzone)
        {
            Crouch = false;
        }
        else if (OnGround && MoveDirection.y < -CrouchDeadzone)
        {
            Crouch = true;
        }

        #endregion

        _animator.SetFloat(AnimatorConsts.HorizontalSpeed, MoveDirection.x);

        // Get maximum authorised speed
        float maxSpeedX = OnGround ? MaxHorizontalSpeed : MaxHorizontalSpeed * AirControl;

        #region left/right movement

        // maxSpeedX decides whether input may still push. MoveHorizontally then clamps against
        // MaxSpeed.x, which is a separate value. When over the limit and not throwing, no
        // horizontal input is applied at all.
        if (GameplayHelpers.WillKeepUnderLimit(Rigidbody.velocity.x, MoveDirection.x, maxSpeedX))
        {
            // add throwing bomb movement factor (slow it down or completely stop it, depending on a debug option)
            if (GppConfig.ThrowingBombStopsMovement && _playerBombThrowing.IsThrowing)
            {
                // A factor of 0.5 with a full stick yields xDir 0.5 and a clamp of MaxSpeed.x *
                // 0.5. A dead zone of 0 keeps ground braking out of this path.
                if (SlowdownMovingThrowingFactor <= 0f || Mathf.Abs(MoveDirection.x) < MoveDeadzone)
                {
                    SlowDown();
                }
                else
                {
                    // the 3rd parameter here forces the speed to maximum allowed when the PlayerController is actionned.
                    MoveHorizontally(MoveDirection.x * SlowdownMovingThrowingFactor, 0, SlowdownMovingThrowingFactor);
                }
            }
            else
            {
                // the 1st parameter here is the speed given by the player.
                MoveHorizontally(MoveDirection.x, MoveDeadzone, 1f);
            }
        }
        else if (GppConfig.ThrowingBombStopsMovement && _playerBombThrowing.IsThrowing)
        {
            SlowDown();
        }

        #endregion

        ClampVerticalSpeed();

        #region Handle direction and sprite

        if (Mathf.Abs(MoveDirection.x) > 0.05f)
        {
            // The 0.05 threshold keeps small stick noise from flipping the sprite; Forward.x is
            // always -1 or 1.
            Forward.x = Mathf.Sign(MoveDirection.x);
            PlayerSprite.flipX = Forward.x < 0;
        }

        #endregion

        // check map bounds
        Vector2 rbPos = Rigidbody.position;
        // Only one axis is wrapped per step because of the else-if chain, so a corner exit is
        // finished on the next step.
        if (rbPos.x < -_mapBounds.x)
        {
            Teleport(new Vector2(_mapBounds.x - TeleportPlus, rbPos.y));
        }
        else if (rbPos.x > _mapBounds.x)
        {
            Teleport(new Vector2(-_mapBounds.x + TeleportPlus, rbPos.y));
        }
        else if (rbPos.y < -_mapBounds.y)
        {
            Teleport(new Vector2(rbPos.x, _mapBounds.y - TeleportPlus));
        }
        else if (rbPos.y > _mapBounds.y)
        {
            Teleport(new Vector2(rbPos.x, -_mapBounds.y + TeleportPlus));
        }
    }

    /// <summary>
    /// Interpolation is turned off and the trail stopped so the jump across the screen is neither
    /// smoothed nor drawn as a streak. Both are restored one frame later by the coroutine.
    /// </summary>
    void Teleport(Vector2 to)
    {
        Rigidbody.interpolation = RigidbodyInterpolation2D.None;
        Trail.Stop(true);
        StartCoroutine(InterpolateAfterFixedUpdate());
        Rigidbody.position = to;
    }

    IEnumerator InterpolateAfterFixedUpdate()
    {
        yield return null;
        Trail.Play(true);
        Rigidbody.interpolation = RigidbodyInterpolation2D.Interpolate;
    }

    public float ThrowingSlowDownSpeed;

    /// <summary>
    /// Brakes toward zero without crossing it. With a speed of 20 and a step of 0.02, vx drops by
    /// 0.4, so 0.3 becomes -0.1 and is then clamped to 0.
    /// </summary>
    private void SlowDown()
    {
        float vx = Rigidbody.velocity.x;

        if (vx > 0)
        {
            vx -= ThrowingSlowDownSpeed * Time.fixedDeltaTime;
            if (vx < 0) vx = 0;
        }
        else if (vx < 0)
        {
            vx += ThrowingSlowDownSpeed * Time.fixedDeltaTime;
            if (vx > 0) vx = 0;
        }

        Rigidbody.velocity = Rigidbody.velocity.SetX(vx);
    }

    float _initGravityScale;

    void CalculateGravityScale()
    {
        // For example, a base of 2, a wall factor of 0.2 and a quick-fall factor of 1 give 0.4.
        // The wall and quick-fall factors can stack.
        Rigidbody.gravityScale = _initGravityScale * _wallGravity * _quickFallGravity * _gravityScale;
    }

    void UpdateGravity()
    {
        #region wall gravity

        // apply wall negative gravity only when falling
        bool wallSliding = OnWall && !OnGround && Rigidbody.velocity.y < 0;

        // set gravity to wall when touching wall but not grounded
        if (wallSliding && _wallGravity != OnWallGravity)
        {
            _wallGravity = OnWallGravity;
            CalculateGravityScale();
        }
        // reset gravity when not touching wall
        else if (!wallSliding && _wallGravity == OnWallGravity)
        {
            _wallGravity = 1;
            CalculateGravityScale();
        }

        #endregion

        #region quick fall

        // Quick fall starts on a press edge while airborne and continues until landing or until
        // Down is released.
        if (!OnGround && DownWasPressed())
        {
            if (!_quickFalling)
            {
                _animator.SetBool(AnimatorConsts.QuickFall, true);
                _quickFalling = true;
            }

            _quickFallGravity = QuickFallGravity;
            CalculateGravityScale();
        }
        else if (_quickFalling)
        {
            if (OnGround || !PlayerActions.Down.IsPressed)
            {
                StopQuickFall();
            }
        }

        // Stored after the check so DownWasPressed compares against the previous step's value.
        _downValue = PlayerActions.Down.Value;

        #endregion
    }

    void StopQuickFall()
    {
        _animator.SetBool(AnimatorConsts.QuickFall, false);
        _quickFalling = false;
        _quickFallGravity = 1;
        CalculateGravityScale();
    }

    float _downValue;
    bool _quickFalling;

    /// <summary>
    /// Edge detection across fixed steps. With a dead zone of 0.4, going from 0.2 to 0.6 returns
    /// true, and holding 0.6 on the next step returns false.
    /// </summary>
    bool DownWasPressed()
    {
        float downValue = PlayerActions.Down.Value;
        if (_downValue < QuickFallDeadZone && downValue >= QuickFallDeadZone)
        {
            return true;
        }

        return false;
    }

    public GameplayGlobalsConfig GppConfig => GameplayConfigManager.Config;
    public float GlobalPhysicsFactor => GppConfig.GlobalPhysicsFactor;

    public Vector2 MaxSpeed;

    [PhysicMethod]
    internal void MoveHorizontally(float xDir, float deadZone, float speedFactor)
    {
        //add clamp to allow for hidden bumping input
        xDir = Mathf.Clamp(xDir, -1f, 1f);

        // Input pushing into the wall returns early, which also skips the velocity clamp below.
        if (OnWall)
        {
            if (_wallOnLeft && xDir < 0 || !_wallOnLeft && xDir > 0)
            {
                return;
            }
        }

        // Braking applies only on the ground. StopSpeed 0.5 takes vx from 4 to 2 to 1 over
        // successive steps. In the air, small input still adds force.
        if (Mathf.Abs(xDir) < deadZone && OnGround)
        {
            // Gradually stop
            var velocity = Rigidbody.velocity;
            velocity.x *= 1f - StopSpeed;
            Rigidbody.velocity = velocity;
        }
        else
        {
            // PlayerSpeed 300, a step of 0.02 and a full stick give a force of 6. The force is
            // applied along the transform's right axis, which GetUp tilts to the ground slope.
            float x = PlayerSpeed * Time.fixedDeltaTime * xDir * GlobalPhysicsFactor;
            Vector2 v = _transform.right * x;
            Rigidbody.AddForce(v);
        }

        //Clamp velocity
        // Special updated clamp for ThrowingSpeedFactor.
        float clampValue = MaxSpeed.x * speedFactor;

        Vector2 vel = Rigidbody.velocity;
        // MaxSpeed.x 5 with factor 0.5 limits vx to the range -2.5 to 2.5.
        vel.x = Mathf.Clamp(vel.x, -clampValue, clampValue);
        Rigidbody.velocity = vel;
    }

    void ClampVerticalSpeed()
    {
        var velocity = Rigidbody.velocity;
        velocity.y = Mathf.Clamp(velocity.y, -MaxSpeed.y, MaxSpeed.y);
        Rigidbody.velocity = velocity;
    }

    public bool DoubleJump;
    private int _jumpCounter = 0;

    bool CanJump => OnGround || OnWall || (DoubleJump && (_jumpCounter < 1));

    [PhysicMethod]
    internal void Jump(float factor = 1f)
    {
        // Checked again because this internal method can be called directly, not only from
        // FixedUpdate.
        if (!CanJump)
        {
            return;
        }

        _animator.SetTrigger(AnimatorConsts.Jump);
        _jump.Jump(factor);

        // Ends quick fall so the jump rises under normal gravity.
        if (_quickFalling)
        {
            StopQuickFall();
        }
    }

    /// <summary>
    /// Aligns the rotation with the ground normal, or resets it to 0.
    /// </summary>
    void GetUp()
    {
        Rigidbody.angularVelocity = 0; // Say no to blocks angular physics

        Vector2? normal = _contactAnalyzer.GroundContact?.normal;

        // Tilts only when the normal is more vertical than horizontal, meaning slopes under 45
        // degrees. Vector2.Angle is unsigned, so a normal of (0.5, 0.87) gives about 30.
        if (normal != null && Mathf.Abs(normal.Value.x) < Mathf.Abs(normal.Value.y))
        {
            Rigidbody.rotation = Vector2.Angle(normal.Value, Vector2.up);
        }
        else
        {
            Rigidbody.rotation = 0;
        }
    }

    IEnumerator GoThroughPlatforms()
    {
        // Captured before the layer change so the loop can wait on this specific platform.
        Collider2D groundCollider = _contactAnalyzer.GroundCollider;

        gameObject.layer = (int)LayerValue.PlayerGrabbing;
        // A downward push of a fifth of the jump force, scaled by GlobalPhysicsFactor. The layer
        // is restored once the bounding boxes stop overlapping, or after one step when there is no
        // ground collider.
        Rigidbody.AddForce(_jump.JumpForce * GlobalPhysicsFactor * -0.2f * Vector2.up);

        yield return Yielders.FixedUpdate;
        while (groundCollider != null && groundCollider.bounds.Intersects(Collider.bounds))
        {
            yield return Yielders.FixedUpdate;
        }

        gameObject.layer = (int)LayerValue.Player;
    }

    void UpdateThrowingDirectionFeedback(Vector2 direction)
    {
        PlayerDirectionFeedback.Update(direction);
    }

    public PlayerDirectionFeedback PlayerDirectionFeedback;

    internal void AddBomb(GameObject bombGameObject)
    {
        _playerBombThrowing.AddBomb(bombGameObject.GetComponent<BombBehavior>());
    }

    internal void ThrowBomb_Bot(Vector2 direction)
    {
        _playerBombThrowing.ThrowBomb(direction);
    }

    internal void ChangeBomb(BombBehavior oldBomb, BombBehavior newBomb)
    {
        _playerBombThrowing.ChangeBomb(oldBomb, newBomb);
    }

    IEnumerator CheckContacts()
    {
        while (true)
        {
            yield return Yielders.FixedUpdate;

            // The analyzer receives only the length contacts that were filled, not the whole
            // array.
            int length = Rigidbody.GetContacts(_contacts);
            _contactAnalyzer.Analyze(_contacts.SubSegment(length).ToArray());

            #region ground contact flag

            // This loop only ever sets the flags. Clearing them happens in the jump and
            // drop-through code or inside BufferedEvent. Landing also resets the air-jump counter,
            // and the platform flag is set only together with ground.
            if (_contactAnalyzer.OnGround)
            {
                _animator.SetBool(AnimatorConsts.OnGround, true);

                _onGround.Set();
                _jumpCounter = 0;
                if (_contactAnalyzer.OnPlatform)
                {
                    _onPlatform.Set();
                }
            }
            else
            {
                _animator.SetBool(AnimatorConsts.OnGround, false);
            }

            #endregion

            #region wall contact flag

            if (_contactAnalyzer.OnWall)
            {
                _animator.SetBool(AnimatorConsts.OnWall, true);
                _onWall.Set();
            }
            else
            {
                _animator.SetBool(AnimatorConsts.OnWall, false);
            }

            _wallOnLeft = _contactAnalyzer.WallOnLeft;

            #endregion
        }
    }

    PlayerContactAnalyzer _contactAnalyzer;
    bool _wallOnLeft;

    bool OnGround => _onGround.IsSet;
    bool OnPlatform => _onPlatform.IsSet;
    bool OnWall => _onWall.IsSet;

    bool _crouch = false;

    /// <summary>
    /// Write-only. The animator is updated only when the value actually changes.
    /// </summary>
    bool Crouch
    {
        set
        {
            if (value != _crouch)
            {
                _crouch = value;
                _animator.SetBool(AnimatorConsts.Crouch, _crouch);
            }
        }
    }

    #endregion

    #region protected members

    /// <summary>
    /// When false, Die takes the dodge path instead of killing the player.
    /// </summary>
    public bool CanDie { get; set; } = true;

    public bool CanMove { get; set; } = true;

    public bool IsInvincible => !CanDie;

    #endregion

    #region death methods

    [Photon.Pun.PunRPC]
    public void Die(int killerPlayerId)
    {
        // An unknown view id, or a view without a PlayerController, yields null, which Die treats
        // as a self-kill.
        PlayerController killer = Photon.Pun.PhotonView.Find(killerPlayerId)?.GetComponent<PlayerController>();

        Die(killer);
    }

    public static bool DeathDisabled;

    public void Die(PlayerController killer)
    {
        if (DeathDisabled || IsDead)
        {
            return;
        }

        // Self-kills are never blocked here. A null killer also passes, because IsSameTeam(null)
        // is false.
        if (IsSameTeam(killer) && !GppConfig.TeamKillEnabled && killer != this)
        {
            return;
        }

        if (!CanDie)
        {
            // While already perfect shielding, repeated hits are ignored instead of granting the
            // dodge again.
            if (_animator.GetBool(AnimatorConsts.PerfectShielding))
            {
                return;
            }

            OnExplosionDodged();
            return;
        }

        if (killer == null)
        {
            killer = this;
        }

        // A self-kill adds to the dead player's own count.
        killer.RoundKillCount++;
        KilledBy = killer;

        SetInputActive(false);

        _animator.SetBool(AnimatorConsts.Dead, true);
        _animator.SetTrigger(AnimatorConsts.Die);
        IsDead = true;

        PlayerDied?.Invoke(this, killer);
    }

    public void PlayDieAudioEvent()
    {
        // Index 0 plays Play_Character_01_Die and index 2 plays Play_Character_03_Die.
        AudioHelpers.PlaySound($"Play_Character_0{PlayerCustomization.Index + 1}_Die", gameObject);
    }

    public void PlayTauntAudioEvent()
    {
        AudioHelpers.PlaySound($"Play_Character_0{PlayerCustomization.Index + 1}_Taunt", gameObject);
    }

    #endregion

    #region helper members

    public PlayerController KilledBy { get; private set; }
    public bool IsDead { get; private set; }
    public Collider2D Collider => _collider;

    #endregion

    /// <summary>
    /// Combines the per-player stop with the static lock, so InputLocked freezes every player at
    /// once.
    /// </summary>
    public bool InputActive => !InputStopped && !InputLocked;
    public bool InputStopped { get; private set; }

    public static bool InputLocked { get; internal set; }

    /// <summary>
    /// Deactivating zeroes both directions. Reactivating only clears the stop flag, and the
    /// directions come back with the next input.
    /// </summary>
    public void SetInputActive(bool active)
    {
        InputStopped = !active;
        if (!active)
        {
            PlayerDirection = Vector2.zero;
            MoveDirection = Vector2.zero;
        }
    }


    #region Unity Editor Methods

    [ContextMenu("AddAndSetupBotComponent")]
    public Bot AddAndSetupBotComponent()
    {
        var bot = gameObject.AddComponent<Bot>();

        // Both targets are new root objects named after this player and are handed to the bot to
        // steer with.
        var moveTargetGO = new GameObject(name + " (MoveTarget)");
        var shootTargetGO = new GameObject(name + " (ShootTarget)");

        bot.Initialize(this, moveTargetGO.transform, shootTargetGO.transform);

        return bot;
    }

    #endregion
    #region Customization

    public void ApplyCustomization(PlayerCustomization customization)
    {
        // Each part is applied only when present, so missing parts keep their current values.
        if (customization.Colors != null)
        {
            ColorConfig.SetValuesOn(this, customization.Colors);
        }

        if (customization.Gradient != null)
        {
            GradientConfig.SetValuesOn(this, customization.Gradient);
        }

        if (customization.Sprite != null)
        {
            SpriteConfig.SetValuesOn(this, customization.Sprite);
        }
    }

    public bool IsSameTeam(PlayerController other)
    {
        // Teams are compared only when this player has a team and other is not null; otherwise
        // only identity counts. A teamed player compared with a teamless one is not on the same
        // team.
        if (PlayerDescriptor.Team != null && other != null)
        {
            return PlayerDescriptor.Team == other.PlayerDescriptor.Team;
        }

        return this == other;
    }

#endregion
    /// <summary>
    /// Incremented on the killer by Die, including self-kills.
    /// </summary>
    [NonSerialized]
    public int RoundKillCount;
}

[System.Serializable]
public class PlayerDirectionFeedback
{
    public Transform Line;

    /// <summary>
    /// A plain method, not a Unity callback, since this class is not a MonoBehaviour; it is called
    /// from UpdateThrowingDirectionFeedback. Setting Line.up points the line's y axis along the
    /// direction.
    /// </summary>
    public void Update(Vector3 direction)
    {
        Line.up = direction;
    }
}

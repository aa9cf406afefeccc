/*
 * Runs a pooled bomb's lifecycle. Initialize, called on reuse, resets physics and visuals, takes
 * the explosion radius from PartySpeedManager, and starts the Blinking countdown. The countdown
 * drives an animator percentage and explodes the bomb when DelayBeforeExplosion elapses; Trigger
 * can shorten it, and contact can explode it early. Explode is guarded by _exploded: it freezes
 * the body, kills a player hit directly, raises Exploded, and on the master client or offline
 * pushes and kills everything in the blast box. Dispose resets state and hands the object back to
 * SpawnManager. In a Photon room, explosions and deaths travel as RPCs.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using InControl;
using JetBrains.Annotations;
using MyBox;
using Photon.Pun;
using UnityEngine;

public class BombBehavior : MonoBehaviour, IPoolObject, IInitializable, System.IDisposable, IDeviceHolder, IBombAppliant
{
    public bool                               TakesThrowingOrientation = false;
    public                                    float DelayBeforeExplosion;
    public                                    float ExplosionRadius;
    /// <summary>
    /// Inspector button that calls UpdateRadius to preview the effects for the current
    /// ExplosionRadius.
    /// </summary>
    [Button(nameof(UpdateRadius), "Update radius", "", false, false, new object[] { })] public bool UpdateRadiusButton;
    [Tooltip("En x, de 0 à 1 (pourcentage de la distance max ExplosionRadius), en y : autant qu'on veut")]
    public                                    AnimationCurve ExplosionForceByDistance;

    [ReadOnly, VisibleIfRuntime]
    public PlayerController Owner;

    public float             ExplosionForceFactor = 1f;
    public bool              ExplodeOnContact;
    public bool              ExplodeOnSecondInput;
    public BombSizeType      BombSizeType = BombSizeType.Medium;
    [ConditionalField(nameof(ExplodeOnSecondInput), true)]
    public float TriggerExplosionDelay;
    [ConditionalField(nameof(Light))]
    public           SpriteRenderer    Light;
    [SerializeField][ConditionalField(nameof(_trail))]
    private ParticleSystem             _trail;

    [SerializeField][ConditionalField(nameof(_explosion))]
    private ParticleSystem _explosion;

    [SerializeField][ConditionalField(nameof(_sprite))]
    private SpriteRenderer _sprite;

    [SerializeField][ConditionalField(nameof(_killAreaSprite))]
    private SpriteRenderer _killAreaSprite;

    [SerializeField][ConditionalField(nameof(_rigidBody))]
    private Rigidbody2D _rigidBody;

    [SerializeField][ConditionalField(nameof(_collider))]
    private Collider2D _collider;

    [SerializeField][ConditionalField(nameof(_animator))]
    protected Animator _animator;

    [SerializeField][ConditionalField(nameof(_bombZoneFeedback))]
    private SpriteRenderer _bombZoneFeedback;

    [SerializeField][ConditionalField(nameof(_bombImpactFx))]
    private Transform _bombImpactFx;

    public bool ImpactOtherBombs = false;

    public bool  ExploseOtherBombs   = false;

    [ConditionalField(nameof(ExploseOtherBombs), true)]
    public float ExploseOtherBombsDelay;

    public PhotonView PhotonView;

    /// <summary>
    /// Raised once per explosion, before blast damage is processed; BombDispenser uses it to refill
    /// the thrower.
    /// </summary>
    public System.Action<BombBehavior> Exploded;
    public int                         ExplosionSoundIndex;
    private Transform                  _transform;
    /// <summary>
    /// Teleported bombs land just inside the opposite bound, so they do not wrap again at once;
    /// leaving at x -6.61 puts the bomb at 6.59.
    /// </summary>
    private const float                _teleportPlus = .01f;

    public void UpdateRadius()
    {
        // Impact effect scale, particle shape and burst count all follow ExplosionRadius. For
        // radius 2 the shape scale is 0.2, and the curve result for the burst count is truncated
        // to int.
        _bombImpactFx.localScale = Vector3.one * PartySpeedManager.Instance.BombScaleByPlayerCount.ImpactScaleByExplosionRadiusCurve.Evaluate(ExplosionRadius);
        _explosion.shape.SetScale(Vector3.one * 0.1f * ExplosionRadius);
        _explosion.emission.GetBurst(0).SetCount(_explosion.emission, 0, (int)PartySpeedManager.Instance.BombScaleByPlayerCount.ExplosionEmissionCountByExplosionRadiusCurve.Evaluate(ExplosionRadius));
    }

    public Collider2D Collider => _collider;

    public Rigidbody2D RigidBody => _rigidBody;

    private GameplayGlobalsConfig GppConfig => GameplayConfigManager.Config;

    private float GlobalPhysicsFactor => GppConfig.GlobalPhysicsFactor;

    /// <summary>
    /// Half-extents of the play area; a position beyond ±6.6 in x or ±3.8 in y wraps to the other
    /// side.
    /// </summary>
    private static readonly Vector2 _mapBounds = new Vector2(6.6f, 3.8f);

    public                  GameObject Model { get; set; }

    public InputDevice Device => Owner?.Device;

    public SpriteRenderer BombZoneFeedback => _bombZoneFeedback;

    /// <summary>
    /// Static, so it is shared by every bomb; it sets localScale and also scales the blast area.
    /// </summary>
    public static float BombsScale = 1f;

    protected void OnEnable()
    {
        // Owner must be set before the object is enabled for the player's bomb customization to
        // apply.
        if (Owner != null) {
            BombConfig.SetValuesOn(this, Owner.PlayerDescriptor.PlayerCustomization.Bomb);
        }

        // Cached here and used by Initialize and ProcessExplosionDamages, so the object must be
        // enabled before either runs.
        _transform            = transform;
        _transform.localScale = Vector3.one * BombsScale;
    }

    protected virtual void FixedUpdate()
    {
        Vector2 bombPosition = _rigidBody.position;
        // Only one axis is corrected per step; if a bomb is out on both axes, x wraps first and y
        // wraps on the next step.
        if (bombPosition.x < -_mapBounds.x) {
            Teleport(new Vector2(_mapBounds.x - _teleportPlus, bombPosition.y));
        } else if (bombPosition.x > _mapBounds.x) {
            Teleport(new Vector2(-_mapBounds.x + _teleportPlus, bombPosition.y));
        } else if (bombPosition.y < -_mapBounds.y) {
            Teleport(new Vector2(bombPosition.x, _mapBounds.y - _teleportPlus));
        } else if (bombPosition.y > _mapBounds.y) {
            Teleport(new Vector2(bombPosition.x, -_mapBounds.y + _teleportPlus));
        }

        void Teleport(Vector2 to)
        {
            // Interpolation is turned off and the trail stopped, so the jump does not draw a
            // streak across the map; both come back one frame later.
            _rigidBody.interpolation = RigidbodyInterpolation2D.None;
            _trail.Stop(true);
            StartCoroutine(ResumeTrailNextFrame());
            _rigidBody.position = to;
        }

        IEnumerator ResumeTrailNextFrame()
        {
            yield return null;
            _trail.Play(true);
            _rigidBody.interpolation = RigidbodyInterpolation2D.Interpolate;
        }
    }

    /// <summary>
    /// Rewinds the countdown so only TriggerExplosionDelay remains. With a delay of 3 and a trigger
    /// delay of 0.5, _pastTime becomes 2.5 and Blinking explodes 0.5 s later. If more time than
    /// that has already passed, the remaining time is set back to 0.5.
    /// </summary>
    public void Trigger()
    {
        if (ExplodeOnSecondInput) {
            _pastTime   = DelayBeforeExplosion - TriggerExplosionDelay;
            _startTime = Time.time - _pastTime;
        }
    }

    /// <summary>
    /// These values are shared between Blinking and Trigger; Trigger works by moving _startTime
    /// back.
    /// </summary>
    private float _pastTime;
    private float _startTime;
    private float _bombExplosionPercentage;

    /// <summary>
    /// Countdown coroutine that ends early if something else already exploded the bomb. The
    /// percentage sent to the animator can slightly exceed 1 on the last frame.
    /// </summary>
    private IEnumerator Blinking()
    {
        _startTime  = Time.time;
        _pastTime   = 0f;
        _bombExplosionPercentage = 0f;
        while (_pastTime < DelayBeforeExplosion) {
            yield return Yielders.Update;
            if (_exploded) {
                break;
            }

            _pastTime               = Time.time - _startTime;
            _bombExplosionPercentage = _pastTime / DelayBeforeExplosion;
            _animator.SetFloat(AnimatorConsts.BombExplosionPercentage, _bombExplosionPercentage);
        }

        if (!_exploded) {
            // In a room the explosion is sent to all clients by RPC; repeated calls do nothing
            // once _exploded is set.
            if (PhotonNetwork.InRoom) {
                PhotonView.RPC("Explode", RpcTarget.All);
            } else {
                Explode();
            }
        }
    }

    public string CollisionSound;
    public uint   CollisionSoundId;
    public string StartSound;
    public uint   StartSoundId;

    /// <summary>
    /// The collision sound plays on every contact until the bomb explodes, and a non-zero id takes
    /// precedence over the name. Exploding needs both the global config flag and ExplodeOnContact.
    /// Touching its owner does nothing. A non-owner player is killed, by master-client RPC with the
    /// player's view id in a room or directly offline, while other contacts only mark first
    /// contact.
    /// </summary>
    private void OnCollisionEnter2D(Collision2D collision)
    {
        if (_exploded) {
            return;
        }

        if (!string.IsNullOrEmpty(CollisionSound)) {
            if (CollisionSoundId == 0) {
                AudioHelpers.PlaySound(CollisionSound, gameObject);
            } else {
                AudioHelpers.PlaySound(CollisionSoundId, gameObject);
            }
        }

        if (!GppConfig.BombExplodeOnFirstContact || !ExplodeOnContact) {
            return;
        }

        PlayerController playerAtContact = collision.gameObject.GetComponent<PlayerController>();
        if (playerAtContact != Owner) {
            if (playerAtContact != null) {
                if (PhotonNetwork.InRoom) {
                    if (PhotonNetwork.IsMasterClient) {
                        PhotonView.RPC("Explode", RpcTarget.All, playerAtContact.photonView.ViewID);
                    }
                } else {
                    Explode(playerAtContact);
                }
            }

            _animator.SetBool(AnimatorConsts.FirstContactDone, true);
            _firstContactDone = true;
        }
    }

    /// <summary>
    /// Hook for subclasses, called after the body is frozen and before any player is killed.
    /// </summary>
    protected virtual void BeforeExplode()
    {
    }

    /// <summary>
    /// Parameterless RPC overload, an explosion with no direct victim.
    /// </summary>
    [PunRPC]
    public void Explode()
    {
        Explode(null);
    }

    [PunRPC]
    public void Explode(int playerViewId)
    {
        // An unknown view id gives a null player, which becomes a plain explosion.
        PlayerController playerAtContact = PhotonView.Find(playerViewId)?.GetComponent<PlayerController>();
        Explode(playerAtContact);
    }

    /// <summary>
    /// The _exploded guard makes this a one-shot until Dispose resets it. Making the body static
    /// stops movement. A direct victim dies credited to Owner and triggers OneShot. Area damage
    /// runs only offline or on the master client, and is skipped for a direct hit when
    /// NoExplosionZoneOnOneShot is set.
    /// </summary>
    public void Explode(PlayerController playerAtContact = null)
    {
        if (_exploded) {
            return;
        }

        _rigidBody.bodyType = RigidbodyType2D.Static;
        BeforeExplode();
        if (playerAtContact != null) {
            playerAtContact.Die(Owner);
            _animator.SetTrigger(AnimatorConsts.OneShot);
        }

        _exploded = true;
        Exploded?.Invoke(this);
            
        if (_animator != null) {
            _animator.SetBool(AnimatorConsts.Exploded, true);
        }

        if (!PhotonNetwork.InRoom || PhotonNetwork.IsMasterClient) {
            if (!GppConfig.NoExplosionZoneOnOneShot || playerAtContact == null) {
                ProcessExplosionDamages();
            }
        }
    }

    private void ProcessExplosionDamages()
    {
        // For BombsScale 1 and ExplosionRadius 2 this is 1.851. It is used as both the box size
        // and the divisor that normalizes distance for the force curve.
        float explosionRadius = BombsScale * (ExplosionRadius - 0.149f);
        Vector3 bombPosition  = _transform.position;
        // The box is rotated with the bomb, and at most 64 colliders are captured by the shared
        // buffer.
        int numberOfColliders = Physics2D.OverlapBoxNonAlloc(bombPosition, new Vector2(explosionRadius, explosionRadius), _transform.eulerAngles.z, _cacheColliders);
        List<(PlayerController player, float distance)> playersToDie = new List<(PlayerController player, float distance)>();

        for (int i = 0; i < numberOfColliders; i++) {
            Collider2D coli     = _cacheColliders[i];
            BombBehavior bomb = coli.GetComponent<BombBehavior>();
            // Chain reaction: the other bomb explodes now, or after a delay through a coroutine on
            // this bomb, which Dispose would stop.
            if (bomb != null && ExploseOtherBombs) {
                if (ExploseOtherBombsDelay == 0) {
                    bomb.Explode();
                } else {
                    StartCoroutine(ExplodeOtherBomb(bomb));
                }
            }

            // Other bombs are not pushed unless bombs interact globally or ImpactOtherBombs is
            // set.
            if (bomb != null && !GameplayConfigManager.Config.BombInteractWithEachOther && !ImpactOtherBombs) {
                continue;
            }

            Rigidbody2D rb = coli.GetComponent<Rigidbody2D>();
            // Skips colliders without a body and this bomb's own body.
            if (rb == null || rb == _rigidBody) {
                continue;
            }

            Vector2 bombToBoyRay    = rb.position - new Vector2(bombPosition.x, bombPosition.y);
            float   rayMagnitude = bombToBoyRay.magnitude;
            // A zero distance would divide by zero when normalizing, so it is logged and skipped.
            if (rayMagnitude == 0) {
                LogHelpers.LogError($"Distance equals 0 with {coli.gameObject.name}");
                continue;
            }

            bombToBoyRay /= rayMagnitude;
            // For example, a body 0.9 away in a 1.851 box samples the curve at about 0.486, then
            // scales by the global and per-bomb factors.
            float force = ExplosionForceByDistance.Evaluate(rayMagnitude / explosionRadius) * GlobalPhysicsFactor * ExplosionForceFactor;

            PlayerController player = coli.GetComponent<PlayerController>();
            if (player != null) {
                // Players who cannot die register a dodge and are neither pushed nor killed.
                if (player.CanDie == false) {
                    player.OnExplosionDodged();
                    continue;
                }

                // The killer is recorded now, and the death is deferred until all forces are
                // applied.
                player.PlayerShootingMe = Owner;
                playersToDie.Add((player, rayMagnitude));
            }

            rb.AddForce(bombToBoyRay * force);
        }

        // Deaths are applied nearest first; in a room they are sent as Die RPCs carrying Owner's
        // view id.
        foreach (var playerToDie in playersToDie.OrderBy(p => p.distance)) {
            PlayerController player = playerToDie.player;
            if (PhotonNetwork.InRoom) {
                player.photonView.RPC("Die", RpcTarget.All, Owner.photonView.ViewID);
            } else {
                player.Die(Owner);
            }
        }
    }

    /// <summary>
    /// Buffer reused by every explosion of this bomb to avoid allocations.
    /// </summary>
    private readonly Collider2D[] _cacheColliders = new Collider2D[64];

    private IEnumerator ExplodeOtherBomb(BombBehavior otherBomb)
    {
        // Waits ExploseOtherBombsDelay; the other bomb's own _exploded guard ignores a second
        // call.
        yield return Yielders.Get(ExploseOtherBombsDelay);
        otherBomb.Explode();
    }

    /// <summary>
    /// Reactivates a pooled bomb. Radius and effects are recomputed before the kill-area sprite is
    /// chosen. A non-zero StartSoundId takes precedence over the StartSound name, and the early
    /// return skips the name.
    /// </summary>
    public virtual void Initialize()
    {
        Disposed = false;
        _trail.Stop();
        _trail.Clear();
        _trail.Play();
        enabled = true;
        // The countdown starts now; _startTime is reset inside Blinking.
        StartCoroutine(Blinking());
        _sprite.enabled            = true;
            
        _rigidBody.bodyType        = RigidbodyType2D.Dynamic;
        _collider.enabled          = true;
        _rigidBody.simulated       = true;
        _firstContactDone          = false;
        _animator.SetBool(AnimatorConsts.FirstContactDone, false);
        _animator.SetInteger(AnimatorConsts.ExplosionSoundIndex, ExplosionSoundIndex);
        _transform.localScale = Vector3.one * BombsScale;
        ExplosionRadius = PartySpeedManager.Instance.GetBombExplosionRadius(this);
        UpdateRadius();
        _killAreaSprite.sprite              = PartySpeedManager.Instance.GetBombSprite(this);
        if (StartSoundId != 0) {
            AudioHelpers.PlaySound(StartSoundId, gameObject);
            return;
        }

        if (!string.IsNullOrEmpty(StartSound)) {
            AudioHelpers.PlaySound(StartSound, gameObject);
        }
    }

    private bool _exploded;
    private bool _firstContactDone;

    public Vector2 ExtentSize;

    /// <summary>
    /// Lets OnDestroy avoid disposing a bomb that is already back in the pool.
    /// </summary>
    protected bool Disposed;

    protected void OnDestroy()
    {
        if (!Disposed) {
            Dispose();
        }
    }

    /// <summary>
    /// Resets the bomb for reuse and hands it back to SpawnManager under its Model key. Clearing
    /// _exploded lets it explode again, and the body is made kinematic and unsimulated while
    /// pooled. Subclasses unsubscribe after calling this.
    /// </summary>
    [UsedImplicitly]
    public virtual void Dispose()
    {
        _trail.Clear();
        _trail.Stop();
        gameObject.SetActive(false);
        enabled             = false;
        _sprite.color       = Color.white;
        _exploded           = false;
        _sprite.enabled     = false;
        _collider.enabled   = false;
        _rigidBody.bodyType = RigidbodyType2D.Kinematic;
        _rigidBody.simulated = false;
        SpawnManager.Instance.GiveBackObject(Model, gameObject);
        StopAllCoroutines();
        Disposed = true;
    }
}

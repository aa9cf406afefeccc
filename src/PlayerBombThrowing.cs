/*
 * Handles a player's bomb inventory, charging, throwing and remote detonation. Initialize fills
 * the inventory with default bombs. Each UpdateInput then aims from the move direction, starts or
 * advances a charge while Fire is held, and throws on release; Bump cancels a charge. A thrown
 * bomb locks Fire input until it explodes. Bombs marked ExplodeOnSecondInput join ThrownBombs,
 * whose oldest entry is set off by TriggerBomb or by Fire depending on config, and ChangeBomb lets
 * a replacement take over an entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using InControl;
using Photon.Pun;
using UnityEngine;

[Serializable]
public class PlayerBombThrowing
{
    [SerializeField]
    private PlayerController _player;

    [SerializeField]
    private Animator _animator;
    private PlayerActions _playerActions;

    [SerializeField]
    [ConditionalField(nameof(_collider))]
    private Collider2D _collider;
    public float ChargeBombDuration = 1f;
    public float DirectionDeadZone = 0.05f;
    /// <summary>
    /// Seconds the current charge has been held; it sets the throw force and resets to 0 on a throw
    /// or on Bump.
    /// </summary>
    private float _throwingTimer = 0;
    [NonSerialized]
    public bool IsThrowing = false;
    public Vector2 Direction;
    /// <summary>
    /// Once the stick aims past the dead zone during a charge, the fallback aim stops overwriting
    /// Direction until the next charge.
    /// </summary>
    private bool _directionWasSet;
    [NonSerialized]
    public bool CanUseFireInput = true;
    public LayerMask LayerMask;
    public Vector2 ExtentSize = new Vector2(0.1f, 0.15f);
    public float PhysicsMargin = 0.0001f;

    /// <summary>
    /// Bomb objects in hand; index 0 is thrown next, and AddBomb inserts at 0, so the newest bomb
    /// leaves first.
    /// </summary>
    private readonly List<GameObject> _bombs = new List<GameObject>();
    private static readonly RaycastHit2D[] _raycastResults = new RaycastHit2D[64];
    public float BombRefillTime = 4f;

    public void Initialize(PlayerActions playerActions)
    {
        _playerActions = playerActions;

        if (SpawnManager.Instance != null)
        {
            // In a Photon room only the locally owned player creates bombs; offline every player
            // does.
            if (!PhotonNetwork.InRoom || _player.GetComponent<PhotonView>().IsMine)
            {
                InstantiateAndAddBombs();
            }
        }
    }

    private void InstantiateAndAddBombs()
    {
        DefaultBombConfig concreteConfig = GppConfig.DefaultBombConfig;
        for (int i = 0; i < concreteConfig.DefaultBombCount; i++)
        {
            var bombGO  = BombDispenser.Instance.GetNextBombModel(_player);
            var bombInstance = SpawnManager.Instance.GetObject(bombGO);
            var bomb = bombInstance.GetComponent<BombBehavior>();
            bomb.Model = bombGO;
            AddBomb(bomb);
        }
    }

    public void UpdateInput()
    {
        if (CanUseFireInput && _playerActions.Fire.IsPressed)
        {
            UpdateThrowingDir();
        }

        if (_playerActions.Bump.IsPressed)
        {
            IsThrowing = false;
            _throwingTimer = 0;
            _animator.SetBool(AnimatorConsts.ChargeBomb, false);
        }

        // Starting a charge also advances it on the same call, so the press frame counts toward
        // the charge time.
        if (IsThrowing)
        {
            UpdateBombThrowing();
        }
        else if (CanUseFireInput && _playerActions.Fire.WasPressed)
        {
            IsThrowing = true;
            _directionWasSet = false;
            _animator.SetBool(AnimatorConsts.ChargeBomb, true);
            UpdateBombThrowing();
        }

        if (GppConfig.RightBumpersAndTriggersAreTriggerBomb)
        {
            if (_playerActions.TriggerBomb.WasPressed)
            {
                var thrownBomb = ThrownBomb;
                if (thrownBomb != null)
                {
                    thrownBomb.Trigger();
                    UnregisterThrownBomb(thrownBomb);
                }
            }
        }
        else
        {
            // This branch does not check CanUseFireInput, so Fire still sets off bombs while
            // throwing is locked.
            if (_playerActions.Fire.WasPressed)
            {
                var thrownBomb = ThrownBomb;
                if (thrownBomb != null)
                {
                    thrownBomb.Trigger();
                    UnregisterThrownBomb(thrownBomb);
                }
            }
        }
    }

    /// <summary>
    /// The oldest registered bomb, or null when no bomb is waiting for a second input.
    /// </summary>
    private BombBehavior ThrownBomb
    {
        get { return ThrownBombs.FirstOrDefault(); }
    }

    public GameplayGlobalsConfig GppConfig
    {
        get { return GameplayConfigManager.Config; }
    }

    private void UpdateThrowingDir()
    {
        // The dead zone is compared with the squared length: a stick reading of (0.2, 0.1) gives
        // 0.05 and does not count.
        if (_player.MoveDirection.sqrMagnitude > DirectionDeadZone)
        {
            Direction = new Vector2(_player.MoveDirection.x, _player.MoveDirection.y);
            _directionWasSet = true;
        }

        // With the stick idle and no aim set yet for this charge, the throw aims along Forward
        // plus straight up.
        if (_player.MoveDirection.sqrMagnitude < 0.05f && !_directionWasSet)
        {
            Direction = _player.Forward + Vector2.up;
        }
    }
    private void UpdateBombThrowing()
    {
        _throwingTimer += Time.deltaTime;

        _animator.SetFloat(AnimatorConsts.ChargeBombDurationConst, ChargeBombDuration);
        // The second value is the charge fraction: for example, 0.5 s of a 1 s charge gives 0.5.
        // It is not clamped, so it goes past 1 if the button is held longer.
        _animator.SetFloat(AnimatorConsts.ChargeBombDuration, _throwingTimer / ChargeBombDuration);

        if (CanUseFireInput && _playerActions.Fire.WasReleased)
        {
            _animator.SetBool(AnimatorConsts.ChargeBomb, false);
            IsThrowing = false;
            ThrowBomb(Direction);
        }
    }

    public static event Action<PlayerController, BombBehavior> BombSent;

    private List<BombBehavior> ThrownBombs = new List<BombBehavior>();

    /// <summary>
    /// Starts at the player position raised by height and offset along dir, which comes from the
    /// normalized direction, then casts a ray as long as the bomb's extent. If LayerMask hits
    /// something the bomb stays there; otherwise it moves out by its extent.
    /// </summary>
    private Vector3 CalculateBomPos(BombBehavior bomb, Vector2 direction)
    {
        direction = direction.normalized;
        var ourTransform = _player.transform;
        var dir = direction.SquareValue();

        float scale = ourTransform.localScale.y;
        // Height grows only above scale 3: scale 1 or 3 gives ExtentSize.y, 0.15, and scale 6
        // gives 0.3.
        float height = ExtentSize.y * Mathf.Max(scale, 3f) / 3f;
        var pos = ourTransform.position.ToVector2() + dir * new Vector2(ExtentSize.x * ourTransform.localScale.x / 2f, height) + new Vector2(0, height);
        pos += dir * PhysicsMargin;
        if (Physics2D.RaycastNonAlloc(pos, dir, _raycastResults, bomb.ExtentSize.magnitude , LayerMask.value) > 0)
        {
            return pos;
        }
        return pos + dir * bomb.ExtentSize;
    }

    public void ThrowBomb(Vector2 direction)
    {
        if (_bombs.Count > 0)
        {
            var bombGO = _bombs[0];
            BombBehavior bomb = bombGO.GetComponent<BombBehavior>();
            bomb.Owner = _player;
            bombGO.SetActive(true);
            _bombs.RemoveAt(0);
            _animator.SetInteger(AnimatorConsts.BombCount, _bombs.Count);
            // Fire input stays locked until this bomb's Exploded event calls ReEnableFireInput.
            bomb.Exploded += ReEnableFireInput;
            CanUseFireInput = false;

            Vector2 bombSpawnPosition = CalculateBomPos(bomb, direction);

            bombGO.transform.position = bombSpawnPosition;
            bomb.Initialize();
            bomb.Light.color = _player.PlayerDescriptor.PlayerCustomization.MainColor;
            AudioHelpers.PlaySound(WwiseID.PLAY_CHARACTER_LAUNCH, bombGO);

            var rigidBody = bombGO.GetComponent<Rigidbody2D>();
            rigidBody.position = bombSpawnPosition;

            // bomb will face the right way
            if (bomb.TakesThrowingOrientation)
            {
                rigidBody.rotation = VectorHelpers.GetAngle180L180(Vector2.right, direction);
            }

            // The bomb starts with the player's velocity, and the throw force is added on top of
            // it.
            rigidBody.velocity = _player.Rigidbody.velocity;
            rigidBody.angularVelocity = 0;
            float force = _player.GlobalPhysicsFactor * GppConfig.BombThrowingForceFactor * GppConfig.BombThrowingForceByTime.Evaluate(_throwingTimer);
            rigidBody.AddForce(direction * force);
            _throwingTimer = 0;

            // Only bombs that explode on a second input are queued for remote detonation.
            if (bomb.ExplodeOnSecondInput)
            {
                ThrownBombs.Add(bomb);
                bomb.Exploded += UnregisterThrownBomb;
            }

            BombSent?.Invoke(_player, bomb);
        }
        else
        {
            _animator.SetTrigger(AnimatorConsts.BombEmpty);
        }
    }

    private void UnregisterThrownBomb(BombBehavior bomb)
    {
        if (bomb != null)
        {
            bomb.Exploded -= UnregisterThrownBomb;
        }
        ThrownBombs.Remove(bomb);
    }

    private void ReEnableFireInput(BombBehavior bomb)
    {
        bomb.Exploded -= ReEnableFireInput;
        CanUseFireInput = true;
    }

    public void AddBomb(BombBehavior bombToGive)
    {
        var bombGameObject = bombToGive.gameObject;
        bombToGive.Owner = _player;
        _bombs.Insert(0, bombGameObject);
        _animator.SetInteger(AnimatorConsts.BombCount, _bombs.Count);
    }

    internal void ChangeBomb(BombBehavior oldBomb, BombBehavior newBomb)
    {
        // The index is read before UnregisterThrownBomb removes the old bomb, so the new bomb
        // takes the old one's place in the queue; with no old bomb it goes to the end.
        int index = ThrownBombs.IndexOf(oldBomb);
        if (oldBomb != null)
        {
            UnregisterThrownBomb(oldBomb);
            oldBomb.Exploded -= ReEnableFireInput;
        }

        newBomb.Exploded += ReEnableFireInput;

        if (index != -1)
        {
            ThrownBombs.Insert(index, newBomb);
        }
        else
        {
            ThrownBombs.Add(newBomb);
        }

        newBomb.Exploded += UnregisterThrownBomb;
    }
}

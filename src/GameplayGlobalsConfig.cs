/*
 * Asset gathering gameplay tuning: references to the per-mode configs and the default bomb config,
 * plus flags and values for bomb throwing, physics and input.
 */
using MyBox;
using UnityEngine;

public class GameplayGlobalsConfig : ScriptableObject
{

    [Header("Game modes configs")]
    public DeathMatchConfig DeathMatchConfig;
    public TeamDeathMatchConfig TeamDeathMatchConfig;
    public LastManStandingConfig LastManStandingConfig;
    /// <summary>
    /// A separate flag from TeamDeathMatchConfig.TeamKillEnabled, which has its own.
    /// </summary>
    public bool TeamKillEnabled;

    [Header("Bomb")]
    [Tooltip("Should the player be allowed to move when throwing a bomb?\nIf true the player input will not be taken into account to move the character, but the physics/inertia will still remain.")]
    public bool ThrowingBombStopsMovement;
    /// <summary>
    /// Per the tooltips, the throw force is the curve value at the hold duration times
    /// BombThrowingForceFactor; for example, 0.5 with a factor of 20 gives 10.
    /// </summary>
    [Tooltip("X is the duration the player holds the fire button.\nY is the force magnitude.\nPlease keep the vertical value between 0 and 1 and use BombThrowingForceFactorfor scale.")]
    public AnimationCurve BombThrowingForceByTime;
    [Tooltip("Duration to wait before the bomb GPE respawn.")]
    public float BombGPERespawnDelay = 8;
    /// <summary>
    /// Despite the blank line, this tooltip attaches to BombThrowingForceFactor below.
    /// </summary>
    [Tooltip("BombThrowingForceByTimeis multiplied by this number.")]

    public float BombThrowingForceFactor = 1;

    public bool CanThrowBombWhileAttachedToPlatform;

    public bool LimitedDirectionsCount = false;
    [Tooltip("If true, the bomb will explode on a player contact if it didn't touch another element (ground, wall) before.")]
    public bool BombExplodeOnFirstContact = true;
    public bool NoExplosionZoneOnOneShot = true;
    /// <summary>
    /// ConditionalField ties whether this field is drawn in the inspector to
    /// LimitedDirectionsCount.
    /// </summary>
    [ConditionalField(nameof(LimitedDirectionsCount), true)]
    public int DirectionsCount = 8;

    public DefaultBombConfig DefaultBombConfig;

    public bool BombInteractWithEachOther;
    
    /// <summary>
    /// Range limits the inspector slider to 0..1; per the tooltip, 0 gives the full push and 1
    /// keeps the player attached.
    /// </summary>
    [Header("Player Physics")]
    [Range(0, 1)]
    [Tooltip("Percentage of reduction to apply on \na player attached to a platform when hit by a bomb explosion.\nIf the value is 1, the player will stay attached.\nIf the value is 0 the player will be pushed away like if he was not attached.")]
    public float AttachedToPlatformExplosionReduction;

    [Header("Physics")]
    [Tooltip("Factor used in all physics action to adapt to the game world scale.")]
    public float GlobalPhysicsFactor = 1;
    [Tooltip("X is the horizontal force, in the inverse direction of the wall.\nY is the vertical force, upwards.")]
    public Vector2 WallJumpFactor = new Vector2(0.3f, 0.5f);
    [Tooltip("Kill the player when the pressure on him exceeds this value.\nThis value must be determined by tests.")]
    public float KillingImpulseThreshold = 80;

    [Header("Input Config")]
    public bool BumpersAndTriggersAreGrab;
    public bool RightBumpersAndTriggersAreTriggerBomb = true;

    /// <summary>
    /// Range limits only the inspector slider to 0.1..1; assignments from code are not clamped.
    /// </summary>
    [Range(0.1f, 1)]
    public float JoystickThresholdUI = 0.5f;
}

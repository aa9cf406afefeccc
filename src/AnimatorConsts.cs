/*
 * Turns each Animator parameter name into its integer id once, when the class is first used, so
 * callers such as AnimatorUtils.SetEnabled pass a hash instead of a string on every Set or Get
 * call. Every field is StringToHash of a string spelled like the field itself. If a controller
 * parameter is renamed and the string here is not, the hash points at a name the controller no
 * longer has.
 */
using UnityEngine;

/// <summary>
/// Hashes of the Animator parameters the game sets and reads (each hash is of the member's own name).
/// </summary>
public static class AnimatorConsts
{
    /// <summary>
    /// The string must match the controller's parameter exactly, case included, because
    /// StringToHash hashes the raw text.
    /// </summary>
    public static readonly int AllPlayersInPortal = Animator.StringToHash("AllPlayersInPortal");
    public static readonly int AllPlayersSpawned = Animator.StringToHash("AllPlayersSpawned");
    public static readonly int BombCount = Animator.StringToHash("BombCount");
    public static readonly int BombEmpty = Animator.StringToHash("BombEmpty");
    public static readonly int BombExplosionPercentage = Animator.StringToHash("BombExplosionPercentage");
    public static readonly int Bump = Animator.StringToHash("Bump");
    /// <summary>
    /// BumpDurationConst, ChargeBombDuration and ChargeBombDurationConst are separate parameters.
    /// The Const suffix gives a different hash, so using the wrong field reads or writes another
    /// value.
    /// </summary>
    public static readonly int BumpDurationConst = Animator.StringToHash("BumpDurationConst");
    public static readonly int ChargeBomb = Animator.StringToHash("ChargeBomb");
    public static readonly int ChargeBombDuration = Animator.StringToHash("ChargeBombDuration");
    public static readonly int ChargeBombDurationConst = Animator.StringToHash("ChargeBombDurationConst");
    public static readonly int Crouch = Animator.StringToHash("Crouch");
    public static readonly int CuveExplosion = Animator.StringToHash("CuveExplosion");
    public static readonly int Dead = Animator.StringToHash("Dead");
    /// <summary>
    /// Die and Dead hash to different ids, so setting one does not touch the other.
    /// </summary>
    public static readonly int Die = Animator.StringToHash("Die");
    public static readonly int Draw = Animator.StringToHash("Draw");
    /// <summary>
    /// AnimatorUtils.SetEnabled writes this one with SetBool, so the controller's Enabled parameter
    /// has to be a bool.
    /// </summary>
    public static readonly int Enabled = Animator.StringToHash("Enabled");
    public static readonly int Exploded = Animator.StringToHash("Exploded");
    public static readonly int ExplosionSoundIndex = Animator.StringToHash("ExplosionSoundIndex");
    public static readonly int FightEnd = Animator.StringToHash("FightEnd");
    public static readonly int FirstContactDone = Animator.StringToHash("FirstContactDone");
    public static readonly int HorizontalSpeed = Animator.StringToHash("HorizontalSpeed");
    public static readonly int IncrementScore = Animator.StringToHash("IncrementScore");
    public static readonly int Invisible = Animator.StringToHash("Invisible");
    public static readonly int IsBot = Animator.StringToHash("IsBot");
    public static readonly int Jump = Animator.StringToHash("Jump");
    public static readonly int NightMode = Animator.StringToHash("NightMode");
    public static readonly int OnGround = Animator.StringToHash("OnGround");
    public static readonly int OnWall = Animator.StringToHash("OnWall");
    public static readonly int OneShot = Animator.StringToHash("OneShot");
    public static readonly int PartyEnd = Animator.StringToHash("PartyEnd");
    public static readonly int Pause = Animator.StringToHash("Pause");
    public static readonly int PauseDisabled = Animator.StringToHash("PauseDisabled");
    /// <summary>
    /// PerfectShield and PerfectShielding are likewise two names with two hashes.
    /// </summary>
    public static readonly int PerfectShield = Animator.StringToHash("PerfectShield");
    public static readonly int PerfectShielding = Animator.StringToHash("PerfectShielding");
    public static readonly int PlayerDirectionX = Animator.StringToHash("PlayerDirectionX");
    public static readonly int PortalOpen = Animator.StringToHash("PortalOpen");
    public static readonly int QuickFall = Animator.StringToHash("QuickFall");
    public static readonly int Rotate = Animator.StringToHash("Rotate");
    public static readonly int RotationSpeed = Animator.StringToHash("RotationSpeed");
    public static readonly int RoundEnd = Animator.StringToHash("RoundEnd");
    public static readonly int Spawn = Animator.StringToHash("Spawn");
    public static readonly int SwitchHorizontal = Animator.StringToHash("SwitchHorizontal");
    public static readonly int SwitchVertical = Animator.StringToHash("SwitchVertical");
    /// <summary>
    /// A new parameter needs a field here whose string matches the name in the controller. Nothing
    /// ties the two together at compile time.
    /// </summary>
    public static readonly int Taunt = Animator.StringToHash("Taunt");
}

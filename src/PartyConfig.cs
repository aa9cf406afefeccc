using UnityEngine;

/// <summary>
/// The party settings chosen in the menus: condition, bomb, arena and points to win.
/// </summary>
public static class PartyConfig
{
    /// <summary>
    /// Restored by every condition except ZeroGravity.
    /// </summary>
    private static readonly Vector3 s_normalGravity = new Vector3(0f, -9.81f, 0f);

    /// <summary>
    /// A null field means not chosen yet, and the getters then fall back to the configs.
    /// </summary>
    private static GameObject s_bomb;
    private static bool? s_bombRandom;
    private static bool? s_bombFullRandom;
    private static SceneReference s_arena;
    private static int? s_pointsNumber;

    public static GameCondition Condition { get; set; } = GameCondition.Classic;

    /// <summary>
    /// The conditions a random pick draws from.
    /// </summary>
    public static GameCondition[] Conditions { get; } =
    {
        GameCondition.Classic,
        GameCondition.ZeroGravity,
        GameCondition.ByNight
    };

    /// <summary>
    /// A new condition is drawn before each arena.
    /// </summary>
    public static bool ConditionFullRandom { get; set; }

    /// <summary>
    /// The bomb prefab of the party; the configured default bomb until one is chosen.
    /// </summary>
    public static GameObject Bomb
    {
        // Unity's null check, so a destroyed bomb also falls back to the default.
        get => s_bomb != null ? s_bomb : DefaultBombConfig?.DefaultBomb;
        set => s_bomb = value;
    }

    /// <summary>
    /// One random bomb for everybody each round.
    /// </summary>
    public static bool BombRandom
    {
        // Falls back to the set value, then the config, then false.
        get => s_bombRandom ?? DefaultBombConfig?.Random ?? false;
        set => s_bombRandom = value;
    }

    /// <summary>
    /// A random bomb at each refill.
    /// </summary>
    public static bool BombFullRandom
    {
        get => s_bombFullRandom ?? DefaultBombConfig?.FullRandom ?? false;
        set => s_bombFullRandom = value;
    }

    /// <summary>
    /// The arena scene; null or an empty path means a random arena. Choosing one ends <see cref="ArenaFullRandom"/>.
    /// </summary>
    public static SceneReference Arena
    {
        get => s_arena;
        set
        {
            s_arena = value;
            // Set Arena before ArenaFullRandom when both are wanted, or the flag is cleared.
            ArenaFullRandom = false;
        }
    }

    /// <summary>
    /// Another random arena after each round.
    /// </summary>
    public static bool ArenaFullRandom { get; set; }

    /// <summary>
    /// Points (rounds) to win the party; the round config's count until one is chosen.
    /// </summary>
    public static int PointsNumber
    {
        get
        {
            if (s_pointsNumber.HasValue)
                return s_pointsNumber.Value;
            var references = ScriptableObjectReferences.Instance;
            // A count of 3 applies only when neither the references nor the round config exist.
            return references != null && references.RoundConfig != null ? references.RoundConfig.RoundCount : 3;
        }
        set => s_pointsNumber = value;
    }

    private static DefaultBombConfig DefaultBombConfig
    {
        get
        {
            var global = GlobalGameConfig.Instance;
            if (global == null || global.GameplayGlobalsConfig == null)
                return null;
            var config = global.GameplayGlobalsConfig.DefaultBombConfig;
            // Turns a destroyed Unity object into a real null so the ?. operators of the callers
            // stop on it.
            return config != null ? config : null;
        }
    }

    /// <summary>
    /// Applies <see cref="Condition"/> to the world: gravity and night mode.
    /// </summary>
    public static void ApplyGameMode()
    {
        // Condition is overwritten with the drawn one, so a later call keeps it instead of drawing
        // again.
        if (Condition == GameCondition.Random || Condition == GameCondition.FullRandom)
        {
            // The int Random.Range excludes the maximum, so every entry of Conditions can be
            // drawn.
            Condition = Conditions[Random.Range(0, Conditions.Length)];
        }

        switch (Condition)
        {
            case GameCondition.ZeroGravity:
                CameraManager.NightMode = false;
                // Zero gravity takes the value from AnimationSetCustomGravity.CustomValue, not
                // zero.
                PhysicsHelpers.SetGravity(AnimationSetCustomGravity.CustomValue);
                break;
            case GameCondition.ByNight:
                CameraManager.NightMode = true;
                PhysicsHelpers.SetGravity(s_normalGravity);
                break;
            default:
                CameraManager.NightMode = false;
                PhysicsHelpers.SetGravity(s_normalGravity);
                break;
        }
    }

    /// <summary>
    /// Undoes the current condition before another one is chosen.
    /// </summary>
    public static void ResetMode()
    {
        // Sets the fields directly without ApplyGameMode, so no random draw happens.
        Condition = GameCondition.Classic;
        CameraManager.NightMode = false;
        PhysicsHelpers.SetGravity(s_normalGravity);
    }
}

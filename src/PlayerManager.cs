/*
 * Static registry of up to MaxPlayerCount player slots and each slot's customization.
 * Customizations builds the available templates from the scriptable object configs on first access
 * and caches them. GetCusto and SetCustomizationIndex give a slot a new PlayerCustomization built
 * from a template, while SetCustomization stores a given instance directly.
 */
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;

public static class PlayerManager
{
    public const int MaxPlayerCount = 8;
    
    /// <summary>
    /// Indexed by PlayerIndex; null marks an empty slot.
    /// </summary>
    [NotNull, ItemCanBeNull]
    public static PlayerDescriptor[] Players { get; private set; } = new PlayerDescriptor[MaxPlayerCount];

    private static readonly PlayerDescriptor[] _players;

    public static Dictionary<Photon.Realtime.Player, PlayerController> NetPlayers = new Dictionary<Photon.Realtime.Player, PlayerController>();

    
    /// <summary>
    /// Counts only filled slots whose descriptor is Enabled.
    /// </summary>
    public static int PlayerCount => Players.Count(p => p != null && p.Enabled);
    /// <summary>
    /// Controllers of filled slots, skipping descriptors whose PlayerController is null.
    /// </summary>
    public static IEnumerable<PlayerController> IngamePlayers => Players.Select(p => p?.PlayerController).WhereNotNull();

    static PlayerCustomization[] s_customizations;
        
    [NotNull]
    [ItemCanBeNull]
    public static PlayerCustomization[] PlayerCustomizations = new PlayerCustomization[MaxPlayerCount];

    internal static void SetPlayer(PlayerDescriptor player, int index)
    {
        Players[index] = player;
    }

    public static PlayerCustomization[] Customizations
    {
        get
        {
            // Built once; later calls return the cached array even if the configs change.
            if(s_customizations == null)
            {
                ScriptableObjectReferences.Instance.GetPlayerCustoConfigs(out var colorConfigs, out var nameConfigs,
                    out var gradientConfigs,
                    out var spriteConfigs, out var bombConfigs);
                
                // Sized by the color configs; every other config array is read at the same index,
                // so each must be at least as long.
                s_customizations = new PlayerCustomization[colorConfigs.Configs.Length];

                for (int i = 0; i < colorConfigs.Configs.Length; i++)
                {
                    s_customizations[i] = new PlayerCustomization(ScriptableObjectReferences.Instance.DefaultCharacter,
                        colorConfigs.Configs[i], nameConfigs.Configs[i], spriteConfigs.Configs[i], colorConfigs.UIConfigs[i], gradientConfigs.Configs[i], colorConfigs.CuveConfigs[i],bombConfigs.Configs[i], i);
                }
            }

            return s_customizations;
        }
    }

    internal static void SetCustomizationIndex(int playerIndex, int index)
    {
        PlayerCustomizations[playerIndex] = GetCusto(index);
    }
    
    internal static void SetCustomization(int playerIndex, PlayerCustomization custo)
    {
        PlayerCustomizations[playerIndex] = custo;
    }

    internal static PlayerCustomization GetCusto(int index)
    {
        return new PlayerCustomization(Customizations[index]);
    }
}

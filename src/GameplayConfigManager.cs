using UnityEngine;

/// <summary>
/// Gives the gameplay scenes their <see cref="GameplayGlobalsConfig"/>. Players skip physics while no instance exists.
/// </summary>
public class GameplayConfigManager : MonoBehaviour
{
    public GameplayGlobalsConfig GameplayGlobalsConfig;

    /// <summary>
    /// Awake replaces any earlier instance. OnDestroy clears it only while it still points here.
    /// </summary>
    public static GameplayConfigManager Instance { get; set; }

    /// <summary>
    /// The config of the live manager, or the global one when no manager is loaded.
    /// </summary>
    public static GameplayGlobalsConfig Config
    {
        get
        {
            if (Instance != null && Instance.GameplayGlobalsConfig != null)
                return Instance.GameplayGlobalsConfig;
            // Null when neither a manager nor GlobalGameConfig is loaded.
            return GlobalGameConfig.Instance != null ? GlobalGameConfig.Instance.GameplayGlobalsConfig : null;
        }
    }

    private void Awake()
    {
        Instance = this;
    }

    private void OnDestroy()
    {
        // A newer manager may already have taken over, and clearing it would drop the live config.
        if (Instance == this)
        {
            Instance = null;
        }
    }
}

/*
 * Scene component that holds the game's config assets and exposes itself through a static
 * Instance. Awake publishes it and keeps it alive across scene loads, so other code can read the
 * configs once this component has awoken.
 */
using UnityEngine;
using UnityEngine.Serialization;

public class ScriptableObjectReferences : MonoBehaviour
{
    public static ScriptableObjectReferences Instance;
    
    [Header("Customization")]
    public GameObject DefaultCharacter;
    
    public ColorConfig ColorConfig;
    public NameConfig NameConfig;
    public SpriteConfig SpriteConfig;
    public GradientConfig GradientConfig;
    public BombConfig BombConfig;
    public NameConfig TeamNameConfig;
    
    [Header("Gameplay")]
    
    public AIData AIData;
    
    public RoundConfig RoundConfig;
    
    public ShopConfig ShopConfig;
    
    [Header("Configuration")]
    public GlobalGameConfig GlobalGameConfig;

    void Awake()
    {
        // The last component to wake replaces any earlier one; before any wakes, Instance is null.
        Instance = this;
        ShopConfig.Reference = ShopConfig;
        DontDestroyOnLoad(this);
    }

    
    /// <summary>
    /// Convenience function to get all the player customization elements at once
    /// </summary>
    public void GetPlayerCustoConfigs(out ColorConfig colorConfig, out NameConfig nameConfig, out GradientConfig gradientConfig, out SpriteConfig spriteConfig, out BombConfig bombConfig)
    {
        // Returns the references exactly as assigned in the inspector, so any slot left empty
        // comes back null.
        colorConfig = ColorConfig;
        nameConfig = NameConfig;
        gradientConfig = GradientConfig;
        spriteConfig = SpriteConfig;
        bombConfig = BombConfig;
    }
}

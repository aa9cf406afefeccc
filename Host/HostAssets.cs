using System.Collections.Generic;
using UnityEngine;

namespace OctaFight.Host
{
    /// <summary>
    /// What the project's assets hold (config ScriptableObjects, prefabs), made by the start with plain values and blank art.
    /// </summary>
    public sealed class HostAssets
    {
        // configs (Configs.cs)
        public GameManagers GameManagers;
        public GlobalGameConfig GlobalGameConfig;
        public GameplayGlobalsConfig GameplayGlobalsConfig;
        public DefaultBombConfig DefaultBombConfig;
        public RoundConfig RoundConfig;
        public ColorConfig ColorConfig;
        public NameConfig NameConfig;
        public NameConfig TeamNameConfig;
        public SpriteConfig SpriteConfig;
        public GradientConfig GradientConfig;
        public BombConfig BombConfig;
        public AIData AIData;
        public ShopConfig ShopConfig;
        public FullRandomConfig FullRandomConfig;
        public TranslationManager TranslationManager;
        public TimeScaleByPlayerCountConfigs TimeScaleByPlayerCountConfigs;
        public BombScaleByPlayerCount BombScaleByPlayerCount;

        // prefabs (Prefabs.cs)
        public GameObject PlayerPrefab;
        /// <summary>Bomb prefabs by name: Default, Sticky, Fragmentation, MiniBomb, TeleGuided, AutoAim.</summary>
        public readonly Dictionary<string, GameObject> Bombs = new Dictionary<string, GameObject>();
    }
}

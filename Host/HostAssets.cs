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

    /// <summary>The features' parts of the prefabs, controllers and scenes (each feature keeps them in its own file).</summary>
    public static class Features
    {
        public static readonly System.Action<GameObject, HostAssets>[] Ui = { SetupMenu.AddUi, ShopMenu.AddUi, SettingsMenu.AddUi, ProfileMenu.AddUi, MenuBehaviours.AddUi, Online.AddUi };

        public static readonly System.Action<RuntimeAnimatorController, HostAssets, AnimatorStateDef>[] States = { Lobby.AddStates, SetupMenu.AddStates, ShopMenu.AddStates, SettingsMenu.AddStates, ProfileMenu.AddStates, Replay.AddStates, MenuBehaviours.AddStates, Online.AddStates };

        public static readonly System.Action<HostAssets>[] MainMenu = { Lobby.AddToMainMenu, SettingsMenu.AddToMainMenu, ProfileMenu.AddToMainMenu, MenuBehaviours.AddToMainMenu, Online.AddToMainMenu };

        public static readonly System.Action<HostAssets>[] Arena = { Elements.AddToArena, Replay.AddToArena, MenuBehaviours.AddToArena };
    }
}

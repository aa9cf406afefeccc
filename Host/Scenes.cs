/*
 * Registers a builder per scene path with SceneManager; each builder creates that scene's objects
 * when the scene loads, from the shared HostAssets. MainMenu gets the setup object and, only when
 * menus is true, every MainMenu feature. Each arena gets the setup object, the config manager, a
 * LevelInfo whose spawn points are derived from the arena's blocks, the spawn, speed and bomb
 * managers and one collider per block, and then every Arena feature.
 */
using System.Linq;
using Photon.Pun;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace OctaFight.Host
{
    /// <summary>
    /// The scenes of the build settings (what the scene assets hold): 0 MainMenu, 1 Arena1, 2 Arena2.
    /// Art is blank; the arenas are boxes: ground, platforms, spawn points.
    /// </summary>
    public static class Scenes
    {
        public const string MainMenu = "Scenes/MainMenu.unity";
        public const string Arena1 = "Scenes/Arena1.unity";
        public const string Arena2 = "Scenes/Arena2.unity";

        /// <summary>The scenes of a run; <paramref name="menus"/>: the MainMenu holds the lobby and menus (the party command skips them).</summary>
        public static void Register(HostAssets assets, bool menus)
        {
            SceneManager.RegisterScene(MainMenu, () =>
            {
                Setup(assets);
                if (menus)
                {
                    // Setup runs before this, so the SetupSceneIfNeeded object exists before any
                    // feature adds its own.
                    Features.MainMenu.ToList().ForEach(add => add(assets));
                }
            });
            // Each Rect is (xMin, yMin, width, height): Arena1's ground runs from -6.45 to 6.45,
            // with its top at -3.6.
            SceneManager.RegisterScene(Arena1, () => Arena(assets, new[] { new Rect(-6.45f, -4.1f, 12.9f, 0.5f), new Rect(-4.5f, -1.4f, 3f, 0.3f), new Rect(1.5f, -1.4f, 3f, 0.3f), new Rect(-1.5f, 0.9f, 3f, 0.3f) }));
            SceneManager.RegisterScene(Arena2, () => Arena(assets, new[] { new Rect(-6.45f, -4.1f, 5f, 0.5f), new Rect(1.45f, -4.1f, 5f, 0.5f), new Rect(-2f, -2f, 4f, 0.3f), new Rect(-6f, 0.2f, 3f, 0.3f), new Rect(3f, 0.2f, 3f, 0.3f) }));
            SceneManager.RegisterScene(Elements.Scene, () => Arena(assets, Elements.Blocks));
        }

        /// <summary>Every scene holds a SetupSceneIfNeeded, which instantiates the managers the first time.</summary>
        private static void Setup(HostAssets assets)
        {
            // Each scene gets its own SetupSceneIfNeeded holding the shared GameManagers from the
            // assets.
            new GameObject("SetupSceneIfNeeded").AddComponent<SetupSceneIfNeeded>().GameManagers = assets.GameManagers;
        }

        private static void Arena(HostAssets assets, Rect[] blocks)
        {
            Setup(assets);
            new GameObject("GameplayConfigManager").AddComponent<GameplayConfigManager>().GameplayGlobalsConfig = assets.GameplayGlobalsConfig;

            var level = new GameObject("LevelInfo").AddComponent<LevelInfo>();
            level.SpawnPoints = new SpawnPointInfo();
            // One spawn point per player number; the blocks are reused in turn when there are more
            // players than blocks.
            for (int i = 0; i < PlayerManager.MaxPlayerCount; i++)
            {
                Rect block = blocks[i % blocks.Length];
                // The factor (i / blocks.Length + 1) / 3 places the first pass of players at a
                // third of their block's width and the second pass at two thirds. For example, in
                // Arena1 player 5 takes block 1 (xMin -4.5, width 3), so x = -4.5 + 3 * 2 / 3 =
                // -2.5, and y = -1.1 + 0.6 = -0.5.
                float x = block.xMin + block.width * (i / blocks.Length + 1) / 3f;
                level.SpawnPoints[(PlayerNumber)i] = Build.Child(level.gameObject, $"Spawn{i + 1}").transform;
                level.SpawnPoints[(PlayerNumber)i].position = new Vector3(x, block.yMax + 0.6f, 0);
            }

            var spawn = new GameObject("SpawnManager").AddComponent<SpawnManager>();
            spawn.LevelInfo = level;
            spawn.SpawnTarget = new GameObject("Players").transform;
            spawn.PhotonView = spawn.gameObject.AddComponent<PhotonView>();

            var speed = new GameObject("PartySpeedManager").AddComponent<PartySpeedManager>();
            speed.TimeScaleByPlayerCountConfig = assets.TimeScaleByPlayerCountConfigs;
            speed.BombScaleByPlayerCount = assets.BombScaleByPlayerCount;

            var dispenser = new GameObject("BombDispenser").AddComponent<BombDispenser>();
            dispenser.FullRandomConfig = assets.FullRandomConfig;
            dispenser.DefaultBombConfig = assets.DefaultBombConfig;

            foreach ((Rect block, int i) in blocks.Select((b, i) => (b, i)))
            {
                // Height decides the kind: the 0.5-high blocks become Ground, and the 0.3-high
                // ones become Platform, with a matching layer and tag.
                bool ground = block.height > 0.4f;
                var go = new GameObject(ground ? $"Ground{i}" : $"Platform{i}")
                {
                    layer = ground ? Layers.Ground : Layers.Platform,
                    tag = ground ? "Ground" : "Platform"
                };
                go.transform.position = new Vector3(block.center.x, block.center.y, 0);
                // The collider is centred on the transform and matches the block's size, so it
                // covers exactly the block's Rect.
                go.AddComponent<BoxCollider2D>().size = new Vector2(block.width, block.height);
            }
            // Arena features run last, so the managers, spawn points and colliders exist when they
            // are added.
            Features.Arena.ToList().ForEach(add => add(assets));
        }
    }
}

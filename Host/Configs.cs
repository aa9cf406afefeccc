/*
 * Creates every config ScriptableObject and attaches it to the assets. Make instantiates each
 * asset, names it after its type and fills it through a lambda. Uninitialized covers serializable
 * classes built without running a constructor. Create reads assets.Bombs by key, so it must run
 * after the bomb prefabs exist, and some configs hold others made earlier in the same call. The
 * per-colour tables are sized from ColorNames and filled in one loop, and every sprite is cut from
 * one blank texture that is made on first use.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace OctaFight.Host
{
    /// <summary>
    /// The config ScriptableObject assets (what the project's .asset files hold), with plain values and blank art.
    /// Colour index i is the same character everywhere: colours, names, gradients, bombs, shop characters.
    /// </summary>
    public static class Configs
    {
        /// <summary>
        /// Their length sets the size of every per-colour table. Colors and s_characterPrices are
        /// read with the same index, so they need at least as many entries (all three have 8).
        /// </summary>
        public static readonly string[] ColorNames = { "red", "blue", "green", "yellow", "purple", "orange", "cyan", "pink" };

        public static readonly Color[] Colors =
        {
            new Color(0.92f, 0.16f, 0.16f), new Color(0.16f, 0.38f, 0.95f), new Color(0.2f, 0.8f, 0.25f), new Color(0.96f, 0.86f, 0.12f),
            new Color(0.6f, 0.22f, 0.86f), new Color(1f, 0.55f, 0.1f), new Color(0.1f, 0.86f, 0.9f), new Color(1f, 0.45f, 0.75f)
        };

        /// <summary>Bomb prefab keys in shop order.</summary>
        public static readonly string[] BombKeys = { "Default", "Sticky", "Fragmentation", "MiniBomb", "TeleGuided", "AutoAim" };

        /// <summary>
        /// Read with the same index as BombKeys, so Default costs 0 and MiniBomb 75. A price of 0
        /// makes an item unlocked by default.
        /// </summary>
        private static readonly int[] s_bombPrices = { 0, 50, 100, 75, 150, 125 };
        /// <summary>
        /// The first four characters cost 0 and so start unlocked.
        /// </summary>
        private static readonly int[] s_characterPrices = { 0, 0, 0, 0, 50, 75, 100, 150 };

        /// <summary>
        /// Shared by every sprite that BlankSprite makes.
        /// </summary>
        private static Texture2D s_blankTexture;

        public static void Create(HostAssets assets)
        {
            int count = ColorNames.Length;
            // Made before GameplayGlobalsConfig, which stores a reference to it. Its fields are
            // set by string name through Prefabs.Set.
            assets.DefaultBombConfig = Make<DefaultBombConfig>(c =>
            {
                Prefabs.Set(c, "DefaultDefaultBomb", assets.Bombs["Default"]);
                Prefabs.Set(c, "DefaultRandom", false);
                Prefabs.Set(c, "DefaultFullRandom", false);
                Prefabs.Set(c, "DefaultDefaultBombCount", 3);
            });
            assets.GameplayGlobalsConfig = Make<GameplayGlobalsConfig>(c =>
            {
                // EndRoundPrefab is left empty: no code reads it
                c.DeathMatchConfig = Make<DeathMatchConfig>(m =>
                {
                    // Team modes use 4 players. Deathmatch and last man standing use 2, each with
                    // 3 deaths.
                    m.PlayerCount = 2;
                    m.DeathCount = 3;
                    m.SuicideEnabled = true;
                    m.NegativePointsEnabled = false;
                });
                c.TeamDeathMatchConfig = Make<TeamDeathMatchConfig>(m =>
                {
                    m.PlayerCount = 4;
                    m.DeathCount = 3;
                    m.TeamKillEnabled = false;
                    m.SuicideEnabled = true;
                    m.NegativePointsEnabled = false;
                });
                c.LastManStandingConfig = Make<LastManStandingConfig>(m =>
                {
                    m.PlayerCount = 2;
                    m.DeathCount = 3;
                });
                c.TeamKillEnabled = false;
                c.ThrowingBombStopsMovement = false;
                // x = seconds the fire button is held (PlayerBombThrowing.ChargeBombDuration is 1 s), y = 0..1 of the force;
                // bots throw without charging (x = 0). The force is one 0.02 s step on a 1 kg bomb: 550 * 0.02 = 11 m/s at
                // full charge, about 12 m at 45 degrees (the arena is ~13 wide, bombs wrap at its edges).
                c.BombThrowingForceByTime = new AnimationCurve(new Keyframe(0f, 0.4f), new Keyframe(0.6f, 0.8f), new Keyframe(1f, 1f));
                c.BombThrowingForceFactor = 550f;
                c.BombGPERespawnDelay = 8f;
                c.CanThrowBombWhileAttachedToPlatform = true;
                c.LimitedDirectionsCount = false;
                c.DirectionsCount = 8;
                c.BombExplodeOnFirstContact = true;
                c.NoExplosionZoneOnOneShot = true;
                // Takes the instance made at the top of Create, so both configs point to one
                // asset.
                c.DefaultBombConfig = assets.DefaultBombConfig;
                c.BombInteractWithEachOther = false;
                c.AttachedToPlatformExplosionReduction = 0.5f;
                c.GlobalPhysicsFactor = 1f;
                // forces, as the player's JumpForce (350, one 0.02 s step on 1 kg): 0.3 and 0.5 of a jump
                c.WallJumpFactor = new Vector2(0.3f, 0.5f) * 350f;
                c.KillingImpulseThreshold = 80f;
                c.BumpersAndTriggersAreGrab = true;
                c.RightBumpersAndTriggersAreTriggerBomb = true;
                c.JoystickThresholdUI = 0.5f;
            });
            assets.GlobalGameConfig = Make<GlobalGameConfig>(c =>
            {
                // Links the gameplay globals just made; the global config must therefore come
                // after them.
                c.GameplayGlobalsConfig = assets.GameplayGlobalsConfig;
                c.PlayerCanSelectSameColor = true;
                c.AllowUIControlFromKeyboard = true;
                c.AllowUIDirectionControlWithSticks = true;
                c.AllowUIDirectionControlWithLeftStickOnly = true;
            });
            assets.RoundConfig = Make<RoundConfig>(c =>
            {
                // DefaultRoundCount is set by its field name, like the other Prefabs.Set calls.
                Prefabs.Set(c, "DefaultRoundCount", 3);
                c.AllowDraw = true;
                c.CountScoreAfterDuration = 1f;
            });

            assets.ColorConfig = Make<ColorConfig>(c =>
            {
                // The three arrays are sized to the colour count here. Their entries stay null
                // until the loop below fills them.
                c.Configs = new PlayerColorCustomization[count];
                c.CuveConfigs = new CuveCustomization[count];
                c.UIConfigs = new UICustomization[count];
            });
            assets.NameConfig = Make<NameConfig>(c => c.Configs = new NameCustomization[count]);
            // Both name configs are NameConfig assets, and Make names each after its type, so the
            // two assets share the name NameConfig.
            assets.TeamNameConfig = Make<NameConfig>(c => c.Configs = new NameCustomization[count]);
            assets.SpriteConfig = Make<SpriteConfig>(c => c.Configs = new SpriteCustomization[count]);
            assets.GradientConfig = Make<GradientConfig>(c => c.Configs = new PlayerGradientCustomization[count]);
            assets.BombConfig = Make<BombConfig>(c => c.Configs = new BombCustomization[count]);
            // For index 0 ("red", 0.92/0.16/0.16), the light colour keeps that RGB at alpha 0.5.
            // The shadow is Dark's 0.45 scale, about (0.414, 0.072, 0.072) at alpha 1.
            for (int i = 0; i < count; i++)
            {
                string name = ColorNames[i];
                Color color = Colors[i];
                assets.ColorConfig.Configs[i] = new PlayerColorCustomization
                {
                    Name = name, PlayerControllerColor = color, PlayerSpriteColor = color, LightSpriteColor = Alpha(color, 0.5f),
                    ShadowSpriteColor = Dark(color), SpawnFXHaloSpriteColor = color, DirectionFeedbackSpriteColor = color,
                    BumpFeedbackAreaSpriteColor = Alpha(color, 0.4f), TauntSpriteColor = color, BombEmptySpriteColor = Alpha(color, 0.5f),
                    ThrowLineSpriteColor = color
                };
                assets.ColorConfig.CuveConfigs[i] = new CuveCustomization { Name = name, PlayerNameTextMeshColor = color, CuveGlassSpriteColor = Alpha(color, 0.35f) };
                assets.ColorConfig.UIConfigs[i] = new UICustomization
                {
                    Name = name, ScorePlayerTextColor = color, ScorePlayerSkullImageColor = color, PlayerNameTextColor = color, HUDSkullColor = color
                };
                // the first free name is the player's; the others serve when that name is taken
                assets.NameConfig.Configs[i] = Names(name, name, name + "2", name + "3");
                // Team entries hold the colour name and its plural, for example "red" and "reds".
                assets.TeamNameConfig.Configs[i] = Names(name, name + "s");
                // A 64-pixel blank sprite, 0.64 units wide at 100 pixels a unit.
                assets.SpriteConfig.Configs[i] = new SpriteCustomization { Name = name, TauntSprite = BlankSprite("Taunt_" + name, 64) };
                assets.GradientConfig.Configs[i] = new PlayerGradientCustomization
                {
                    Name = name,
                    PlayerTrail = Gradient((color, 1f, 0f), (Alpha(color, 0f), 0f, 1f)),
                    PlayerExplosion = Gradient((Color.white, 1f, 0f), (color, 1f, 0.3f), (Dark(color), 0f, 1f))
                };
                assets.BombConfig.Configs[i] = new BombCustomization { Name = name, BombKillAreaColor = Alpha(color, 0.3f) };
            }

            assets.AIData = Make<AIData>(c =>
            {
                // Each tuple is a state, a weight and a duration range. Harder bots think sooner
                // (Easy 0.6–1.4, Hard 0.1–0.5), roam farther and give Shoot a larger weight (3, 4,
                // 5) than Easy, Middle and Hard in turn.
                c.Easy = Bot(0.6f, 1.4f, 1f, 3f, (Bot_Battle.State.Roaming, 6, 1f, 2.5f), (Bot_Battle.State.Shoot, 3, 0.5f, 1f), (Bot_Battle.State.Idle, 2, 0.3f, 1f));
                c.Middle = Bot(0.3f, 0.9f, 1f, 4f, (Bot_Battle.State.Roaming, 5, 0.8f, 2f), (Bot_Battle.State.Shoot, 4, 0.4f, 0.8f), (Bot_Battle.State.Idle, 1, 0.2f, 0.6f));
                c.Hard = Bot(0.1f, 0.5f, 1.5f, 5f, (Bot_Battle.State.Roaming, 4, 0.6f, 1.5f), (Bot_Battle.State.Shoot, 5, 0.3f, 0.6f), (Bot_Battle.State.Idle, 1, 0.1f, 0.3f));
                c.BotConfig = new BotController { RemainDistanceMax = 0.1f, MinDistanceIsMoving = 0.02f };
                // templates only: the battle bot makes its own nodes (with an owner) for each decision
                c.BotShooting = Uninitialized<Bot_Shooting>(s =>
                {
                    s.ShootDelayInit = 0f;
                    s.ShootDelay = 2f;
                });
                // A null fill is allowed, since Uninitialized calls it through ?.Invoke, so this
                // node keeps every field at its default.
                c.BotRoaming = Uninitialized<Bot_Roaming>(null);
            });

            assets.ShopConfig = Make<ShopConfig>(c =>
            {
                // Select's index pairs each key with its price in s_bombPrices, so both arrays
                // must keep the same order.
                var bombs = BombKeys.Select((key, i) => Bomb(key, assets.Bombs[key], s_bombPrices[i])).ToList();
                // The Random and FullRandom items have no prefab and cost 0. Custom costs 100 and
                // is the only item with the custom flag.
                bombs.Add(Bomb("Random", null, 0));
                bombs.Add(Bomb("FullRandom", null, 0));
                bombs.Add(Bomb("Custom", null, 100, true));
                c.BombShopItems = new BombShopItems(bombs);
                // Build indices 1 and 2 point at the arenas. RandomArena uses -1 and is free, like
                // Arena1.
                c.MapShopItems = new MapShopItems(new[] { Map("Arena1", 1, 0), Map("Arena2", 2, 100), Map("RandomArena", -1, 0) });
                // Prices come from s_characterPrices by colour index, so red to yellow start
                // unlocked.
                c.CharacterShopItems = new CharacterShopItems(ColorNames.Select((name, i) => new CharacterShopItem
                {
                    ItemID = "Character_" + name, Price = s_characterPrices[i], UnlockedByDefault = s_characterPrices[i] == 0, ItemIcon = BlankSprite("Icon_Character_" + name, 64)
                }));
                // Classic and Random cost 0 and start unlocked. AnimStateName appends "Mode",
                // giving "ClassicMode" and so on.
                c.GameModeShopItems = new GameModeShopItems(new[] { Mode("Classic", 0), Mode("Night", 50), Mode("ZeroGravity", 100), Mode("CustomGravity", 150), Mode("Random", 0) });
            });

            // MiniBomb is left out, so full-random picks among the other five prefabs.
            assets.FullRandomConfig = Make<FullRandomConfig>(c => c.AllBombPrefabs = BombKeys.Where(k => k != "MiniBomb").Select(k => assets.Bombs[k]).ToArray());
            assets.TranslationManager = Make<TranslationManager>(c =>
            {
                c.TranslationFilePath = TranslationManager.DefaultFileName; // copied next to OctaFight.dll by the build
                c.DefaultLanguage = "english";
            });
            // x = players alive, y = time scale: the party speeds up as players die
            assets.TimeScaleByPlayerCountConfigs = Make<TimeScaleByPlayerCountConfigs>(c =>
            {
                // Keys sit at whole player counts. The value falls by 0.05 a player from 1.2 at
                // one player to 1 at five, then stays at 1 through eight.
                c.TimescaleByPlayerCount = Curve((1, 1.2f), (2, 1.15f), (3, 1.1f), (4, 1.05f), (5, 1f), (8, 1f));
                c.EnableValidation = false;
            });
            // x = players alive, y = side of the explosion's square (BombBehavior: OverlapBox of ExplosionRadius - 0.149)
            assets.BombScaleByPlayerCount = Make<BombScaleByPlayerCount>(c =>
            {
                // The side stays flat for 1–2 players and shrinks at 8, for example Medium from
                // 1.5 to 1.25.
                c.ExplosionRadiusByPlayerCountCurveSmall = Curve((1, 1.2f), (2, 1.2f), (8, 1f));
                c.ExplosionRadiusByPlayerCountCurveMedium = Curve((1, 1.5f), (2, 1.5f), (8, 1.25f));
                c.ExplosionRadiusByPlayerCountCurveLarge = Curve((1, 1.8f), (2, 1.8f), (8, 1.5f));
                // The sprites are built from the same curves as the radii, so each kill-area
                // sprite matches the explosion side for that player count.
                c.SpritesPerPlayerCountSmall = KillAreaSprites("Small", c.ExplosionRadiusByPlayerCountCurveSmall);
                c.SpritesPerPlayerCountMedium = KillAreaSprites("Medium", c.ExplosionRadiusByPlayerCountCurveMedium);
                c.SpritesPerPlayerCountLarge = KillAreaSprites("Large", c.ExplosionRadiusByPlayerCountCurveLarge);
                // Both curves are 0 at radius 0. At radius 2 the impact scale is 2 and the
                // emission count is 40.
                c.ImpactScaleByExplosionRadiusCurve = Curve((0, 0f), (2, 2f));
                c.ExplosionEmissionCountByExplosionRadiusCurve = Curve((0, 0f), (2, 40f));
            });
        }

        private static T Make<T>(Action<T> fill) where T : ScriptableObject
        {
            var asset = ScriptableObject.CreateInstance<T>();
            // The asset is named after its type, so several assets of one type share a name.
            asset.name = typeof(T).Name;
            fill(asset);
            return asset;
        }

        /// <summary>A [Serializable] class without a parameterless constructor, made as the serializer makes it.</summary>
        private static T Uninitialized<T>(Action<T> fill)
        {
            // GetUninitializedObject runs no constructor and no field initialiser, so every field
            // starts at its default until fill sets it.
            var value = (T)RuntimeHelpers.GetUninitializedObject(typeof(T));
            fill?.Invoke(value);
            return value;
        }

        /// <summary>
        /// The first argument becomes Name and the rest the text list. Names("red", "red", "red2",
        /// "red3") thus lists red, red2 and red3.
        /// </summary>
        private static NameCustomization Names(string name, params string[] texts) => Uninitialized<NameCustomization>(n =>
        {
            n.Name = name;
            n.PlayerTextMeshText = texts;
        });

        private static Color Alpha(Color color, float alpha) => new Color(color.r, color.g, color.b, alpha);

        /// <summary>
        /// RGB is scaled by 0.45 and alpha forced to 1, so a shadow stays opaque even from a
        /// transparent colour.
        /// </summary>
        private static Color Dark(Color color) => new Color(color.r * 0.45f, color.g * 0.45f, color.b * 0.45f, 1f);

        private static Gradient Gradient(params (Color color, float alpha, float time)[] keys)
        {
            var gradient = new Gradient();
            // Each tuple gives a colour key and an alpha key at the same time. Unity gradients
            // keep at most 8 of each, and these calls pass 2 or 3.
            gradient.SetKeys(keys.Select(k => new GradientColorKey(k.color, k.time)).ToArray(), keys.Select(k => new GradientAlphaKey(k.alpha, k.time)).ToArray());
            return gradient;
        }

        /// <summary>
        /// Integer x values become keyframe times, which is enough for player counts and the radii
        /// 0 and 2.
        /// </summary>
        private static AnimationCurve Curve(params (int x, float y)[] keys) => new AnimationCurve(keys.Select(k => new Keyframe(k.x, k.y)).ToArray());

        private static Bot_Battle Bot(float thinkMin, float thinkMax, float roamMin, float roamMax, params (Bot_Battle.State state, int weight, float min, float max)[] decisions) =>
            new Bot_Battle
            {
                ThinkingTime = new RangedFloat { Min = thinkMin, Max = thinkMax },
                RoamingDistance = new RangedFloat { Min = roamMin, Max = roamMax },
                Decisions = decisions.Select(d => new Bot_Battle.Decision { State = d.state, Weight = d.weight, Duration = new RangedFloat { Min = d.min, Max = d.max } }).ToArray()
            };

        /// <summary>
        /// ItemID and the icon name take the key with a prefix. CustomScreenName is the lower-cased
        /// key, for example "fullrandom".
        /// </summary>
        private static BombShopItem Bomb(string key, GameObject prefab, int price, bool custom = false) => new BombShopItem
        {
            ItemID = "Bomb_" + key, Price = price, UnlockedByDefault = price == 0, ItemIcon = BlankSprite("Icon_Bomb_" + key, 64),
            BombPrefab = prefab, BombStateName = key, CustomScreenName = key.ToLowerInvariant(), IsCustom = custom
        };

        private static MapShopItem Map(string scene, int buildIndex, int price) => new MapShopItem
        {
            ItemID = "Map_" + scene, Price = price, UnlockedByDefault = price == 0, ItemIcon = BlankSprite("Icon_Map_" + scene, 64),
            MapSceneBuildIndex = buildIndex, LevelModeStateName = scene
        };

        private static GameModeShopItem Mode(string state, int price) => new GameModeShopItem
        {
            ItemID = "Mode_" + state, Price = price, UnlockedByDefault = price == 0, ItemIcon = BlankSprite("Icon_Mode_" + state, 64), AnimStateName = state + "Mode"
        };

        /// <summary>Blank kill-area sprites for 1..8 players, as wide as the explosion (100 pixels a unit).</summary>
        private static SpritesPerPlayerCount KillAreaSprites(string size, AnimationCurve radius)
        {
            var sprites = new SpritesPerPlayerCount();
            // One sprite for each player count from 1 to 8. Its pixel size is the curve's side
            // times 100, rounded: Large at 1 player gives 180, Medium at 8 gives 125.
            for (int players = 1; players <= 8; players++)
            {
                sprites[players] = BlankSprite($"KillArea_{size}_{players}", Mathf.RoundToInt(radius.Evaluate(players) * 100f));
            }
            return sprites;
        }

        private static Sprite BlankSprite(string name, int pixels)
        {
            // Made once at 256×256 pixels. Every rect cut here (at most 180 pixels) fits inside
            // it.
            if (s_blankTexture == null)
            {
                s_blankTexture = new Texture2D(256, 256) { name = "Blank" };
            }
            // Centre pivot and 100 pixels a unit, so a sprite's width in units is its pixel count
            // / 100.
            var sprite = Sprite.Create(s_blankTexture, new Rect(0, 0, pixels, pixels), new Vector2(0.5f, 0.5f), 100f);
            sprite.name = name;
            return sprite;
        }
    }
}

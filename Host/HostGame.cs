/*
 * Parses command-line options into HostOptions, then boots a fresh run from them and drives it one
 * fixed frame at a time. Boot builds the cached assets on first use, sets Options, resets the
 * engine and the game's statics, registers the scenes, loads scene 0 and steps one frame. RunParty
 * or RunMenu then loops through RunUntil, which applies the input script before each frame, until
 * a goal condition holds or the unscaled time limit runs out, and then quits the engine. Assets,
 * Options, Script and Output are static, so each run replaces the previous run's values.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using InControl;
using Photon.Pun;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace OctaFight.Host
{
    /// <summary>
    /// Defaults: the party command, 4 bots, DeathMatch, seed 1, arena index 0, a 900 s cap and a 3
    /// s linger.
    /// </summary>
    public sealed class HostOptions
    {
        public string Command = "party";
        public int Bots = 4;
        public GameModeEnum Mode = GameModeEnum.DeathMatch;
        /// <summary>
        /// Assigned as it is, null included, to the round config's RuntimeRoundCount by StartParty
        /// and RunMenu.
        /// </summary>
        public int? Rounds;
        public int Seed = 1;
        /// <summary>
        /// Zero-based: "--arena 1" gives 0, and Boot looks up the map shop item whose scene build
        /// index is Arena + 1.
        /// </summary>
        public int Arena;
        public float MaxSeconds = 900f;
        public float Linger = 3f;
        public string InputPath;
        public string[] Humans = Array.Empty<string>();
        public string Bomb;
        public string Resolution;

        /// <summary>
        /// Reads the arguments in one pass, and options that take a value consume the next
        /// argument. Any word not starting with "--" becomes the command, so the last such word
        /// wins. Example: "party --bots 3 --humans pad1" gives Command party, 3 bots and one human,
        /// which makes 4 players.
        /// </summary>
        public static HostOptions Parse(string[] args)
        {
            var options = new HostOptions();
            for (int i = 0; i < args.Length; i++)
            {
                // Pre-increments the captured loop index, so after a call args[i] is the value;
                // this is why the --bomb and --resolution cases can read args[i] after Next().
                // NotANumber uses args[i - 1] for the option and args[i] for the value.
                string Next() => i + 1 < args.Length ? args[++i] : throw new ArgumentException($"{args[i]} needs a value");
                ArgumentException NotANumber() => new ArgumentException($"{args[i - 1]} {args[i]}: expected a number");
                int Integer() => int.TryParse(Next(), out int n) ? n : throw NotANumber();
                // Uses the invariant culture, so "0.5" parses the same way under any system
                // locale.
                float Number() => float.TryParse(Next(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float n) ? n : throw NotANumber();
                switch (args[i])
                {
                    case "--bots": options.Bots = Integer(); break;
                    // Case-insensitive, so "teamdeathmatch" is accepted.
                    case "--mode": options.Mode = Enum.Parse<GameModeEnum>(Next(), true); break;
                    case "--rounds": options.Rounds = Integer(); break;
                    case "--seed": options.Seed = Integer(); break;
                    case "--arena": options.Arena = Next() switch { "1" => 0, "2" => 1, "elements" => Elements.ArenaIndex, _ => throw new ArgumentException($"--arena {args[i]}: expected 1, 2 or elements") }; break;
                    // Split on commas only, with no trimming.
                    case "--humans": options.Humans = Next().Split(','); break;
                    case "--bomb": options.Bomb = Configs.BombKeys.Contains(Next()) ? args[i] : throw new ArgumentException($"--bomb {args[i]}: expected {string.Join(", ", Configs.BombKeys)}"); break;
                    case "--input": options.InputPath = Next(); break;
                    // Requires positive widths and heights with no leading zero and a lowercase x:
                    // "1280x720" passes, but "0x720" and "1280X720" throw.
                    case "--resolution": options.Resolution = Regex.IsMatch(Next(), "^[1-9][0-9]*x[1-9][0-9]*$") ? args[i] : throw new ArgumentException($"--resolution {args[i]}: expected WxH, e.g. 1280x720"); break;
                    case "--linger": options.Linger = Number(); break;
                    case "--max-seconds": options.MaxSeconds = Number(); break;
                    default:
                        // Unknown "--" options throw, and other words replace the command.
                        if (args[i].StartsWith("--"))
                        {
                            throw new ArgumentException($"unknown option {args[i]}");
                        }
                        options.Command = args[i];
                        break;
                }
            }
            // The player count is checked only for party: 0 humans and 1 bot gives 1 player and
            // throws, as does anything above PlayerManager.MaxPlayerCount.
            int players = options.Humans.Length + options.Bots;
            if (options.Command == "party" && (players < 2 || players > PlayerManager.MaxPlayerCount))
            {
                throw new ArgumentException($"party: 2 to {PlayerManager.MaxPlayerCount} players (humans and bots) are needed, not {players}");
            }
            return options;
        }
    }

    /// <summary>
    /// The start: builds the assets once, resets the engine, registers the scenes, loads the first one, and runs the frames.
    /// </summary>
    public static class HostGame
    {
        /// <summary>
        /// The fixed length given to every frame the host steps.
        /// </summary>
        public const float FrameTime = 1f / 60f;
        private static HostAssets s_assets;

        /// <summary>
        /// Built lazily on first access and then kept across Boots; Boot resets statics but never
        /// rebuilds the assets.
        /// </summary>
        public static HostAssets Assets => s_assets ??= CreateAssets();

        /// <summary>Where the start prints what happens (null: nowhere).</summary>
        public static TextWriter Output { get; set; }

        /// <summary>
        /// Prefixes the scaled game time, padded to 7 characters with two decimals, for example "[
        /// 12.50] text". Nothing is written when Output is null.
        /// </summary>
        public static void Log(string text) => Output?.WriteLine($"[{Time.time,7:0.00}] {text}");

        /// <summary>The input script of the run (the devices), applied before each frame.</summary>
        public static InputScript Script { get; set; }

        /// <summary>The options of the run (the last Boot's).</summary>
        public static HostOptions Options { get; private set; }

        /// <summary>
        /// Order kept: layer names and the collision matrix first, then prefabs, configs, and
        /// managers built for DeathMatch; Boot later sets the real mode on the PartyManager.
        /// </summary>
        private static HostAssets CreateAssets()
        {
            Layers.Setup();
            var assets = new HostAssets();
            Prefabs.Create(assets);
            Configs.Create(assets);
            Managers.Create(assets, GameModeEnum.DeathMatch);
            return assets;
        }

        /// <summary>A fresh start: the engine and the game's statics as when the application launches, then the MainMenu scene.</summary>
        public static void Boot(HostOptions options)
        {
            // The first Boot builds the assets before the engine reset. Options is assigned before
            // the scene loads, so feature code that reads HostGame.Options (Lobby checks the
            // command) sees this run's options.
            HostAssets assets = Assets;
            Options = options;
            EngineRuntime.Reset();
            Input.Reset();
            InputManager.Reset();
            PhotonNetwork.Reset();
            Screen.Reset();
            // Clears every player slot and customization so that players from an earlier run do
            // not carry over.
            for (int i = 0; i < PlayerManager.MaxPlayerCount; i++)
            {
                PlayerManager.Players[i] = null;
                PlayerManager.PlayerCustomizations[i] = null;
            }
            PartyManager.IsRevengeParty = false;
            ProfileManager.Instance = null;
            ProfileMenu.Boot();
            Prefabs.Set(typeof(MainMenuManager), "s_keyboardPlayer", false);
            PartyManager.IsBetweenEndScoringAndEndParty = false;
            PlayerController.DeathDisabled = false;
            // The static InputLocked property is written through PropertyInfo.SetValue with a null
            // target, not by direct assignment.
            typeof(PlayerController).GetProperty(nameof(PlayerController.InputLocked)).SetValue(null, false);
            Replay.Reset();
            // Seeds Unity's random generator, so a given seed starts the same sequence from this
            // point.
            UnityEngine.Random.InitState(options.Seed);
            // Takes the first required manager that has a PartyManager; First throws if there is
            // none.
            assets.GameManagers.Required.Select(r => r.GetComponent<PartyManager>()).First(p => p != null).GameMode = options.Mode;
            Script = options.InputPath == null ? null : InputScript.Load(options.InputPath);
            MenuBehaviours.Boot(options);
            SetupMenu.Boot(options);
            Scenes.Register(assets, options.Command != "party");
            // Loads build index 0 and steps one frame, so the MainMenu objects exist before the
            // lock check and before StartParty.
            SceneManager.LoadScene(0);
            EngineRuntime.Frame(FrameTime);
            // Candidates are "Bomb_" plus the bomb name, and the ItemID of the map shop item for
            // build index Arena + 1. The first one the shop reports as locked stops the run.
            // Example: "--bomb Sticky --arena 2" checks "Bomb_Sticky", then the map with build
            // index 2.
            string locked = new[] { options.Bomb == null ? null : "Bomb_" + options.Bomb, ShopConfig.Reference.MapShopItems.FirstOrDefault(m => m.MapSceneBuildIndex == options.Arena + 1)?.ItemID }
                .FirstOrDefault(ShopConfig.Reference.IsLocked);
            if (locked != null)
            {
                throw new ArgumentException($"{locked} is locked: buy it in the shop first");
            }
        }

        /// <summary>Bots as the lobby would have made them; TeamDeathMatch gives two shared colours (two teams).</summary>
        public static void AddBots(HostOptions options)
        {
            // Bots fill the slots right after the humans: 1 human and 3 bots uses slots 1, 2 and
            // 3.
            for (int i = options.Humans.Length; i < options.Humans.Length + options.Bots; i++)
            {
                PlayerManager.Players[i] = new PlayerDescriptor(ControlType.LocalBot, i)
                {
                    Enabled = true,
                    CuveIndex = i,
                    PlayerActions = new PlayerActions(null, false),
                    UiAction = new UIAction(null, false)
                };
                // TeamDeathMatch alternates two customizations, so slots 1, 2 and 3 get colours 1,
                // 0 and 1. Other modes use the slot's own colour.
                int colour = options.Mode == GameModeEnum.TeamDeathMatch ? i % 2 : i;
                PlayerManager.PlayerCustomizations[i] = new PlayerCustomization(PlayerManager.Customizations[colour]);
            }
        }

        /// <summary>
        /// The UI animator's current state name, compared with "PartyOver" by both run commands.
        /// </summary>
        public static string UiState => UIManager.Instance.Animator.currentStateName;

        /// <summary>Runs frames until the condition holds or the time limit (unscaled seconds) is reached.</summary>
        public static bool RunUntil(Func<bool> done, float maxSeconds)
        {
            // The deadline is in unscaled time, so game time scaling does not stretch it. The
            // condition is tested before each frame, so a condition already true returns true
            // without stepping.
            float end = Time.unscaledTime + maxSeconds;
            while (!done())
            {
                if (Time.unscaledTime >= end || Application.QuitRequested)
                {
                    return false;
                }
                // Due script steps are applied before the frame so that the frame sees them.
                Script?.Apply(Time.unscaledTime);
                EngineRuntime.Frame(FrameTime);
            }
            return true;
        }

        /// <summary>What the lobby and the menus leave when a party of bots begins: players, rules, then the UI goes to the arena.</summary>
        public static void StartParty(HostOptions options)
        {
            // Humans go first because AddBots starts at Humans.Length.
            Elements.AddHumans(options);
            AddBots(options);
            ScriptableObjectReferences.Instance.RoundConfig.RuntimeRoundCount = options.Rounds;
            MainMenuManager.ResetGameConfig();
            // The bomb is kept unless --bomb was given; Parse already checked the key against
            // Configs.BombKeys.
            PartyConfig.Bomb = options.Bomb == null ? PartyConfig.Bomb : Assets.Bombs[options.Bomb];
            // Arena is set before the Play trigger, so the transition that fires reads it.
            UIManager.Instance.Animator.SetInteger("Arena", options.Arena);
            UIManager.Instance.Animator.SetTrigger(UiController.Play);
        }

        /// <summary>The party command: bots fight a whole party, from the first arena to the winner.</summary>
        public static PartyReport RunParty(HostOptions options, TextWriter output)
        {
            // Output is set before Boot, so logging during the boot goes to this writer.
            Output = output;
            Boot(options);
            using var report = new PartyReport();
            StartParty(options);
            report.Line($"party: {options.Bots} bots, {options.Mode}, {ScriptableObjectReferences.Instance.RoundConfig.RoundCount} rounds to win, seed {options.Seed}");
            // True when a scene other than 0 is active but the party never started. That ends the
            // loop early and counts as unfinished.
            bool Unstarted() => SceneManager.GetActiveScene().buildIndex > 0 && !PartyManager.Instance.PartyStarted;
            // Finished only if PartyOver was reached within MaxSeconds and the party actually
            // started.
            report.Finished = RunUntil(() => UiState == "PartyOver" || Unstarted(), options.MaxSeconds) && !Unstarted();
            if (!report.Finished)
            {
                report.Line(Unstarted() ? $"party not started: {EngineRuntime.LastException?.Message}" : $"party not finished after {options.MaxSeconds} s (UI state {UiState})");
            }
            EngineRuntime.Quit();
            return report;
        }

        /// <summary>The menu command: the MainMenu scene with its menus, driven by the input script, until the script is over
        /// (plus <see cref="HostOptions.Linger"/> seconds) with no party running or the party over, or the game quits.</summary>
        public static PartyReport RunMenu(HostOptions options, TextWriter output)
        {
            Output = output;
            Boot(options);
            // Set here because this command never calls StartParty; the menus driven by the script
            // start the party.
            ScriptableObjectReferences.Instance.RoundConfig.RuntimeRoundCount = options.Rounds;
            using var report = new PartyReport();
            // Example: a last step at 20 s with a linger of 3 keeps running until at least 23 s of
            // unscaled time.
            float end = (Script?.LastTime ?? 0) + options.Linger;
            // A quit request from the game also counts as finished, even when RunUntil returned
            // false.
            report.Finished = RunUntil(() => (Script == null || Script.Done) && Time.unscaledTime >= end && (!PartyManager.Instance.PartyStarted || UiState == "PartyOver"), options.MaxSeconds)
                              || Application.QuitRequested;
            EngineRuntime.Quit();
            return report;
        }
    }
}

/*
 * Tests for the setup menu and party options. They buy items into the save, start the menu or the
 * party command, feed timed keyboard and pad input, and then check the UI state, the chosen rules,
 * the loaded arena scene and the bombs each player would get. The Setup helper puts the UI
 * straight on one setup page. Each test then drives that page with a second InputScript whose
 * times are absolute.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using OctaFight.Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace OctaFight.Tests
{
    public class SetupTests : HostTest
    {
        private static Animator Ui => UIManager.Instance.Animator;

        /// <summary>
        /// CallerFilePath fills in this source file's own path at compile time. Two levels up from
        /// its directory is the repository root, so the example script is found wherever the tests
        /// run from.
        /// </summary>
        private static string Example([CallerFilePath] string test = "") => Path.Combine(Path.GetDirectoryName(test), "..", "..", "Host", "examples", "setup.txt");

        /// <summary>
        /// GetNextBombModel is private, so it is called by reflection on the dispenser singleton.
        /// The null fills its second parameter, and the result is cast to GameObject so tests can
        /// compare the bomb name.
        /// </summary>
        private static GameObject NextBomb(PlayerController player) => (GameObject)typeof(BombDispenser)
            .GetMethod("GetNextBombModel", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(BombDispenser.Instance, new object[] { player, null });

        /// <summary>The menu scene with a keyboard and a pad player (as the gate leaves them), the UI on a setup state.</summary>
        private static void Setup(string state, string[] buy, params string[] steps)
        {
            // Purchases are made before Boot, so the menu starts with these items already
            // unlocked.
            Buy(buy);
            var options = new HostOptions { Command = "menu", Humans = new[] { "keyboard", "pad1" } };
            HostGame.Boot(options);
            float t = Time.unscaledTime;
            // Each step has the form "offset device key value". The offset is made absolute by
            // adding t, so with t = 3.2 the step "0.5 keyboard C 1" becomes "3.7 keyboard C 1".
            // InvariantCulture makes "0.5" parse under any locale. The pad attach step is put
            // first, at offset 0.
            HostGame.Script = new InputScript(steps.Prepend("0 pad1 attach").Select(s => $"{t + float.Parse(s.Split(' ')[0], CultureInfo.InvariantCulture)} {s.Substring(s.IndexOf(' ') + 1)}"));
            Elements.AddHumans(options);
            Ui.Play(state);
            // The run lasts until 1.5 s after t, which is later than every step offset the callers
            // pass (the latest is 1.1).
            HostGame.RunUntil(() => Time.unscaledTime > t + 1.5f, 5f);
        }

        [Fact]
        public void TheMenuChoosesNightStickyTwoRoundsAndArena2AndThePartyUsesThem()
        {
            var output = new StringWriter();
            Buy("Mode_Night", "Bomb_Sticky", "Map_Arena2");
            HostGame.RunMenu(new HostOptions { Command = "menu", InputPath = Example(), MaxSeconds = 19f }, output);

            // Fragmentation is not bought here, so the example's attempt to pick it must be
            // refused while the rest of the setup goes on.
            Assert.Contains("refused: Fragmentation is locked", output.ToString());
            Assert.Contains("rule set: ByNight, StickyBomb, 2 points, Arena2; Arena2, night, 2 rounds to win", output.ToString());
            Assert.Equal(Scenes.Arena2, SceneManager.GetActiveScene().path);
            Assert.All(PlayerManager.IngamePlayers, p => Assert.Equal("StickyBomb", NextBomb(p).name));
            Assert.Equal(0, EngineRuntime.ExceptionCount);
        }

        [Fact]
        public void ThePartyCommandRefusesALockedBombOrArenaUntilItIsBought()
        {
            TextWriter stderr = Console.Error;
            var error = new StringWriter();
            Console.SetError(error);
            try
            {
                // Exit code 2 with Sticky still locked. After Sticky is bought, the second call
                // still returns 2 because Arena2 is locked.
                Assert.Equal(2, Program.Main(new[] { "party", "--bomb", "Sticky" }));
                Buy("Bomb_Sticky");
                Assert.Equal(2, Program.Main(new[] { "party", "--bomb", "Sticky", "--arena", "2" }));
            }
            finally
            {
                // This runs even when an assertion fails, so later tests write to the real
                // standard error again.
                Console.SetError(stderr);
                HostGame.Output = null;
            }
            // RemoveEmptyEntries drops the empty piece after the final newline. The two messages
            // must come in call order.
            Assert.Equal(new[] { "Bomb_Sticky is locked: buy it in the shop first", "Map_Arena2 is locked: buy it in the shop first" }, error.ToString().Split('\n', StringSplitOptions.RemoveEmptyEntries));
        }

        [Fact]
        public void AFullRandomArenaIsLoadedAndEachNextRoundDrawsAnotherOne()
        {
            Setup("RandomArena", new[] { "Map_Arena2" }, "0.5 keyboard C 1", "0.6 keyboard C 0");
            HostGame.RunUntil(() => HostGame.UiState == "Countdown", 5f);
            Assert.True(PartyConfig.ArenaFullRandom);
            // Six rounds in a row must each load a different arena scene from the one before, so a
            // repeated draw fails the test.
            for (int round = 0; round < 6; round++)
            {
                string arena = SceneManager.GetActiveScene().path;
                Ui.Play("NextRound");
                HostGame.RunUntil(() => HostGame.UiState == "Countdown", 5f);
                Assert.NotEqual(arena, SceneManager.GetActiveScene().path);
            }
            HostGame.RunUntil(() => HostGame.UiState == "Fight", 5f);
        }

        [Fact]
        public void ALockedChoiceBlocksValidationUntilAnUnlockedOneIsChosen()
        {
            // The right arrow moves from ClassicMode to NightMode, and pad1 then tries to
            // validate. Night is not bought, so validation stays blocked.
            Setup("ClassicMode", new string[0], "0.2 keyboard RightArrow 1", "0.3 keyboard RightArrow 0", "0.6 pad1 Action1 1", "0.7 pad1 Action1 0");
            Assert.Equal("NightMode", HostGame.UiState);
            Assert.False(ItemValidator.Instance.AllValid);
            Assert.False(Ui.GetBool("ItemValidation"));

            // Setup's times have already passed, so these steps are stamped from the current time:
            // back left to Classic, then C validates.
            HostGame.Script = new InputScript(new[] { $"{Time.unscaledTime} keyboard LeftArrow 1", $"{Time.unscaledTime + 0.1f} keyboard LeftArrow 0",
                $"{Time.unscaledTime + 0.3f} keyboard C 1", $"{Time.unscaledTime + 0.4f} keyboard C 0" });
            HostGame.RunUntil(() => HostGame.UiState == "Default", 2f);
            Assert.True(ItemValidator.Instance.AllValid);
            Assert.Equal(GameCondition.Classic, PartyConfig.Condition);
        }

        [Fact]
        public void EachPlayerPicksAnUnlockedCustomBombAndThePageWaitsForEveryReady()
        {
            // pad1 readies on the first bomb offered: the first unlocked one after Fragmentation (not MiniBomb, locked)
            Setup("Custom", new[] { "Bomb_Custom", "Bomb_TeleGuided" }, "0.2 keyboard C 1", "0.3 keyboard C 0",
                "0.6 keyboard LeftArrow 1", "0.7 keyboard LeftArrow 0", "1 pad1 Action1 1", "1.1 pad1 Action1 0");
            Assert.Equal("CustomBombs", HostGame.UiState);

            // Once the keyboard player readies too, the page may move on to the rounds page.
            HostGame.Script = new InputScript(new[] { $"{Time.unscaledTime} keyboard C 1", $"{Time.unscaledTime + 0.1f} keyboard C 0" });
            HostGame.RunUntil(() => HostGame.UiState == "Rounds3", 2f);
            Assert.Equal("Rounds3", HostGame.UiState);
            Assert.Equal(new[] { "DefaultBomb", "TeleGuidedBomb" }, BombDispenser.CustomBombs.Select(b => b.name));

            // The UI jumps straight to the arena page and moves past it, so the fight starts with
            // the custom bombs chosen above.
            Ui.Play("Arena1");
            Ui.SetTrigger("InputNext");
            HostGame.RunUntil(() => HostGame.UiState == "Fight", 5f);
            Assert.Equal(new[] { "DefaultBomb", "TeleGuidedBomb" }, PlayerManager.IngamePlayers.Select(p => NextBomb(p).name));
        }
    }
}

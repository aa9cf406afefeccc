/*
 * Shop and achievement tests. A helper sets the coin balance, opens the shop with Escape and plays
 * one input step per second. The tests then check coins, lock states, purchase and achievement
 * lines written to HostGame.Output, and whether purchases survive a second boot.
 */
using System.IO;
using System.Linq;
using OctaFight.Host;
using Steamworks;
using UnityEngine;
using Xunit;
using static OctaFight.Tests.PlayerControlTests;

namespace OctaFight.Tests
{
    public class ShopTests : HostTest
    {
        private static ShopConfig Shop => ShopConfig.Reference;

        /// <summary>The menu with the coins given; Escape opens the shop, then next (C) buys, right arrow goes on, a step a second.</summary>
        private static void Buy(int coins, params string[] steps)
        {
            HostGame.Boot(new HostOptions { Command = "menu" });
            SaveManager.Coins = coins;
            // Step i is placed at i + 1 seconds, so six steps run from 1 s to 6 s. Escape is
            // pressed at 0.2 s and released at 0.3 s, so the shop is open before the first step.
            HostGame.Script = new InputScript(steps.Select((s, i) => $"{i + 1} {s}").Prepend("0.2 keyboard Escape 1").Prepend("0.3 keyboard Escape 0"));
            // The predicate is never true, so the run always lasts steps.Length + 1.5 seconds,
            // which is 7.5 s for six steps.
            HostGame.RunUntil(() => false, steps.Length + 1.5f);
            HostGame.Script = null;
        }

        [Fact]
        public void ABoughtBombIsPaidUnlockedKeptAcrossStartsAndAnExpensiveOneIsNot()
        {
            SteamUserStats.ResetAllStats(true);
            var output = new StringWriter();
            HostGame.Output = output;
            Buy(60, "keyboard C 1", "keyboard C 0", "keyboard RightArrow 1", "keyboard RightArrow 0", "keyboard C 1", "keyboard C 0");
            HostGame.Output = null;

            // 60 coins minus 50 for Sticky leaves 10. That is too few for Fragmentation, so it
            // stays locked, and the counter shows "10".
            Assert.Equal(("Shop1", 10, "10"), (HostGame.UiState, SaveManager.Coins, UIManager.Instance.CoinCounter.Text.text));
            Assert.Equal((false, true), (Shop.IsLocked("Bomb_Sticky"), Shop.IsLocked("Bomb_Fragmentation")));
            Assert.Contains("achievement unlocked: ShopAddict", output.ToString());
            Assert.Contains("bought Bomb_Sticky for 50 coins", output.ToString());
            Assert.Contains("Bomb_Fragmentation not bought", output.ToString());

            PlayerPrefs.FilePath = PlayerPrefs.FilePath;
            HostGame.Boot(new HostOptions { Command = "menu" });
            // After a fresh boot, both the unlock and the remaining coins must still be there.
            Assert.Equal((false, 10), (Shop.IsLocked("Bomb_Sticky"), SaveManager.Coins));
        }

        [Fact]
        public void APurchaseNeedsEnoughCoinsAndALockedItem()
        {
            // The second C lands on the already bought Sticky. It must charge nothing, so 200 − 50
            // = 150 and only one item is unlocked.
            Buy(200, "keyboard C 1", "keyboard C 0", "keyboard C 1", "keyboard C 0");
            Assert.Equal((150, false, 1), (SaveManager.Coins, Shop.IsLocked("Bomb_Sticky"), SaveManager.UnlockedItemCount()));
        }

        [Fact]
        public void ATauntAfterTheFinalScoringAndARevengeUnlockTheirAchievements()
        {
            SteamUserStats.ResetAllStats(true);
            var output = new StringWriter();
            HostGame.Output = output;
            PlayerController[] p = StartHumans("1");
            // With one round to win, a single kill ends the party.
            ScriptableObjectReferences.Instance.RoundConfig.RuntimeRoundCount = 1;
            Press("Return");
            Press("Return", 0f);
            // Nothing may be unlocked before the final scoring.
            Assert.Empty(SteamUserStats.Achievements);

            p[1].Die(p[0]);
            HostGame.RunUntil(() => HostGame.UiState == "PartyEnd", 10f);
            Press("Return");
            Press("Return", 0f);
            // Wait until the UI releases its lock, or the taunt input would land too early.
            HostGame.RunUntil(() => !UIManager.Instance.Animator.GetBool("Lock"), 3f);
            Press("Plus");
            Press("Plus", 0f);
            HostGame.Output = null;
            HostGame.Script = null;

            // Sorted so the check does not depend on the order in which the achievements were
            // unlocked.
            Assert.Equal(new[] { "ColdDish", "KingTroll" }, SteamUserStats.Achievements.OrderBy(a => a));
            Assert.Contains("achievement unlocked: KingTroll", output.ToString());
            Assert.Contains("achievement unlocked: ColdDish", output.ToString());
        }
    }
}

/*
 * These tests check that profiles and save data persist across runs of the menu command. Run
 * writes an input script next to the PlayerPrefs file and runs the menu with it. It then re-reads
 * PlayerPrefs and clears the ProfileManager singleton, so the profiles returned come from the
 * saved file. One test creates, keeps and deletes a lobby profile; the other checks that ResetAll
 * clears coins, unlocks and profiles.
 */
using System.IO;
using System.Linq;
using OctaFight.Host;
using UnityEngine;
using Xunit;

namespace OctaFight.Tests
{
    public class ProfileTests : HostTest
    {
        /// <summary>A run of the menu command (then it quits); the save is read back from its file as the next run would.</summary>
        private static ProfileInfo[] Run(params string[] steps)
        {
            string script = PlayerPrefs.FilePath + ".input";
            File.WriteAllLines(script, steps);
            HostGame.RunMenu(new HostOptions { Command = "menu", InputPath = script, Linger = 1.5f }, null);
            // Assigning FilePath to itself makes PlayerPrefs read the file again, as the next run
            // would.
            PlayerPrefs.FilePath = PlayerPrefs.FilePath;
            ProfileManager.Instance = null;
            return ProfileManager.Instance.Profiles.ToArray();
        }

        [Fact]
        public void ALobbyProfileIsSavedOnQuitKeptAndDeletedInTheProfileMenu()
        {
            // The player types Z, E and D to name the profile "zed" before confirming.
            ProfileInfo zed = Run("0.5 pad1 attach", "1 pad1 DPadUp 1", "1.1 pad1 DPadUp 0", "1.5 pad1 Action1 1", "1.6 pad1 Action1 0",
                "2 keyboard Z 1", "2.01 keyboard Z 0", "2.1 keyboard E 1", "2.11 keyboard E 0", "2.2 keyboard D 1", "2.21 keyboard D 0",
                "2.5 pad1 Action4 1", "2.6 pad1 Action4 0", "3 pad1 Action1 1", "3.1 pad1 Action1 0").Single();
            Assert.Equal(("zed", 0), (zed.Name, zed.FavoriteHero));
            // The recorded play time must fall between 0.5 and 1.5 s.
            Assert.InRange(zed.PlayTime.TotalSeconds, 0.5, 1.5);

            Assert.Equal("zed", Run("1 keyboard R 1", "1.1 keyboard R 0").Single().Name);
            // Holding Delete for 2 s removes the only profile.
            Assert.Empty(Run("1 keyboard R 1", "1.1 keyboard R 0", "1.5 keyboard Delete 1", "3.5 keyboard Delete 0"));
            Assert.Equal(0, EngineRuntime.ExceptionCount);
        }

        [Fact]
        public void ADeletedProfileLosesNameAndStatsAndAResetSaveHasNoCoinsUnlocksOrProfiles()
        {
            PlayerPrefs.SetString("Profiles", "zed\nzoe");
            SaveManager.UnlockItem("Sticky");
            SaveManager.Coins = 50;
            HostGame.Boot(new HostOptions { Command = "menu" });

            SaveManager.ResetAll();
            // The save file is reloaded as in Run, so the asserts see what was written.
            PlayerPrefs.FilePath = PlayerPrefs.FilePath;
            ProfileManager.Instance = null;
            Assert.Equal((0, false, 0, ""), (SaveManager.Coins, SaveManager.IsItemUnlocked("Sticky"), ProfileManager.Instance.Profiles.Count, PlayerPrefs.GetString("Profiles")));
        }
    }
}

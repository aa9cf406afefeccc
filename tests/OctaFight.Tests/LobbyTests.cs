/*
 * Drives the main menu's lobby from scripted input and checks the resulting cuves, colours, names,
 * gate and party. Join boots the menu command and installs an InputScript whose step times it
 * shifts by the boot moment, kept in s_start. RunTo then advances the engine until that many
 * seconds have passed since the boot, so Join must come before any RunTo. Assertions between RunTo
 * calls read the live cuves and gate through the MainMenuManager instance, and Play moves a filled
 * lobby on to the fight.
 */
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using OctaFight.Host;
using UnityEngine;
using Xunit;

namespace OctaFight.Tests
{
    public class LobbyTests : HostTest
    {
        /// <summary>
        /// The attribute fills test with this source file's path, so the example resolves two
        /// folders up from the test folder into Host/examples/lobby.txt, whatever the working
        /// directory is.
        /// </summary>
        private static string Example([CallerFilePath] string test = "") =>
            Path.Combine(Path.GetDirectoryName(test), "..", "..", "Host", "examples", "lobby.txt");

        private static PlayerCuve[] Cuves => MainMenuManager.Instance.Cuves;

        private static VacuumPortal Gate => MainMenuManager.Instance.Gate;

        private static float s_start;

        /// <summary>The lobby of the menu command, driven by input steps `time device control value` (time from now).</summary>
        private static void Join(params string[] steps)
        {
            HostGame.Boot(new HostOptions { Command = "menu" });
            s_start = Time.unscaledTime;
            // Each step is 'time rest' with time relative to the boot. The time is parsed with the
            // invariant culture and added to s_start: with s_start 12, '0.3 pad2 DPadLeft 1'
            // becomes '12.3 pad2 DPadLeft 1'. A step therefore needs a number and a space before
            // its device.
            HostGame.Script = new InputScript(steps.Select(s => $"{s_start + float.Parse(s.Split(' ')[0], System.Globalization.CultureInfo.InvariantCulture)} {s.Substring(s.IndexOf(' ') + 1)}"));
        }

        /// <summary>
        /// Uses unscaled time, so a changed time scale does not stretch the wait; 30 s is the cap.
        /// </summary>
        private static void RunTo(float time) => HostGame.RunUntil(() => Time.unscaledTime >= s_start + time, 30f);

        [Fact]
        public void APadTheKeyboardAndABotGoThroughTheGateIntoAParty()
        {
            // Plays the shared example input for at most 13 s with no output writer, then inspects
            // the report and the state left behind.
            PartyReport report = HostGame.RunMenu(new HostOptions { Command = "menu", InputPath = Example(), MaxSeconds = 13f }, null);

            Assert.Contains("the party begins: zoe (p1) blue pad1, yellow (p2) yellow keyboard, green (p3) green LocalBot", report.Lines);
            Assert.Equal(Scenes.Arena1, UnityEngine.SceneManagement.SceneManager.GetActiveScene().path);
            // The keyboard and the bot have no InputDevice, so the null-conditional gives null for
            // their slots.
            Assert.Equal(new[] { "pad1", null, null }, PlayerManager.Players.Take(3).Select(p => p.InputDevice?.Name));
            Assert.Equal(new[] { ControlType.LocalController, ControlType.LocalKeyboard, ControlType.LocalBot }, PlayerManager.Players.Take(3).Select(p => p.ControlType));
            Assert.Null(PlayerManager.Players[3]);
            Assert.Equal(0, EngineRuntime.ExceptionCount);
        }

        [Fact]
        public void AReleasedColourCanBeSharedAndTeamsShowWhileColoursAreShared()
        {
            Join("0 pad1 attach", "0 pad2 attach", "0 pad3 attach", "0.3 pad2 DPadLeft 1", "0.4 pad2 DPadLeft 0",
                "1 pad1 Action1 1", "1.1 pad1 Action1 0", "2 pad2 DPadLeft 1", "2.1 pad2 DPadLeft 0", "2.3 pad3 detach",
                "2.6 keyboard F1 1", "2.7 keyboard F1 0", "3 pad2 detach", "3.2 keyboard Return 1", "3.21 keyboard Return 0");
            var display = Object.FindObjectOfType<OctaDisplayManager>();
            RunTo(0.7f);
            // Pad2 stepped left from colour 1 to 0, so two cuves share colour 0 and the display
            // shows teams.
            Assert.Equal(new[] { 0, 0, 2 }, Cuves.Take(3).Select(c => c.CurrentColorIndex));
            Assert.True(display.Animator.GetBool("teamMode"));

            RunTo(1.8f);
            // Releasing explodes pad1's cuve but keeps its colour 0 and device, so the colour
            // stays shared and team mode stays on.
            Assert.True(Cuves[0].Exploded);
            Assert.Equal(0, Cuves[1].CurrentColorIndex);
            Assert.Equal(0, PlayerManager.Players[0].PlayerCustomization.Index);
            Assert.Equal("pad1", PlayerManager.Players[0].InputDevice.Name);
            Assert.True(display.Animator.GetBool("teamMode"));

            RunTo(2.5f);
            // The second left press moves pad2 off colour 0 and pad3's detach disables its cuve;
            // with nothing shared, team mode goes off.
            Assert.NotEqual(0, Cuves[1].CurrentColorIndex);
            Assert.False(Cuves[2].Enabled);
            Assert.False(display.Animator.GetBool("teamMode"));

            // the keyboard takes the first free cuve, not the bot's after it
            RunTo(3.5f);
            // A disabled cuve reads as off; an enabled one shows its device name or, without a
            // device, its control type. The F1 press at 2.6 is the only step that can put the
            // LocalBot in the third cuve; pad2's detach at 3 then frees the second cuve, which the
            // keyboard takes.
            Assert.Equal(new[] { "pad1", "LocalKeyboard", "LocalBot" }, Cuves.Take(3).Select(c => c.Enabled ? c.Device?.Name ?? c.ControlType.ToString() : "off"));
        }

        /// <summary>The UI goes from the lobby to the arena (as the gate and the match setup lead it) and the fight begins.</summary>
        private static void Play()
        {
            // Only the trigger is set here; the animator's own states carry the UI on until it
            // reads Fight, for at most 10 s.
            UIManager.Instance.Animator.SetTrigger(UiController.Play);
            HostGame.RunUntil(() => HostGame.UiState == "Fight", 10f);
        }

        [Fact]
        public void APartyFromTheLobbyWithSharedColoursIsPlayedByTeamsOfAColour()
        {
            // Both pads end on colour 0 and release, and F1 adds a third player, so the fight
            // should group players 0 and 1 against player 2.
            Join("0 pad1 attach", "0 pad2 attach", "0.2 pad2 DPadLeft 1", "0.3 pad2 DPadLeft 0", "0.5 pad1 Action1 1", "0.51 pad1 Action1 0",
                "0.5 pad2 Action1 1", "0.51 pad2 Action1 0", "0.6 keyboard F1 1", "0.7 keyboard F1 0");
            RunTo(1.5f);
            Play();

            Assert.IsType<TeamDeathMatch>(ScoreManagerBase.Instance.GameMode);
            // Empty team slots are null and skipped; each team is written as its player indices
            // joined by spaces.
            Assert.Equal(new[] { "0 1", "2" }, PartyManager.Instance.PlayingPlayers.Where(t => t != null).Select(t => string.Join(" ", t.Players.Select(p => p.PlayerIndex))));
        }

        [Fact]
        public void NextAfterThePartyGoesBackToTheLobbyWithTheSamePlayersWithoutTheTitle()
        {
            Join("0 pad1 attach", "0.3 keyboard Return 1", "0.31 keyboard Return 0", "0.5 pad1 Action1 1", "0.51 pad1 Action1 0",
                "0.5 keyboard C 1", "0.51 keyboard C 0");
            RunTo(1.2f);
            // One round, so the single kill below ends the party.
            ScriptableObjectReferences.Instance.RoundConfig.RuntimeRoundCount = 1;
            Play();
            PlayerController[] p = PlayerManager.IngamePlayers.ToArray();
            p[1].Die(p[0]);
            HostGame.RunUntil(() => HostGame.UiState == "PartyOver", 10f);
            // These times are absolute: C is pressed now and released 0.01 s later.
            HostGame.Script = new InputScript(new[] { $"{Time.unscaledTime} keyboard C 1", $"{Time.unscaledTime + 0.01f} keyboard C 0" });
            HostGame.RunUntil(() => HostGame.UiState == "Lobby", 2f);
            EngineRuntime.Run(0.2f);

            Assert.Equal((Scenes.MainMenu, "Lobby"), (UnityEngine.SceneManagement.SceneManager.GetActiveScene().path, HostGame.UiState));
            Assert.Equal("mainMenu_SubTitles", GameObject.Find("Title").GetComponent<Animator>().currentStateName);
            // The first two cuves must be back unreleased, with their device or control type,
            // colour index and name; an exploded cuve would also read as off.
            Assert.Equal(new[] { "pad1 0 red", "LocalKeyboard 1 blue", "off" },
                Cuves.Take(3).Select(c => c.Enabled && !c.Exploded ? $"{c.Device?.Name ?? c.ControlType.ToString()} {c.CurrentColorIndex} {c.PlayerName.text}" : "off"));
            Assert.Equal(0, EngineRuntime.ExceptionCount);
        }

        [Fact]
        public void TheLastNameAsksACustomNameThatBecomesAProfile()
        {
            // DPadUp moves pad1's name choice, so its Action1 press opens the name prompt instead
            // of releasing the cuve. Z and O type 'zo', and the pad's later presses close the
            // prompt.
            Join("0 pad1 attach", "0.2 pad1 DPadUp 1", "0.3 pad1 DPadUp 0", "0.5 pad1 Action1 1", "0.6 pad1 Action1 0",
                "1 keyboard Z 1", "1.01 keyboard Z 0", "1.1 keyboard O 1", "1.11 keyboard O 0", "1.2 pad1 Action4 1", "1.3 pad1 Action4 0",
                "1.5 pad1 Action1 1", "1.6 pad1 Action1 0");
            RunTo(0.8f);
            Assert.Equal("...", Cuves[0].PlayerNameSelector.Name);
            Assert.False(Cuves[0].Exploded);
            Assert.True(UIManager.Instance.AskNameManager.enabled);

            RunTo(2.3f);
            Assert.False(UIManager.Instance.AskNameManager.enabled);
            Assert.Equal("zo", Cuves[0].PlayerName.text);
            Assert.Equal("zo", PlayerManager.Players[0].Name);
            Assert.Equal(0, ProfileManager.GetProfile("zo").FavoriteHero);
        }

        [Fact]
        public void TheGateOpensAtTheSecondReleaseAndIsFullWhenAllReleasedAreIn()
        {
            // Pad1 releases at 0.1, and F1 at 1 brings in a second player that is a bot.
            Join("0 pad1 attach", "0.1 pad1 Action1 1", "0.2 pad1 Action1 0", "1 keyboard F1 1", "1.1 keyboard F1 0", "9 pad1 Action1 1", "9.2 pad1 Action1 0");
            RunTo(0.9f);
            Assert.False(Gate.IsOpened);

            RunTo(1.8f);
            Assert.True(Gate.IsOpened);
            Assert.Equal(Bot.State.GoingToPortal, Cuves[1].Player.GetComponent<Bot>().CurrentState);

            RunTo(8.8f);
            Assert.False(Cuves[1].Player.gameObject.activeSelf);
            // The bot has gone through, but the pad's player is still outside, so the gate is not
            // yet full.
            Assert.False(Gate.Animator.GetBool(AnimatorConsts.AllPlayersInPortal));

            PlayerController pad = Cuves[0].Player;
            // Puts the pad's player at the gate's x, at the ground height PlaceOnGround uses, so
            // it enters without any input.
            pad.Rigidbody.position = new Vector2(OctaFight.Host.Lobby.GatePosition.x, -3.5f);
            HostGame.RunUntil(() => !pad.gameObject.activeSelf, 2f);
            Assert.True(Gate.Animator.GetBool(AnimatorConsts.AllPlayersInPortal));
            HostGame.RunUntil(() => HostGame.UiState == "ClassicMode", 2f);
            Assert.Equal("ClassicMode", HostGame.UiState);
        }
    }
}

/*
 * These tests drive the headless host through a whole party. They check the managers created at
 * boot, command-line errors reported on stderr, a full bot party with its winners and coins, the
 * scoring of each game mode, a battle bot's shooting rhythm, and explosion kills. Most tests reach
 * the fight through StartFight and then act on players directly with Die, ThrowBomb and positions.
 * HostGame.RunUntil then advances the engine clock. Static event handlers added by a test are
 * removed before its asserts, so the next test does not receive them.
 */
using System;
using System.IO;
using System.Linq;
using OctaFight.Host;
using UnityEngine;
using Xunit;

namespace OctaFight.Tests
{
    public class PartyTests : HostTest
    {
        [Fact]
        public void StartUpCreatesEachManagerOnceAndKeepsThemAcrossScenes()
        {
            // Only Boot runs here, with no party started, so the managers checked below come from
            // start-up alone.
            HostGame.Boot(new HostOptions());

            // The same check runs before and after the scene load. A manager that a scene creates
            // a second time would make Assert.Single fail.
            void AssertOnce()
            {
                Assert.Single(UnityEngine.Object.FindObjectsOfType<UIManager>());
                Assert.Single(UnityEngine.Object.FindObjectsOfType<PartyManager>());
                Assert.Single(UnityEngine.Object.FindObjectsOfType<ScriptableObjectReferences>());
                Assert.Single(UnityEngine.Object.FindObjectsOfType<DeviceDispenser>());
                Assert.Single(UnityEngine.Object.FindObjectsOfType<InControl.InControlManager>());
            }

            AssertOnce();
            // The assets loaded by the host must be the very instances that the game's static
            // accessors return, not copies.
            Assert.Same(HostGame.Assets.GlobalGameConfig, GlobalGameConfig.Instance);
            Assert.Same(HostGame.Assets.TranslationManager, TranslationManager.Instance);
            Assert.Same(HostGame.Assets.ShopConfig, ShopConfig.Reference);
            Assert.Same(UIManager.Instance, GameManagers.UIManager);

            // Half a second of engine time lets the loaded arena's objects start before the
            // managers are counted again.
            UnityEngine.SceneManagement.SceneManager.LoadScene(Scenes.Arena1);
            EngineRuntime.Run(0.5f);
            AssertOnce();
            // Engine exceptions are counted rather than thrown, so each test asserts that the
            // count stays at zero.
            Assert.Equal(0, EngineRuntime.ExceptionCount);
        }

        [Fact]
        public void AWrongOptionValueOrInputStepEndsWithOneLineAndExitCode2()
        {
            // The first step of the script is a valid attach, so the error must come from the
            // second step, which names the control Fly.
            string script = Path.GetTempFileName();
            File.WriteAllLines(script, new[] { "0.5 pad1 attach", "1 pad1 Fly 1" });
            // The real stderr is kept here and put back in the finally block, whatever Main does.
            TextWriter stderr = Console.Error;
            var error = new StringWriter();
            Console.SetError(error);
            try
            {
                // There are three runs, each expected to return 2. The first asks for 9 bots,
                // outside 2 to 8. The second has a bad step in its input script. The third has a
                // non-numeric round count.
                Assert.Equal((2, 2, 2), (Program.Main(new[] { "party", "--bots", "9" }), Program.Main(new[] { "menu", "--input", script }), Program.Main(new[] { "party", "--rounds", "x" })));
            }
            finally
            {
                Console.SetError(stderr);
                HostGame.Output = null;
            }
            // Each error must be exactly one line. Splitting on newlines and dropping empty
            // entries gives the three messages in the order of the runs.
            Assert.Equal(new[] { "party: 2 to 8 players (humans and bots) are needed, not 9", "input step '1 pad1 Fly 1': unknown control Fly", "--rounds x: expected a number" },
                error.ToString().Split('\n', StringSplitOptions.RemoveEmptyEntries));
        }

        [Fact]
        public void APartyOfBotsEndsWithAWinnerAfterTheConfiguredRounds()
        {
            // Coins persist in PlayerPrefs, so the gain is measured from the value before the
            // party.
            int coinsBefore = PlayerPrefs.GetInt("Coins");
            // A null writer is passed, and the party runs 3 bots for 1 round with seed 4.
            PartyReport report = HostGame.RunParty(new HostOptions { Bots = 3, Rounds = 1, Seed = 4 }, null);

            Assert.True(report.Finished);
            // the bots' aim is not seeded (AIUtils): a tie of winners with the top score is a legal end
            IAbstractPlayerDescriptor[] winners = ScoreManagerBase.Instance.Winners.ToArray();
            Assert.NotEmpty(winners);
            // The top score is taken over player indexes 0 to 2, one for each bot.
            int top = Enumerable.Range(0, 3).Max(ScoreManagerBase.Instance.GetScore);
            // Every winner must hold the top score, have at least one point and have won at least
            // one medal.
            Assert.All(winners, w => Assert.True(ScoreManagerBase.Instance.GetScore(w.PlayerIndex) == top && top >= 1 && MedalManager.GetMedalCount(w.PlayerIndex) >= 1));
            Assert.Equal(winners.Select(PartyReport.Name), report.Winners);
            CoinReward reward = UIManager.Instance.CoinReward;
            // Every one of the 3 players earns CoinsPerPlayer and each winner also earns
            // CoinsPerWinner. For example, at 10 and 20 with one winner the coins rise by 3*10 +
            // 20 = 50.
            Assert.Equal(coinsBefore + 3 * reward.CoinsPerPlayer + winners.Length * reward.CoinsPerWinner, SaveManager.Coins);
            Assert.Equal(0, EngineRuntime.ExceptionCount);
        }

        [Theory]
        [InlineData(GameModeEnum.DeathMatch, new[] { 1, 0, 0, 1 })]
        [InlineData(GameModeEnum.LastManStanding, new[] { 0, 0, 0, 1 })]
        [InlineData(GameModeEnum.TeamDeathMatch, new[] { 1, 0 })]
        [InlineData(GameModeEnum.LastManStanding, new[] { 0, 0, 0, 1 }, false)]
        public void EachGameModeScoresItsOwnRule(GameModeEnum mode, int[] expected, bool allowDraw = true)
        {
            // The test watches the end of one round out of three, not the end of the party.
            PlayerController[] p = StartFight(new HostOptions { Bots = 4, Mode = mode, Rounds = 3 });
            var roundEnded = false;
            // Any RoundEnded raises the flag, and both bool arguments are ignored.
            Action<bool, bool> onRoundEnded = (_, _) => roundEnded = true;
            PartyManager.RoundEnded += onRoundEnded;
            // without draws the round ends on its last death, which still scores
            ScriptableObjectReferences.Instance.RoundConfig.AllowDraw = allowDraw;

            // p1 kills p2, p3 blows themselves up (no negative score), p4 kills p1 and stands last; teams are (p1, p3) and (p2, p4).
            p[1].Die(p[0]);
            // A self-kill must leave p3 at zero in every mode, as the expected scores show.
            p[2].Die(p[2]);
            // In team mode, p1 kills p4, which gives team (p1, p3) its 1 point. In the other modes
            // p4 kills p1: DeathMatch then scores p1 and p4 one kill each, while LastManStanding
            // scores only p4, who is left standing.
            if (mode == GameModeEnum.TeamDeathMatch)
            {
                p[3].Die(p[0]);
            }
            else
            {
                p[0].Die(p[3]);
            }
            // The test waits at most 5 s for the round to end.
            HostGame.RunUntil(() => roundEnded, 5f);
            PartyManager.RoundEnded -= onRoundEnded;
            // AllowDraw is set back to true so that the next test sees the default.
            ScriptableObjectReferences.Instance.RoundConfig.AllowDraw = true;

            Assert.True(roundEnded);
            // Scores are read for indexes 0 to expected.Length - 1. In team mode there are two
            // entries, one per team.
            Assert.Equal(expected, expected.Select((_, i) => ScoreManagerBase.Instance.GetScore(i)).ToArray());
        }

        [Fact]
        public void ABattleBotShootsEveryShootDelayWhileItShootsThenDecidesAgain()
        {
            PlayerController[] p = StartFight(new HostOptions { Bots = 2, Rounds = 3 });
            // With death disabled, no bomb ends the round while the bot keeps shooting.
            PlayerController.DeathDisabled = true;
            // Min equals Max in both ranges, and the only decision has weight 1. This makes the
            // bot deterministic: it thinks for 0.3 s, then shoots for 5 s.
            var shooter = new Bot_Battle
            {
                ThinkingTime = new RangedFloat { Min = 0.3f, Max = 0.3f },
                Decisions = new[] { new Bot_Battle.Decision { State = Bot_Battle.State.Shoot, Weight = 1, Duration = new RangedFloat { Min = 5f, Max = 5f } } }
            };
            Bot bot = p[0].GetComponent<Bot>();
            bot.SetState(Bot.State.Battle, shooter);
            bot.enabled = true;
            int throws = 0;
            // Only throws by p[0], the bot under test, are counted.
            Action<PlayerController, BombBehavior> onSent = (thrower, _) => throws += thrower == p[0] ? 1 : 0;
            PlayerBombThrowing.BombSent += onSent;

            // 3 bombs thrown 2 s apart; the next shooting state throws the first bomb back (4 s after its explosion)
            HostGame.RunUntil(() => false, 4.5f);
            // At 4.5 s the 5-second shooting state has not ended yet, so this snapshot holds only
            // that state's throws.
            int shotsOfTheFirstState = throws;
            // After 3.5 s more, 8 s in all, the first state has ended and the bot has decided
            // again. Exactly one more throw is expected.
            HostGame.RunUntil(() => false, 3.5f);
            PlayerBombThrowing.BombSent -= onSent;

            Assert.Equal((3, 4), (shotsOfTheFirstState, throws));
        }

        [Fact]
        public void AnExplosionKillsThePlayersInsideItsRadiusOnly()
        {
            PlayerController[] p = StartFight(new HostOptions { Bots = 3, Rounds = 3 });
            BombBehavior bomb = null;
            Action<PlayerController, BombBehavior> onSent = (_, b) => bomb = b;
            PlayerBombThrowing.BombSent += onSent;
            // The bomb is captured through BombSent while ThrowBomb runs. The handler is then
            // removed.
            p[0].PlayerBombThrowing.ThrowBomb(Vector2.up);
            PlayerBombThrowing.BombSent -= onSent;
            // p[1] stands 0.3 from the bomb's x of 0, while p[0] at -5 and p[2] at 4 stand far
            // from it.
            PlaceOnGround(p[0], -5f);
            PlaceOnGround(p[1], 0.3f);
            PlaceOnGround(p[2], 4f);
            bomb.RigidBody.position = new Vector2(0f, -3.4f);

            bomb.Explode();

            // The kill is credited to the bomb's thrower, p[0], although p[0] stands far from the
            // blast.
            Assert.True(p[1].IsDead);
            Assert.Same(p[0], p[1].KilledBy);
            Assert.False(p[0].IsDead);
            Assert.False(p[2].IsDead);

            // a bomb that sets a bomb beside it off at once still kills the players in its own radius
            p = StartFight(new HostOptions { Bots = 4, Rounds = 3 });
            // The handler is added again, so bomb is overwritten with each throw: first keeps
            // p[0]'s bomb and bomb ends as p[2]'s.
            PlayerBombThrowing.BombSent += onSent;
            p[0].PlayerBombThrowing.ThrowBomb(Vector2.up);
            BombBehavior first = bomb;
            p[2].PlayerBombThrowing.ThrowBomb(Vector2.up);
            PlayerBombThrowing.BombSent -= onSent;
            PlaceOnGround(p[0], -5f);
            PlaceOnGround(p[1], 4f);
            PlaceOnGround(p[2], -1.2f);
            PlaceOnGround(p[3], 0.5f);
            (first.RigidBody.position, bomb.RigidBody.position, first.ExploseOtherBombsDelay) = (new Vector2(0f, -3.4f), new Vector2(-0.6f, -3.4f), 0f);

            first.Explode();

            // p[3] at 0.5 is inside the first bomb's radius and is killed by p[0]. p[2] at -1.2 is
            // killed by the bomb it threw itself.
            Assert.Equal((p[0], p[2]), (p[3].KilledBy, p[2].KilledBy));
        }
    }
}

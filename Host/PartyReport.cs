/*
 * Subscribes in its constructor to static party, round, death and bomb-throw events and turns each
 * into a text line, which Line both keeps in Lines and passes to HostGame.Log, while counters and
 * the Winners and Deaths lists keep totals to check afterwards. Each thrown bomb gets its own
 * Exploded handler, which removes itself when it fires. RoundsPlayed and Winners reset at every
 * party start, but Throws, Explosions, Deaths and Lines keep growing for the report's whole life.
 * Dispose must be called to detach from the static events, which otherwise keep the report
 * reachable and keep calling it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace OctaFight.Host
{
    /// <summary>
    /// Prints what happens in a party (spawns, throws, explosions, deaths, scores, ends, winner, medals, coins) and keeps it.
    /// </summary>
    public sealed class PartyReport : IDisposable
    {
        /// <summary>
        /// Players whose spawn line has been printed this round; cleared when the round ends so the
        /// next round reports spawns again.
        /// </summary>
        private readonly HashSet<PlayerController> _spawned = new HashSet<PlayerController>();

        public readonly List<string> Lines = new List<string>();
        public readonly List<string> Winners = new List<string>();
        public readonly List<(string dead, string killer)> Deaths = new List<(string, string)>();
        public int Throws;
        public int Explosions;
        public int RoundsPlayed;
        public bool Finished;

        public PartyReport()
        {
            PartyManager.PartyStarts += OnPartyStarts;
            PartyManager.RoundStarts += OnRoundStarts;
            PartyManager.RoundEnded += OnRoundEnded;
            PartyManager.PartyEnds += OnPartyEnds;
            PlayerController.PlayerDied += OnPlayerDied;
            PlayerBombThrowing.BombSent += OnBombSent;
        }

        public void Dispose()
        {
            PartyManager.PartyStarts -= OnPartyStarts;
            PartyManager.RoundStarts -= OnRoundStarts;
            PartyManager.RoundEnded -= OnRoundEnded;
            PartyManager.PartyEnds -= OnPartyEnds;
            PlayerController.PlayerDied -= OnPlayerDied;
            PlayerBombThrowing.BombSent -= OnBombSent;
        }

        public void Line(string text)
        {
            Lines.Add(text);
            HostGame.Log(text);
        }

        /// <summary>
        /// PlayerIndex is zero-based, so index 0 named Red prints "Red (p1)"; a null player prints
        /// "?".
        /// </summary>
        public static string Name(IAbstractPlayerDescriptor player) => player == null ? "?" : $"{player.Name} (p{player.PlayerIndex + 1})";

        /// <summary>The player or team of a score line.</summary>
        public static string Name(ScoreTextLine line) => Name(PartyManager.Instance.PlayingPlayers[line.PlayerIndex]);

        /// <summary>
        /// A null controller, as a killer that is no player, prints as "the arena".
        /// </summary>
        private static string Name(PlayerController player) => player == null ? "the arena" : Name(player.PlayerDescriptor);

        /// <summary>
        /// One decimal and no z: (2.46, -3.04) prints "(2.5, -3.0)".
        /// </summary>
        private static string At(Vector3 position) => $"({position.x:0.0}, {position.y:0.0})";

        private void OnPartyStarts()
        {
            RoundsPlayed = 0;
            Winners.Clear();
            // Nulls, disabled players and players not playing are left out.
            IEnumerable<PlayerDescriptor> players = PlayerManager.Players.Where(p => p != null && p.Enabled && p.IsPlaying);
            // The device name falls back to "keyboard" when UseKeyboard is set, otherwise to the
            // control type.
            Line("the party begins: " + string.Join(", ", players.Select(p =>
                $"{Name(p)} {p.PlayerCustomization.Colors.Name} {p.InputDevice?.Name ?? (p.UseKeyboard ? "keyboard" : p.ControlType.ToString())}")));
        }

        private void OnRoundStarts()
        {
            // RoundsPlayed counts finished rounds, so the round starting is one more.
            Line($"round {RoundsPlayed + 1}: fight!");
            // HashSet.Add returns false for a player already in the set, so this filter records
            // new players and skips repeats in one pass.
            foreach (PlayerController player in PlayerManager.IngamePlayers.Where(p => _spawned.Add(p)))
            {
                Line($"spawn {Name(player)} at {At(player.transform.position)}");
            }
        }

        private void OnBombSent(PlayerController player, BombBehavior bomb)
        {
            Throws++;
            Line($"{Name(player)} throws a {bomb.Model?.name ?? bomb.name} bomb from {At(bomb.transform.position)}");
            // The handler is attached per bomb because each bomb raises its own Exploded.
            bomb.Exploded += OnExploded;
        }

        private void OnExploded(BombBehavior bomb)
        {
            // Detaching first makes this run once per bomb and releases the bomb's hold on the
            // report.
            bomb.Exploded -= OnExploded;
            Explosions++;
            Line($"bomb of {Name(bomb.Owner)} explodes at {At(bomb.transform.position)}");
        }

        private void OnPlayerDied(PlayerController dead, PlayerController killer)
        {
            // Names are stored rather than controllers; a player killed by its own bomb has dead
            // equal to killer.
            Deaths.Add((Name(dead), Name(killer)));
            Line(dead == killer ? $"{Name(dead)} dies (suicide)" : $"{Name(dead)} is killed by {Name(killer)}");
        }

        private void OnRoundEnded(bool partyEnd, bool draw)
        {
            // Counting before printing makes the end line show the same number as its start line.
            RoundsPlayed++;
            _spawned.Clear();
            IEnumerable<IAbstractPlayerDescriptor> players = PartyManager.Instance.PlayingPlayers.Where(p => p != null);
            string scores = string.Join(", ", players.Select(p => $"{Name(p)} {ScoreManagerBase.Instance.GetScore(p.PlayerIndex)}"));
            Line($"round {RoundsPlayed} ends{(draw ? " (draw)" : "")}: {scores}");
        }

        private void OnPartyEnds(PlayerDescriptor[] players, PlayerDescriptor[] winners)
        {
            Winners.AddRange(winners.Select(w => Name(w)));
            Line($"party ends after {RoundsPlayed} rounds; winner: {string.Join(" and ", Winners)}");
            // Only active score lines are listed, so hidden slots give no medal entry.
            Line("medals: " + string.Join(", ", UIManager.Instance.ScoreTextManager.Lines.Where(l => l.gameObject.activeSelf).Select(l => $"{Name(l)} {l.MedalCount}")));
            Line($"coins: {SaveManager.Coins}");
        }
    }
}

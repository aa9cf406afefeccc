/*
 * Keeps static party-win (medal) counts per player index, so they carry over from one party to the
 * next. The constructor subscribes to party start and round end; each party end adds a medal to
 * every winner. Counts are zeroed when the lineup changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using UnityEngine;

public class MedalManager
{
    private static int[] MedalsCount = new int[PlayerManager.MaxPlayerCount];
    [Serializable]
    private struct PlayerConsistency
    {
        [UsedImplicitly]
        private int _playerIndex;
        [UsedImplicitly]
        private int _customizationIndex;

        public PlayerConsistency(int playerIndex, int customizationIndex)
        {
            _playerIndex        = playerIndex;
            _customizationIndex = customizationIndex;
        }
    }
    private HashSet<PlayerConsistency> _colors  = new HashSet<PlayerConsistency>();

    public MedalManager()
    {
        PartyManager.PartyStarts += OnPartyStarts;
        PartyManager.RoundEnded  += OnRoundEnded;
    }

    private void OnPartyStarts()
    {
        HashSet<PlayerConsistency> currentColors = PlayerManager.Players.WhereNotNull()
            .Select(p=> new PlayerConsistency(p.PlayerIndex, p.PlayerCustomization.Index))
            .ToHashSet();
        // Resets unless one lineup contains the other: {(0,A),(1,B)} then {(0,A),(1,B),(2,C)}
        // keeps counts, since the intersection of 2 equals the minimum of 2; if player 1 changes
        // to C, the intersection of 1 ≠ 2 resets.
        if (currentColors.Intersect(_colors).Count() != Math.Min(currentColors.Count, _colors.Count))
            MedalsCount.SetValues(0);
        _colors = currentColors;
    }

    private void OnRoundEnded(bool partyEnd, bool draw)
    {
        // Only the final round counts, and tied winners each get a medal.
        if (partyEnd)
            UIManager.Instance.ScoreManager.Winners.Foreach(w =>
            {
                MedalsCount[w.PlayerIndex]++;
            });
    }

    public static int GetMedalCount(int playerIndex)
    {
        // Reads the count by the slot descriptor's PlayerIndex; an empty slot yields 0.
        if (PlayerManager.Players[playerIndex] != null)
            return MedalsCount[PlayerManager.Players[playerIndex].PlayerIndex];
        return 0;
    }
}

/*
 * Text-based score manager. On party start it places one line per game player, colors it, sets its
 * vertical position and resets its score. On each leaderboard change it updates scores, crowns and
 * killer skulls, optionally reorders lines, and computes the winners and victory text colors
 * before raising ScoreChanged. Round starts hide all skulls. Layout uses the lines' authored top
 * and bottom Y, captured on first use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MyBox;
using UnityEngine;
using UnityEngine.UI;

public class ScoreTextManager : ScoreManagerBase
{
    public TakeLanguageFont[]   TakeLanguageFonts;
    public GameObject[]         Crowns;
    public ScoreTextLine[]      Lines;
    public TextAlignment        ScoreTextAlingment;
    public bool                 ConstantVerticalSpace;
    /// <summary>
    /// Only used when ConstantVerticalSpace is set; otherwise spacing comes from the authored Y
    /// range.
    /// </summary>
    [ConditionalField("ConstantVerticalSpace", true)] public float VerticalSpace = 4;

    [ConditionalField("OrderByMedalCount", false)]
    public bool OrderByPartyScore;
    [ConditionalField("OrderByPartyScore", false)]
    public bool OrderByMedalCount;
    /// <summary>
    /// Null until the first layout; captured once so that moving the lines later does not shrink
    /// the range.
    /// </summary>
    private float?   _minY;
    private float?   _maxY;
    private float[]  _linesPosY;
    /// <summary>
    /// -1 so the first crowned team always counts as a new leader; reset every party.
    /// </summary>
    private int      _lastCrownTeam     = -1;
    private int      _maxScore;

    /// <summary>
    /// Starts empty so Winners is never null before the first leaderboard.
    /// </summary>
    private IAbstractPlayerDescriptor[] _winners = new IAbstractPlayerDescriptor[0];

    public override void Initialize()
    {
        base.Initialize();
        PartyManager.RoundStarts += OnRoundStarts;
        Instance = this;
    }

    private void OnDestroy()
    {
        PartyManager.PartyStarts -= OnPartyStart;
        PartyManager.RoundStarts -= OnRoundStarts;
        GameModeBase.LeaderBoardChanged -= OnLeaderBoardChanged;
    }

    private void OnRoundStarts()
    {
        var gamePlayers = GameMode.GamePlayers.ToArray();
        // Loops over PlayerManager.Players.Length, so Lines needs at least that many entries.
        for (int i = 0; i < PlayerManager.Players.Length; i++)
        {
            Lines[i].ScorePlayerSkullImage.gameObject.SetActive(false);
        }
    }

    protected override void OnPartyStart()
    {
        _lastCrownTeam = -1;
        ApplyColorsSetVerticalPosAndSetActive();

        foreach (ScoreTextLine line in Lines)
            line.ResetScore();
    }
    public override int GetScore(int playerIndex)
        => Lines[playerIndex].Score;

    [ContextMenu(nameof(ApplyColorsSetVerticalPosAndSetActive))]
    private void ApplyColorsSetVerticalPosAndSetActive()
    {
        var gamePlayers = GameMode.GamePlayers.ToArray();
        _linesPosY = new float[Lines.Length];
        if (_maxY == null) _maxY = Lines.Max(l => l.RectTransform.localPosition.y);
        if (_minY == null) _minY = Lines.Min(l => l.RectTransform.localPosition.y);
        {
            int i = 0;
            // Lines are assigned in GamePlayers order and only the first gamePlayers.Length are
            // positioned; the rest are hidden below.
            foreach (var team in gamePlayers)
            {
                Lines[i].ApplyTeamColors(team);
                var t = Lines[i].RectTransform;
                t.localPosition = t.localPosition.SetY(GetY(_maxY.Value, _minY.Value, i, gamePlayers.Length));
                ++i;
            }
        }

        for (int i = 0; i < Lines.Length; i++)
        {
            bool active = i < gamePlayers.Length;
            Lines[i].gameObject.SetActive(active);
            Lines[i].RankOrder = active ? 1 : 0;
            // Stores each slot's laid-out Y; the ordering methods later drop ranked lines into
            // these slots.
            _linesPosY[i]      = Lines[i].RectTransform.localPosition.y;
        }
    }

    protected override void OnLeaderBoardChanged(LeaderBoardItemBase[] leaderBoard)
    {
        // The leaderboard must be non-empty, since Max throws on an empty sequence.
        _maxScore = leaderBoard.Max(lb => lb.Score);
        int scoresEqualToWinScore = leaderBoard.Count(lb => lb.Score == _maxScore);
        // Leaderboard entry i drives Lines[i] and Crowns[i].
        foreach ((var line, int i) in leaderBoard.WithIndex())
        {
            Lines[i].SetScore(line.Score);
            var crown = Crowns[i];
            // A crown shows on every top score unless all entries share it: [3,3,1] crowns two,
            // while [2,2,2] crowns none.
            if (line.Score == _maxScore && scoresEqualToWinScore != leaderBoard.Length)
            {
                crown.SetActive(true);
                if(line.Player.PlayerCustomization.Index != _lastCrownTeam)
                {
                    _lastCrownTeam = line.Player.PlayerCustomization.Index;
                    UIManager.Instance.HasNewLeader = true;
                }
            }
            else
            {
                crown.SetActive(false);
            }
            Lines[i].ApplyKillerColors(line.Killer);
            // The killer is cleared after display, so a skull reflects only the latest change.
            line.Killer = null;
        }
        if(OrderByPartyScore) DoOrderByPartyScore();
        else if(OrderByMedalCount) DoOrderByMedalCount();

        // A winner needs the top score and at least TotalRoundCount points: with 5 rounds, a top
        // score of 4 yields no winners.
        _winners = leaderBoard.Where(lb => lb != null && lb.Score == _maxScore && !(lb.Score < TotalRoundCount)).Select(w => w.Player).ToArray();
        var winner = _winners.FirstOrDefault();
        if (winner != null)
        {
            UIManager.Instance.VictoryText.color = winner.PlayerCustomization.MainColor;
            UIManager.Instance.VictoryNameText.color = winner.PlayerCustomization.MainColor;
        }

        ScoreChanged?.Invoke();
    }

    private void DoOrderByPartyScore()
    {
        // Score dominates while medals plus rank stay under 1000: score 2 with 1 medal (2002)
        // outranks score 1 with 5 medals (1006).
        var orderedLines = Lines.OrderByDescending(l => l.Score * 1000 + l.MedalCount + l.RankOrder).ToArray();
        for (int i = 0; i < Lines.Length; i++)
        {
            orderedLines[i].RectTransform.SetLocalY(_linesPosY[i]);
        }
    }    
    private void DoOrderByMedalCount()
    {
        // Ranks by medals, with RankOrder putting active lines ahead of inactive ones on ties.
        var orderedLines = Lines.OrderByDescending(l => l.MedalCount + l.RankOrder).ToArray();
        for (int i = 0; i < Lines.Length; i++)
        {
            orderedLines[i].RectTransform.SetLocalY(_linesPosY[i]);
        }
    }

    public override IEnumerable<IAbstractPlayerDescriptor> Winners => _winners;

    /// <summary>
    /// Constant spacing steps down from maxY, and centered alignment shifts down by half the unused
    /// lines: 6 lines, 4 players and spacing 4 give an offset of 4. Otherwise the step is a seventh
    /// of the range, centered on half the range, and index 0 maps to minY. Example: range 70 gives
    /// a step of 10; 3 players give min 25 and max 45, so index 1 lands at 35.
    /// </summary>
    private float GetY(float maxY, float minY, int index, int playingPlayersCount)
    {
        if (ConstantVerticalSpace)
        {
            if (ScoreTextAlingment == TextAlignment.CenterCenter)
            {
                var offset = (Lines.Length - playingPlayersCount) / 2f * VerticalSpace;
                return maxY - VerticalSpace * index - offset;
            }
            else
            {
                return maxY - VerticalSpace * index;
            }
        }
        else
        {
            if (ScoreTextAlingment == TextAlignment.CenterCenter)
            {
                float yLine = (maxY - minY)/7;
                float centerY = (maxY - minY)/2;
                float offset;
                if (playingPlayersCount.Mod(2) == 1)
                {
                    offset = (playingPlayersCount - 1)/2 * yLine;
                    maxY = centerY + offset;
                    minY = centerY - offset;
                }
                else
                {
                    // Equals (n-1)/2 steps, the same span as the odd case, so both center n lines
                    // one step apart.
                    offset = ((playingPlayersCount - 2)/2f + 0.5f) * yLine;
                    maxY   = centerY + offset;
                    minY   = centerY - offset;
                }
                var line      = index / (playingPlayersCount - 1f);
                return Mathf.Lerp(minY, maxY, line);
            }
            else
            {
                float yLine = (maxY - minY)/7;
                // Left aligned: lines spread upward from the original minY, one step apart.
                maxY = (playingPlayersCount - 1)*yLine;
                var line = index / (playingPlayersCount - 1f);
                return Mathf.Lerp(minY, maxY, line);
            }
        }
    }
}

/*
 * Base for score displays: Initialize registers the instance as the UI's score manager and wires
 * the subclass's party-start and leaderboard handlers. Subclasses supply the winners and
 * per-player scores.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using UnityEngine;

public abstract class ScoreManagerBase : MonoBehaviour, IInitializable
{
    public static Action ScoreChanged;
    public static ScoreManagerBase Instance;
    public abstract IEnumerable<IAbstractPlayerDescriptor> Winners
        { get; }
    public GameModeBase GameMode { get; set; }
    

    public virtual void Initialize()
    {
        UIManager.Instance.ScoreManager = this;
        PartyManager.PartyStarts += OnPartyStart;
        GameModeBase.LeaderBoardChanged += OnLeaderBoardChanged;
    }
    protected abstract void OnLeaderBoardChanged(LeaderBoardItemBase[] leaderBoard);

    /// <summary>
    /// Read from the shared round config each time it is used.
    /// </summary>
    protected int TotalRoundCount => ScriptableObjectReferences.Instance.RoundConfig.RoundCount;

    protected abstract void OnPartyStart();
    public abstract int GetScore(int playerIndex);
}

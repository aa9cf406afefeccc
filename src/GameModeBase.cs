/*
 * Shared lifecycle for game modes: the constructor subscribes to the party's scoring start and end
 * events, which toggle _scoring, and Dispose unsubscribes from them. Subclasses build their
 * leaderboard through Initialize and broadcast it through the static LeaderBoardChanged.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;

public abstract class GameModeBase : IDisposable
{
    /// <summary>
    /// Static, so any listener receives leaderboards from whichever mode raises it.
    /// </summary>
    public static Action<LeaderBoardItemBase[]> LeaderBoardChanged;

    protected bool _scoring = false;

    protected abstract void CreateLeaderBoardItem(int index);

    [NotNull]
    public GameModeConfig GameModeConfig { get; set; }
    
    public virtual IEnumerable<IAbstractPlayerDescriptor> GamePlayers => PlayerManager.Players.WhereNotNull();

    protected GameModeBase(GameModeConfig config)
    {
        GameModeConfig = config;
        
        PartyManager.ScoringStart += OnScoringStart;
        PartyManager.ScoringEnd += OnScoringEnd;
    }

    protected void Initialize()
    {
        // Creates one item per non-null slot of PlayerManager.Players, using its PlayerIndex as
        // the array position.
        foreach (var gamePlayer in GamePlayers)
        {
            CreateLeaderBoardItem(gamePlayer.PlayerIndex);
        }
    }

    protected virtual void OnScoringStart()
    {
        _scoring = true;
    }
    
    protected virtual void OnScoringEnd()
    {
        _scoring = false;
    }

    protected IEnumerable<PlayerController> PlayingPlayers => PlayerManager.IngamePlayers;

    public abstract bool OpponentsCanPlay { get; }
    public virtual bool IsDraw => false;

    public abstract void ResetLeaderBoard();

    public virtual void Dispose()
    {
        PartyManager.ScoringStart -= OnScoringStart;
        PartyManager.ScoringEnd -= OnScoringEnd;
    }
}

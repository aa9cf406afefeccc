using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Owns the party and round lifecycle.
/// A party starts when the first arena is loaded (PartyStarts); StartFight (an animation event of the UI, once the
/// arena's players are spawned) starts the round (RoundStarts) and opens the scoring (ScoringStart); when the game mode
/// says that the opponents can no longer play, the fight ends (FightEnded), the scoring closes after RoundConfig.CountScoreAfterDuration (ScoringEnd),
/// then RoundEnded(partyEnd, draw), and PartyEnds(players, winners) when a winner reached the round count.
/// Loading a scene without arena leaves the party (LeaveParty).
/// </summary>
public class PartyManager : MonoBehaviour
{
    public static event Action PartyStarts;
    public static event Action RoundStarts;
    public static event Action ScoringStart;
    public static event Action ScoringEnd;
    public static event Action<bool, bool> RoundEnded;
    public static event Action FightEnded;
    public static event Action<PlayerDescriptor[], PlayerDescriptor[]> PartyEnds;
    public static event Action LeaveParty;

    public static PartyManager Instance { get; set; }

    public static bool IsBetweenEndScoringAndEndParty { get; set; }
    public static bool IsRevengeParty { get; set; }
    public static int NextFightSceneBuildIndex { get; set; }

    public GameModeEnum GameMode = GameModeEnum.DeathMatch;

    private readonly List<PlayerController> _players = new List<PlayerController>();
    private GameModeBase _gameMode;
    private MedalManager _medalManager;
    private bool _levelLoaded;
    private bool _fighting;

    public bool PartyStarted { get; set; }

    /// <summary>
    /// The players (or teams) of the party, with null holes.
    /// </summary>
    public IAbstractPlayerDescriptor[] PlayingPlayers { get; private set; } = new IAbstractPlayerDescriptor[0];

    private void Awake()
    {
        Instance = this;
        // Survives scene loads, because the party spans several arenas.
        DontDestroyOnLoad(this);
        _medalManager = new MedalManager();
        LevelInfo.LevelLoaded += OnLevelLoaded;
        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    private void OnDestroy()
    {
        LevelInfo.LevelLoaded -= OnLevelLoaded;
        SceneManager.sceneLoaded -= OnSceneLoaded;
        // Also drops the PlayerDied handler added by StartParty.
        PlayerController.PlayerDied -= OnPlayerDied;
        _gameMode?.Dispose();
        // Clears Instance only if no newer manager replaced it.
        if (Instance == this)
        {
            Instance = null;
        }
    }

    private void OnLevelLoaded()
    {
        // Must fire before sceneLoaded for the same scene. Otherwise that scene counts as having
        // no arena and ends the party.
        _levelLoaded = true;
    }

    private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        if (!_levelLoaded)
        {
            if (PartyStarted)
            {
                EndParty();
            }
            return;
        }

        // Cleared so the next scene has to raise LevelLoaded again.
        _levelLoaded = false;
        // A revenge party restarts the party in the same flow as a first start.
        if (!PartyStarted || IsRevengeParty)
        {
            StartParty();
        }

        // Stops an EndRound still pending from the previous arena.
        StopAllCoroutines();
        _players.Clear();
        _fighting = false;
        // Deaths stay disabled until StartFight.
        PlayerController.DeathDisabled = true;
    }

    private void StartParty()
    {
        IsRevengeParty = false;
        IsBetweenEndScoringAndEndParty = false;
        _gameMode?.Dispose();
        // players sharing a colour (some, not all: the lobby's team mode) play as teams
        int[] colors = PlayerManager.Players.WhereNotNull().Select(p => p.PlayerCustomization.Index).ToArray();
        // Teams form when some colours repeat but not all are equal. For example, colours
        // {1,1,2,2} give 2 teams, fewer than 4 players, so TeamDeathMatch. Colours {1,2,3} or
        // {1,1,1} keep GameMode.
        int teamCount = colors.Distinct().Count();
        _gameMode = GameModeFactory.GetGameMode(this, teamCount > 1 && teamCount < colors.Length ? GameModeEnum.TeamDeathMatch : GameMode);
        UIManager.Instance.ScoreManager.GameMode = _gameMode;
        // Holes stay null, and every PlayerIndex must be below MaxPlayerCount.
        PlayingPlayers = new IAbstractPlayerDescriptor[PlayerManager.MaxPlayerCount];
        foreach (IAbstractPlayerDescriptor player in _gameMode.GamePlayers)
        {
            PlayingPlayers[player.PlayerIndex] = player;
        }

        // after the game mode's own handler: the round's last death is scored before the round ends on it
        PlayerController.PlayerDied -= OnPlayerDied;
        // Removing the handler first keeps a single subscription across restarted parties.
        PlayerController.PlayerDied += OnPlayerDied;
        PartyStarted = true;
        PartyStarts?.Invoke();
    }

    private void EndParty()
    {
        StopAllCoroutines();
        _gameMode?.Dispose();
        _gameMode = null;
        _fighting = false;
        PartyStarted = false;
        IsBetweenEndScoringAndEndParty = false;
        LeaveParty?.Invoke();
    }

    public void RegisterPlayer(PlayerController player)
    {
        // Duplicates are ignored.
        if (!_players.Contains(player))
        {
            _players.Add(player);
        }
    }

    public void StartFight()
    {
        _fighting = true;
        // Deaths are enabled before the events so handlers see a live round.
        PlayerController.DeathDisabled = false;
        RoundStarts?.Invoke();
        ScoringStart?.Invoke();
    }

    private void OnPlayerDied(PlayerController dead, PlayerController killer)
    {
        // Clearing _fighting makes only the first qualifying death start EndRound.
        if (_fighting && _gameMode != null && !_gameMode.OpponentsCanPlay)
        {
            _fighting = false;
            StartCoroutine(EndRound());
        }
    }

    private IEnumerator EndRound()
    {
        FightEnded?.Invoke();

        RoundConfig roundConfig = ScriptableObjectReferences.Instance.RoundConfig;
        // Without draws, scoring ends in the same frame the fight ends.
        if (roundConfig.AllowDraw)
        {
            yield return Yielders.Get(roundConfig.CountScoreAfterDuration);
        }

        ScoringEnd?.Invoke();

        // Copied to an array before the events run.
        IAbstractPlayerDescriptor[] winners = UIManager.Instance.ScoreManager.Winners.ToArray();
        // Any winner ends the party.
        bool partyEnd = winners.Length > 0;
        IsBetweenEndScoringAndEndParty = partyEnd;
        RoundEnded?.Invoke(partyEnd, _gameMode.IsDraw);

        if (partyEnd)
        {
            // Only enabled, playing players are passed.
            PlayerDescriptor[] players = PlayerManager.Players.Where(p => p != null && p.Enabled && p.IsPlaying).ToArray();
            PartyEnds?.Invoke(players, winners.SelectMany(w => w.Players).ToArray());
        }
    }
}

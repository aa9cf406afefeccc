/*
 * Groups player descriptors into a team. The constructor builds a TeamDescriptor from a copy of
 * the first player's customization and a name looked up by that customization's index, then points
 * every player at it. Dispose clears those links, and Dead holds when every member's controller is
 * dead.
 */
using System;
using System.Linq;

public class Team : IDisposable
{
    public int TeamIndex;
    private readonly PlayerDescriptor[] _players;

    public Team(PlayerDescriptor[] players, int teamIndex)
    {
        TeamIndex = teamIndex;
        _players = players;

        // First throws on an empty array, so a team needs at least one player.
        PlayerDescriptor firstPlayer = _players.First();
        PlayerCustomization teamCustomization = new PlayerCustomization(firstPlayer.PlayerCustomization);

        string name = ScriptableObjectReferences.Instance.TeamNameConfig.Configs[firstPlayer.PlayerCustomization.Index].PlayerTextMeshText.First();

        TeamDescriptor = new TeamDescriptor(teamIndex, teamCustomization, _players, name);
        _players.Foreach(p => p.Team = TeamDescriptor);
    }

    public bool Dead => _players.Select(pd => pd.PlayerController).All(p => p.IsDead);

    public TeamDescriptor TeamDescriptor { get; set; }

    public int PlayerCount => _players.Length;

    public bool ContainsPlayer(PlayerController player)
    {
        return _players.Select(pd => pd.PlayerController).Any(p => p == player);
    }

    public void Dispose()
    {
        // Clears each player's back-reference set in the constructor.
        _players.Foreach(p => p.Team = null);
    }
}

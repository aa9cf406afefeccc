/*
 * Groups players into a team exposed through IAbstractPlayerDescriptor, with PlayerIndex holding
 * the team index.
 */
using System.Collections.Generic;

public class TeamDescriptor : IAbstractPlayerDescriptor
{
    public TeamDescriptor(int teamIndex, PlayerCustomization playerCustomization, IEnumerable<PlayerDescriptor> players, string name)
    {
           
        PlayerIndex = teamIndex;
        PlayerCustomization = playerCustomization;
        // Keeps the sequence passed in, so Players and GetPlayers yield whatever it enumerates at
        // read time.
        Players = players;
        Name = name;
    }

    public int PlayerIndex { get; private set; }
    public PlayerCustomization PlayerCustomization { get; private set; }

    public IEnumerable<PlayerDescriptor> Players { get; private set; }

    public IEnumerable<PlayerDescriptor> GetPlayers()
    {
        return Players;
    }

    public string Name { get; }
}

/*
 * Describes a player by name, index and customization, and gives its PlayerDescriptor entries
 * through either a property or a method.
 */
using System.Collections.Generic;

public interface IAbstractPlayerDescriptor
{
    PlayerCustomization PlayerCustomization { get; }
    int PlayerIndex { get; }
    IEnumerable<PlayerDescriptor> Players { get; }
    IEnumerable<PlayerDescriptor> GetPlayers();
    string Name { get; }
}

using System;

namespace OctaFight.Host
{
    /// <summary>
    /// The start: `dotnet run --project Host -- party [--bots N] [--mode DeathMatch|TeamDeathMatch|LastManStanding]
    /// [--rounds R] [--seed S] [--arena 1|2|elements] [--humans keyboard,pad1,...] [--bomb NAME] [--input FILE] [--max-seconds T]`;
    /// `menu --input FILE [--mode M] [--rounds R] [--linger S] [--resolution WxH] [--max-seconds T]`: the main menu driven by an input script
    /// (devices keyboard, padN and xpadN, an XInput pad: 1 to 3 of these unlock the vibrations setting);
    /// `online --input FILE [--seed S] [--arena 1|2] [--linger S]`: the online lobby, its script's `photon` lines playing the room.
    /// A wrong option, input step or locked item ends with one line on standard error and exit code 2.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            try
            {
                HostOptions options = HostOptions.Parse(args);
                switch (options.Command)
                {
                    case "party":
                        return HostGame.RunParty(options, Console.Out).Finished ? 0 : 1;
                    case "menu":
                        return HostGame.RunMenu(options, Console.Out).Finished ? 0 : 1;
                    case "online":
                        return Online.Run(options, Console.Out).Finished ? 0 : 1;
                    default:
                        Console.Error.WriteLine($"unknown command {options.Command} (party, menu, online)");
                        return 2;
                }
            }
            catch (Exception e) when (e is ArgumentException || e is FormatException)
            {
                Console.Error.WriteLine(e.Message);
                return 2;
            }
        }
    }
}

using System;

namespace OctaFight.Host
{
    /// <summary>
    /// The start: `dotnet run --project Host -- party [--bots N] [--mode DeathMatch|TeamDeathMatch|LastManStanding]
    /// [--rounds R] [--seed S] [--arena 1|2] [--max-seconds T]`; `menu --input FILE [--linger S]`: the main menu driven by an input script.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            HostOptions options;
            try
            {
                options = HostOptions.Parse(args);
            }
            catch (Exception e) when (e is ArgumentException || e is FormatException)
            {
                Console.Error.WriteLine(e.Message);
                return 2;
            }

            switch (options.Command)
            {
                case "party":
                    return HostGame.RunParty(options, Console.Out).Finished ? 0 : 1;
                case "menu":
                    return HostGame.RunMenu(options, Console.Out).Finished ? 0 : 1;
                case "online":
                    return Online.Run(options, Console.Out).Finished ? 0 : 1;
                default:
                    Console.Error.WriteLine($"unknown command {options.Command} (party, menu)");
                    return 2;
            }
        }
    }
}

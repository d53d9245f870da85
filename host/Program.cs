using System;
using System.Linq;

/// <summary>Plays the build scenes from commands on standard input, one a line, until the input ends or the game quits.</summary>
public static class Program
{
    public static void Main(string[] args)
    {
        var host = new GameHost(args.Contains("--screenshot-mode"));
        string line;
        while (!host.quit && (line = Console.ReadLine()) != null)
        {
            host.Execute(line);
        }
    }
}

// The start: stands in for the Unity player that loads the game's scenes, runs its frames and hands in the player's input.
using System;
using System.IO;

public static class Program
{
    public static int Main(string[] args)
    {
        int at = Array.IndexOf(args, "--data");
        string data = at >= 0 && at + 1 < args.Length ? args[at + 1] : Path.Combine(Environment.CurrentDirectory, "data");
        Directory.CreateDirectory(data);
        var game = new Host.Game(data, Console.Out);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            try
            {
                if (!game.Execute(line))
                {
                    return 0;
                }
            }
            catch (ArgumentException e) // a name that no active object has: said, and the next command runs
            {
                Console.WriteLine(e.Message);
            }
        }
        game.Execute("quit");
        return 0;
    }
}

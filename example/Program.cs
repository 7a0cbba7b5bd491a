using System;
using System.IO;

/// <summary>
/// The start: runs the game from its title screen with the player's commands, one a line, from
/// standard input or from the file named on the command line, and prints what the screen shows.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        var input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
        var session = new Session();
        Console.Write(session.Run("show"));
        string line;
        while (!session.Quit && (line = input.ReadLine()) != null)
        {
            Console.WriteLine("> " + line);
            Console.Write(session.Run(line));
        }

        if (!session.Quit) Console.Write(session.Run("quit"));
        return 0;
    }
}

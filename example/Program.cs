// Starts the game on the stand-in engine: options set the menu's choice, then each line of
// standard input is one command (see README.md). The screen goes to standard output, logs to
// standard error.
using System;

public static class Program
{
    public static void Main(string[] args)
    {
        ChessScene scene = ChessScene.Start(args);
        string line;
        while ((line = Console.ReadLine()) != null)
            Console.Write(scene.Execute(line));
    }
}

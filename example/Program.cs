// The start: builds the game's scene on the engine stand-in and plays it from commands typed on
// standard input, one a line, until the input ends.
using System;
using System.IO;
using UnityEngine;

public static class Program
{
    public static void Main(string[] args)
    {
        Application.persistentDataPath = Path.Combine(Environment.CurrentDirectory, "save");
        // The platform named on the command line, as a build for it would run.
        Application.platform = args.Length > 0 ? Enum.Parse<RuntimePlatform>(args[0]) : RuntimePlatform.WindowsEditor;
        GameScene.Load();
        Commands.Frames(1);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            Console.WriteLine("> " + line);
            Commands.Run(line);
        }
    }
}

/*
 * Picks a scene builder by the first argument, plays the level with Player and reports through the
 * exit code: 0 when played through, 1 when stalled, 2 for a missing or unknown level.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// The start: builds the level named by the argument (1, 2 or 4) as its scene would hold it, and plays it through.
public static class Program
{
    public static int Main(string[] args)
    {
        // No argument gives an empty level name, which falls to the usage case.
        var level = args.Length > 0 ? args[0] : "";
        List<UIToolCompleteCheck> tools;

        switch (level)
        {
            case "1":
                tools = Level1Scene.Build().tools;
                break;
            case "2":
                tools = Level2Scene.Build().tools;
                break;
            case "4":
                tools = Level4Scene.Build().tools;
                break;
            default:
                Console.WriteLine("usage: dotnet run --project example -- <level: 1, 2 or 4>");
                return 2;
        }

        // Play stops once the level is complete or its clock reaches 600 seconds.
        if (new Player(tools).Play(() => LevelPageManager.Instance.levelComplete))
        {
            Console.WriteLine("Level " + level + " played through in " + Time.time.ToString("0.0") + " s");
            return 0;
        }

        Console.WriteLine("Level " + level + " stalled; left: " + string.Join(", ", tools.FindAll(t => !t.Complete)));
        return 1;
    }
}

using System;
using UnityEngine;

/// <summary>
/// The start: does the engine's part of running the game and no more. It runs the player loop;
/// the scenes' objects are built where the engine would load them from scene files.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        int frames = args.Length > 0 ? int.Parse(args[0]) : 100;
        PlayerLoop.Run(frames);
        Console.WriteLine("Ran " + Time.frameCount + " frames, " + Time.time + " seconds of game time.");
        return 0;
    }
}

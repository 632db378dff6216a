// The host part: what Unity's player would do. It builds the scenes the game loads (Unity's scene and prefab
// files are not part of the source) and runs the player loop, printing the log.
using System;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        int frames = args.Length > 0 ? int.Parse(args[0]) : 600;
        EngineHost.Reset(System.IO.Path.Combine(AppContext.BaseDirectory, "PersistentData"));
        EngineHost.RunFrames(frames);
        Console.WriteLine("Ran " + Time.frameCount + " frames.");
        return 0;
    }
}

// The host part: what Unity's player would do. It builds the first scene (Unity's scene and prefab files are not
// part of the source) and runs the player loop, printing the log, for the frames given on the command line or until
// the game quits. A second argument names the player's data folder, so that two copies can run at once, each with its own.
using System;
using System.IO;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        int frames = args.Length > 0 ? int.Parse(args[0]) : 300;
        GameHost.Setup(args.Length > 1 ? args[1] : Path.Combine(AppContext.BaseDirectory, "PersistentData"));
        Console.WriteLine(PlayerPrefs.HasKey("Settings") ? "Host: found the settings an earlier run saved." : "Host: no saved settings yet.");
        GameHost.Launch();
        bool announced = false;
        for (int i = 0; i < frames && !EngineHost.HasQuit; i++)
        {
            EngineHost.Frame();
            if (!announced && GameHost.MainMenuShown())
            {
                Console.WriteLine("Host: the main menu is shown (frame " + Time.frameCount + "), in " + GameSetup.Singleton.data.Settings.language + ".");
                announced = true;
            }
        }
        EngineHost.Shutdown();
        Console.WriteLine("Host: ran " + Time.frameCount + " frames" + (EngineHost.HasQuit ? "; the game quit." : "."));
        return 0;
    }
}

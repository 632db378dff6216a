// A test helper: a second copy of the game for the LAN tests, run as its own process with its own data folder
// (`LanPeer race|leave <data folder> <seconds>`). It plays as a player does: Multiplayer, the side toggle off (join),
// Start; it waits until its lobby lists the host and itself, then either goes Back (leave) or races twice: it waits for
// the host to start, presses a key at the loading screen and races to the end, and waits in its lobby again. The test
// tells it things on standard input, a line each. It says what it sees on lines that begin with "PEER ", and stops by
// itself after the given seconds. The tests' host uses the same moves.
using System;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class LanPeer
{
    static readonly Stopwatch clock = Stopwatch.StartNew();
    static double end = double.MaxValue;
    static Task<string> told = Task.Run(Console.ReadLine);

    public static int Main(string[] args)
    {
        GameHost.Setup(args[1]);
        end = double.Parse(args[2], CultureInfo.InvariantCulture);
        GameHost.Launch();
        if (!RunFor(GameHost.MainMenuShown, end)) return Fail("main menu");
        Press(Object.FindObjectOfType<MainMenu>(), "Multiplayer");
        var selection = Shown<MultiplayerSelection>();
        if (selection == null) return Fail("multiplayer screen");
        selection.Side.isOn = false;
        Press(selection, "StartMatch");
        var lobby = Lobby("lobby");
        if (lobby == null) return Fail("lobby");
        if (args[0] == "leave")
        {
            Press(lobby, "Back");
            Say(Shown<MultiplayerSelection>() != null ? "left" : "still in the lobby");
            RunFor(() => false, 1);
            return 0;
        }

        // Two races. In the first the host's player is first: its player presses the loading screen's key when told (a
        // line on standard input), and holds the turbo until told that the host has seen it. In the second its player
        // presses as soon as it is asked, and says so.
        string stuck = Race(Told, true) ?? Race(null, false);
        if (stuck != null) return Fail(stuck);
        RunFor(() => false, end);
        return 0;
    }

    // One race, from the loading screen back to its lobby; the stage where it got stuck, or null.
    static string Race(Func<bool> press, bool turbo)
    {
        if (!PassLoadingScreen(end, press)) return "loading screen";
        Say("pressed");
        var hud = Object.FindObjectOfType<PositionMgr>();
        if (!RunFor(() => hud.RaceStarted, end)) return "race start";
        Say("racing");
        var control = Object.FindObjectOfType<UserControl>();
        for (int frame = 0; Object.FindObjectOfType<MultiplayerClient>() == null; frame++)
        {
            if (clock.Elapsed.TotalSeconds > end) return "race";
            if (turbo && frame == 120)
            {
                Hold(control.TurboControl, true);
                Say("held the turbo");
            }
            if (turbo && frame > 120 && Told())
            {
                Hold(control.TurboControl, false);
                turbo = false;
            }
            if (frame % 20 == 0) Say(Cars());
            Step();
        }

        // The race's end brings it back to its lobby, which finds the host and lists both again.
        return Lobby("back in the lobby") == null ? "lobby after the race" : null;
    }

    // Whether the test has said its next line (each line is taken once).
    static bool Told()
    {
        if (!told.IsCompleted) return false;
        told = Task.Run(Console.ReadLine);
        return true;
    }

    // Its lobby once it lists the host and itself with their driver and car; says so.
    static MultiplayerClient Lobby(string say)
    {
        var lobby = Shown<MultiplayerClient>();
        if (lobby == null || !RunFor(() => lobby.ConnectedPlayers.Count == 2 && lobby.ConnectedPlayers.Values.All(p => p.PlayerName.text != "" && p.PlayerID.text != ""), end))
            return null;
        Say(say + " " + string.Join(" ", lobby.ConnectedPlayers.Values.Select(p => p.PlayerID.text + "," + p.Ip.text + "," + p.PlayerName.text + "," + p.CarName.text).OrderBy(s => s)));
        return lobby;
    }

    static int Fail(string stage)
    {
        Say("stuck at the " + stage);
        return 1;
    }

    static void Say(string line) { Console.WriteLine("PEER " + line); }

    // One frame, about as fast as the other copy's: the two share the machine.
    static void Step()
    {
        EngineHost.Frame();
        Thread.Sleep(1);
    }

    // Runs frames until done or until the clock passes the given second of this run (for the tests' host: that many
    // seconds from now); says whether done.
    public static bool RunFor(Func<bool> done, double seconds)
    {
        double until = Math.Min(end, clock.Elapsed.TotalSeconds + seconds);
        while (!done())
        {
            if (clock.Elapsed.TotalSeconds > until || EngineHost.HasQuit) return false;
            Step();
        }
        return true;
    }

    public static void Press(Component screen, string button) { screen.transform.Find(button).GetComponent<Button>().onClick.Invoke(); }

    static T Shown<T>() where T : UIScreen
    {
        T screen = null;
        return RunFor(() => (screen = Object.FindObjectOfType<T>()) != null && screen.IsShown(), 30) ? screen : null;
    }

    public static void Hold(Button button, bool down)
    {
        var data = new PointerEventData(EventSystem.current);
        if (down) ExecuteEvents.Execute(button.gameObject, data, ExecuteEvents.pointerDownHandler);
        else ExecuteEvents.Execute(button.gameObject, data, ExecuteEvents.pointerUpHandler);
    }

    // The loading screen of the race waits for a key: the player presses one.
    public static bool PassLoadingScreen(double seconds, Func<bool> when = null)
    {
        LoadingScreen loading = null;
        if (!RunFor(() => (loading = Object.FindObjectOfType<LoadingScreen>()) != null && loading.anim.GetCurrentAnimatorStateInfo(0).IsName("WaitingToUser"), seconds)) return false;
        if (when != null && !RunFor(when, seconds)) return false;
        EngineHost.SetKey(KeyCode.X, true);
        EngineHost.Frame();
        EngineHost.Frame();
        EngineHost.SetKey(KeyCode.X, false);
        return RunFor(() => Object.FindObjectOfType<BaseScene>().activated && loading.hasExited, seconds);
    }

    // Each racer as this copy sees it: "car <netId> <local|remote> <x> <z> <side> <turbo>".
    public static string Cars()
    {
        return string.Join(" ", Object.FindObjectsOfType<NetworkPlayer>().OrderBy(p => p.netId.Value).Select(p =>
            string.Format(CultureInfo.InvariantCulture, "car {0} {1} {2:F1} {3:F1} {4} {5}", p.netId, p.isLocalPlayer ? "local" : "remote",
                p.transform.position.x, p.transform.position.z, p.driver.follower.currentSide, p.driver.useTurbo)));
    }
}

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.Networking;
using Xunit;
using Object = UnityEngine.Object;

// Two copies of the game on this machine: this test's process hosts a LAN lobby from the player's clicks, and a second
// copy (tests/LanPeer, its own process with its own data folder) finds it and joins it by its player's clicks.
// Every wait is bounded in seconds; the second copy stops by itself, and is ended when the test ends.
public class LanTests : GameTest
{
    sealed class Peer : IDisposable
    {
        readonly Process process;
        readonly List<string> said = new List<string>();
        readonly string folder;
        int heard;

        public Peer(string mode, string folder)
        {
            this.folder = folder;
            string dotnet = Environment.ProcessPath;
            if (Path.GetFileNameWithoutExtension(dotnet) != "dotnet") dotnet = "dotnet";
            var start = new ProcessStartInfo(dotnet) { RedirectStandardOutput = true, RedirectStandardInput = true, UseShellExecute = false };
            foreach (var arg in new[] { "exec", Path.Combine(AppContext.BaseDirectory, "LanPeer.dll"), mode, folder, "240" }) start.ArgumentList.Add(arg);
            process = Process.Start(start);
            process.OutputDataReceived += (s, e) =>
            {
                if (e.Data != null && e.Data.StartsWith("PEER ")) lock (said) said.Add(e.Data.Substring(5));
            };
            process.BeginOutputReadLine();
        }

        // Tells the peer something: a line on its standard input.
        public void Tell(string line) { process.StandardInput.WriteLine(line); process.StandardInput.Flush(); }

        // From now on Said hears only what the peer says next.
        public void NextRace()
        {
            lock (said) heard = said.Count;
        }

        // The last thing the peer said that begins so; null if it has said none.
        public string Said(string start)
        {
            lock (said) return said.Skip(heard).LastOrDefault(line => line.StartsWith(start));
        }

        // Where the peer last saw that car: "car <netId> <local|remote> <x> <z> <side> <turbo>".
        public string[] Car(NetworkInstanceId netId)
        {
            var cars = Said("car ");
            if (cars == null) return null;
            var words = cars.Split(' ');
            for (int i = 0; i + 6 < words.Length; i += 7)
                if (words[i + 1] == netId.ToString()) return words.Skip(i).Take(7).ToArray();
            return null;
        }

        public string Log()
        {
            lock (said) return string.Join("\n", said);
        }

        public void Dispose()
        {
            if (!process.HasExited) process.Kill(true);
            process.WaitForExit(10000);
            try { Directory.Delete(folder, true); } catch (IOException) { } catch (UnauthorizedAccessException) { }
        }
    }

    // The host's lobby, as the player opens it: Multiplayer, then Start with the side toggle on (host).
    MultiplayerSC Host()
    {
        Launch();
        Press("Multiplayer");
        Assert.True(Shown<MultiplayerSelection>().Side.isOn);
        Press("StartMatch");
        return Shown<MultiplayerSC>();
    }

    static bool BothListed(MultiplayerSC lobby)
    {
        return lobby.ConnectedPlayers.Count == 2 && lobby.ConnectedPlayers.Values.All(p => p.info != null);
    }

    [Fact]
    public void ASecondCopyHearsTheHostJoinsAndBothRaceSeeingEachOthersCar()
    {
        var lobby = Host();
        using var peer = new Peer("race", Folder + "-peer");

        // It hears the host's broadcast, joins, and both lobbies list both players with their driver and car.
        Assert.True(LanPeer.RunFor(() => BothListed(lobby) && peer.Said("lobby") != null, 60), peer.Log());
        var rows = lobby.ConnectedPlayers.OrderBy(p => p.Value.PlayerID.text).Select(p => p.Key + "," + p.Value.PlayerID.text + "," + p.Value.Ip.text + "," + p.Value.PlayerName.text + "," + p.Value.CarName.text);
        Assert.Equal(new[] { "localServer_0_-1,1,localServer,Pato,CocheCaracol", "127.0.0.1_1_0,2,127.0.0.1,Pato,CocheCaracol" }, rows);
        Assert.Equal("lobby 1,127.0.0.1,Pato,CocheCaracol 2,127.0.0.1,Pato,CocheCaracol", peer.Said("lobby"));
        Assert.Equal(2, Object.FindObjectsOfType<NetworkInLobbyPlayer>().Length);
        EngineHost.RunFrames(1);
        Assert.True(lobby.StartButton.interactable);

        // The host starts; its player passes the loading screen first, then the other copy's player (told so).
        Press("StartGame");
        Assert.True(LanPeer.PassLoadingScreen(60), peer.Log());
        peer.Tell("press");
        var hud = Object.FindObjectOfType<PositionMgr>();
        Assert.True(LanPeer.RunFor(() => hud.RaceStarted && peer.Said("racing") != null, 60), peer.Log());
        var players = Object.FindObjectsOfType<NetworkPlayer>();
        Assert.Equal(4, players.Length);
        var mine = NetworkPlayer.LocalPlayer;
        var theirs = Assert.Single(players, p => !p.isLocalPlayer);
        Assert.Equal(Player.PLAYER_CLASS.ONLINE, theirs.driver.Class);
        Assert.Equal(Player.PLAYER_CLASS.LOCAL, mine.driver.Class);
        Assert.Same(mine.driver, Object.FindObjectOfType<UserControl>().driver);

        // The other copy's car moves here as its player drives it, and its turbo comes over.
        var last = theirs.transform.position;
        float travelled = 0f;
        bool Travelled(float metres)
        {
            travelled += (theirs.transform.position - last).magnitude;
            last = theirs.transform.position;
            return travelled > metres;
        }
        Assert.True(LanPeer.RunFor(() => Travelled(0f) & theirs.driver.useTurbo && peer.Said("held the turbo") != null, 30), peer.Log());
        peer.Tell("seen the turbo");
        Assert.True(LanPeer.RunFor(() => Travelled(30f), 30), "travelled " + travelled);

        // And this car moves there: the other copy sees it go, and sees its turbo when this player holds it.
        var seenAt = peer.Car(mine.netId);
        Assert.Equal(("remote", "False"), (seenAt[2], seenAt[6]));
        LanPeer.Hold(Object.FindObjectOfType<UserControl>().TurboControl, true);
        Assert.True(LanPeer.RunFor(() => peer.Car(mine.netId)?[6] == "True", 10), peer.Log());
        var seenNow = peer.Car(mine.netId);
        Assert.NotEqual((seenAt[3], seenAt[4]), (seenNow[3], seenNow[4]));

        // Its player changes lane (the Direction button): the other copy sees this car on the other rail.
        var side = mine.driver.follower.currentSide;
        Assert.True(LanPeer.RunFor(() => peer.Car(mine.netId)?[5] == side.ToString(), 10), peer.Log());
        Press("Direction");
        Assert.NotEqual(side, mine.driver.follower.currentSide);
        Assert.True(LanPeer.RunFor(() => peer.Car(mine.netId)?[5] == mine.driver.follower.currentSide.ToString(), 10), peer.Log());

        // The race runs to its end, which takes both copies back to their lobby: the other copy finds the host again,
        // both lists show both players, the lobbies stay, and the host can start again.
        Assert.True(LanPeer.RunFor(() => (lobby = Object.FindObjectOfType<MultiplayerSC>()) != null && lobby.IsShown() && BothListed(lobby) && peer.Said("back in the lobby") != null, 150), peer.Log());
        LanPeer.RunFor(() => false, 2);
        Assert.True(lobby.IsShown());
        Assert.Equal(new[] { "127.0.0.1_1_0", "localServer_0_-1" }, lobby.ConnectedPlayers.Keys.OrderBy(key => key));
        Assert.Equal(lobby.ConnectedPlayers.Values.OrderBy(row => row.PlayerID.text), lobby.ScrollParent.GetComponentsInChildren<ScrollPlayerItem>().OrderBy(row => row.PlayerID.text));
        Assert.Equal("back in the lobby 1,127.0.0.1,Pato,CocheCaracol 2,127.0.0.1,Pato,CocheCaracol", peer.Said("back"));
        Assert.True(lobby.StartButton.interactable);

        // Again, the other copy's player first: once a frame has sent the start, this copy runs none until that player
        // has pressed the loading screen's key (as soon as it was asked), so its race scene has not loaded and it would
        // still answer with a lobby player. The race starts with both cars and runs to its end, back to both lobbies.
        peer.NextRace();
        Press("StartGame");
        EngineHost.RunFrames(1);
        Assert.True(SpinWait.SpinUntil(() => peer.Said("pressed") != null, TimeSpan.FromSeconds(60)), peer.Log());
        Assert.True(LanPeer.PassLoadingScreen(60), peer.Log());
        hud = Object.FindObjectOfType<PositionMgr>();
        Assert.True(LanPeer.RunFor(() => hud.RaceStarted && peer.Said("racing") != null, 60), peer.Log());
        Assert.Equal(4, Object.FindObjectsOfType<NetworkPlayer>().Length);
        Assert.Equal(2, Object.FindObjectsOfType<NetworkInLobbyPlayer>().Length);
        Assert.True(LanPeer.RunFor(() => (lobby = Object.FindObjectOfType<MultiplayerSC>()) != null && lobby.IsShown() && BothListed(lobby) && peer.Said("back in the lobby") != null, 150), peer.Log());
    }

    [Fact]
    public void ACopyThatLeavesIsDroppedFromTheHostsLobby()
    {
        var lobby = Host();
        using var peer = new Peer("leave", Folder + "-peer");
        Assert.True(LanPeer.RunFor(() => BothListed(lobby), 60), peer.Log());
        EngineHost.RunFrames(1);
        Assert.True(lobby.StartButton.interactable);

        // Its player goes Back.
        Assert.True(LanPeer.RunFor(() => lobby.ConnectedPlayers.Count == 1 && peer.Said("left") != null, 30), peer.Log());
        Assert.Equal("localServer_0_-1", lobby.ConnectedPlayers.Keys.Single());
        EngineHost.RunFrames(2);
        Assert.False(lobby.StartButton.interactable);
        Assert.Single(Object.FindObjectsOfType<NetworkInLobbyPlayer>());
        Assert.Null(NetworkServer.connections[1]);
    }
}

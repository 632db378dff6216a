using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using Xunit;

// What goes between peers: the racers' messages (UNet's generated readers and writers), LAN discovery, and the
// trigger sensors the computer drivers watch.
public class NetworkTests : GameTest
{
    static Player SomePlayer()
    {
        var player = new Player { PlayerClass = Player.PLAYER_CLASS.IA_ONLINE, CarModel = 300, PlayerModel = 2, damageData = "{\"Capot\":1}" };
        player.paintData.Chasis = new Color(0.1f, 0.2f, 0.3f, 1f);
        player.paintData.Ruedas = Color.red;
        return player;
    }

    static void AssertSamePaint(CarPaintData a, CarPaintData b)
    {
        Assert.Equal(new[] { a.Chasis, a.Cristal, a.Parachoques, a.Capo, a.TuboDeEscape, a.Ruedas },
            new[] { b.Chasis, b.Cristal, b.Parachoques, b.Capo, b.TuboDeEscape, b.Ruedas });
    }

    [Fact]
    public void TheAddPlayerMessageCarriesEveryFieldOfThePlayerAndItsIndex()
    {
        var sms = new MyNetworkManager.SMS { Player = SomePlayer(), index = 3 };
        var writer = new NetworkWriter();
        sms.Serialize(writer);
        writer.Write("next");

        var reader = new NetworkReader(writer.ToArray());
        var back = new MyNetworkManager.SMS();
        back.Deserialize(reader);

        Assert.Equal(3, back.index);
        Assert.Equal(Player.PLAYER_CLASS.IA_ONLINE, back.Player.PlayerClass);
        Assert.Equal(300, back.Player.CarModel);
        Assert.Equal(2, back.Player.PlayerModel);
        Assert.Equal("{\"Capot\":1}", back.Player.damageData);
        AssertSamePaint(sms.Player.paintData, back.Player.paintData);
        Assert.Equal("next", reader.ReadString());
    }

    [Fact]
    public void PlayerInfoComesBackWholeAndANullDamageStaysNull()
    {
        var info = new PlayerInfo { PlayerID = 5, CarID = 4000 };
        info.paintData.Capo = new Color(0f, 0f, 1f, 0.5f);
        var writer = new NetworkWriter();
        Unity.GeneratedNetworkCode._WritePlayerInfo_None(writer, info);
        Unity.GeneratedNetworkCode._WritePlayer_None(writer, new Player());
        var reader = new NetworkReader(writer.ToArray());

        var back = Unity.GeneratedNetworkCode._ReadPlayerInfo_None(reader);
        Assert.Equal(5, back.PlayerID);
        Assert.Equal(4000, back.CarID);
        Assert.Null(back.damageData);
        AssertSamePaint(info.paintData, back.paintData);
        Assert.Equal(Player.PLAYER_CLASS.IA, Unity.GeneratedNetworkCode._ReadPlayer_None(reader).PlayerClass);
    }

    class Listener : NetworkDiscoveryMine
    {
        public readonly List<string> Heard = new List<string>();
        public override void OnReceivedBroadcast(string fromAddress, string data) { Heard.Add(fromAddress + " " + data); }
    }

    [Fact]
    public void AListeningClientHearsTheHostOncePerIntervalUntilItStops()
    {
        var host = Obj("Host", Vector3.zero).AddComponent<NetworkDiscoveryMine>();
        host.broadcastData = "RACE";
        Assert.True(host.Initialize());
        host.broadcastData = "changed later";
        Assert.True(host.StartAsServer());
        Assert.False(host.StartAsServer());
        var client = Obj("Client", Vector3.zero).AddComponent<Listener>();
        client.broadcastInterval = 500;
        try
        {
            Assert.True(client.StartAsClient());
            EngineHost.RunFrames(60);
            Assert.Equal(new[] { "127.0.0.1 RACE", "127.0.0.1 RACE" }, client.Heard);

            host.StopBroadcast();
            EngineHost.RunFrames(60);
            Assert.Equal(2, client.Heard.Count);
        }
        finally
        {
            host.StopBroadcast();
            client.StopBroadcast();
        }
    }

    [Fact]
    public void SideSensorRelaysEnterStayAndExitWithItsSide()
    {
        var sensor = Obj("Right", Vector3.zero, null, typeof(BoxCollider), typeof(SideSensor)).GetComponent<SideSensor>();
        sensor.GetComponent<BoxCollider>().isTrigger = true;
        sensor.mySide = SideSensor.SIDE.RIGHT;
        var seen = new List<string>();
        sensor.OnEnter += (s, c) => seen.Add("enter " + s.mySide + " " + c.name);
        sensor.OnStay += (s, c) => seen.Add("stay " + c.name);
        sensor.OnExit += (s, c) => seen.Add("exit " + c.name);
        // A car going through the sensor at a unit a step: in it on two steps, out on the third.
        Car(new Vector3(2.2f, 0f, 0f), new Vector3(-50f, 0f, 0f), LayerMask.NameToLayer("CAR"));
        EngineHost.RunFrames(5);

        Assert.Equal(new[] { "enter RIGHT Car", "stay Car", "exit Car" }, seen);
    }

    [Fact]
    public void TheLobbyPlayerListCrossesTheNetworkAsJsonInOrder()
    {
        var sent = new ListOfFullPlayerData();
        for (int i = 0; i < 2; i++)
        {
            var info = new PlayerInfo { PlayerID = i, CarID = 3 - i };
            info.paintData.Chasis = new Color(0.5f, i, 0f);
            sent.list.Add(new FullPlayerData { id = "conn" + i, playerID = (i + 1).ToString(), ip = "10.0.0." + i, data = info });
        }

        var got = JsonUtility.FromJson<ListOfFullPlayerData>(JsonUtility.ToJson(sent));

        Assert.Equal(new[] { "conn0", "conn1" }, got.list.ConvertAll(p => p.id));
        Assert.Equal("2", got.list[1].playerID);
        Assert.Equal("10.0.0.1", got.list[1].ip);
        Assert.Equal(2, got.list[1].data.CarID);
        Assert.Equal(new Color(0.5f, 1f, 0f), got.list[1].data.paintData.Chasis);
    }
}

/*
 * Tests what passes between peers. Player and PlayerInfo messages go through UNet's NetworkWriter
 * and NetworkReader, and SideSensor triggers relay enter, stay and exit for a side. After each
 * message the test writes one more value and reads it back at the end, which proves the reader
 * used exactly the message's bytes. The fields are set away from their defaults, so a field that
 * was dropped or swapped in transit shows up as a mismatch.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using Xunit;

// What goes between peers: the racers' messages (UNet's generated readers and writers), and the trigger sensors the
// computer drivers watch.
public class NetworkTests : GameTest
{
    static Player SomePlayer()
    {
        // Every field differs from a new Player's value, so each one's survival through the round
        // trip is actually tested.
        var player = new Player { PlayerClass = Player.PLAYER_CLASS.IA_ONLINE, CarModel = 300, PlayerModel = 2, damageData = "{\"Capot\":1}" };
        player.paintData.Chasis = new Color(0.1f, 0.2f, 0.3f, 1f);
        player.paintData.Ruedas = Color.red;
        return player;
    }

    static void AssertSamePaint(CarPaintData a, CarPaintData b)
    {
        // The six paint channels are compared as one array each, so a single assertion covers them
        // all.
        Assert.Equal(new[] { a.Chasis, a.Cristal, a.Parachoques, a.Capo, a.TuboDeEscape, a.Ruedas },
            new[] { b.Chasis, b.Cristal, b.Parachoques, b.Capo, b.TuboDeEscape, b.Ruedas });
    }

    [Fact]
    public void TheAddPlayerMessageCarriesEveryFieldOfThePlayerAndItsIndex()
    {
        var sms = new MyNetworkManager.SMS { Player = SomePlayer(), index = 3 };
        var writer = new NetworkWriter();
        sms.Serialize(writer);
        // This trailing string is read last. If Deserialize read too many or too few bytes, it
        // would come back wrong.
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
        // A default Player follows the PlayerInfo. Reading it back checks that the PlayerInfo
        // reader stops at the right byte, and that a new Player's class arrives as IA.
        Unity.GeneratedNetworkCode._WritePlayer_None(writer, new Player());
        var reader = new NetworkReader(writer.ToArray());

        var back = Unity.GeneratedNetworkCode._ReadPlayerInfo_None(reader);
        Assert.Equal(5, back.PlayerID);
        Assert.Equal(4000, back.CarID);
        // damageData was never set, and it comes back null rather than as an empty string.
        Assert.Null(back.damageData);
        AssertSamePaint(info.paintData, back.paintData);
        Assert.Equal(Player.PLAYER_CLASS.IA, Unity.GeneratedNetworkCode._ReadPlayer_None(reader).PlayerClass);
    }

    [Fact]
    public void SideSensorRelaysEnterStayAndExitWithItsSide()
    {
        var sensor = Obj("Right", Vector3.zero, null, typeof(BoxCollider), typeof(SideSensor)).GetComponent<SideSensor>();
        sensor.GetComponent<BoxCollider>().isTrigger = true;
        sensor.mySide = SideSensor.SIDE.RIGHT;
        var seen = new List<string>();
        // Only the enter handler reports the sensor's side, which shows that the side is passed
        // along with the event.
        sensor.OnEnter += (s, c) => seen.Add("enter " + s.mySide + " " + c.name);
        sensor.OnStay += (s, c) => seen.Add("stay " + c.name);
        sensor.OnExit += (s, c) => seen.Add("exit " + c.name);
        // A car going through the sensor at a unit a step: in it on two steps, out on the third.
        Car(new Vector3(2.2f, 0f, 0f), new Vector3(-50f, 0f, 0f), LayerMask.NameToLayer("CAR"));
        EngineHost.RunFrames(5);

        // One enter, one stay and one exit for a car that crosses the trigger.
        Assert.Equal(new[] { "enter RIGHT Car", "stay Car", "exit Car" }, seen);
    }
}

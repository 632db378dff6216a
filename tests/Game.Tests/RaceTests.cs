using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;
using Xunit;

// The rules under a race: the circuit that SceneCreator builds from a file, the follower that counts the laps, the
// chassis damage and a car driven from the network.
public class RaceTests : GameTest
{
    SceneCreator creator;
    readonly List<string> loaded = new List<string>();

    // Deliberately not the whole "Editor" scene: GameSetup alone (numLaps 2, editor mode: no race is set up) with the
    // host's ambient and circuit, so that the circuit and a follower are the only things that move.
    void LoadCircuit01()
    {
        RaceScene.Register();
        EngineHost.Build(() =>
        {
            var setup = new GameObject("Singletons").AddComponent<GameSetup>();
            setup.data = new Data { Settings = new SettingsData(), GameInfo = new GameInfo { players = new List<Player>(), numLaps = 2, EditorMode = true } };
            RaceScene.Ambient(null);
            return creator = RaceScene.Circuit(null);
        });
        EngineHost.RunFrames(1);
        string file = Path.Combine(Application.streamingAssetsPath, "Circuit01.circuit");
        creator.StartCoroutine(SaveCircuit.LoadFile(creator, file, name => loaded.Add(name)));
        Assert.True(EngineHost.RunUntil(() => loaded.Count > 0, 10));
    }

    [Fact]
    public void RemovingPiecesOpensTheLoopAndNeverTakesTheStartPiece()
    {
        LoadCircuit01();
        var start = creator.Scene[0];

        creator.RemoveLastPiece();
        EngineHost.RunFrames(1);
        Assert.False(creator.IsLooped);
        Assert.Same(creator.Scene[6], creator.CurrentTrack);

        creator.RemoveAllCircuit();
        creator.RemoveLastPiece();
        EngineHost.RunFrames(1);
        Assert.Single(creator.Scene);
        Assert.Same(start, creator.CurrentTrack);
        Assert.True(start != null);
        Assert.Single(Object.FindObjectsOfType<SceneTrack>());

        var piece = creator.CreatePiece("RECTA_CORTA", true, 1);
        Assert.Same(piece, creator.CurrentTrack);
        Assert.Equal(0f, (new Vector3(0f, 0f, 5f) - piece.PrevNode.position).magnitude, 3);
    }

    // A follower alone, carried along the left rail a metre at a time.
    [Fact]
    public void TrackFollowerCountsLapsOnTheLoopAndEndsAtTheLastOne()
    {
        LoadCircuit01();
        var car = Obj("Car", new Vector3(-1f, 0f, 1f), null, typeof(TrackFollower));
        var follower = car.GetComponent<TrackFollower>();
        int laps = 0, ends = 0, pieces = 0;
        follower.OnNewLap += f => laps++;
        follower.OnArriveToMeta += f => ends++;
        follower.OnChangeTrackEvent += f => pieces++;
        EngineHost.RunFrames(1);
        Assert.Same(creator.Scene[0], follower.currentSceneTrack);
        Assert.Equal(0, follower.Lap);

        float advance = follower.TotalAdvance;
        for (int step = 0; step < 400 && !follower.end; step++)
        {
            var target = follower.CurrentWaypoint.position;
            var move = target - car.transform.position;
            car.transform.position += move.magnitude > 1f ? move.normalized : move + follower.CurrentDirection * 0.01f;
            EngineHost.RunFrames(1);
            Assert.True(follower.TotalAdvance >= advance - 0.01f);
            advance = follower.TotalAdvance;
            if (step == 20) follower.ChangeTrack();
            if (step == 21) Assert.Contains("C2_", follower.CurrentWaypoint.name);
        }

        // The car ends on the finish piece and stays there as it rolls on past the line (the driver's stall check
        // spares that piece only).
        for (int step = 0; step < 5; step++)
        {
            car.transform.position += follower.CurrentDirection;
            EngineHost.RunFrames(1);
        }
        Assert.True(follower.end);
        Assert.Equal(2, follower.Lap);
        Assert.Equal(2, laps);
        Assert.Equal(1, ends);
        Assert.Equal(16, pieces);
        Assert.Equal(SceneCreator.PIECES.META, follower.currentSceneTrack.Type);
    }

    // The host's race car, its computer driver off (as UserControl leaves the player's): the car drives on its own.
    static AutomaticDriver RaceCar(Vector3 position, Player.PLAYER_CLASS cls)
    {
        var go = RaceScene.Car();
        go.transform.position = position;
        go.GetComponentInChildren<IADriver>().enabled = false;
        var car = go.GetComponent<AutomaticDriver>();
        car.Class = cls;
        car.IsHuman = cls != Player.PLAYER_CLASS.IA;
        return car;
    }

    [Fact]
    public void TheChassisWrecksTheCarOnceUntilItIsReset()
    {
        var car = EngineHost.Build(() => RaceCar(Vector3.zero, Player.PLAYER_CLASS.IA));
        EngineHost.RunFrames(1);
        var damage = car.damageMgr;
        int wrecks = 0;
        damage.OnDestroyChasis += d => wrecks++;
        // A car running into the chassis from the front, fast enough to destroy it in one hit.
        void Crash()
        {
            var other = Car(car.transform.position + new Vector3(0f, 0.35f, 0.3f + 160f * Time.fixedDeltaTime), new Vector3(0f, 0f, -160f), LayerMask.NameToLayer("CAR"));
            EngineHost.RunFrames(2);
            Object.Destroy(other.gameObject);
        }

        Crash();
        Assert.Equal(1, wrecks);
        damage.DestroyChasis();
        Assert.Equal(1, wrecks);
        Assert.Equal(1f, damage.chasis.Damage);
        Assert.True(damage.chasis.IsLinked());

        damage.ResetChasis();
        Assert.Equal(0f, damage.chasis.Damage);
        Crash();
        Assert.Equal(2, wrecks);
    }

    [Fact]
    public void ACarDrivenFromTheNetworkEasesToTheLastPoseReceived()
    {
        var car = EngineHost.Build(() =>
        {
            var c = RaceCar(Vector3.zero, Player.PLAYER_CLASS.NET);
            c.gameObject.AddComponent<NetworkIdentity>();
            c.gameObject.AddComponent<NetworkMovement>();
            c.IsByNetControlled = true;
            c.body.useGravity = false;
            return c;
        });
        EngineHost.RunFrames(1);
        car.transform.position = new Vector3(10f, 0f, 0f);
        EngineHost.RunFrames(120);
        Assert.True(car.transform.position.magnitude < 0.1f);
        Assert.False(car.damageMgr.chasis.enabled);

        car.transform.position = new Vector3(10f, 0f, 0f);
        car.GetComponent<NetworkMovement>().ResetToCurrentPos();
        EngineHost.RunFrames(60);
        Assert.Equal(10f, car.transform.position.x, 3);
    }
}

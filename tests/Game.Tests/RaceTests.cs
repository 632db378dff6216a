using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Xunit;
using PIECES = SceneCreator.PIECES;

// A small circuit built as the "Editor" and race scenes hold it: a SceneCreator with its start piece and a
// catalogue of piece prefabs, filled from a circuit file; then a car races round it.
public class RaceTests : GameTest
{
    const float R = RaceScene.CurveRadius;

    SceneCreator creator;
    readonly List<string> loaded = new List<string>();

    // GameSetup (numLaps 2; editor mode keeps SceneCreator from setting up a race), the host's ambient and circuit.
    void BuildCircuitScene(bool editor = true)
    {
        RaceScene.Register();
        EngineHost.Build(() =>
        {
            var setup = new GameObject("Singletons").AddComponent<GameSetup>();
            setup.data = new Data { Settings = new SettingsData(), GameInfo = new GameInfo { players = new List<Player>(), numLaps = 2, EditorMode = editor } };
            RaceScene.Ambient(null);
            return creator = RaceScene.Circuit(null);
        });
        EngineHost.RunFrames(1);
    }

    void LoadCircuit01()
    {
        string file = Path.Combine(Application.streamingAssetsPath, "Circuit01.circuit");
        creator.StartCoroutine(SaveCircuit.LoadFile(creator, file, name => loaded.Add(name)));
        Assert.True(EngineHost.RunUntil(() => loaded.Count > 0, 10));
    }

    [Fact]
    public void ACircuitFileLinksEachPieceAfterTheLastAndClosesTheLoop()
    {
        BuildCircuitScene();
        LoadCircuit01();

        var scene = creator.Scene;
        Assert.Equal(new[] { PIECES.SALIDA, PIECES.RECTA_CORTA, PIECES.CURVA_DER, PIECES.CURVA_DER, PIECES.RECTA_LARGA,
            PIECES.CURVA_DER, PIECES.CURVA_DER, PIECES.META }, scene.ConvertAll(t => t.Type));
        for (int i = 1; i < scene.Count; i++)
        {
            Assert.Equal(0f, (scene[i].PrevNode.position - scene[i - 1].NextNode.position).magnitude, 3);
            Assert.Equal(i, scene[i].netPiece.NetworkIndex);
            Assert.True(scene[i].collider.enabled);
        }
        Assert.Same(scene[7], creator.CurrentTrack);
        Assert.True(creator.IsLooped);
        Assert.Equal(0f, (new Vector3(2f * R, 0f, 15f) - scene[4].PrevNode.position).magnitude, 3);
        Assert.Same(scene[0], scene[7].GetNextTrack());
    }

    [Fact]
    public void RemovingPiecesOpensTheLoopAndNeverTakesTheStartPiece()
    {
        BuildCircuitScene();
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
        BuildCircuitScene();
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

        Assert.True(follower.end);
        Assert.Equal(2, follower.Lap);
        Assert.Equal(2, laps);
        Assert.Equal(1, ends);
        Assert.Equal(17, pieces);
        Assert.Same(creator.Scene[0], follower.currentSceneTrack);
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

    // What SceneCreator.StartRace does once the circuit is in and the scene shown, with the host's HUD for one car.
    PositionMgr StartRace(AutomaticDriver local)
    {
        var hud = EngineHost.Build(() =>
        {
            new GameObject("Perception", typeof(Perception));
            return RaceScene.PositionHud(null, 1);
        });
        EngineHost.RunFrames(1);
        Object.FindObjectOfType<Perception>().Init();
        hud.Init();
        hud.driver = local;
        local.activated = true;
        hud.RaceStarted = true;
        return hud;
    }

    [Fact]
    public void TheLocalCarDrivesTwoLapsAndThePositionHudTimesThem()
    {
        BuildCircuitScene();
        LoadCircuit01();
        var car = EngineHost.Build(() => RaceCar(new Vector3(-1f, 0.35f, 1f), Player.PLAYER_CLASS.HUMAN));
        car.OnAttachedDriver();
        var hud = StartRace(car);
        var records = new List<float>();
        int finished = 0, raceEnds = 0;
        hud.OnNewRecord += (m, f) => records.Add(m.GetBestLapTime(f));
        hud.OnFinishCar += (m, f) => finished++;
        hud.OnRaceFinish += m => raceEnds++;
        var lapsText = new List<string>();
        car.follower.OnNewLap += f => lapsText.Add(hud.NumLaps.text);

        Assert.True(EngineHost.RunUntil(() => car.follower.end, 60 * 60));

        Assert.Equal(2, car.follower.Lap);
        Assert.True(car.speed > 20f && car.speed < 56f);
        Assert.Equal(0, car.WheelsOut);
        Assert.InRange(records[0], 3f, 30f);
        Assert.Equal(1, hud.GetMyPosition());
        EngineHost.RunFrames(60);
        Assert.Equal(1, finished);
        Assert.Equal(1, raceEnds);
        Assert.False(hud.RaceStarted);
        Assert.True(car.speed < 1f);
        Assert.Contains(">1<", lapsText[0]);
        Assert.StartsWith("<color=#ffdd00ff>2<", hud.NumLaps.text);
        Assert.Matches(@"^00:00:\d\d$", hud.BestLap.text);
    }

    [Fact]
    public void TurboLiftsTheTopSpeedForTurboTimeOnly()
    {
        BuildCircuitScene();
        LoadCircuit01();
        var car = EngineHost.Build(() => RaceCar(new Vector3(-1f, 0.35f, 1f), Player.PLAYER_CLASS.IA));
        car.OnAttachedDriver();
        car.maxspeedOnTurbo = 80f;
        car.TurboTime = 2f;
        StartRace(car);
        Assert.True(EngineHost.RunUntil(() => car.speed >= 49f, 300));
        Assert.False(car.useTurbo);

        car.UseT();
        Assert.True(car.useTurbo);
        EngineHost.RunFrames(100);
        Assert.True(car.speed > 60f);
        EngineHost.RunFrames(30);
        Assert.False(car.useTurbo);
        Assert.Equal(0f, car.turboBoost);
    }

    [Fact]
    public void TheChassisWrecksTheCarOnceUntilItIsReset()
    {
        var car = EngineHost.Build(() => RaceCar(Vector3.zero, Player.PLAYER_CLASS.IA));
        EngineHost.RunFrames(1);
        var damage = car.damageMgr;
        int wrecks = 0;
        damage.OnDestroyChasis += d => wrecks++;
        var chasis = damage.chasis.GetComponent<BoxCollider>();
        var other = Car(new Vector3(0f, 0f, 2f), new Vector3(0f, 0f, -45f), LayerMask.NameToLayer("CAR"));

        EngineHost.Touch(chasis, other);
        damage.DestroyChasis();
        Assert.Equal(1, wrecks);
        Assert.Equal(1f, damage.chasis.Damage);
        Assert.True(damage.chasis.IsLinked());

        damage.ResetChasis();
        Assert.Equal(0f, damage.chasis.Damage);
        EngineHost.Touch(chasis, other);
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

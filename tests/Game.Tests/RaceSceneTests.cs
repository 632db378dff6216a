using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

// The "Editor" scene as the player reaches it from the main menu: a quick race through the world and circuit lists, the pause
// screen in the race, power-ups and gadgets, a barrier's damage, the circuit's ambience, and the circuit editor saving a
// circuit to the user's own world.
public class RaceSceneTests : GameTest
{
    // The loading screen waits for a key, the scene with it; the scene starts once the key is pressed.
    static void PressAKeyWhenAsked()
    {
        var loading = Object.FindObjectOfType<LoadingScreen>();
        Assert.True(EngineHost.RunUntil(() => loading.anim.GetCurrentAnimatorStateInfo(0).IsName("WaitingToUser"), 600));
        EngineHost.RunFrames(2);
        Assert.False(Object.FindObjectOfType<BaseScene>().activated);
        Assert.Equal(BaseScene.GAMECONTEXT.GC_LOADING, BaseScene.game_context);
        EngineHost.SetKey(KeyCode.X, true);
        EngineHost.RunFrames(2);
        EngineHost.SetKey(KeyCode.X, false);
        Assert.True(EngineHost.RunUntil(() => Object.FindObjectOfType<BaseScene>().activated && loading.hasExited, 300));
        Assert.Equal(BaseScene.GAMECONTEXT.GC_GAME, BaseScene.game_context);
    }

    // As the player goes to a race from the main menu: Quick race, the world, the circuit, the loading screen's key.
    static PositionMgr StartQuickRace()
    {
        ToCircuitsOf("Forest");
        Pick("Circuit01");
        return Race();
    }

    static void ToCircuitsOf(string world)
    {
        Press("QuickRace");
        Shown<WorldSelection>();
        Pick(world);
        Shown<CircuitSelection>();
    }

    static PositionMgr Race()
    {
        PressAKeyWhenAsked();
        var hud = Object.FindObjectOfType<PositionMgr>();
        Assert.True(EngineHost.RunUntil(() => hud.RaceStarted, 120));
        return hud;
    }

    static void Hold(Button button, bool down)
    {
        var data = new PointerEventData(EventSystem.current);
        if (down) ExecuteEvents.Execute(button.gameObject, data, ExecuteEvents.pointerDownHandler);
        else ExecuteEvents.Execute(button.gameObject, data, ExecuteEvents.pointerUpHandler);
    }

    static SettingsInGame Pause()
    {
        GameObject.Find("Pause").GetComponent<Button>().onClick.Invoke();
        SettingsInGame pause = null;
        Assert.True(EngineHost.RunUntil(() => (pause = Object.FindObjectOfType<SettingsInGame>()) != null && pause.IsShown(), 120));
        return pause;
    }

    [Fact]
    public void AQuickRaceSeatsTheGridDrivesItToTheFinishAndGoesBackToTheMenu()
    {
        Launch();
        var info = GameSetup.Singleton.data.GameInfo;
        var paint = GameSetup.Singleton.data.Settings.userData.PlayerData.paintData;
        paint.Chasis = Color.red;
        paint.Ruedas = new Color(0f, 0f, 1f);
        var hud = StartQuickRace();
        Assert.Equal(("Forest", "Circuit01", GameInfo.GAMEMODE.MODE_NORMAL), (info.SelectedWorld, info.SelectedCircuit, info.GameMode));
        Assert.Equal(0, PlayerPrefs.GetInt("QUICK_RACEForest_Index", -1));

        // The circuit file: each piece joined to the end of the one before, numbered for the network, the loop closed.
        var scene = Object.FindObjectOfType<SceneCreator>().Scene;
        Assert.Equal(8, scene.Count);
        for (int i = 1; i < scene.Count; i++)
        {
            Assert.Equal(0f, (scene[i].PrevNode.position - scene[i - 1].NextNode.position).magnitude, 3);
            Assert.Equal(i, scene[i].netPiece.NetworkIndex);
        }
        Assert.Same(scene[0], scene[7].GetNextTrack());

        // One human in the grid with the user's paint, three computer drivers with random paint, each on its own driver.
        Assert.Equal(JsonUtility.ToJson(paint), JsonUtility.ToJson(Assert.Single(info.players, p => p.PlayerClass == Player.PLAYER_CLASS.HUMAN).paintData));
        Assert.All(info.players.FindAll(p => p.PlayerClass == Player.PLAYER_CLASS.IA), p => Assert.True(p.paintData.Chasis != p.paintData.Ruedas && p.paintData.Cristal.a == 1f));
        var cars = Object.FindObjectsOfType<AutomaticDriver>();
        Assert.Equal(4, cars.Length);
        var human = Assert.Single(cars, c => c.Class == Player.PLAYER_CLASS.HUMAN);
        var control = Object.FindObjectOfType<UserControl>();
        Assert.Same(human, control.driver);
        Assert.Same(human, hud.driver);
        Assert.False(human.IA.enabled);
        Assert.All(cars, c => Assert.True(c.activated && c.ragdoll != null && c.ragdoll.transform.parent == c.Chair));
        Assert.Equal(4, cars.Select(c => c.ragdoll.name).Distinct().Count());
        // The place panel tells them apart by their drivers' portraits.
        Assert.Equal(4, cars.Select(c => c.MySprite).Distinct().Count());
        Assert.True(EngineHost.RunUntil(() => hud.Images.Any(i => i.overrideSprite == human.MySprite), 60));

        // The game steers and accelerates the player's car too; the player changes lane and holds the turbo, which
        // lifts the top speed while held.
        EngineHost.RunFrames(120);
        Assert.True(human.speed > 30f);
        var side = human.follower.currentSide;
        control.DirectionControl.onClick.Invoke();
        Assert.NotEqual(side, human.follower.currentSide);
        Hold(control.TurboControl, true);
        EngineHost.RunFrames(5);
        Assert.True(human.useTurbo);
        Assert.True(EngineHost.RunUntil(() => human.speed > human.maxspeed + 5f, 300));
        Hold(control.TurboControl, false);
        EngineHost.RunFrames(2);
        Assert.False(human.useTurbo);
        Assert.Equal(0f, human.turboBoost);

        var finished = new List<TrackFollower>();
        var records = new List<float>();
        var lapsText = new List<string>();
        hud.OnFinishCar += (m, f) => finished.Add(f);
        hud.OnNewRecord += (m, f) => records.Add(m.GetBestLapTime(f));
        human.follower.OnNewLap += f => lapsText.Add(hud.NumLaps.text);
        Assert.True(EngineHost.RunUntil(() => finished.Contains(human.follower), 60 * 60));
        Assert.Equal(3, human.follower.Lap);
        Assert.False(hud.RaceStarted);
        Assert.Equal(finished.Count, hud.GetMyPosition());
        Assert.NotEmpty(records);
        Assert.All(records, r => Assert.InRange(r, 3f, 30f));
        Assert.Contains(">1<", lapsText[0]);
        Assert.StartsWith("<color=#ffdd00ff>3<", hud.NumLaps.text);
        Assert.Matches(@"^00:00:\d\d$", hud.BestLap.text);
        Assert.True(EngineHost.RunUntil(() => human.speed < 1f, 600));

        // Nothing in the game reacts to the player's finish (no result window, reward or stars): the way out is the
        // pause screen's main menu button.
        Pause().GoBackToMenu();
        Assert.True(EngineHost.RunUntil(GameHost.MainMenuShown, 900));
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(0, GameDatabase.Singleton.CircuitsDictionary["Circuit01"].GetStarsInLevel());
    }

    [Fact]
    public void ThePauseScreenFreezesTheRaceAndResumesIt()
    {
        Launch();
        StartQuickRace();
        EngineHost.RunFrames(60);
        var car = Object.FindObjectOfType<UserControl>().driver;

        var pause = Pause();
        Assert.Equal(0f, Time.timeScale);
        var at = car.transform.position;
        EngineHost.RunFrames(30);
        Assert.Equal(at, car.transform.position);
        // The speed bar, still drawn, shows the speed over the top speed with turbo.
        Assert.True(car.speed > 0f);
        Assert.Equal(car.speed / car.maxspeedOnTurbo, Object.FindObjectOfType<SpeedController>().Bar.fillAmount, 4);

        pause.GoBackToGame();
        Assert.True(EngineHost.RunUntil(() => Object.FindObjectOfType<SettingsInGame>() == null, 120));
        Assert.Equal(1f, Time.timeScale);
        EngineHost.RunFrames(30);
        Assert.True((car.transform.position - at).magnitude > 3f);
    }

    // The player's moment to fire a gadget: the car a missile goes for (the next one ahead, or the nearest when the
    // player leads) within 12; a car 3 to 10 ahead on the player's rail for the shovel; one 2.5 to 3.8 behind on it for
    // the fist and the bomb, up to 15 behind for the banana, which stays on the road. The player moves to that car's rail.
    static bool Ready(AutomaticDriver player, GadgetMgr.GADCHETS gadget)
    {
        foreach (var car in Object.FindObjectsOfType<AutomaticDriver>())
        {
            var at = player.transform.InverseTransformPoint(car.transform.position);
            if (car == player || car.retargeting) continue;
            if (gadget == GadgetMgr.GADCHETS.Misil) { if (car == player.perception.GetDriverMoreNearFrom(player) && at.magnitude < 12f) return true; continue; }
            bool inReach = gadget == GadgetMgr.GADCHETS.Pala ? at.z > 3f && at.z < 10f : at.z < -2.5f && at.z > (gadget == GadgetMgr.GADCHETS.Platano ? -15f : -3.8f);
            if (!inReach || Mathf.Abs(at.x) > 3f) continue;
            if (Mathf.Abs(at.x) < 1f) return true;
            if (car.follower.currentSide != player.follower.currentSide) Press("Direction");
        }
        return false;
    }

    // Wrecked (a missile or a bomb), lifted (the shovel), knocked back (the fist) or spun (a banana).
    static bool Thrown(AutomaticDriver car)
    {
        return car.ragdoll.RagdollActivated || car.body.velocity.y > 5f || Vector3.Dot(car.body.velocity, car.transform.forward) < -2f
            || Mathf.Abs(Vector3.Dot(car.body.angularVelocity, car.transform.up)) > 3f;
    }

    [Fact]
    public void ThePlayerPicksUpAPowerUpAndItsGadgetHitsAnotherCar()
    {
        Launch();
        // The same race on every run.
        Random.InitState(1);
        StartQuickRace();
        var control = Object.FindObjectOfType<UserControl>();
        var gadgets = control.driver.gadgetMgr;
        EngineHost.RunFrames(1);
        Assert.False(control.GadgetControl.interactable);

        // A power-up appears on the track ahead of the player, who drives through it: a gadget, its icon on the button.
        Assert.True(EngineHost.RunUntil(() => gadgets.avaibleGadget != -1, 60 * 40));
        Assert.Contains(Object.FindObjectOfType<RandomPowerUpMgr>().gettit, effect => effect.isPlaying);
        EngineHost.RunFrames(1);
        Assert.True(control.GadgetControl.interactable);
        Assert.True(control.Gadgets[gadgets.avaibleGadget].activeSelf);

        // The player fires once a car is in reach.
        Assert.True(EngineHost.RunUntil(() => gadgets.avaibleGadget != -1 && Ready(control.driver, (GadgetMgr.GADCHETS)gadgets.avaibleGadget), 60 * 30));
        var fired = (GadgetMgr.GADCHETS)gadgets.avaibleGadget;
        var others = Object.FindObjectsOfType<AutomaticDriver>().Where(c => c != control.driver && !Thrown(c)).ToList();
        Press("Gadget");
        Assert.Equal(-1, gadgets.avaibleGadget);
        Assert.True(EngineHost.RunUntil(() => others.Any(Thrown), 60 * 6), fired + " missed");
    }

    [Fact]
    public void HittingABarrierDentsThePlayersCarCracksTheWindscreenAndShowsOnTheDamagePanel()
    {
        Launch();
        // The same race on every run.
        Random.InitState(1);
        StartQuickRace();
        var control = Object.FindObjectOfType<UserControl>();
        var car = control.driver;
        var panel = Object.FindObjectOfType<DamageUIMgr>();
        var crack = Object.FindObjectOfType<UserUI>().Cristal;
        var glass = car.damageMgr.cristal;
        var parts = new[] { car.damageMgr.capot, car.damageMgr.parachoques, car.damageMgr.tuboEscape, glass };
        var shapes = parts.Select(p => p.filter.mesh.vertices).ToList();
        EngineHost.RunFrames(1);
        Assert.Equal(panel.Green, panel.Cristal.color);
        Assert.Equal(0f, crack.color.a);

        // The player keeps to the rail of the wall on the long straight while it stands, else to the snowman's (the left
        // one) on the short straight, and runs into it.
        var walls = Object.FindObjectOfType<Walls>();
        var wallSide = walls.Obstacles[walls.Selected].transform.localPosition.x < 0f ? TrackFollower.TRACK_SIDE.TRACK_LEFT : TrackFollower.TRACK_SIDE.TRACK_RIGHT;
        Assert.True(EngineHost.RunUntil(() =>
        {
            var side = walls.transform.parent != null ? wallSide : TrackFollower.TRACK_SIDE.TRACK_LEFT;
            if (car.follower.currentSide != side) control.DirectionControl.onClick.Invoke();
            return glass.Damage >= 0.5f;
        }, 60 * 40));
        Assert.Contains(Enumerable.Range(0, parts.Length), i => !parts[i].filter.mesh.vertices.SequenceEqual(shapes[i]));
        EngineHost.RunFrames(60);
        Assert.True(car.breakMirror.Activated);
        Assert.True(crack.color.a > 0.2f);
        Assert.NotEqual(panel.Green, panel.Cristal.color);
    }

    [Fact]
    public void TheCircuitsAmbientLightsTheRaceAndItsMusicPlaysOnThroughThePause()
    {
        Launch();
        StartQuickRace();
        var ambient = Object.FindObjectOfType<AmbientMgr>().GetCurrentAmbient();
        var sun = Object.FindObjectOfType<SkyMgr>().light;
        EngineHost.RunFrames(60);
        Assert.Equal(ambient.lightData.ambient, RenderSettings.ambientLight);
        Assert.Equal(ambient.skyParameters.SkyBoxName, RenderSettings.skybox.name);
        Assert.InRange(RenderSettings.skybox.GetFloat("_Exposure"), ambient.skyParameters.MinExposure, ambient.skyParameters.MaxExposure + 0.1f);
        Assert.Equal(ambient.lightData.color, sun.color);
        Assert.Equal(ambient.lightData.intensity, sun.intensity);
        var music = Object.FindObjectOfType<AudioCrossFade>().CurrentAudioSource;
        Assert.True(music.isPlaying);
        Assert.Contains(music.clip.name, ambient.MusicNames);
        Assert.Equal(1f, music.volume, 2);
        var engine = Object.FindObjectOfType<UserControl>().driver._audioSource;
        Assert.True(engine.isPlaying);

        // The pause stops the engines' sound, not the music.
        Pause();
        Assert.False(engine.isPlaying);
        Assert.True(music.isPlaying);
    }

    [Fact]
    public void TheEditorBuildsACircuitThatIsSavedToTheUserCircuitsAndRaced()
    {
        Launch();
        Object.FindObjectOfType<MainMenu>().OnPressTrackEditor();
        PressAKeyWhenAsked();
        var creator = Object.FindObjectOfType<SceneCreator>();
        Assert.Empty(Object.FindObjectsOfType<AutomaticDriver>());

        // No editor UI in the game calls CreatePiece: the pieces are added as it would add them.
        var pieces = new[] { "CURVA_DER", "CURVA_DER", "RECTA_CORTA", "CURVA_DER", "CURVA_DER", "META" };
        for (int i = 0; i < pieces.Length; i++) creator.CreatePiece(pieces[i], false, i + 1);
        Assert.True(creator.IsLooped);
        string file = Path.Combine(Application.persistentDataPath, "Mine.circuit");
        SaveCircuit.SaveToFile(file, creator.Scene, creator.AmbMgr.currentIndex);
        GameDatabase.Singleton.AddUserCircuit(new CircuitsData { Name = "Mine", CircuitPath = file });
        GameSetup.Singleton.data.GameInfo.EditorMode = false;
        Pause().GoBackToMenu();
        Assert.True(EngineHost.RunUntil(GameHost.MainMenuShown, 900));
        EngineHost.Shutdown();

        Launch();
        var world = GameDatabase.Singleton.WorldsDictionary["User Circuits"];
        Assert.Equal("Mine", Assert.Single(world.levels).Name);
        // The user's world opens with five stars in the forest.
        GameDatabase.Singleton.CircuitsDictionary["Circuit01"].SetStarsInLevel(3);
        GameDatabase.Singleton.CircuitsDictionary["Circuit02"].SetStarsInLevel(2);
        ToCircuitsOf("User Circuits");
        Pick("Mine");
        Race();
        var scene = Object.FindObjectOfType<SceneCreator>().Scene;
        Assert.Equal(new[] { "SALIDA" }.Concat(pieces), scene.Select(t => t.Type.ToString()));
        Assert.True(Object.FindObjectOfType<SceneCreator>().IsLooped);
    }
}

using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

// The "Editor" scene as the game reaches it from the main menu: a quick race with the computer drivers, the pause
// screen in the race, and the circuit editor saving a circuit to the user's own world.
public class RaceSceneTests : GameTest
{
    void Launch()
    {
        GameHost.Setup(Folder);
        GameHost.Launch();
        Assert.True(EngineHost.RunUntil(GameHost.MainMenuShown, 600));
    }

    // The loading screen waits for a key; the scene starts once it is pressed.
    static void PressAKeyWhenAsked()
    {
        var loading = Object.FindObjectOfType<LoadingScreen>();
        Assert.True(EngineHost.RunUntil(() => loading.anim.GetCurrentAnimatorStateInfo(0).IsName("WaitingToUser"), 600));
        EngineHost.SetKey(KeyCode.X, true);
        EngineHost.RunFrames(2);
        EngineHost.SetKey(KeyCode.X, false);
        Assert.True(EngineHost.RunUntil(() => Object.FindObjectOfType<BaseScene>().activated && loading.hasExited, 300));
        Assert.Equal(BaseScene.GAMECONTEXT.GC_GAME, BaseScene.game_context);
    }

    // What the main menu's Quick race and CircuitSelection's circuit button do (their screens are built elsewhere):
    // the quick race mode, the world and circuit chosen, then GameDatabase.GenerateRace.
    static PositionMgr StartQuickRace(string circuit = "Circuit01")
    {
        Object.FindObjectOfType<MainMenu>().OnPressQuickMatch();
        var info = GameSetup.Singleton.data.GameInfo;
        info.SelectedWorld = GameDatabase.Singleton.CircuitsDictionary[circuit].mWorld;
        info.SelectedCircuit = circuit;
        info.GameMode = GameDatabase.Singleton.CircuitsDictionary[circuit].GameMode;
        GameDatabase.GenerateRace();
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
        var hud = StartQuickRace();

        var cars = Object.FindObjectsOfType<AutomaticDriver>();
        Assert.Equal(4, cars.Length);
        var human = Assert.Single(cars, c => c.Class == Player.PLAYER_CLASS.HUMAN);
        var control = Object.FindObjectOfType<UserControl>();
        Assert.Same(human, control.driver);
        Assert.Same(human, hud.driver);
        Assert.False(human.IA.enabled);
        Assert.All(cars, c => Assert.True(c.activated && c.ragdoll != null && c.ragdoll.transform.parent == c.Chair));
        Assert.Equal(4, cars.Select(c => c.ragdoll.name).Distinct().Count());
        Assert.Equal(8, Object.FindObjectOfType<SceneCreator>().Scene.Count);

        // The game steers and accelerates the player's car too; the player changes lane and holds the turbo.
        EngineHost.RunFrames(120);
        Assert.True(human.speed > 30f);
        var side = human.follower.currentSide;
        control.DirectionControl.onClick.Invoke();
        Assert.NotEqual(side, human.follower.currentSide);
        Hold(control.TurboControl, true);
        EngineHost.RunFrames(5);
        Assert.True(human.useTurbo);
        Hold(control.TurboControl, false);
        EngineHost.RunFrames(2);
        Assert.False(human.useTurbo);

        var finished = new System.Collections.Generic.List<TrackFollower>();
        hud.OnFinishCar += (m, f) => finished.Add(f);
        Assert.True(EngineHost.RunUntil(() => finished.Contains(human.follower), 60 * 60));
        Assert.Equal(3, human.follower.Lap);
        Assert.False(hud.RaceStarted);
        Assert.Equal(finished.Count, hud.GetMyPosition());
        Assert.Matches(@"^00:00:\d\d$", hud.BestLap.text);
        EngineHost.RunFrames(60);
        Assert.True(human.speed < 1f);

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

        pause.GoBackToGame();
        Assert.True(EngineHost.RunUntil(() => Object.FindObjectOfType<SettingsInGame>() == null, 120));
        Assert.Equal(1f, Time.timeScale);
        EngineHost.RunFrames(30);
        Assert.True((car.transform.position - at).magnitude > 3f);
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
        StartQuickRace("Mine");
        var scene = Object.FindObjectOfType<SceneCreator>().Scene;
        Assert.Equal(new[] { "SALIDA" }.Concat(pieces), scene.Select(t => t.Type.ToString()));
        Assert.True(Object.FindObjectOfType<SceneCreator>().IsLooped);
    }
}

using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

// The "Editor" scene as the player reaches it from the main menu: a quick race through the world and circuit lists to its
// end (stars, reward, best lap, back to the circuits and on to the next world), the pause screen in the race, power-ups
// and gadgets, a barrier's damage, the circuit's ambience, and the circuit editor saving a circuit to the user's own world.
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

    internal static PositionMgr Race()
    {
        PressAKeyWhenAsked();
        var hud = Object.FindObjectOfType<PositionMgr>();
        Assert.True(EngineHost.RunUntil(() => hud.RaceStarted, 120));
        return hud;
    }

    internal static void Hold(Button button, bool down)
    {
        var data = new PointerEventData(EventSystem.current);
        if (down) ExecuteEvents.Execute(button.gameObject, data, ExecuteEvents.pointerDownHandler);
        else ExecuteEvents.Execute(button.gameObject, data, ExecuteEvents.pointerUpHandler);
    }

    static float Coins { get { return UserInventory.Singleton.InventoryData.VirtualMoney; } }

    static CircuitItem Entry(string name) { return GameObject.Find(name).GetComponent<CircuitItem>(); }

    static SettingsInGame Pause()
    {
        GameObject.Find("Pause").GetComponent<Button>().onClick.Invoke();
        SettingsInGame pause = null;
        Assert.True(EngineHost.RunUntil(() => (pause = Object.FindObjectOfType<SettingsInGame>()) != null && pause.IsShown(), 120));
        return pause;
    }

    [Fact]
    public void AQuickRaceSeatsTheGridDrivesItToTheFinishAndItsEndGivesTheStarsAndGoesBackToTheCircuits()
    {
        Launch();
        var info = GameSetup.Singleton.data.GameInfo;
        var paint = GameSetup.Singleton.data.Settings.userData.PlayerData.paintData;
        paint.Chasis = Color.red;
        paint.Ruedas = new Color(0f, 0f, 1f);
        // The same races on every run: the player must win the first and not be last in the second.
        Random.InitState(1);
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

        // The player holds the turbo again, to the finish.
        Hold(control.TurboControl, true);
        var finished = new List<TrackFollower>();
        var records = new List<float>();
        var lapsText = new List<string>();
        bool ended = false;
        hud.OnFinishCar += (m, f) => finished.Add(f);
        hud.OnNewRecord += (m, f) => records.Add(m.GetBestLapTime(f));
        hud.OnRaceFinish += m => ended = true;
        human.follower.OnNewLap += f => lapsText.Add(hud.NumLaps.text);
        float coins = Coins;
        Assert.True(EngineHost.RunUntil(() => finished.Contains(human.follower), 60 * 60));
        var heights = cars.Select(c => c.transform.position.y).ToArray();
        Assert.Equal(3, human.follower.Lap);
        Assert.False(hud.RaceStarted);
        Assert.Equal(finished.Count, hud.GetMyPosition());
        Assert.NotEmpty(records);
        Assert.All(records, r => Assert.InRange(r, 3f, 30f));
        Assert.Contains(">1<", lapsText[0]);
        Assert.StartsWith("<color=#ffdd00ff>3<", hud.NumLaps.text);
        Assert.Matches(@"^00:00:\d\d$", hud.BestLap.text);

        // The win gives the circuit's three stars and its reward, shown in the race; the best lap is kept.
        var circuit = GameDatabase.Singleton.CircuitsDictionary["Circuit01"];
        Assert.Equal(1, hud.GetMyPosition());
        Assert.Equal(3, circuit.GetStarsInLevel());
        Assert.Equal(coins + 50, Coins);
        Assert.Equal("50 Gadires", Rewards.Singleton.RewardText.text);
        Assert.True(EngineHost.RunUntil(() => Rewards.Singleton.IsInUse, 60));
        float best = hud.GetBestLapTime(human.follower);
        Assert.Equal(best, circuit.GetBestLap());

        // The reward stops the cars where they stand on the road; the race ends when it has been seen, every car placed,
        // and the game goes back to the circuit list, where the stars have opened the second circuit.
        Assert.True(EngineHost.RunUntil(() => ended, 60 * 10));
        Assert.All(cars.Select((c, i) => c.transform.position.y - heights[i]), fall => Assert.InRange(fall, -0.5f, 0.5f));
        Assert.Equal(4, hud.arrivedCars.Count);
        Assert.Same(human.follower, hud.arrivedCars[0]);
        Assert.True(EngineHost.RunUntil(() => Object.FindObjectOfType<CircuitSelection>() is CircuitSelection s && s.IsShown() && Object.FindObjectOfType<LoadingScreen>().hasExited, 900));
        Assert.Equal("3", StarsUpdate.Singleton.stars.text);
        Assert.Equal(3, Entry("Circuit01").Stars.Count(star => star.activeSelf));
        Assert.Equal(CircuitsData.GetFormatedTime(best), Entry("Circuit01").BestTime.text);
        Assert.False(Entry("Circuit02").Lock.activeSelf);
        Assert.Equal("Time trial", Entry("Circuit02").Description.text);

        // The second circuit's time trial: the stars the HUD lit for the first lap's time (two) are the circuit's;
        // no reward. The player is not last, and the race ends with every car placed in arrival order.
        Pick("Circuit02");
        Assert.Equal(("Circuit02", GameInfo.GAMEMODE.MODE_TIME_TRIAL), (info.SelectedCircuit, info.GameMode));
        hud = Race();
        human = hud.driver;
        Hold(Object.FindObjectOfType<UserControl>().TurboControl, true);
        finished.Clear();
        ended = false;
        hud.OnFinishCar += (m, f) => finished.Add(f);
        hud.OnRaceFinish += m => ended = true;
        Assert.True(EngineHost.RunUntil(() => ended, 60 * 60));
        Assert.Equal(4, finished.Count);
        Assert.NotSame(human.follower, finished[3]);
        Assert.Equal(finished, hud.arrivedCars);
        var row = hud.Stars[finished.IndexOf(human.follower)];
        Assert.Equal((true, true, false), (row.star1.gameObject.activeSelf, row.star2.gameObject.activeSelf, row.star3.gameObject.activeSelf));
        Assert.Equal(2, GameDatabase.Singleton.CircuitsDictionary["Circuit02"].GetStarsInLevel());
        Assert.Equal(coins + 50, Coins);

        // Five stars in the forest: back at the circuit list the new world is announced; its OK leaves the player on
        // the list (the forest's last circuit is still to race), and asks whether the player likes the game, whose Yes
        // opens the rating prompt. The world list shows the new world open.
        Shown<CircuitSelection>();
        var popup = Object.FindObjectOfType<UnblockNewWorld>();
        Assert.True(EngineHost.RunUntil(() => popup.IsInUse, 900));
        Assert.Equal("A new world is open!", popup.text.text);
        popup.OnStartSelectedButton.GetComponent<Button>().onClick.Invoke();
        Assert.True(EngineHost.RunUntil(() => DoYouLikeThisGame.Singleton.IsInUse, 120));
        Assert.True(Object.FindObjectOfType<CircuitSelection>().IsShown());
        DoYouLikeThisGame.Singleton.OnStartSelectedButton.GetComponent<Button>().onClick.Invoke();
        Assert.True(EngineHost.RunUntil(() => PleaseRateUs.Singleton.IsInUse, 120));
        Press("Back");
        Shown<WorldSelection>();
        Assert.False(Entry("User Circuits").Lock.activeSelf);
        // The new world is announced once.
        Pick("Forest");
        Shown<CircuitSelection>();
        EngineHost.RunFrames(30);
        Assert.False(Object.FindObjectOfType<UnblockNewWorld>().IsInUse);
    }

    // The forest's third circuit, open from the start, is won by knocking down snowmen (one on the left rail of each of
    // its three short straights): the HUD counts the player's hits against the top goal and lights a star at each
    // goal, and the finish keeps the stars lit. A race kept off the snowmen's rail keeps none.
    [Fact]
    public void TheSnowmanCircuitCountsThePlayersHitsAndTheFinishKeepsTheStarsTheyLit()
    {
        Launch();
        var circuit = GameDatabase.Singleton.CircuitsDictionary["Circuit03"];
        // The first circuit won as races leave it.
        GameDatabase.Singleton.CircuitsDictionary["Circuit01"].SetStarsInLevel(3);
        ToCircuitsOf("Forest");
        Assert.False(Entry("Circuit03").Lock.activeSelf);
        Assert.Equal("Knock down the snowmen", Entry("Circuit03").Description.text);

        Assert.Equal(new[] { "0/3 0" }, SnowmanRace(TrackFollower.TRACK_SIDE.TRACK_RIGHT));
        Assert.Equal(0, circuit.GetStarsInLevel());

        float coins = Coins;
        Assert.Equal(new[] { "0/3 0", "1/3 1", "2/3 2", "3/3 3" }, SnowmanRace(TrackFollower.TRACK_SIDE.TRACK_LEFT));
        Assert.Equal(3, circuit.GetStarsInLevel());
        Assert.Equal(coins + 100, Coins);

        // Five stars in the forest with its last circuit raced: the new world's OK goes to the world list.
        var popup = Object.FindObjectOfType<UnblockNewWorld>();
        Assert.True(EngineHost.RunUntil(() => popup.IsInUse, 900));
        popup.OnStartSelectedButton.GetComponent<Button>().onClick.Invoke();
        Shown<WorldSelection>();
        Assert.False(Entry("User Circuits").Lock.activeSelf);
    }

    // Races the snowman circuit from its list, the player on the given rail with the turbo held, to the finish, where
    // the stars lit on the player's row are its hits, and back to the list, which shows them; gives the HUD's count and
    // stars lit on the player's row as they changed.
    static List<string> SnowmanRace(TrackFollower.TRACK_SIDE side)
    {
        // The same race on every run.
        Random.InitState(1);
        Pick("Circuit03");
        Assert.Equal(GameInfo.GAMEMODE.MODE_KILL_TO_SNOWMAN, GameSetup.Singleton.data.GameInfo.GameMode);
        var hud = Race();
        var control = Object.FindObjectOfType<UserControl>();
        var car = control.driver;
        Hold(control.TurboControl, true);
        var seen = new List<string>();
        int atFinish = -1;
        hud.OnFinishCar += (m, f) => { if (f == car.follower) atFinish = Lit(hud.Stars[hud.GetMyPosition() - 1]); };
        Assert.True(EngineHost.RunUntil(() =>
        {
            if (car.follower.currentSide != side) control.DirectionControl.onClick.Invoke();
            int row = hud.GetMyPosition() - 1;
            string now = hud.ExtraNumbers[row].text + " " + Lit(hud.Stars[row]);
            if (hud.RaceStarted && (seen.Count == 0 || seen[seen.Count - 1] != now)) seen.Add(now);
            return atFinish >= 0;
        }, 60 * 90));
        Assert.Equal(car.ImpactedSnowMans.Count, atFinish);
        Assert.True(EngineHost.RunUntil(() => Object.FindObjectOfType<CircuitSelection>() is CircuitSelection s && s.IsShown() && Object.FindObjectOfType<LoadingScreen>().hasExited, 60 * 30));
        Assert.Equal(atFinish, Entry("Circuit03").Stars.Count(star => star.activeSelf));
        return seen;
    }

    static int Lit(StarsTransforms row) { return new[] { row.star1, row.star2, row.star3 }.Count(star => star.gameObject.activeSelf); }

    [Fact]
    public void ThePauseScreenFreezesTheRaceResumesItAndLeavesItThroughAnAdvert()
    {
        Launch();
        StartQuickRace();
        EngineHost.RunFrames(60);
        var car = Object.FindObjectOfType<UserControl>().driver;

        var pause = Pause();
        Assert.Equal(0f, Time.timeScale);
        // The language list shows the game's language and applies a choice.
        Assert.Equal("English", pause.Language.options[pause.Language.value].text);
        pause.Language.value = 0;
        Assert.Equal(SystemLanguage.Spanish, GameSetup.Singleton.data.Settings.language);
        Assert.Equal("Continuar", pause.transform.Find("BackToGame/Label").GetComponent<Text>().text);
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

        // Leaving the race shows an advert: on a draw over the in-house advert's share, the ad network's.
        EngineHost.MakeAdsReady(true);
        Pause();
        Random.InitState(1);
        Press("BackToMenu");
        Assert.Contains("Event: UNITY ADS | Normal | Completed | 0", EngineHost.AnalyticsHits);
        Assert.True(EngineHost.RunUntil(GameHost.MainMenuShown, 900));
    }

    // The computer drivers read the circuit ahead of them: whether the piece after the next is a curve, and, once their
    // look-ahead reaches into a right curve from its left rail (driven at 0.8 of the top speed with turbo), they brake
    // by the gap to that speed.
    [Fact]
    public void ComputerDriversReadTheCurvesAhead()
    {
        Launch();
        // The same race on every run.
        Random.InitState(1);
        var player = StartQuickRace().driver;
        Hold(Object.FindObjectOfType<UserControl>().TurboControl, true);
        var scene = Object.FindObjectOfType<SceneCreator>().Scene;
        var drivers = Object.FindObjectsOfType<AutomaticDriver>().Where(c => c.IA.enabled).ToList();
        bool Curve(int i) { var type = scene[i % scene.Count].Type; return type == SceneCreator.PIECES.CURVA_DER || type == SceneCreator.PIECES.CURVA_IZQ; }
        var brakes = new List<(float brake, float gap)>();
        Assert.True(EngineHost.RunUntil(() =>
        {
            foreach (var car in drivers)
            {
                var follower = car.follower;
                int i = scene.IndexOf(follower.currentSceneTrack);
                if (follower.AdvanceInCurrentPiece > 0.3f && follower.AdvanceInCurrentPiece < 0.7f)
                    Assert.Equal(Curve(i + 2), car.IA.nextnextIsACurve);
                float curveSpeed = 0.8f * car.maxspeedOnTurbo;
                if (!Curve(i) && scene[(i + 1) % scene.Count].Type == SceneCreator.PIECES.CURVA_DER && follower.currentSide == TrackFollower.TRACK_SIDE.TRACK_LEFT
                    && follower.AdvanceInCurrentPiece + car.speed / 240f > 1.02f && car.speed > curveSpeed + 2f)
                    brakes.Add((car.brakeInput, (car.speed - curveSpeed) / car.maxspeed));
            }
            return player.follower.end;
        }, 60 * 60));
        Assert.True(brakes.Count > 20 && brakes.Count(b => Mathf.Abs(b.brake - b.gap) < 0.03f) > brakes.Count * 3 / 4);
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

        // The finish saves the damage: the garage, opened from the circuit list, shows it and repairs the windscreen
        // for its price (20), only with enough coins.
        Hold(control.TurboControl, true);
        Assert.True(EngineHost.RunUntil(() => Object.FindObjectOfType<CircuitSelection>() is CircuitSelection s && s.IsShown(), 60 * 90));
        Press("EditPlayer");
        EditPlayer editor = null;
        Assert.True(EngineHost.RunUntil(() => (editor = Object.FindObjectOfType<EditPlayer>()) != null && editor.IsShown() && editor.lastLoadedCar != null, 600));
        var bar = editor.CristalSliderEx.material;
        Assert.True(bar.GetFloat("_Range") >= 0.5f);
        Assert.True(editor.CristalRepairButton.interactable);
        UserInventory.Singleton.InventoryData.VirtualMoney = 10;
        Press("CristalRepair");
        EngineHost.RunFrames(90);
        Assert.Equal(10, Coins);
        Assert.True(bar.GetFloat("_Range") >= 0.5f);
        UserInventory.Singleton.InventoryData.VirtualMoney = 100;
        Press("CristalRepair");
        Assert.Equal(80, Coins);
        Assert.True(EngineHost.RunUntil(() => bar.GetFloat("_Range") == 0f, 600));
        EngineHost.RunFrames(10);
        Assert.Equal(0f, JsonUtility.FromJson<CarDamage>(File.ReadAllText(editor.loadSave.GetPath() + "Damage.json")).GetElementDamage("cristal").damage);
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
    public void TheEditorsButtonsBuildACircuitThatIsSavedToTheUserCircuitsAndRaced()
    {
        Launch();
        Press("TrackEditor");
        PressAKeyWhenAsked();
        var creator = Object.FindObjectOfType<SceneCreator>();
        Assert.Empty(Object.FindObjectsOfType<AutomaticDriver>());

        // A piece's button adds it after the last one, and one laid over another comes off again (the fourth left
        // curve crosses the straight); the last comes off, and the whole circuit but the start.
        Press("Add RECTA_LARGA");
        for (int i = 0; i < 4; i++) Press("Add CURVA_IZQ");
        EngineHost.RunFrames(3);
        Assert.Equal(new[] { "SALIDA", "RECTA_LARGA", "CURVA_IZQ", "CURVA_IZQ", "CURVA_IZQ" }, creator.Scene.Select(t => t.Type.ToString()));
        Assert.Equal(0f, (creator.Scene[2].PrevNode.position - creator.Scene[1].NextNode.position).magnitude, 3);
        Assert.Equal(0f, (new Vector3(-10f, 0f, 15f) - creator.CurrentTrack.NextNode.position).magnitude, 3);
        Press("RemoveLast");
        Assert.Same(creator.Scene[3], creator.CurrentTrack);
        Press("Clear");
        Assert.Single(creator.Scene);

        // An open circuit is not saved; a closed one is, under its typed name.
        var name = Object.FindObjectOfType<InputField>();
        name.text = "Open";
        Press("Add RECTA_CORTA");
        Press("Save");
        Press("Clear");
        var pieces = new[] { "CURVA_DER", "CURVA_DER", "RECTA_CORTA", "CURVA_DER", "CURVA_DER", "META" };
        foreach (var piece in pieces) Press("Add " + piece);
        Assert.True(creator.IsLooped);
        name.text = "Mine";
        Press("Save");
        Assert.Equal(new[] { "Mine.circuit" }, Directory.GetFiles(Application.persistentDataPath, "*.circuit").Select(Path.GetFileName));

        // Listed and raced in the same run, and the panel is the editor's only.
        Pause().GoBackToMenu();
        Assert.True(EngineHost.RunUntil(GameHost.MainMenuShown, 900));
        // The user's world opens with five stars in the forest.
        GameDatabase.Singleton.CircuitsDictionary["Circuit01"].SetStarsInLevel(3);
        GameDatabase.Singleton.CircuitsDictionary["Circuit02"].SetStarsInLevel(2);
        ToCircuitsOf("User Circuits");
        Assert.Equal("Mine", GameObject.Find("Mine").GetComponent<CircuitItem>().Title.text);
        // The same race on every run: from the grid's back row the player may not catch the computer drivers.
        Random.InitState(1);
        Pick("Mine");
        Race();
        creator = Object.FindObjectOfType<SceneCreator>();
        Assert.Equal(new[] { "SALIDA" }.Concat(pieces), creator.Scene.Select(t => t.Type.ToString()));
        Assert.True(creator.IsLooped);
        Assert.Null(GameObject.Find("EditorPanel"));

        // Won with the turbo held: the user's circuit keeps its stars; it has no reward to give.
        float coins = Coins;
        Hold(Object.FindObjectOfType<UserControl>().TurboControl, true);
        Assert.True(EngineHost.RunUntil(() => Object.FindObjectOfType<CircuitSelection>() is CircuitSelection s && s.IsShown(), 60 * 90));
        Assert.Equal(3, GameDatabase.Singleton.CircuitsDictionary["Mine"].GetStarsInLevel());
        Assert.Equal(coins, Coins);

        EngineHost.Shutdown();
        Launch();
        Assert.Equal("Mine", Assert.Single(GameDatabase.Singleton.WorldsDictionary["User Circuits"].levels).Name);

        // Its bin deletes it: the file, the entry and its name.
        ToCircuitsOf("User Circuits");
        GameObject.Find("Mine").transform.Find("Bin").GetComponent<Button>().onClick.Invoke();
        Assert.Empty(Directory.GetFiles(Application.persistentDataPath, "*.circuit"));
        Assert.Empty(GameDatabase.Singleton.WorldsDictionary["User Circuits"].levels);
        Assert.False(GameDatabase.Singleton.CircuitsDictionary.ContainsKey("Mine"));
    }

    // The "Random Circuits" world's quick race and a league day there each race a circuit built at random from the
    // catalogue, closed by the finish piece unless it loops.
    [Fact]
    public void QuickRacesAndLeagueDaysInRandomCircuitsRaceAGeneratedCircuit()
    {
        Launch();
        ToCircuitsOf("Random Circuits");
        Pick("RandomCircuit");
        Race();
        AssertGenerated();

        Pause().GoBackToMenu();
        Assert.True(EngineHost.RunUntil(GameHost.MainMenuShown, 900));
        Press("StoryMode");
        Shown<WorldSelection>();
        Pick("Random Circuits");
        Shown<TournamentScreen>();
        Press("NextMatch");
        Assert.Null(GameSetup.Singleton.data.GameInfo.SelectedCircuit);
        Race();
        AssertGenerated();
        // The day is counted when the race ends, back in the league.
        Assert.True(EngineHost.RunUntil(() => Object.FindObjectOfType<TournamentScreen>() != null, 60 * 90));
        Shown<TournamentScreen>();
        Assert.Equal(1, GameSetup.Singleton.data.Settings.userData.Tournament.currentDay);
    }

    // Won in a random circuit, the second car is the user's: the garage offers the cars, the one picked is raced, also
    // after a new start.
    [Fact]
    public void TheRandomCircuitsRewardIsACarThatThePlayerPicksInTheGarageAndRaces()
    {
        Launch();
        // The same circuit and race on every run: the player wins it, with every part of the car wrecked.
        Random.InitState(1);
        ToCircuitsOf("Random Circuits");
        Pick("RandomCircuit");
        Race();
        Hold(Object.FindObjectOfType<UserControl>().TurboControl, true);
        Assert.True(EngineHost.RunUntil(() => Rewards.Singleton.IsInUse, 60 * 90));
        Assert.Equal("Turtle car", Rewards.Singleton.RewardText.text);
        Assert.True(EngineHost.RunUntil(() => Object.FindObjectOfType<CircuitSelection>() is CircuitSelection s && s.IsShown(), 60 * 30));

        // Two cars: Next steps through them (the driver's button takes it to the drivers); the one shown is kept.
        var editor = GarageScreensTests.OpenEditor();
        Assert.True(editor.EditPlayerButton.interactable);
        Assert.Equal("CocheCaracol(Clone)", editor.lastLoadedCar.name);
        Assert.All(GarageScreens.Parts, part => Assert.False(editor.lastLoadedCar.transform.Find(part).gameObject.activeSelf));
        var firstSkin = editor.mainTexture;
        Press("Next");
        Assert.True(EngineHost.RunUntil(() => editor.lastLoadedCar != null && editor.lastLoadedCar.name == "CocheTortuga(Clone)", 600));
        // The first car's copy of its skin went with it.
        Assert.True(firstSkin == null && editor.mainTexture != null);
        Press("Back");
        Shown<CircuitSelection>();

        EngineHost.Shutdown();
        Launch();
        StartQuickRace();
        Assert.Equal("CocheTortuga(Clone)", Object.FindObjectOfType<UserControl>().driver.name);
    }

    // Each piece joined to the one before and none laid over another (their volumes apart); the player's car reaches
    // the finish, and a driver thrown onto the last piece takes no piece off the race's circuit.
    static void AssertGenerated()
    {
        var scene = Object.FindObjectOfType<SceneCreator>().Scene;
        Assert.True(scene.Count > 3);
        Assert.True(Object.FindObjectOfType<SceneCreator>().IsLooped || scene[scene.Count - 1].Type == SceneCreator.PIECES.META);
        for (int i = 1; i < scene.Count; i++)
            Assert.Equal(0f, (scene[i].PrevNode.position - scene[i - 1].NextNode.position).magnitude, 3);
        for (int i = 0; i < scene.Count; i++)
            for (int j = i + 1; j < scene.Count; j++)
            {
                Bounds a = scene[i].collider.bounds, b = scene[j].collider.bounds;
                Assert.False(a.min.x <= b.max.x && b.min.x <= a.max.x && a.min.y <= b.max.y && b.min.y <= a.max.y && a.min.z <= b.max.z && b.min.z <= a.max.z, i + " " + j);
            }
        int count = scene.Count;
        Car(scene[count - 1].transform.TransformPoint(new Vector3(0f, 1f, 2.5f)), new Vector3(0f, -5f, 0f), LayerMask.NameToLayer("RAGDOLL"));
        var human = Object.FindObjectOfType<UserControl>().driver;
        Assert.True(EngineHost.RunUntil(() => human.follower.end, 60 * 90));
        Assert.Equal(count, scene.Count);
    }
}

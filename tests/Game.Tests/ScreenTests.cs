using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class ScreenTests : GameTest
{
    static T Child<T>(string name, Transform parent) where T : Component
    {
        return Obj(name, Vector3.zero, parent, typeof(T)).GetComponent<T>();
    }

    static Button WorldButton(Transform scroll, string world)
    {
        return scroll.Find(world).GetComponentInChildren<Button>();
    }

    [Fact]
    public void WorldSelectionKeepsAWorldLockedUntilThePreviousHasTheStarsAndRoutesByGameMode()
    {
        Menu.Core();
        EngineHost.Build(() =>
        {
            var db = new GameObject("Database").AddComponent<GameDatabase>();
            var snow = new WorldData { Name = "Snow", pWorld = "", IsBlockable = true, StarsToUnblockNextLevel = 2 };
            snow.levels.Add(new CircuitsData { Name = "Snow1" });
            var desert = new WorldData { Name = "Desert" };
            desert.levels.Add(new CircuitsData { Name = "Desert1" });
            db.WorldData.AddRange(new[] { snow, desert });
            return db;
        });
        PlayerPrefs.SetInt("Snow1_Stars", 1);
        var item = EngineHost.RegisterPrefab("Items/World", () =>
        {
            var root = new GameObject("Item");
            Child<Button>("Main", root.transform);
            var ci = root.AddComponent<CircuitItem>();
            ci.Title = Child<Text>("Title", root.transform);
            ci.Description = Child<Text>("Description", root.transform);
            ci.bin = Child<Button>("Bin", root.transform);
            ci.PhotoImage = Child<Image>("Photo", root.transform);
            ci.Lock = new GameObject("Lock");
            ci.Lock.transform.SetParent(root.transform);
            ci.NeedStars = Child<Text>("Need", ci.Lock.transform);
            return root;
        });
        var mgr = Menu.Screens("CircuitSelection", "TournamentScreen", "Multiplayer_Server");
        var scroll = EngineHost.Build(() =>
        {
            var go = new GameObject("Worlds", typeof(Animator));
            var ws = go.AddComponent<WorldSelection>();
            ws.ToInstantiate = item.transform;
            ws.ScrollParent = new GameObject("Scroll").transform;
            ws.ScreenMgr = mgr;
            return ws.ScrollParent;
        });
        EngineHost.RunFrames(1);
        var desertItem = scroll.Find("Desert").GetComponent<CircuitItem>();
        Assert.True(desertItem.IsBlocked && desertItem.Lock.activeSelf);
        Assert.Equal("2", desertItem.NeedStars.text);
        Assert.False(scroll.Find("Snow").GetComponent<CircuitItem>().Lock.activeSelf);

        GameSetup.MultiplayerMode = false;
        GameSetup.GameMode = GameSetup.GAME_MODE.QUICK_RACE;
        WorldButton(scroll, "Desert").onClick.Invoke();
        Assert.Null(Menu.Loaded(mgr));
        Assert.Null(GameSetup.Singleton.data.GameInfo.SelectedWorld);
        WorldButton(scroll, "Snow").onClick.Invoke();
        Assert.Equal("Screens/CircuitSelection", Menu.Loaded(mgr));
        Assert.Equal("Snow", GameSetup.Singleton.data.GameInfo.SelectedWorld);

        // The lock is looked at again on the click.
        PlayerPrefs.SetInt("Snow1_Stars", 2);
        GameSetup.GameMode = GameSetup.GAME_MODE.TOURNAMENT_MODE;
        WorldButton(scroll, "Desert").onClick.Invoke();
        Assert.Equal("Screens/TournamentScreen", Menu.Loaded(mgr));
        Assert.Equal("Desert", GameSetup.Singleton.data.GameInfo.SelectedWorld);

        GameSetup.MultiplayerMode = true;
        WorldButton(scroll, "Snow").onClick.Invoke();
        Assert.Equal("Screens/Multiplayer_Server", Menu.Loaded(mgr));
        GameSetup.MultiplayerMode = false;
        GameSetup.GameMode = GameSetup.GAME_MODE.NONE;
    }

    [Fact]
    public void SettingsInGameButtonOpensThePauseScreen()
    {
        Menu.Core();
        GameSetup.MultiplayerMode = false;
        var mgr = Menu.Screens("SettingsInGame");
        var pause = EngineHost.Build(() =>
        {
            var b = new GameObject("Pause", typeof(Button)).AddComponent<SettingsInGameButton>();
            b.ScreenMgr = mgr;
            return b.GetComponent<Button>();
        });
        pause.onClick.Invoke();
        Assert.Equal("Screens/SettingsInGame", Menu.Loaded(mgr));
    }

    [Fact]
    public void MusicPlayListPlaysTheSongsInOrderAndLetsOtherMusicBe()
    {
        var scene = Menu.Core();
        var fade = EngineHost.Build(() =>
        {
            var go = new GameObject("Music", typeof(AudioSource), typeof(AudioSource));
            var f = go.AddComponent<AudioCrossFade>();
            f.Player1 = go.GetComponents<AudioSource>()[0];
            f.Player2 = go.GetComponents<AudioSource>()[1];
            f.loop = false;
            var list = go.AddComponent<MusicPlayList>();
            list.crossFade = f;
            list.Songs.AddRange(new[] { "Music/A", "Music/B", "Music/C" });
            return f;
        });
        EngineHost.RunFrames(1);
        var heard = new List<string>();
        scene.PlayNext();
        for (int i = 0; i < 8 && heard.Count < 5; i++)
        {
            var name = fade.GetCurrentAudio().name;
            if (heard.Count == 0 || heard[heard.Count - 1] != name) heard.Add(name);
            EngineHost.RunFrames(1);
        }
        Assert.Equal(new[] { "A", "B", "C", "A", "B" }, heard);

        fade.PlayMusic(fade, Resources.Load<AudioClip>("Music/Race"));
        EngineHost.RunFrames(5);
        Assert.Equal("Race", fade.GetCurrentAudio().name);
    }

    [Fact]
    public void ButtonExtensionTimesTheHoldAndEndsItOnReleaseOrSwitchOff()
    {
        var turbo = new GameObject("Turbo", typeof(Button)).AddComponent<ButtonExtension>();
        ExecuteEvents.Execute(turbo.gameObject, new PointerEventData(null), ExecuteEvents.pointerDownHandler);
        EngineHost.RunFrames(30);
        Assert.True(turbo.isPressed);
        Assert.Equal(0.5f, turbo.Intensity, 2);

        ExecuteEvents.Execute(turbo.gameObject, new PointerEventData(null), ExecuteEvents.pointerUpHandler);
        EngineHost.RunFrames(5);
        Assert.False(turbo.isPressed);
        Assert.Equal(0f, turbo.Intensity);

        ExecuteEvents.Execute(turbo.gameObject, new PointerEventData(null), ExecuteEvents.pointerDownHandler);
        EngineHost.RunFrames(5);
        turbo.gameObject.SetActive(false);
        Assert.False(turbo.isPressed);
        Assert.Equal(0f, turbo.Intensity);
    }

    [Fact]
    public void MultiImageButtonTintsItsShownIconsAndGivesHiddenOnesTheirColourBack()
    {
        Image first = null, second = null;
        var button = EngineHost.Build(() =>
        {
            var go = new GameObject("Gadget");
            first = Child<Image>("Bomb", go.transform);
            first.color = Color.red;
            second = Child<Image>("Missile", go.transform);
            second.color = Color.green;
            second.gameObject.SetActive(false);
            return go.AddComponent<MultiImageButton>();
        });
        EngineHost.RunFrames(1);
        Assert.Equal(Color.red, first.color);

        button.interactable = false;
        EngineHost.RunFrames(1);
        Assert.Equal(new Color(0.78f, 0f, 0f, 0.5f), first.color);

        first.gameObject.SetActive(false);
        second.gameObject.SetActive(true);
        button.Recalculate();
        Assert.Equal(Color.red, first.color);
        Assert.Equal(new Color(0f, 0.78f, 0f, 0.5f), second.color);
    }

    [Fact]
    public void SpeedControllerFillsTheBarWithTheSpeedOverTheTurboTopSpeed()
    {
        var car = new GameObject("Car");
        car.SetActive(false);
        var driver = car.AddComponent<AutomaticDriver>();
        driver.maxspeedOnTurbo = 120f;
        driver.speed = 90f;
        var meter = new GameObject("Speed", typeof(Image)).AddComponent<SpeedController>();
        meter.Bar = meter.GetComponent<Image>();
        meter.driver = driver;
        EngineHost.RunFrames(1);
        Assert.Equal(0.75f, meter.Bar.fillAmount, 3);
    }

    [Fact]
    public void TriggerCallbacksTellWhatEnteredTheTrigger()
    {
        var pickup = Obj("PowerUp", Vector3.zero, null, typeof(SphereCollider), typeof(TriggerCallbacks));
        pickup.GetComponent<SphereCollider>().isTrigger = true;
        var seen = new List<string>();
        pickup.GetComponent<TriggerCallbacks>().OnEnterEvt += (m, other) => seen.Add(m.name + " " + other.name);
        EngineHost.Touch(pickup.GetComponent<SphereCollider>(), Car(Vector3.zero, Vector3.zero, 0));
        Assert.Equal(new[] { "PowerUp Car" }, seen);
    }

    [Fact]
    public void PaintCarTintsEachPartOfTheSkinThatThePaintMapMarks()
    {
        var skin = new Texture2D(6, 1) { name = "Skin" };
        for (int x = 0; x < 6; x++) skin.SetPixel(x, 0, new Color(0.5f, 0.5f, 0.5f, 1f));
        var map = new Texture2D(3, 1);
        map.SetPixel(0, 0, Color.red);
        map.SetPixel(1, 0, new Color(0f, 1f, 1f));
        map.SetPixel(2, 0, Color.white);
        var body = EngineHost.Build(() =>
        {
            var go = new GameObject("Car");
            var r = Child<MeshRenderer>("Body", go.transform);
            r.material = new Material((Shader)null);
            var paint = go.AddComponent<PaintCar>();
            paint.text = skin;
            paint.mat = new Material((Shader)null);
            paint.mat.SetTexture("_SecTex", map);
            paint.data = new CarPaintData { Chasis = new Color(0f, 0f, 1f), Cristal = Color.red };
            return r;
        });

        var painted = (Texture2D)body.material.mainTexture;
        Assert.Equal("Skin_CREATED", painted.name);
        Assert.Equal(new Color(0f, 0f, 0.5f, 1f), painted.GetPixel(1, 0));
        Assert.Equal(new Color(0.5f, 0f, 0f, 1f), painted.GetPixel(2, 0));
        Assert.Equal(new Color(0.5f, 0.5f, 0.5f, 1f), painted.GetPixel(5, 0));
    }

    [Fact]
    public void AIsGetRandomPaintAndTheUserSlotCopiesTheUsersPaint()
    {
        Menu.Core();
        var info = GameSetup.Singleton.data.GameInfo;
        for (int i = 0; i < 4; i++) info.players.Add(new Player());
        var mine = new CarPaintData { Chasis = Color.red, Cristal = new Color(0f, 0f, 1f), Parachoques = Color.green, Capo = Color.black, TuboDeEscape = new Color(0.5f, 0.5f, 0.5f), Ruedas = new Color(1f, 0.92f, 0.016f) };
        GameSetup.Singleton.data.Settings.userData.PlayerData = new PlayerInfo { paintData = mine };
        new GameObject("Database").AddComponent<GameDatabase>();
        Random.InitState(4);

        GameDatabase.SetRandomPlayersData();

        var human = info.players.FindAll(p => p.PlayerClass == Player.PLAYER_CLASS.HUMAN);
        Assert.Single(human);
        Assert.Equal(JsonUtility.ToJson(mine), JsonUtility.ToJson(human[0].paintData));
        var ai = info.players.Find(p => p.PlayerClass == Player.PLAYER_CLASS.IA).paintData;
        Assert.NotEqual(ai.Chasis, ai.Ruedas);
        Assert.Equal(1f, ai.Cristal.a);
    }

    [Fact]
    public void EyeMagicGlassesSwitchTheStereoscopicRenderingOnAndOff()
    {
        Menu.Core();
        Camera ui = null;
        EngineHost.Build(() =>
        {
            ui = new GameObject("UICamera", typeof(Camera)).GetComponent<Camera>();
            var fsv = new GameObject("Stereo").AddComponent<FalseStereoscopicVision>();
            fsv.UICamera = ui;
            fsv.RenderTextures = new List<RenderTexture>();
            fsv.Materials = new List<Material>();
            fsv.RenderPlanes = new List<GameObject>();
            return new GameObject("Watcher").AddComponent<FalseStereiscopicVisionWatcher>().falseStereoscopic = fsv;
        });
        EngineHost.RunFrames(2);
        Assert.True(ui.enabled);

        GameSetup.Singleton.data.Settings.glassesMode = StereoscopicVision.STEREOSCOPIC_TYPE.eye_magic;
        EngineHost.RunFrames(1);
        Assert.False(ui.enabled);

        GameSetup.Singleton.data.Settings.glassesMode = StereoscopicVision.STEREOSCOPIC_TYPE.none;
        EngineHost.RunFrames(1);
        Assert.True(ui.enabled);
    }

    sealed class Answer : IResult
    {
        public string Error { get; set; }
        public string RawResult { get; set; }
    }

    sealed class Graph : FacebookAPI
    {
        public void Answer(IResult result) { OnReadUserObjects(result); }
    }

    [Fact]
    public void FacebookObjectsReadAgainAreMergedByIdAndAnErrorKeepsThem()
    {
        var api = new GameObject("Facebook").AddComponent<Graph>();
        var refreshed = new List<FacebookAPI.QUERY_TYPE>();
        string failed = null;
        api.OnRefreshData += (type, a, d) => refreshed.Add(type);
        api.OnError += (a, e) => failed = e;

        api.Answer(new Answer { RawResult = "{\"data\":[{\"id\":\"1\",\"type\":\"game:car\"},{\"id\":\"2\",\"type\":\"game:car\"}]}" });
        api.Answer(new Answer { RawResult = "{\"data\":[{\"id\":\"2\",\"type\":\"game:hat\"},{\"id\":\"3\",\"type\":\"game:hat\"}]}" });
        api.Answer(new Answer { Error = "No network" });

        Assert.Equal(new[] { "1", "2", "3" }, api.data.userObjects.ConvertAll(o => o.ID));
        Assert.Equal("game:car", api.data.userObjects[1].type);
        Assert.Equal(1, api.data.ExistUserObj("2"));
        Assert.Equal(-1, api.data.ExistUserObj("4"));
        Assert.Equal(2, refreshed.Count);
        Assert.Equal("No network", failed);
    }
}

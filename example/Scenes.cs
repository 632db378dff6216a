// The host part: the scenes the game loads, built in code as Unity's scene files would hold them: the GameObjects
// that the scripts look up, with the inspector values they need, and nothing more.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Scenes
{
    public const string First = "Init";

    // The screen keys that the game loads, and the Resources path of each screen's prefab.
    public static readonly string[] ScreenKeys =
    {
        "MainMenu", "WorldSelection", "CircuitSelection", "TournamentScreen", "EditPlayer", "Shop", "Settings", "Credits",
        "Multiplayer_Selection", "Multiplayer_Server", "Multiplayer_Client",
    };

    public static void Register()
    {
        EngineHost.SetBuildScenes(First, "MainMenu", "Editor");
        EngineHost.RegisterScene(First, BuildFirst);
        EngineHost.RegisterScene("MainMenu", BuildMainMenu);
    }

    // The first scene: the "Singletons" object, kept across scenes, holding the game's services.
    static void BuildFirst()
    {
        var root = Build.Obj("Singletons", null);
        var singletons = root.AddComponent<Singletons>();
        singletons.LoadMain = true;
        singletons.Analitycs = Build.Add<GoogleAnalyticsV3>("Analytics", root.transform);

        var setup = Build.Add<GameSetup>("GameSetup", root.transform);
        // The race grid: four places, as the inspector holds them.
        var grid = new List<Player> { new Player(), new Player(), new Player(), new Player() };
        var settings = new SettingsData();
        settings.userData.PlayerData = new PlayerInfo();
        settings.userData.Tournament = new Tournament();
        setup.data = new Data { GameInfo = new GameInfo { players = grid }, Settings = settings };
        setup.MasterGroup = Resources.Load<AudioMixer>("Sounds/Master").FindMatchingGroups("Master")[0];

        var database = Build.Add<GameDatabase>("GameDatabase", root.transform);
        database.WorldData = Content.Worlds();
        database.Cars = Content.Cars();
        database.Players = Content.Drivers();

        Build.Add<LocalizationMgr>("LocalizationMgr", root.transform).stringDictionary = new StringDictionary();
        BuildLoadingScreen(root.transform);
        BuildQuitGame(root.transform);
        Build.Add<UnityAdsTest>("Ads", root.transform).FenvilinAds = Adverts.InHouse();
        Build.Add<UserInventory>("UserInventory", root.transform).InventoryData = new InventoryData { VirtualMoney = 100 };
        Build.Add<UnityShop>("UnityShop", root.transform).MyShopInventary = Content.Catalogue();
        Build.Add<Purchaser>("Purchaser", root.transform);
        // The input map the menus read, Escape and the back-quote key, and the Facebook SDK's start.
        Build.Add<MyInputScript>("Input", root.transform);
        Build.Add<EscapeMgr>("EscapeMgr", root.transform);
        Build.Add<BackQuoteListener>("BackQuoteListener", root.transform);
        Build.Add<FacebookAPI>("Facebook", root.transform);
    }

    static void BuildLoadingScreen(Transform parent)
    {
        var go = Build.Obj("LoadingScreen", parent, typeof(AudioSource));
        var loading = go.AddComponent<LoadingScreen>();
        loading.anim = Build.Animator(go, Controllers.Loading());
        var canvas = Build.Obj("Canvas", go.transform, typeof(RectTransform), typeof(Canvas));
        loading.canvas = canvas;
        loading.loadingBar = Build.Image("LoadingBar", canvas.transform).gameObject;
        loading.loadingText = Build.Text("LoadingText", canvas.transform);
        loading.TipsTitle = Build.Text("TipsTitle", canvas.transform);
        loading.TipsContent = Build.Text("TipsContent", canvas.transform);
        loading.PressAnyKey = Build.Text("PressAnyKey", canvas.transform);
        Build.Obj("Camera", go.transform, typeof(Camera), typeof(AudioListener));
    }

    static void BuildQuitGame(Transform parent)
    {
        var go = Build.Obj("QuitGame", parent);
        // Unscaled: the dialog stops time before it animates in.
        Build.Animator(go, Controllers.Window()).updateMode = AnimatorUpdateMode.UnscaledTime;
        var quit = go.AddComponent<QuitGame>();
        quit.loading = parent.GetComponentInChildren<LoadingScreen>();
        quit.MyOwnSystem = Build.Obj("EventSystem", go.transform, typeof(EventSystem), typeof(StandaloneInputModule)).GetComponent<EventSystem>();
        Build.Label(Build.Text("Question", go.transform), "QuitQuestion");
        quit.OnStartSelectedButton = Build.Button("No", go.transform, quit, "OnPressNo", "No").gameObject;
        Build.Button("Yes", go.transform, quit, "OnPressYes", "Yes");
    }

    // The main menu scene: its root (BaseScene with the MessageBox), the screen manager and the panels around it.
    static void BuildMainMenu()
    {
        var root = Build.Obj("MainMenu", null);
        root.AddComponent<BaseScene>();

        // EventSystemInit gives the navigation module the saved control bindings.
        var events = Build.Obj("EventSystem", null, typeof(EventSystem), typeof(StandaloneInputModule), typeof(EventSystemInit));
        var camera = Build.Obj("Main Camera", null, typeof(Camera), typeof(AudioListener));
        camera.tag = "MainCamera";

        var screens = Build.Add<ScreenManager>("ScreenManager", root.transform);
        screens.cameraMain = camera.GetComponent<Camera>();
        screens.inputModule = events.GetComponent<StandaloneInputModule>();
        foreach (var key in ScreenKeys) screens.Screens.Add(key, "Screens/" + key);

        var fade = Build.Obj("Fade", camera.transform, typeof(MeshRenderer));
        fade.GetComponent<MeshRenderer>().material = new Material(Shader.Find("Unlit/Transparent")) { color = new Color(0f, 0f, 0f, 0f) };
        fade.AddComponent<FadeMgr>().renderer = fade.GetComponent<MeshRenderer>();

        // The eye-magic glasses view of the interface camera, switched by the glasses mode.
        var stereo = Build.Obj("Stereo", root.transform);
        var vision = stereo.AddComponent<FalseStereoscopicVision>();
        vision.UICamera = Build.Add<Camera>("UICamera", root.transform);
        vision.RenderTextures = new List<RenderTexture>();
        vision.Materials = new List<Material>();
        vision.RenderPlanes = new List<GameObject>();
        stereo.AddComponent<FalseStereiscopicVisionWatcher>().falseStereoscopic = vision;

        var money = Build.Obj("Coins", root.transform);
        Build.Animator(money, Controllers.Panel());
        var coins = money.AddComponent<MoneyUpdate>();
        coins.coins = Build.Text("Count", money.transform);
        coins.buyCoins = GarageScreens.BuildBuyCoins(root.transform);
        Build.Button("AddCoins", money.transform, coins, "OnPressBuyCoins");
        Adverts.CrossMarketing(root.transform);

        var stars = Build.Obj("Stars", root.transform);
        Build.Animator(stars, Controllers.Panel());
        stars.AddComponent<StarsUpdate>().stars = Build.Text("Count", stars.transform);

        var music = Build.Obj("Music", root.transform);
        var crossFade = music.AddComponent<AudioCrossFade>();
        crossFade.Player1 = Build.Add<AudioSource>("Player1", music.transform);
        crossFade.Player2 = Build.Add<AudioSource>("Player2", music.transform);
        music.AddComponent<MusicPlayList>().Songs = new List<string> { "Music/Menu1", "Music/Menu2" };
        WorldScreens.RatingWindows(root.transform);
    }
}

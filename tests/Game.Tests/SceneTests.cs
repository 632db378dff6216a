using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using Mode = UnityEngine.EngineHost.AnimatorConditionMode;

// What every menu scene holds, as its scene file would: the persistent game objects and the scene root.
static class Menu
{
    // Settings, localization, inventory, catalogue and store; the scene root (BaseScene + MessageBox); an event system.
    internal static BaseScene Core(float coins = 0f, params ShopItem[] catalogue)
    {
        MyInputScript.SetDefaultInput();
        return EngineHost.Build(() =>
        {
            var game = new GameObject("Singletons");
            game.AddComponent<GameSetup>().data = new Data { GameInfo = new GameInfo { players = new List<Player>() }, Settings = new SettingsData() };
            game.AddComponent<LocalizationMgr>().stringDictionary = new StringDictionary();
            game.AddComponent<UserInventory>().InventoryData.VirtualMoney = coins;
            game.AddComponent<UnityShop>().MyShopInventary.Items.AddRange(catalogue);
            game.AddComponent<Purchaser>();
            new GameObject("EventSystem", typeof(EventSystem));
            var scene = new GameObject("Scene", typeof(MessageBox)).AddComponent<BaseScene>();
            scene.context = BaseScene.GAMECONTEXT.GC_MAIN_MENU;
            return scene;
        });
    }

    // The messages the scene mail delivers, as their type.
    internal static List<ENUMSMS_TYPE> Listen(BaseScene scene)
    {
        var seen = new List<ENUMSMS_TYPE>();
        var ear = new GameObject("Ear");
        scene.GetComponent<MessageBox>().Register(ear.transform, (box, m) => { if (m.Data is ENUMSMS_TYPE t) seen.Add(t); });
        return seen;
    }

    static RuntimeAnimatorController Cycle(string name, string flag, string hidden, string showing, string shown, string hiding)
    {
        var c = EngineHost.Controller(name);
        EngineHost.AddParameter(c, flag, AnimatorControllerParameterType.Bool);
        EngineHost.AddState(c, hidden, 0.1f);
        EngineHost.AddState(c, showing, 0.2f);
        EngineHost.AddState(c, shown, 0.1f);
        EngineHost.AddState(c, hiding, 0.2f);
        EngineHost.AddTransition(c, hidden, showing, false, (flag, Mode.If, 0f));
        EngineHost.AddTransition(c, showing, shown, true);
        EngineHost.AddTransition(c, shown, hiding, false, (flag, Mode.IfNot, 0f));
        EngineHost.AddTransition(c, hiding, hidden, true);
        EngineHost.AddBehaviour(c, new BehaviourCallbacks());
        return c;
    }

    // The controller of a UIScreen and of a SystemWindow, with BehaviourCallbacks on the layer.
    internal static RuntimeAnimatorController ScreenController() { return Cycle("Screen", "Show", "Hidden", "Showing", "Shown", "Hidding"); }
    internal static RuntimeAnimatorController WindowController() { return Cycle("Window", "Enter", "OnHidden", "OnEnter", "OnIddle", "OnExit"); }

    // A screen prefab for ScreenManager to load by path.
    internal static void ScreenPrefab(string path)
    {
        EngineHost.RegisterPrefab(path, () =>
        {
            var go = new GameObject(path, typeof(Animator));
            go.GetComponent<Animator>().runtimeAnimatorController = ScreenController();
            go.AddComponent<UIScreen>();
            return go;
        });
    }

    internal static ScreenManager Screens(params string[] names)
    {
        foreach (var n in names) ScreenPrefab("Screens/" + n);
        var mgr = EngineHost.Build(() =>
        {
            var m = new GameObject("ScreenMgr").AddComponent<ScreenManager>();
            m.LoadOnStart = false;
            foreach (var n in names) m.Screens.Add(n, "Screens/" + n);
            return m;
        });
        EngineHost.RunFrames(1);
        return mgr;
    }

    internal static string Loaded(ScreenManager mgr)
    {
        EngineHost.RunFrames(40);
        return mgr.currentScreen == null ? null : mgr.currentScreen.myPath;
    }
}

public class SceneTests : GameTest
{
    [Fact]
    public void BaseSceneIsLoadingUntilActivatedThenSetsItsContext()
    {
        var scene = Menu.Core();
        Assert.Equal(BaseScene.GAMECONTEXT.GC_LOADING, BaseScene.game_context);
        EngineHost.RunFrames(1);
        Assert.True(scene.activated);
        Assert.Equal(BaseScene.GAMECONTEXT.GC_MAIN_MENU, BaseScene.game_context);
        Assert.Same(scene.GetComponent<MessageBox>(), scene.Mail);

        scene.Activate(false);
        Assert.Equal(BaseScene.GAMECONTEXT.GC_LOADING, BaseScene.game_context);
    }

    [Fact]
    public void BaseSceneWaitsForTheLoadingScreenThatWaitsForAKey()
    {
        var scene = EngineHost.Build(() =>
        {
            var c = EngineHost.Controller("Loading");
            EngineHost.AddParameter(c, "waitToUser", AnimatorControllerParameterType.Bool, 1f);
            EngineHost.AddState(c, "Idle", 1f);
            EngineHost.AddBehaviour(c, new BehaviourCallbacks());
            var go = new GameObject("Loading", typeof(Animator));
            go.GetComponent<Animator>().runtimeAnimatorController = c;
            var loading = go.AddComponent<LoadingScreen>();
            loading.anim = go.GetComponent<Animator>();
            loading.canvas = new GameObject("Canvas");
            loading.loadingBar = new GameObject("Bar", typeof(Image));
            new GameObject("Camera", typeof(Camera)).transform.SetParent(go.transform);
            return Menu.Core();
        });
        EngineHost.RunFrames(3);
        Assert.False(scene.activated);
        Assert.Equal(BaseScene.GAMECONTEXT.GC_LOADING, BaseScene.game_context);

        scene.Activate(true);
        Assert.Equal(BaseScene.GAMECONTEXT.GC_MAIN_MENU, BaseScene.game_context);
    }

    [Fact]
    public void BaseSceneGivesFocusBackToTheLastSelectionElseTheInitialButton()
    {
        var scene = Menu.Core();
        var first = new GameObject("Play", typeof(Button)).GetComponent<Button>();
        var last = new GameObject("Shop", typeof(Button));
        scene.initialButton = first;
        scene.lastSelection = last;
        EngineHost.RunFrames(1);
        Assert.Same(last, EventSystem.current.currentSelectedGameObject);

        EventSystem.current.SetSelectedGameObject(null);
        last.SetActive(false);
        EngineHost.RunFrames(1);
        Assert.Same(first.gameObject, EventSystem.current.currentSelectedGameObject);
    }

    [Fact]
    public void SceneMailerPostsToTheSceneMail()
    {
        var seen = Menu.Listen(Menu.Core());
        var mgr = Menu.Screens("Shop");
        mgr.BlockAnotherInputs = true;

        mgr.LoadScreen("Nowhere");
        Assert.Empty(seen);
        mgr.LoadScreen("Shop");
        Assert.Equal(new[] { ENUMSMS_TYPE.MENU_OUT }, seen);
        Assert.Equal("Screens/Shop", Menu.Loaded(mgr));
    }

    UIScreen Screen()
    {
        return EngineHost.Build(() =>
        {
            var go = new GameObject("Options", typeof(Animator));
            go.GetComponent<Animator>().runtimeAnimatorController = Menu.ScreenController();
            return go.AddComponent<UIScreen>();
        });
    }

    [Fact]
    public void BehaviourCallbacksTellAUIScreenItsStatesFromItsAnimator()
    {
        var seen = Menu.Listen(Menu.Core());
        var screen = Screen();
        var shownTimes = 0;
        screen.OnShown += s => shownTimes++;
        EngineHost.RunFrames(1);
        Assert.True(screen.IsHidden());
        int open = UIScreen.CurrentWindowNumberInUse;

        screen.Show();
        EngineHost.RunFrames(1);
        Assert.Equal(UIScreen.STATE.SHOWING, screen.state);
        Assert.Equal(open + 1, UIScreen.CurrentWindowNumberInUse);
        EngineHost.RunFrames(13);
        Assert.True(screen.IsShown());
        Assert.Equal(1, shownTimes);

        screen.Hide();
        EngineHost.RunFrames(1);
        Assert.Equal(UIScreen.STATE.HIDDING, screen.state);
        EngineHost.RunFrames(13);
        Assert.True(screen.IsHidden());
        Assert.Equal(open, UIScreen.CurrentWindowNumberInUse);
        Assert.Equal(new[] { ENUMSMS_TYPE.SYSTEM_SMS_OUTTING }, seen);
    }

    [Fact]
    public void BehaviourCallbacksKeepOneCallbackPerStateWhenAWindowRegistersAgain()
    {
        var seen = Menu.Listen(Menu.Core());
        var window = EngineHost.Build(() =>
        {
            var go = new GameObject("Window", typeof(Animator));
            go.GetComponent<Animator>().runtimeAnimatorController = Menu.WindowController();
            return go.AddComponent<SystemWindow>();
        });
        EngineHost.RunFrames(1);
        // Switched off and on again, it registers its callbacks a second time.
        window.gameObject.SetActive(false);
        window.gameObject.SetActive(true);

        window.animator.SetBool("Enter", true);
        EngineHost.RunFrames(20);
        window.animator.SetBool("Enter", false);
        EngineHost.RunFrames(20);

        Assert.Equal(new[] { ENUMSMS_TYPE.SYSTEM_SMS_IN, ENUMSMS_TYPE.SYSTEM_SMS_OUT }, seen);
        Assert.False(window.IsInUse);
    }
}

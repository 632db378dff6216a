/*
 * Drives the main menu screen: each button handler writes the chosen mode into GameSetup's static
 * and per-game fields, then opens the next screen or scene. Start destroys any network manager
 * left from a multiplayer session. It hooks the loading screen so the menu fades once loading
 * finishes, and starts music if none is playing. OnShowingEnter marks the context as main menu,
 * and OnHidingEnter restores the context captured in Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainMenu : UIScreen {

    private static bool shownInvite = false;

    public TextMesh NameFB;
    public Renderer renderFB;

    private BaseScene.GAMECONTEXT lastContext;

    private GameSetup setup;
    
    protected override void Start()
    {
        setup = GameObject.FindObjectOfType<GameSetup>();
        MyNetworkManager networkManager = GameObject.FindObjectOfType<MyNetworkManager>();
        if(networkManager != null)
        {
            // Multiplayer StartGame keeps a MyNetworkManager alive across scenes with
            // DontDestroyOnLoad, so it would survive into the menu; destroying it here lets a new
            // lobby create its own.
            Destroy(networkManager.gameObject);
        }

        // A paused scale of 0 is left as is; any other positive scale, such as 0.5, is reset to 1.
        if (Time.timeScale > 0) { Time.timeScale = 1; }

        // Captured before OnShowingEnter overwrites the context, so OnHidingEnter can put it back.
        this.lastContext = BaseScene.game_context;
        Debug.Log(" LAsT CONTEXT:" + lastContext);
        base.Start();

        GameObject.FindObjectOfType<BaseScene>().initialButton = this.StartOption.GetComponent<Button>();
        // OnLoadingFinish unsubscribes itself, and OnDestroy unsubscribes again in case loading
        // never finished; removing a handler that is not attached does nothing on a plain event.
        GameObject.FindObjectOfType<LoadingScreen>().OnFinish += new LoadingScreen.OnFinishLoading(OnLoadingFinish);

        // The fade material starts black; OnLoadingFinish later runs a fade with values 0 and 1.
        this.FadeMgr.SetMaterialColor(Color.black);

        MusicPlayList playList = GameObject.FindObjectOfType<MusicPlayList>();
        if (playList != null)
        {
            if (!playList.IsPlaying()) { playList.PlayNextSong(); }
        }
    }


	public override void OnShownEnter()
	{
		MoneyUpdate.Singleton.Show(true);
		base.OnShownEnter ();
	}


    public void OnPressedMainSetup()
    {
    }
    protected override void OnDestroy()
    {
        LoadingScreen loadingScreen = GameObject.FindObjectOfType<LoadingScreen>();
        if (loadingScreen != null)
        {
            loadingScreen.OnFinish -= new LoadingScreen.OnFinishLoading(OnLoadingFinish);
        }
        base.OnDestroy();
    }
    private void OnLoadingFinish(LoadingScreen screen)
    {
        // Detaches first, so a later load through the same LoadingScreen does not fade this menu
        // again.
        screen.OnFinish -= new LoadingScreen.OnFinishLoading(OnLoadingFinish);
        if (this.FadeMgr != null)
        {
            this.FadeMgr.DoFade(new FadeMgr.FadeData(0.0f, 1.0f, new FadeMgr.FadeData.OnFadeDelegate(OnFinishFade)));
        }
    }
    public void OnFinishFade(FadeMgr fmgr, FadeMgr.FadeData fadeData)
    {

    }

    public override void OnHidingEnter()
    {
        BaseScene.game_context = this.lastContext;

		MoneyUpdate.Singleton.Show(false);
        base.OnHidingEnter();
    }
    public override void OnShowingEnter()
    {
        BaseScene.game_context = BaseScene.GAMECONTEXT.GC_MAIN_MENU;
        base.OnShowingEnter();
    }
    public void OnPressFacebook()
    {
    }

    public void OnShowRewardedVideo()
    {
        UnityAdsTest.ShowRewardedAds();
    }

    public void OnPressTrackEditor()
    {
        // Editor mode loads the Editor scene through LoadingScreen instead of switching screens
        // through ScreenMgr.
        GameSetup.Singleton.data.GameInfo.GameMode = GameInfo.GAMEMODE.MODE_NORMAL;
        GameSetup.MultiplayerMode = false;
        GameSetup.Singleton.data.GameInfo.EditorMode = true;
        GameSetup.GameMode = GameSetup.GAME_MODE.EDITOR;
        GameObject.FindObjectOfType<LoadingScreen>().Load("Editor", true);
    }
	public void OnPressStoryMode()
	{
        GameSetup.Singleton.data.GameInfo.GameMode = GameInfo.GAMEMODE.MODE_NORMAL;
        GameSetup.Singleton.data.GameInfo.EditorMode = false;
        GameSetup.MultiplayerMode = false;
        GameSetup.GameMode = GameSetup.GAME_MODE.TOURNAMENT_MODE;
        ScreenMgr.LoadScreen("WorldSelection");
	}
    public void OnPressQuickMatch()
    {
        GameSetup.Singleton.data.GameInfo.GameMode = GameInfo.GAMEMODE.MODE_NORMAL;
        GameSetup.Singleton.data.GameInfo.EditorMode = false;
        GameSetup.MultiplayerMode = false;
        GameSetup.GameMode = GameSetup.GAME_MODE.QUICK_RACE;
        ScreenMgr.LoadScreen("WorldSelection");
    }
    public void OnPressMultiplayerMatch()
    {
        // Multiplayer starts as QUICK_RACE; the server lobby's toggle in
        // MultiplayerSC.OnPressConfig can change it before a world is picked.
        GameSetup.GameMode = GameSetup.GAME_MODE.QUICK_RACE;

        GameSetup.Singleton.data.GameInfo.GameMode = GameInfo.GAMEMODE.MODE_NORMAL;
        GameSetup.Singleton.data.GameInfo.EditorMode = false;
        GameSetup.MultiplayerMode = true;
        ScreenMgr.LoadScreen("Multiplayer_Selection");
    }
    public void OnPressEditPlayer()
    { 
        Singletons.LogEvent("MainMenu", "PressButton", "EditCar", 1);
        
        this.ScreenMgr.LoadScreen("EditPlayer");
    }
    public void OnPressShop()
    {
        
		Singletons.LogEvent("MainMenu", "PressButton", "Shop", 1);
		
		this.ScreenMgr.LoadScreen("Shop");
    }
    public void OnPressSetup()
    {
		
		Singletons.LogEvent("MainMenu", "PressButton", "Options", 1);

        this.ScreenMgr.LoadScreen("Settings");
    }
    public void OnPressCredits()
    {
		
		Singletons.LogEvent("MainMenu", "PressButton", "Credits", 1);

        this.ScreenMgr.LoadScreen("Credits");
    }
    public void OnPressExit()
    {        
		
		Singletons.LogEvent("MainMenu", "PressButton", "Exit", 1);

        
        // Exit and the Escape key in EscapeMgr both open the same QuitGame prompt.
        if (QuitGame.Singleton != null)
        {
            QuitGame.Singleton.ManualActivation();
        }
    }
}

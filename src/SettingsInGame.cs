/*
 * Runs the in-game pause menu. Start saves the input buttons and the time scale, sends PAUSE_GAME
 * to the scene's MessageBox, sets Time.timeScale to 0 and pauses every AudioSource not tagged
 * Music. While the menu is up, raycasters on other UI are disabled and the input module's submit
 * and cancel buttons are swapped. The menu closes either back to the game, restoring the saved
 * time scale, or to the main menu through the loading screen. Both exits reapply the graphics
 * settings and save. In multiplayer the exits also go through commands on the local NetworkPlayer.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Audio;
using UnityEngine.Networking;
using UnityEngine.EventSystems;
using UnityEngine.Rendering;

public class SettingsInGame : UIScreen
{
    public AudioMixerGroup MasterGroup;
    public Button ResetGameButton;
    public Slider MasterVolume = null;
    public Slider FXVolume = null;
    public Slider MusicVolume = null;
    public Dropdown Language = null;
    public Slider Quality = null;
    public Text languageText = null;
    /// <summary>
    /// Input-module button names captured in Start and restored when the screen hides.
    /// </summary>
    protected string savedSubmitButton;
    protected string savedCancelButton;
    GameSetup setup
    {
        get;
        set;
    }
    /// <summary>
    /// The time scale in effect before pausing, so BackToGame restores it: a game slowed to 0.5
    /// resumes at 0.5, not 1.
    /// </summary>
    private float lastTimeScale;
    public GameObject BackToGameButton;
    /// <summary>
    /// A snapshot taken in Start, so AudioSources created later are neither paused nor resumed by
    /// this screen.
    /// </summary>
    public List<AudioSource> audioList = new List<AudioSource>();
    /// <summary>
    /// Only the raycasters this screen disabled, so hiding re-enables exactly those and leaves
    /// alone any that were already off.
    /// </summary>
    public List<GraphicRaycaster> RayCasters = new List<GraphicRaycaster>();
    public SettingsInGame() : base() { }

    public void OnBatterySave()
    {
    }

    /// <summary>
    /// Works as in Settings: the mixer and the stored value change now, and the save happens on
    /// leaving.
    /// </summary>
    public void SetMasterVolume(float volume)
    {
        if (setup == null)
            setup = GameObject.FindObjectOfType<GameSetup>();

        if (MasterGroup != null)
        {
            MasterGroup.audioMixer.SetFloat("MasterVolume", volume);
            setup.data.Settings.MainVolume = volume;

        }
    }
    public void SetFXVolume(float volume)
    {
        if (setup == null)
            setup = GameObject.FindObjectOfType<GameSetup>();
        if (MasterGroup != null)
        {
            MasterGroup.audioMixer.SetFloat("FXVolume", volume);
            setup.data.Settings.FXVolume = volume;

        }
    }
    public void SetMusicVolume(float volume)
    {
        if (setup == null)
            setup = GameObject.FindObjectOfType<GameSetup>();

        if (MasterGroup != null)
        {
            MasterGroup.audioMixer.SetFloat("MusicVolume", volume);
            setup.data.Settings.MusicVolume = volume;

        }
    }


    protected override void Awake()
    {

        base.Awake();
        // Reset is offered only outside multiplayer.
        ResetGameButton.gameObject.SetActive(!GameSetup.MultiplayerMode);
        setup = GameObject.FindObjectOfType<GameSetup>();
        // Both handlers unsubscribe themselves after running, so each acts once for this instance.
        OnShown += SettingsInGame_OnShown;
        OnHidden += SettingsInGame_OnHidden;
        if (MasterVolume != null)
        {
            float volume = setup.data.Settings.MainVolume;
            MasterGroup.audioMixer.SetFloat("MasterVolume", volume);
            MasterVolume.value = volume;
        }
        if (FXVolume != null)
        {
            float volume = setup.data.Settings.FXVolume;
            MasterGroup.audioMixer.SetFloat("FXVolume", volume);
            FXVolume.value = volume;
        }
        if (MusicVolume != null)
        {
            float volume = setup.data.Settings.MusicVolume;
            MasterGroup.audioMixer.SetFloat("MusicVolume", volume);
            MusicVolume.value = volume;
        }

        // Blocks clicks on all other UI while paused. Each enabled raycaster that is not on this
        // object and not directly under an object named "Singletons" is turned off and remembered.
        var raycasters = FindObjectsOfType<GraphicRaycaster>();
        foreach (GraphicRaycaster ray in raycasters)
        {
            // Only the direct parent's name is checked, so deeper descendants of "Singletons" are
            // disabled like the rest.
            if (ray.transform.parent != null && ray.transform.parent.name == "Singletons")
                continue;


            if (ray.enabled && ray.gameObject != this.gameObject)
            {
                ray.enabled = false;
                RayCasters.Add(ray);
            }
        }

    }

    /// <summary>
    /// Undoes OnShown and the raycaster step of Awake, skipping raycasters destroyed in the
    /// meantime.
    /// </summary>
    private void SettingsInGame_OnHidden(UIScreen screen)
    {
        ScreenMgr.inputModule.submitButton = savedSubmitButton;
        ScreenMgr.inputModule.cancelButton = savedCancelButton;
        this.OnHidden -= SettingsInGame_OnHidden;

        foreach (GraphicRaycaster ray in RayCasters)
        {
            if (ray != null)
                ray.enabled = true;
        }
    }

    private void SettingsInGame_OnShown(UIScreen screen)
    {
        // While paused, the Fire1 input submits and the Fire2 input cancels.
        ScreenMgr.inputModule.submitButton = "Fire1";
        ScreenMgr.inputModule.cancelButton = "Fire2";
        this.OnShown -= SettingsInGame_OnShown;
    }

    /// <summary>
    /// The buttons and the time scale are read here before anything below changes them, so the
    /// exits can put them back.
    /// </summary>
    protected override void Start()
    {
        base.Start();
        savedSubmitButton = ScreenMgr.inputModule.submitButton;
        savedCancelButton = ScreenMgr.inputModule.cancelButton;
        // Needs a BaseScene with a MessageBox; BackToMenu also relies on SceneMail being set here.
        SceneMail = FindObjectOfType<BaseScene>().GetComponent<MessageBox>();
        SceneMail.SendSMS(new EnumSMS(transform, ENUMSMS_TYPE.PAUSE_GAME));
        lastTimeScale = Time.timeScale;
        // At a time scale of 0, scaled time stops, so gameplay driven by deltaTime and physics
        // halts while the menu stays up.
        Time.timeScale = 0;

        audioList = new List<AudioSource>(FindObjectsOfType<AudioSource>());
        PauseAudio(true);
        OnLoaded();
    }


    /// <summary>
    /// Sources tagged "Music" keep playing. Null entries are sources destroyed since the snapshot.
    /// </summary>
    void PauseAudio(bool yes)
    {
        foreach (AudioSource audio in audioList)
        {
            if (audio == null || audio.tag == "Music")
                continue;
            if (yes)
                audio.Pause();
            else
                audio.UnPause();
        }
    }

    protected override void LocalizationBehaviour_OnLanguageChange(LocalizationMgr mgr)
    {
        base.LocalizationBehaviour_OnLanguageChange(mgr);
        UpdateLanguage();
    }

    void OnLoaded()
    {
        UpdateLanguage();
        // The dropdown is optional here, but languageText and Quality are used without a check.
        if (Language != null)
            Language.value = setup.data.Settings.language == SystemLanguage.Spanish ? 0 : setup.data.Settings.language == SystemLanguage.German ? 1 : setup.data.Settings.language == SystemLanguage.Italian ? 2 : setup.data.Settings.language == SystemLanguage.English ? 3 : 4;
        languageText.text = setup.data.Settings.language == SystemLanguage.Spanish ? "Español" : setup.data.Settings.language == SystemLanguage.German ? "Deutsch" : setup.data.Settings.language == SystemLanguage.Italian ? "Italiano" : setup.data.Settings.language == SystemLanguage.English ? "English" : "Française";
        Quality.value = setup.data.Settings.GameQuality;

    }

    void UpdateLanguage()
    {
        UpdateGlassesMode();
        UpdateQuality();
        UpdateEffect();
        UpdateLang();
    }

    /// <summary>
    /// Returns when there is no dropdown. Otherwise it matches Settings, except that the caption
    /// key is "LANGUAJE".
    /// </summary>
    void UpdateLang()
    {
        if (Language == null)
            return;
        Text[] texts = Language.GetComponentsInChildren<Text>();
        foreach (Text t in texts)
        {
            if (t.name == "Language")
                t.text = LocalizationMgr.GetLocalizatedKey("LANGUAJE");
        }
        // Built once, as in Settings: clearing it on each language change would drop the choice to 0.
        if (Language.options.Count == 5)
            return;
        Language.ClearOptions();
        List<string> languages = new List<string>();
        languages.Add("Español");
        languages.Add("Deutsch");
        languages.Add("Italiano");
        languages.Add("English");
        languages.Add("Française");
        Language.AddOptions(languages);
    }
    /// <summary>
    /// Uses the same label-to-enum mapping as Settings.SetLanguage and needs the Language dropdown
    /// to be assigned.
    /// </summary>
    public void SetLanguage(int value)
    {
        string languageName = Language.options[value].text;

        if (languageName == "Español")
            languageName = "Spanish";
        else
            if (languageName == "Deutsch")
            languageName = "German";
        else
                if (languageName == "Italiano")
            languageName = "Italian";
        else
                    if (languageName == "Française")
            languageName = "French";


        SystemLanguage lang = (SystemLanguage)SystemLanguage.Parse(typeof(SystemLanguage), languageName);
        LocalizationMgr.SetLanguage(lang);
        setup.data.Settings.language = lang;


        setup.Save();
    }
    void UpdateGlassesMode()
    {
    }
    public void SetGlassesMode()
    {
    }
    void UpdateEffect()
    {
    }
    void UpdateQuality()
    {
    }


    void CommonOutOfGame()
    {
    }
    /// <summary>
    /// In multiplayer the local exit runs first and then CmdBackToMenu is sent; in single player
    /// the menu is only left locally.
    /// </summary>
    public void GoBackToMenu()
    {
        if (GameSetup.MultiplayerMode)
        {
            BackToMenu();
            NetworkPlayer.LocalPlayer.CmdBackToMenu();
        }
        else
            BackToMenu();
    }
    /// <summary>
    /// Returns without effect once this component is destroyed or when Start never set SceneMail,
    /// so a second call after the scene is gone does nothing.
    /// </summary>
    public void BackToMenu()
    {
        if (this == null || SceneMail == null)
            return;
        CommonOutOfGame();

        // In multiplayer, a host (NetworkServer.active) stores "Multiplayer_Server" and a client
        // stores "Multiplayer_Client"; otherwise the key stays deleted.
        PlayerPrefs.DeleteKey("NextScreen");
        if (GameSetup.MultiplayerMode)
        {
            PlayerPrefs.SetString("NextScreen", NetworkServer.active ? "Multiplayer_Server" : "Multiplayer_Client");
        }
        SceneMail.SendSMS(new EnumSMS(transform, ENUMSMS_TYPE.RESUME_GAME));
        PauseAudio(false);
        // Set to 1 rather than the saved scale because the scene is being left.
        Time.timeScale = 1;
        // Deactivates the current EventSystem's object, which stops UI input during the load.
        if (EventSystem.current != null)
            EventSystem.current.gameObject.SetActive(false);
        GameSetup.GameMode = GameSetup.GAME_MODE.NONE;
        UnityAdsTest.ShowAds();
        FindObjectOfType<LoadingScreen>().Load("MainMenu", false);

        // The stored integers are cast straight to a GraphicsTier and a quality level. vSync is
        // then turned off and the frame cap applied, as in Settings.GoBack.
        Graphics.activeTier = (GraphicsTier)setup.data.Settings.ShadersQuality;
        QualitySettings.SetQualityLevel(setup.data.Settings.GameQuality, true);
        QualitySettings.vSyncCount = 0;
        Application.targetFrameRate = setup.data.Settings.BatterySave ? 30 : 60;
        setup.Save();
    }
    /// <summary>
    /// The time scale is set back to 1 before loading because the pause left it at 0.
    /// </summary>
    public void ResetGame()
    {
        UnityAdsTest.ShowAds();
        Time.timeScale = 1;
        FindObjectOfType<LoadingScreen>().Load("Editor", true);

    }
    /// <summary>
    /// In multiplayer only the command is sent and BackToGame is not called locally here, unlike in
    /// GoBackToMenu.
    /// </summary>
    public void GoBackToGame()
    {
        if (GameSetup.MultiplayerMode)
        {
            NetworkPlayer.LocalPlayer.CmdBackToGame();
        }
        else
            BackToGame();
    }
    /// <summary>
    /// Reverses Start: sends the resume message, unpauses audio and restores lastTimeScale, then
    /// hides every screen and reapplies and saves the graphics settings.
    /// </summary>
    public void BackToGame()
    {
        SceneMail.SendSMS(new EnumSMS(transform, ENUMSMS_TYPE.RESUME_GAME));
        PauseAudio(false);
        Time.timeScale = lastTimeScale;
        ScreenMgr.HideAll();
        Graphics.activeTier = (GraphicsTier)setup.data.Settings.ShadersQuality;
        QualitySettings.SetQualityLevel(setup.data.Settings.GameQuality, true);
        QualitySettings.vSyncCount = 0;
        Application.targetFrameRate = setup.data.Settings.BatterySave ? 30 : 60;
        setup.Save();

    }

    /// <summary>
    /// Unlike the parameterless overload in Settings, this stores any integer as the type without
    /// checking it.
    /// </summary>
    public void SetGlassesMode(int value)
    {
        setup.data.Settings.glassesMode = (StereoscopicVision.STEREOSCOPIC_TYPE)value;
        setup.Save();
    }
    public void SetStereoscopicDistance(float value)
    {
        setup.data.Settings.StereoscopicDistance = value;
        setup.Save();
    }
    public void SetGameQuality(float value)
    {
        // The cast truncates the value, so 1.9 becomes 1.
        setup.data.Settings.GameQuality = (int)value;
        setup.Save();
    }
    public void SetGameResolution(float value)
    {
        setup.data.Settings.Resolution = value;
        setup.Save();
    }
    public void SetShaderQuality(float value)
    {
        setup.data.Settings.ShadersQuality = (int)value;
        setup.Save();
    }

    public void ActivateAdvertisment(bool yes)
    {
        setup.data.Settings.advertismentActivate = yes;
        setup.Save();
    }
}

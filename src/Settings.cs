/*
 * Binds the main-menu settings controls to the stored settings held by a GameSetup object found in
 * the scene. Awake applies the stored volumes to the audio mixer and the sliders and subscribes to
 * every OnHighLighted child. Start then fills the language dropdown and the other controls from
 * the same data. Each UI callback writes one value back into setup.data.Settings, and most of them
 * save at once. The volume setters only change the mixer and the stored value; GoBack applies the
 * quality and frame-rate settings and saves before returning to the main menu.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Audio;
using UnityEngine.EventSystems;

using UnityEngine.Advertisements;

public class Settings : UIScreen
{
    /// <summary>
    /// Only its audioMixer is used. The volume setters skip their work while it is null, but Awake
    /// needs it whenever the matching slider is assigned.
    /// </summary>
    public AudioMixerGroup MasterGroup;
    public Slider MasterVolume = null;
    public Slider FXVolume = null;
    public Slider MusicVolume = null;
    public Dropdown Language = null;
    public Slider Quality = null;
    public Text languageText = null;
    public Toggle BatterySave;
    /// <summary>
    /// Assigned in Awake. The volume setters look it up again when it is null, so a slider callback
    /// that fires before Awake still has data to write into.
    /// </summary>
    GameSetup setup
    {
        get;
        set;
    }

    public List<OnHighLighted> highlightedList = new List<OnHighLighted>();
    public Settings() : base() { }

    /// <summary>
    /// Reads the toggle state instead of taking a parameter and looks up its own GameSetup. The
    /// flag is saved here, but the 30/60 frame cap only takes effect in GoBack.
    /// </summary>
    public void OnBatterySave()
    {
        var setup = GameObject.FindObjectOfType<GameSetup>();
        if (BatterySave.isOn)
        {
            setup.data.Settings.BatterySave = true;
        }
        else
        {
            setup.data.Settings.BatterySave = false;
        }
        setup.Save();
    }

    /// <summary>
    /// The slider value goes to the mixer's exposed parameter unchanged, so the slider's range must
    /// match what that parameter expects. Nothing is saved here; a later Save, such as the one in
    /// GoBack, stores it.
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

    /// <summary>
    /// Setting a slider's value raises its onValueChanged event, so a setter wired to that slider
    /// can run again here with the value it already has.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        setup = GameObject.FindObjectOfType<GameSetup>();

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

        // The list is kept so that OnDestroy unsubscribes exactly the objects that were subscribed
        // here.
        highlightedList = new List<OnHighLighted>(GetComponentsInChildren<OnHighLighted>());
        foreach (OnHighLighted highLight in highlightedList)
        {
            highLight.OnHighLightedEvt += HighLighted_OnHighLightedEvt;
        }
    }
    protected override void OnDestroy()
    {
        base.OnDestroy();
        foreach (OnHighLighted highLight in highlightedList)
        {
            // Children can already be destroyed during teardown, and Unity's null check skips
            // those.
            if (highLight != null)
                highLight.OnHighLightedEvt -= HighLighted_OnHighLightedEvt;
        }
    }

    /// <summary>
    /// Turns a highlight into a synthetic click on the highlighted button.
    /// </summary>
    void HighLighted_OnHighLightedEvt(OnHighLighted mgr, GameObject button)
    {
        // ExecuteEvents.Execute calls only the IPointerClickHandler components on the button's own
        // GameObject and does not bubble to its parents.
        PointerEventData pointerData = new PointerEventData(EventSystem.current);
        ExecuteEvents.Execute<IPointerClickHandler>(button.gameObject, pointerData, ExecuteEvents.pointerClickHandler);
    }

    /// <summary>
    /// OnLoaded reads setup, so it must run after Awake has assigned it.
    /// </summary>
    protected override void Start()
    {
        base.Start();
        OnLoaded();
    }
    protected override void LocalizationBehaviour_OnLanguageChange(LocalizationMgr mgr)
    {
        base.LocalizationBehaviour_OnLanguageChange(mgr);
        UpdateLanguage();
    }

    void OnLoaded()
    {
        UpdateLanguage();
        // Maps the stored language to the dropdown index in the order UpdateLang builds the
        // options: Spanish 0, German 1, Italian 2, English 3, and every other language 4, the last
        // entry. For example, SystemLanguage.Italian gives 2.
        Language.value = setup.data.Settings.language == SystemLanguage.Spanish ? 0 : setup.data.Settings.language == SystemLanguage.German ? 1 : setup.data.Settings.language == SystemLanguage.Italian ? 2 : setup.data.Settings.language == SystemLanguage.English ? 3 : 4;
        // This chain must keep the same order as the index chain above and the option list.
        languageText.text = setup.data.Settings.language == SystemLanguage.Spanish ? "Español" : setup.data.Settings.language == SystemLanguage.German ? "Deutsch" : setup.data.Settings.language == SystemLanguage.Italian ? "Italiano" : setup.data.Settings.language == SystemLanguage.English ? "English" : "Française";
        Quality.value = setup.data.Settings.GameQuality;
        // Assigning isOn raises the toggle's value-changed event, so OnBatterySave can run and
        // save if it is wired to this toggle.
        BatterySave.isOn = setup.data.Settings.BatterySave;

    }

    /// <summary>
    /// Runs on every language change to relabel the controls; the glasses and effect steps have
    /// empty bodies.
    /// </summary>
    void UpdateLanguage()
    {
        UpdateGlassesMode();
        UpdateQuality();
        UpdateEffect();
        UpdateLang();
    }

    void UpdateLang()
    {
        // Only Text children named "Language" are relabelled, so the option labels keep their
        // native names.
        Text[] txt = Language.GetComponentsInChildren<Text>();
        foreach (Text t in txt)
        {
            if (t.name == "Language")
                t.text = LocalizationMgr.GetLocalizatedKey("Language");
        }
        // The list is built once, with exactly five entries in the order OnLoaded and SetLanguage
        // rely on: clearing it again on each language change would drop the chosen index to 0
        // without a value-changed event, so choosing Español afterwards would do nothing.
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
    /// Converts an option label into a SystemLanguage enum name. The native labels map to English
    /// enum names, and "English" already matches an enum name, so it passes through. For example,
    /// index 1 gives "Deutsch", then "German", then SystemLanguage.German. Enum.Parse throws if a
    /// label matches neither a branch nor an enum name.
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
    void UpdateEffect()
    {
    }
    /// <summary>
    /// Uses the first Text found under the slider as its caption.
    /// </summary>
    void UpdateQuality()
    {
        if (Quality != null)
        {
            Quality.transform.GetComponentInChildren<Text>().text = LocalizationMgr.GetLocalizatedKey("QUALITY");
        }
    }
    /// <summary>
    /// Turning vSync off lets targetFrameRate take effect: the cap is 30 fps in battery-save mode
    /// and 60 otherwise. The save also stores the volume changes made on this screen.
    /// </summary>
    public void GoBack()
    {

        QualitySettings.SetQualityLevel(setup.data.Settings.GameQuality, true);
        QualitySettings.vSyncCount = 0;
        Application.targetFrameRate = setup.data.Settings.BatterySave ? 30 : 60;
        ScreenMgr.LoadScreen("MainMenu");
        setup.Save();
    }

    public void SetGlassesMode()
    {
        // Switches between eye_magic and none; any other stored type becomes eye_magic.
        setup.data.Settings.glassesMode = setup.data.Settings.glassesMode == StereoscopicVision.STEREOSCOPIC_TYPE.eye_magic ? StereoscopicVision.STEREOSCOPIC_TYPE.none : StereoscopicVision.STEREOSCOPIC_TYPE.eye_magic;
        setup.Save();
    }
    public void SetStereoscopicDistance(float value)
    {
        setup.data.Settings.StereoscopicDistance = value;
        setup.Save();
    }
    public void SetGameQuality(float value)
    {
        // The cast truncates the slider value, so 2.7 becomes 2. The level is only applied in
        // GoBack.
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

/*
 * Chooses the app language and loads its strings into language and stringDictionary, then raises
 * OnLanguageChange so subscribers can refresh. Awake registers the instance as the singleton and
 * takes the language from the saved settings, falling back to the device language. It also runs in
 * edit mode.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class LocalizationMgr : MonoBehaviour
{
    public static LocalizationMgr _Singleton;

    public static LocalizationMgr Singleton
    {
        get
        {
            // Found lazily when no instance has assigned itself in Awake.
            if (_Singleton == null)
            {
                _Singleton = FindObjectOfType<LocalizationMgr>();
            }
            return _Singleton;
        }
        set { _Singleton = value; }
    }

    public LanguageBase language = new LanguageBase();

    public delegate void LocalizationCallback(LocalizationMgr mgr);
    public event LocalizationCallback OnLanguageChange;

    public static List<string> RegisteredLanguages = new List<string>()
    {
        {"English"},{"German"},
        {"Italian"},{"French"}
    };

    public bool Force = false;
    public TextAsset asset = null;
    public StringDictionary stringDictionary;

    public SystemLanguage systemLanguage;
    public SystemLanguage lastLanguage;

    public bool save = false;
    public bool load = false;
    public bool copy = false;

    public bool saveToExcel = false;
    public bool importFromExcel = false;

    public string GetPath()
    {
        return systemLanguage.ToString();
    }

    void Awake()
    {
        Singleton = this;
        Set();
    }

    //Sets the language files on base to the language of the app. If the language is not available, we set it to english
    private void Set()
    {
        GameSetup setup = FindObjectOfType<GameSetup>();
        // Force keeps the systemLanguage set in the inspector. Otherwise an unset saved language
        // is replaced by the device language and written back to the settings.
        if (!Force && setup.data.Settings.language == SystemLanguage.Unknown)
        {
            systemLanguage = Application.systemLanguage;
            setup.data.Settings.language = systemLanguage;
        }
        else if(!Force)
        {
            systemLanguage = setup.data.Settings.language;
        }

        lastLanguage = systemLanguage;

        language.LanguageStr = systemLanguage.ToString();

        SetLanguage(systemLanguage);
    }
    
    public string GetLocalizatedKey(string key)
    {
        string answer = language.GetLocalizatedKey(key);

        // Turns a literal backslash followed by n in the stored text into a real line break.
        if (answer.Contains("\\n"))
            answer = answer.Replace("\\n", System.Environment.NewLine);

        return answer;
    }

    public void SetLanguage(SystemLanguage lang)
    {
        // Only these four languages get their own file, and any other value, English included,
        // loads the English file.
        if (lang == SystemLanguage.Spanish || lang == SystemLanguage.German || lang == SystemLanguage.Italian || lang == SystemLanguage.French)
        {
            systemLanguage = lang;
           
            language = LanguageBase.LoadLanguage(GetPath(), ref stringDictionary);
            
        }
        else
        {
            systemLanguage = SystemLanguage.English;

            language = LanguageBase.LoadLanguage(GetPath(), ref stringDictionary);
        }
        // Assigned after loading, so systemLanguage and GetPath report the requested language even
        // when the English file was loaded.
        systemLanguage = lang;

        // Raised after language is replaced, so handlers read the new strings.
        if (OnLanguageChange != null)
        {
            OnLanguageChange(this);
        }
    }
}

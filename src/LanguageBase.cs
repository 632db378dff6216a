/*
 * Holds one language's table of ids and texts, serialised with JsonUtility for saving and loaded
 * from a Resources text asset under Localization/.
 */
using UnityEngine;
using System.IO;

/// <summary>
/// A non-generic subclass gives the serialiser a concrete dictionary type.
/// </summary>
[System.Serializable]
public class DictStringJson : SerializableDictionary<string, string> { }

[System.Serializable]
public class LanguageBase {

    public string LanguageStr = string.Empty;

    public DictStringJson Keys = new DictStringJson();

    public LanguageBase()
    {

    }

    public void Clear()
    {
        Keys.Clear();
    }

    public string GetLocalizatedKey(string id)
    {
        // Missing ids return a fixed placeholder text rather than null, so callers can show it
        // directly.
        if (Keys.ContainsKey(id))
            return Keys[id];
        else
            return "Not exist in Localization";
      
    }

    public void AddKey(string key, string localizatedString)
    {
        if (!Keys.ContainsKey(key))
            Keys.Add(key, localizatedString);
        else
            Keys[key] = localizatedString;
    }

    public static void SaveToFile(string path, LanguageBase lang)
    {
        string directoryPath = Path.GetDirectoryName(path);
        if (!Directory.Exists(directoryPath))
            Directory.CreateDirectory(directoryPath);

        string json = JsonUtility.ToJson(lang);

        File.WriteAllText(path, json);
    }

    public static LanguageBase LoadLanguage(string path, ref StringDictionary dictionary)
    {
        TextAsset asset = Resources.Load<TextAsset>("Localization/" + path);

        // A missing asset yields an empty language, so the dictionary ends up empty as well.
        LanguageBase lang = asset == null ? new LanguageBase() : JsonUtility.FromJson<LanguageBase>(asset.text);

        // The caller's dictionary is emptied and refilled with every loaded pair.
        dictionary.Clear();

        foreach (string key in lang.Keys.Keys)
        {
            dictionary.Add(key, lang.Keys[key]);
        }

        return lang;
    }
    
}

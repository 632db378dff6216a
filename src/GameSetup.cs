/*
 * Keeps the race info and the persisted settings on one scene object, which is reached through the
 * static Singleton. Awake loads the settings JSON stored under the PlayerPrefs key "Settings", or
 * else takes the system language. It then makes sure one starting car is unblocked and applies the
 * graphics tier, the quality level and the frame rate. Start pushes the volumes to the mixer. Save
 * writes the settings back and is called by UnblockCar and OnDestroy. The static GameMode,
 * MultiplayerMode and Map values outlive any instance.
 */
using UnityEngine.Audio;
using UnityEngine;
using UnityEngine.VR;
using System.Linq;
using UnityEngine.Rendering;

[System.Serializable]
public class Data {
    public GameInfo GameInfo;
    public SettingsData Settings;
}

public class GameSetup : MonoBehaviour
{
    public static GameSetup _Singleton = null;

    public enum GAME_MODE
    {
        NONE,
        TOURNAMENT_MODE,
        QUICK_RACE,
        EDITOR
    }

    public Data data;

    public AudioMixerGroup MasterGroup;
    public static GAME_MODE GameMode = GAME_MODE.NONE;
    public static bool MultiplayerMode = false;
    public static string Map;

    public static GameSetup Singleton
    {
        get
        {
            // The lookup only runs when the getter is used before Awake has assigned this
            // instance.
            if (_Singleton == null)
            {
                _Singleton = GameObject.FindObjectOfType<GameSetup>();
            }

            return _Singleton;
        }
        set
        {
            _Singleton = value;
        }
    }

    public void Awake()
    {
        GameSetup.Singleton = this;
        
        if (PlayerPrefs.HasKey("Settings"))
        {
            data.Settings = JsonUtility.FromJson<SettingsData>(PlayerPrefs.GetString("Settings"));
        }
        else
        {
            data.Settings.language = Application.systemLanguage;
        }

        // UnblockCar saves immediately, so the first run writes the settings key.
        if (!data.Settings.userData.UnblockedCars.Contains("CocheCaracol"))
        {
            UnblockCar("CocheCaracol");
        }

        Graphics.activeTier = (GraphicsTier)data.Settings.ShadersQuality;

        QualitySettings.SetQualityLevel(data.Settings.GameQuality, true);
        QualitySettings.vSyncCount = 0;
        // With vSync off, Unity honours targetFrameRate: 30 in battery-save mode, otherwise 60.
        Application.targetFrameRate = data.Settings.BatterySave ? 30 : 60;

    }
    
    public bool IsUnblocked(string name)
    {
        return data.Settings.userData.UnblockedCars.IndexOf(name) >= 0;
    }

    public static void UnblockCar(string name)
    {
        // A duplicate name is not added again, but Save still runs.
        if (Singleton.data.Settings.userData.UnblockedCars.IndexOf(name) < 0)
        {
            Singleton.data.Settings.userData.UnblockedCars.Add(name);
        }
        Singleton.Save();
    }

	private void Start()
	{
        if (MasterGroup != null && data != null)
        {

            MasterGroup.audioMixer.SetFloat("MasterVolume", data.Settings.MainVolume);
            MasterGroup.audioMixer.SetFloat("MusicVolume", data.Settings.MusicVolume);
            MasterGroup.audioMixer.SetFloat("FXVolume", data.Settings.FXVolume);
        }
	}

	public void OnDestroy()
	{
		Save();
	}

    public void Save()
    {
        PlayerPrefs.SetString("Settings", JsonUtility.ToJson(data.Settings));
    }
}

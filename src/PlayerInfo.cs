using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// Progress saved inside SettingsData, so it is written with the settings JSON.
/// </summary>
[System.Serializable]
public class UserData
{
    public PlayerInfo PlayerData = new PlayerInfo();
    public Tournament Tournament;
    /// <summary>
    /// Holds car names; GameSetup keeps entries unique and always adds CocheCaracol.
    /// </summary>
    public List<string> UnblockedCars = new List<string>();
}
[System.Serializable]
public class SettingsData
{
    public StereoscopicVision.STEREOSCOPIC_TYPE glassesMode;
    /// <summary>
    /// Passed straight to QualitySettings.SetQualityLevel, so it must be a valid quality index.
    /// </summary>
    public int GameQuality = 4;
    public float Resolution = 1.0f;
    /// <summary>
    /// Cast to GraphicsTier, so it must map to a defined tier value.
    /// </summary>
    public int ShadersQuality = 1;
    public bool BatterySave = false;
    /// <summary>
    /// Volumes are AudioMixer parameter values set in GameSetup.Start.
    /// </summary>
    public float MainVolume = 0.0f;
    public float MusicVolume = 0.0f;
	public bool UnlimitedPieces = false;
    public float StereoscopicDistance = 0.35f;
    public float FXVolume = -9.0f;
    public SystemLanguage language = SystemLanguage.English;
    public bool advertismentActivate = true;
    public UserData userData = new UserData();
}

[System.Serializable]
public class PlayerInfo
{
    public int PlayerID;
    public int CarID;
    public string damageData;
    public CarPaintData paintData = new CarPaintData();
}

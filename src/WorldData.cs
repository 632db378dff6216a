/*
 * Serializable records describing players, cars, circuits and worlds. Circuits and worlds find
 * their related world by string key in GameDatabase.Singleton.WorldsDictionary, and get null when
 * the key is absent. Each circuit's progress (stars and best lap) lives in PlayerPrefs under keys
 * built from its Name, so two circuits with the same Name share progress. A world's star total is
 * the sum of the stars stored for its levels.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class PlayerData
{
    public string Name;
    public string MenuPrefabPath;
    public string PrefabPath;
    public string sprite;
}

[Serializable]
public class CarData
{
    public string Name;
    public string MenuPrefabPath;
    public string PrefabPath;
    public string MapPath;
}

[Serializable]
public class CircuitsData
{
    public string Name;
    public string CircuitPath;
    public string IconPath;
    public int StarsToUnblock;

    public RewardData Reward;
    public string mWorld;
    public GameInfo.GAMEMODE GameMode;
    public string GameModeExtraParam1 = string.Empty;
    public string GameModeExtraParam2 = string.Empty;
    public string GameModeExtraParam3 = string.Empty;

    public WorldData myWorld
    {
        get
        {
            if (GameDatabase.Singleton.WorldsDictionary.ContainsKey(mWorld))
            {
                return GameDatabase.Singleton.WorldsDictionary[mWorld];
            }

            return null;
        }
    }

    public int GetStarsInLevel()
    {
        if (PlayerPrefs.HasKey(Name + "_Stars"))
        {
            return PlayerPrefs.GetInt(Name + "_Stars");
        }

        return 0;
    }

    /// <summary>
    /// Saves only a strictly higher count, and never in multiplayer. For example, stored 2 and
    /// stars 3 saves 3, gives Reward and returns true. Stored 3 and stars 3 changes nothing and
    /// returns false, so the three-star reward is given at most once per Name.
    /// </summary>
    public bool SetStarsInLevel(int stars)
    {
        if (stars > PlayerPrefs.GetInt(Name + "_Stars", 0) && !GameSetup.MultiplayerMode)
        {
            Singletons.LogEvent("Level", Name, "Stars", stars);
            PlayerPrefs.SetInt(Name + "_Stars", stars);

            if (stars == 3)
            {
                Reward.Give();

                return true;
            }
        }

        return false;
    }

    public void SetBestLap(float value)
    {
        PlayerPrefs.SetFloat(Name + "_BestLap", value);
    }

    /// <summary>
    /// float.MaxValue is the default that marks "no lap recorded yet", which GetFormatedTime shows
    /// as zeros.
    /// </summary>
    public float GetBestLap()
    {
        return PlayerPrefs.GetFloat(Name + "_BestLap", float.MaxValue);
    }

    public string GetFormatedBestLapString()
    {
        return GetFormatedTime(GetBestLap());
    }

    public static string GetFormatedTime(float time)
    {
        if(time == float.MaxValue)
        {
            return "00:00:00";
        }

        // Hours are dropped. For example, 3725.5 seconds is 1h 2m 5.5s, which formats as 02:05:50.
        TimeSpan timespan = TimeSpan.FromSeconds(time);

        // Minutes, seconds and hundredths, the three fields of the placeholder above.
        return string.Format("{0:D2}:{1:D2}:{2:D2}",
            timespan.Minutes,
            timespan.Seconds,
            timespan.Milliseconds / 10);
    }
}


[Serializable]
public class WorldData
{

    public string Name;
    public string Description;
    public string IconPath;
    public bool IsBlockable;
    public bool IsLastWorld;
    public string pWorld;

    public List<CircuitsData> levels = new List<CircuitsData>();
    public int StarsToUnblockNextLevel = 5;

    public WorldData PrevWorld
    {
        get
        {
            if (GameDatabase.Singleton.WorldsDictionary.ContainsKey(pWorld))
            {
                return GameDatabase.Singleton.WorldsDictionary[pWorld];
            }

            return null;
        }
    }

    /// <summary>
    /// Reads each level's stars from PlayerPrefs; an empty levels list gives 0.
    /// </summary>
    public int GetStarsInWorld()
    {
        int stars = 0;

        for (int i = 0; i < levels.Count; i++)
        {
            stars += levels[i].GetStarsInLevel();
        }

        return stars;
    }
}

/*
 * Serializable race setup: players with class, car, model, damage string and paint, plus game
 * mode, circuit, lap count and editor and debug flags.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class Player
{
    public enum PLAYER_CLASS
    {
        HUMAN, IA, NET, NONE, PLAYER_1, PLAYER_2, LOCAL, ONLINE, IA_ONLINE
    }
    public PLAYER_CLASS PlayerClass = PLAYER_CLASS.IA;

    public int CarModel;

    public int PlayerModel;

    public string damageData;

    public CarPaintData paintData = new CarPaintData();
}

[System.Serializable]
public class GameInfo
{
    public enum GAMEMODE
    {
        MODE_NORMAL,
        MODE_TIME_TRIAL,
        MODE_KILL_TO_SNOWMAN
    }
    public List<Player> players;
    public GAMEMODE GameMode;

    public string SelectedCircuit = string.Empty;

	public int numLaps = 3;

    public int GetNumHumans()
    {
        int result = 0;
        foreach (Player p in players)
        {
            // Every class other than IA counts, so NET, NONE, LOCAL and IA_ONLINE players are all
            // counted as humans.
            if(p.PlayerClass != Player.PLAYER_CLASS.IA)
            {
                result++;
            }
        }
        return result;
    }

    public bool _EditorMode = false;
    public bool EditorMode { get { return _EditorMode; } set { _EditorMode = value; } }

    public bool debug = false;

    public string SelectedWorld;
}

/*
 * Tracks a serializable tournament: circuit days, one standing per racer and a day counter.
 * StartTournament clears the old state and picks the days from the selected world. It then calls
 * GameDatabase to set the racers and adds a zero-point standing for each, with IDs 0, 1, 2 in list
 * order. Results arrive through SetPointsToPlayer, AdvanceDay moves the counter until HasFinish is
 * true, and GetClassification returns the standings sorted by points.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class PlayerClassificationData
{
    public string Name;
    public int ID;
    public bool IsUser;
    public int Points;

    public PlayerClassificationData(string name, int ID, bool isUser)
    {
        Debug.Log("EL player " + name + " con ID:" + ID + " es user:" + isUser);
        Name = name;
        this.ID = ID;
        IsUser = isUser;
        Points = 0;
    }
}

[System.Serializable]
public class CircuitDay
{
    public string CircuitName;

    public CircuitDay(string CircuitName)
    {
        this.CircuitName = CircuitName;
    }

}

[System.Serializable]
public class Tournament {
    public string World=string.Empty;
    public List<CircuitDay> days = new List<CircuitDay>();
    public List <PlayerClassificationData> classification = new List<PlayerClassificationData>();
    // The racers, in classification ID order; saved with the standings, as GameInfo.players is not.
    public List<Player> players = new List<Player>();
    /// <summary>
    /// Days played so far; runs from 0 after Clean up to TotalDays, where HasFinish turns true.
    /// </summary>
    public int currentDay;
    public bool shownWinner;

    public int TotalDays
    {
        get { return days.Count; }
    }

    /// <summary>
    /// Adds rather than sets, so points accumulate over days; an ID with no entry changes nothing.
    /// </summary>
    public void SetPointsToPlayer(int id,int points)
    {
        foreach(PlayerClassificationData data in classification)
        {
            if (data.ID == id)
            {
                data.Points = data.Points + points;
            }
        }
    }

    public void Clean()
    {
        shownWinner = false;
        currentDay = 0;
        days.Clear();
        this.classification.Clear();
    }

    public void StartTournament()
    {
        Clean();

        WorldData worldData = GameDatabase.Singleton.WorldsDictionary[GameSetup.Singleton.data.GameInfo.SelectedWorld];
        // A world named random circuits gets 5 days; otherwise one per level capped at 5, so 3
        // levels give 3 days, 8 give 5, and 0 give none.
        int times = worldData.Name.ToLower()=="random circuits"?5: Mathf.Min(worldData.levels.Count, 5);
        for (int i = 0;i< times; i++)
        {
            string circuitName=string.Empty;
            if(worldData.Name== "Random Circuits")
            {
                circuitName = null;
            }
            else
            {
                // Each day draws independently with an exclusive upper bound, so the same circuit
                // can appear on several days.
                int index = Random.Range(0, worldData.levels.Count);
                circuitName = worldData.levels[index].Name;
            }
            CircuitDay day = new CircuitDay(circuitName);

            days.Add(day);
        }

        GameDatabase.SetRandomPlayersDataWithDifferentRacers();
        PlayerClassificationData classificationdata;

        List<Player> dataPlayers = GameSetup.Singleton.data.GameInfo.players;
        // Keeps the same list object as GameInfo.players, not a copy.
        players = dataPlayers;
        int playernum = 0;
        foreach (Player data in dataPlayers)
        {
            // ID is the racer's index in the list, matching players; human-class racers are marked
            // as the user.
            classificationdata = new PlayerClassificationData(GameDatabase.Singleton.Players[data.PlayerModel].Name, playernum, data.PlayerClass == Player.PLAYER_CLASS.HUMAN);
            this.classification.Add(classificationdata);
            playernum++;
        }
    }

    public void AdvanceDay()
    {
       currentDay++;
    }

    public bool HasShownWinner()
    {
        return shownWinner;
    }

    public bool HasFinish()
    {
        // Also true with no days or no standings, so a cleaned or never-started tournament counts
        // as finished.
        return currentDay == TotalDays || days.Count == 0|| classification.Count== 0;
    }

    /// <summary>
    /// More points first; equal points compare equal.
    /// </summary>
    public static int ClassificationSort(PlayerClassificationData data1, PlayerClassificationData data2)
    {
        // For 10 against 7 points this returns -1, placing the 10 first; List.Sort is not stable,
        // so tied entries may come out in any order.
        if (data1.Points > data2.Points)
        {
            return -1;
        }
        else if (data1.Points == data2.Points)
        {
            return 0;
        }
        else
        {
            return 1;
        }
    }

    public List<PlayerClassificationData> GetClassification()
    {
        // Sorts a copy so the stored order, which follows the IDs, stays as built; the entries
        // themselves are shared.
        List<PlayerClassificationData> data = new List<PlayerClassificationData>(this.classification.ToArray());
        data.Sort(ClassificationSort);
        return data;
    }



}

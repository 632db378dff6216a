using System.Collections.Generic;

/// <summary>
/// The lobby's player list as the host sends it to the clients through JsonUtility.
/// </summary>
[System.Serializable]
public class ListOfFullPlayerData
{
    public List<FullPlayerData> list = new List<FullPlayerData>();
}

using System.Collections.Generic;

/// <summary>
/// Graph API list of scores ("me/scores", "app/scores"). The app's "namespace" key is renamed
/// "nameSpace" before parsing (a C# keyword).
/// </summary>
[System.Serializable]
public class ScoreResponse
{
    [System.Serializable]
    public class App
    {
        public string id;
        public string name;
        public string nameSpace;
    }

    [System.Serializable]
    public class Score
    {
        public int score;
        public User user;
        public App application;
    }

    public List<Score> data = new List<Score>();
}

using System.Collections.Generic;

/// <summary>
/// What FacebookAPI has read from Facebook for the logged user.
/// </summary>
[System.Serializable]
public class FacebookGameData
{
    public User user = new User();
    public List<Og> userObjects = new List<Og>();
    public List<Og> appObjects = new List<Og>();
    public List<User> friends = new List<User>();
    public List<User> tageableFriends = new List<User>();
    public List<User> invitableFriends = new List<User>();
    public List<ScoreResponse.Score> userScores = new List<ScoreResponse.Score>();
    public List<ScoreResponse.Score> AllScores = new List<ScoreResponse.Score>();
    public List<PermissionResponse.Permission> permissions = new List<PermissionResponse.Permission>();
    public List<RequestRespose.Request> userRequests = new List<RequestRespose.Request>();

    /// <summary>
    /// Forgets everything (on log out).
    /// </summary>
    public void ResetData()
    {
        user = new User();
        userObjects = new List<Og>();
        appObjects = new List<Og>();
        friends = new List<User>();
        tageableFriends = new List<User>();
        invitableFriends = new List<User>();
        userScores = new List<ScoreResponse.Score>();
        AllScores = new List<ScoreResponse.Score>();
        permissions = new List<PermissionResponse.Permission>();
        userRequests = new List<RequestRespose.Request>();
    }

    /// <summary>
    /// Index of the user object with this id, or -1.
    /// </summary>
    public int ExistUserObj(string id)
    {
        return userObjects.FindIndex(obj => obj.ID == id);
    }

    /// <summary>
    /// Index of the app object with this id, or -1.
    /// </summary>
    public int ExistAppObj(string id)
    {
        return appObjects.FindIndex(obj => obj.ID == id);
    }

    public bool ContainsPermission(string permission)
    {
        return permissions.Exists(p => p.permission == permission);
    }
}

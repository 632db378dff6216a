using System.Collections.Generic;

/// <summary>
/// Graph API list of friends who play the game ("me/friends") or can be tagged ("me/taggable_friends").
/// </summary>
[System.Serializable]
public class FriendsInGameResponse
{
    public List<User> data = new List<User>();
}

using System.Collections.Generic;

/// <summary>
/// Graph API list of invitable friends ("me/invitable_friends").
/// </summary>
[System.Serializable]
public class FriendResponse
{
    public List<User> data = new List<User>();
}

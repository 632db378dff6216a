using UnityEngine;

/// <summary>
/// A Facebook user (the player or a friend), as the Graph API answers "?fields=name" (id and name);
/// texture is the profile picture, loaded apart.
/// </summary>
[System.Serializable]
public class User
{
    public string id;
    public string name;
    public Texture2D texture;
}

using System.Collections.Generic;

/// <summary>
/// Graph API list of Open Graph objects (".../objects/...").
/// </summary>
[System.Serializable]
public class ObjectResponse
{
    public List<Og> data = new List<Og>();
}

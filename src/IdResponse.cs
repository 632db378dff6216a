/// <summary>
/// Graph API answer to a creation: {"id": "..."}.
/// </summary>
[System.Serializable]
public class IdResponse
{
    public string id;
}

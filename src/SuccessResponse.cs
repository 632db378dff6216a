/// <summary>
/// Graph API answer to a deletion: {"success": true}.
/// </summary>
[System.Serializable]
public class SuccessResponse
{
    public bool success;
}

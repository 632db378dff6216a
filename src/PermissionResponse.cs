using System.Collections.Generic;

/// <summary>
/// Graph API list of the user's permissions ("me/permissions").
/// </summary>
[System.Serializable]
public class PermissionResponse
{
    [System.Serializable]
    public class Permission
    {
        public string permission;
        public string status;
    }

    public List<Permission> data = new List<Permission>();
}

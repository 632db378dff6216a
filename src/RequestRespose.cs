using System.Collections.Generic;

/// <summary>
/// Graph API list of the user's app requests ("&lt;user&gt;/apprequests"). The "object" key is renamed
/// "obj" before parsing (a C# keyword).
/// </summary>
[System.Serializable]
public class RequestRespose
{
    [System.Serializable]
    public class Request
    {
        public string id;
        public User from;
        public User to;
        public string data;
        public string message;
        public string action_type;
        public Og obj;
        public string created_time;
    }

    public List<Request> data = new List<Request>();
}

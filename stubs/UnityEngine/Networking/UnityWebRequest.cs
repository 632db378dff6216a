// Stand-in for UnityEngine.Networking.UnityWebRequest (Unity engine). There is no network here: a request ends at
// once with an error and no data.
using System;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        public int timeout { get; set; }

        // Null when the request succeeded.
        public string error { get; private set; }

        public static UnityWebRequest Get(string uri) { return new UnityWebRequest(); }

        public AsyncOperation Send()
        {
            error = "no network";
            return new AsyncOperation { isDone = true, progress = 1f };
        }

        public void Dispose() { }
    }
}

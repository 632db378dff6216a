// Stand-in for the Facebook SDK for Unity (Facebook.Unity.AccessToken): the token of the logged-in player, with
// the user id and the granted permissions; null while logged out.
using System.Collections.Generic;

namespace Facebook.Unity
{
    public class AccessToken
    {
        readonly List<string> permissions = new List<string>();

        internal AccessToken(string userId, IEnumerable<string> permissions)
        {
            UserId = userId;
            Grant(permissions);
        }

        public static AccessToken CurrentAccessToken { get; internal set; }

        public string UserId { get; private set; }

        public IEnumerable<string> Permissions { get { return permissions; } }

        internal void Grant(IEnumerable<string> granted)
        {
            foreach (string permission in granted)
                if (!permissions.Contains(permission)) permissions.Add(permission);
        }
    }
}

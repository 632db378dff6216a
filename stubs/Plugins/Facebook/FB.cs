// Stand-in for the Facebook SDK for Unity (Facebook.Unity.FB): initialisation, login and logout, Graph API
// calls, app requests, feed share and app events. There is no network and no Facebook account: Init succeeds,
// the player stays logged out unless a test logs in (EngineHost.LogInFacebook), a login dialog answers
// "cancelled" while logged out, and every Graph call, request and share answers with an error. Callbacks are
// called at once, inside the call.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void HideUnityDelegate(bool isUnityShown);

    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod
    {
        GET,
        POST,
        DELETE
    }

    public enum OGActionType
    {
        SEND,
        ASKFOR
    }

    public static class FB
    {
        const string NoNetwork = "Network error: no connection to Facebook";

        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }

        public static string AppId { get; private set; }

        public static void Init(string appId, string clientToken, bool cookie, bool logging, bool status, bool xfbml,
            bool frictionlessRequests, string authResponse, string javascriptSDKLocale, HideUnityDelegate onHideUnity,
            InitDelegate onInitComplete)
        {
            AppId = appId;
            IsInitialized = true;
            if (onInitComplete != null) onInitComplete();
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            LogIn(permissions, callback);
        }

        public static void LogInWithPublishPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            LogIn(permissions, callback);
        }

        // Logged out, the dialog is closed by the player: a cancelled result without error. Logged in (a test's
        // own call), the asked permissions are granted to the current token.
        static void LogIn(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            Result result;
            if (IsLoggedIn)
            {
                if (permissions != null) AccessToken.CurrentAccessToken.Grant(permissions);
                result = new Result(null, "{\"user_id\":\"" + AccessToken.CurrentAccessToken.UserId + "\"}");
            }
            else
            {
                result = new Result(null, "{\"cancelled\":true}");
            }
            if (callback != null) callback(result);
        }

        public static void LogOut() { AccessToken.CurrentAccessToken = null; }

        public static void ActivateApp() { }

        public static void LogAppEvent(string logEvent, float? valueToSum, Dictionary<string, object> parameters) { }

        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback)
        {
            Fail(callback);
        }

        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback,
            IDictionary<string, string> formData)
        {
            Fail(callback);
        }

        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback, WWWForm formData)
        {
            Fail(callback);
        }

        public static void AppRequest(string message, IEnumerable<string> to, IEnumerable<object> filters,
            IEnumerable<string> excludeIds, int? maxRecipients, string data, string title,
            FacebookDelegate<IAppRequestResult> callback)
        {
            Fail(callback);
        }

        public static void AppRequest(string message, OGActionType actionType, string objectId,
            IEnumerable<object> filters, IEnumerable<string> excludeIds, int? maxRecipients, string data, string title,
            FacebookDelegate<IAppRequestResult> callback)
        {
            Fail(callback);
        }

        public static void FeedShare(string toId, Uri link, string linkName, string linkCaption, string linkDescription,
            Uri picture, string mediaSource, FacebookDelegate<IShareResult> callback)
        {
            Fail(callback);
        }

        static void Fail<T>(FacebookDelegate<T> callback) where T : IResult
        {
            if (callback != null) callback((T)(IResult)new Result(NoNetwork, null));
        }

        // For EngineHost: a fresh SDK, not initialised and logged out.
        internal static void Reset()
        {
            IsInitialized = false;
            AppId = null;
            AccessToken.CurrentAccessToken = null;
        }
    }
}

/*
 * Wraps the Facebook Unity SDK for a game: it starts the SDK, runs a login that first probes the
 * network, and sends Graph API reads and writes for the user, friends, scores, app requests,
 * photos, videos and Open Graph objects. Each public request goes out through FB.API or an SDK
 * dialog call and is answered by a handler. Most handlers first pass the result to ControlError,
 * then parse RawResult with JsonUtility into the shared FacebookGameData in data and raise
 * OnRefreshData with a QUERY_TYPE naming the request. Failures go to OnError, with the message
 * kept in error. Object requests keep the pending object or id in lastObject or lastId until their
 * handler runs, so only one such request of a kind should be pending at a time. Login completes in
 * steps (login result, user info, then user picture), and only after the last step are LOG_IN and
 * OnLogged raised.
 */
using UnityEngine;
using System.Collections;
using Facebook.Unity;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Networking;
using System.IO;

public class FacebookAPI : MonoBehaviour
{

    #region var
    /// <summary>
    /// Tags passed with each OnRefreshData call so that a single listener can tell which request
    /// has just finished.
    /// </summary>
    public enum QUERY_TYPE
    {

        UNKNOW,
        USER_INFO,
        USER_IMG,
        USER_SCORE_WRITE,
        USER_SCORE_READ,
        USER_SCORE_DELETE,
        USER_READ_PERMISION,
        GET_FRIEND_LIST,
        GET_INVITABLE_LIST,
        GET_TAGEABLE_FRIEND_LIST,
        FRIEND_IMG,
        APP_SCORE_READ,
        APP_SCORE_WRITE,
        APP_SCORE_DELETE,
        SEND_REQUEST,
        WRITE_IN_WALL,
        UPLOAD_IMG,
        PUBLISH_ACTION,
        PERMISSION_RETRIEVE,
        CREATE_APP_OBJECT,
        REMOVE_APP_OBJECT,
        READ_APP_OBJECT,
        UPDATE_APP_OBJECT,
        CREATE_USER_OBJECT,
        REMOVE_USER_OBJECT,
        CUSTOM_ACTION,
        READ_USER_OBJECT,
        UPDATE_USER_OBJECT,
        LOG_IN,
        LOG_OUT,
        GET_DEPTH_LINK,
        READ_REQUESTS,
        REMOVE_REQUEST,
        SEND_OBJECT,
        ASK_OBJECT,
        READ_ID_OBJECT
    }

    public delegate void FaceBookAPIDelegate();
    public delegate void FacebookAPIStateDelegate(FacebookAPI api);
    public delegate void FacebookAPIRefreshDelegate(QUERY_TYPE type, FacebookAPI api, FacebookGameData data);
    public delegate void FacebookAPIErrorDelegate(FacebookAPI api, string error);

    /// <summary>
    /// OnTryLog fires before the connectivity probe starts. OnSignIn fires as soon as the login
    /// call is issued, before its result arrives. OnLogged fires only after the user picture has
    /// arrived.
    /// </summary>
    public event FacebookAPIStateDelegate OnTryLog;
    public event FacebookAPIStateDelegate OnLogged;
    public event FacebookAPIStateDelegate OnLoggOut;
    public event FacebookAPIStateDelegate OnSignIn;
    public event FacebookAPIStateDelegate OnCancelIn;
    public event FacebookAPIRefreshDelegate OnRefreshData;
    public event FacebookAPIErrorDelegate OnError;


    /// <summary>
    /// Holds the raw text of the last reply or the last error message, and is overwritten by
    /// ControlError and by several handlers.
    /// </summary>
    public string text=string.Empty;
    /// <summary>
    /// Open Graph namespace. When it is non-empty and found in an object's type, request paths get
    /// a "nameSpace:" prefix and custom type names are stripped of it.
    /// </summary>
    public string nameSpace=string.Empty;

    /// <summary>
    /// The object sent by the last create or update call, read back by its handler to store the
    /// returned id; a new call made before the reply replaces it.
    /// </summary>
    protected object lastObject;

    /// <summary>
    /// Passed as-is to the read-permission login in CheckInternetConnectionAndDoLoggin.
    /// </summary>
    public string[] requiredPermisions =
    {
        "public_profile","email","user_friends","user_games_activity","publish_actions",
    };

    public string userToken = "YOUR_FACEBOOK_USER_TOKEN";

    /// <summary>
    /// Last error message; ControlError sets it to null after each successful reply.
    /// </summary>
    public string error=string.Empty;

    public FacebookGameData data=new FacebookGameData();

    /// <summary>
    /// Reads the SDK's login state directly, so it also reflects logins and logouts made outside
    /// this class.
    /// </summary>
    public bool logged
    {
        get
        {
            return FB.IsLoggedIn;
        }
    }

    /// <summary>
    /// Id of the object whose delete is pending. It is cleared only when the delete succeeded and
    /// the id was found in the local list.
    /// </summary>
    private string lastId = string.Empty;
    /// <summary>
    /// Set by UploadVideo and read by UploadVideoCoroutine, which may run later, after a permission
    /// login.
    /// </summary>
    private string VideoFileName = string.Empty;

    #endregion

    #region main

    /// <summary>
    /// Every successful handler ends here; with no subscribers the refresh is simply dropped.
    /// </summary>
    void RaiseRefreshCallback(QUERY_TYPE type)
    {
        if (OnRefreshData != null)
            OnRefreshData(type, this, data);
    }

    /// <summary>
    /// If another component has already initialised the SDK, Start does nothing. Until
    /// initialisation finishes, the methods that check FB.IsInitialized send nothing.
    /// </summary>
    private void Start()
    {
        if (!FB.IsInitialized)
        {
            // Initialize the Facebook SDK
            FB.Init(Facebook.Unity.Settings.FacebookSettings.AppId, null, true, true, true, false, true, null, "en_US", OnHideUnity, OnInit);
        }
    }

    /// <summary>
    /// Empty handler, so game pause and resume around SDK overlays are left to Unity.
    /// </summary>
    private void OnHideUnity(bool yes)
    {

    }

    /// <summary>
    /// Reachability alone is not enough: a GET to a fixed web address with a 10 second timeout must
    /// finish without error before Connected becomes true. The branches are then tried in order.
    /// Offline, the session ends with an error. Initialised but logged out starts a read-permission
    /// login. Already logged in goes straight to fetching the user. Not initialised reports an
    /// error.
    /// </summary>
    public IEnumerator CheckInternetConnectionAndDoLoggin()
    {
        bool Connected = false;
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            UnityWebRequest probe = UnityWebRequest.Get("http://www.google.es");
            probe.timeout = 10;

            // Waits until the probe finishes or times out; any transport error leaves Connected
            // false.
            yield return probe.Send();
            if (string.IsNullOrEmpty(probe.error))
                Connected = true;

            // Disposed only after its error has been read, which releases the underlying request.
            probe.Dispose();
        }

        // Reachability is tested again because the probe is skipped entirely when offline, which
        // leaves Connected false.
        if (Application.internetReachability == NetworkReachability.NotReachable || !Connected)
        {
            Debug.Log("Without internet");
            // Offline, the SDK session is ended. The error field is set only when OnError has a
            // subscriber.
            CloseSession();
            FB.LogOut();
            if (OnError != null)
            {
                error = "No Internet Connection.";
                OnError(this, error);
            }
        }
        else if (FB.IsInitialized && !FB.IsLoggedIn)
        {
            Debug.Log("Logged con permisos:" + requiredPermisions);
            // OnLogging receives the result, while OnSignIn below fires at once, before the player
            // answers the dialog.
            FB.LogInWithReadPermissions(requiredPermisions, OnLogging);
            if (OnSignIn != null)
                OnSignIn(this);
        }
        else if (FB.IsInitialized && FB.IsLoggedIn)
        {
            Debug.Log("Logged con permisos:" + requiredPermisions);
            // With a session already open, no dialog is shown and the same user-then-picture chain
            // as after a fresh login runs.
            GetUserOnLogging();
            if (OnSignIn != null)
                OnSignIn(this);
            else
                Debug.Log("Not Sign In");
        }
        else if (!FB.IsInitialized)
        {
            Debug.Log("FB not initializazed:");
            if (OnError != null)
            {
                error = "Not FB initialized.";
                OnError(this, error);
            }
        }
        else if (!FB.IsLoggedIn)
        {
            Debug.Log("FB not IsLoggedIn:");
            if (OnError != null)
            {
                error = "User is logged.";
                OnError(this, error);
            }
        }
    }

    /// <summary>
    /// Raises OnTryLog synchronously, then runs the probe-and-login coroutine on this
    /// MonoBehaviour, so the component must be active.
    /// </summary>
    public void DoLoggingIn()
    {
        if (OnTryLog != null)
            OnTryLog(this);
        StartCoroutine(CheckInternetConnectionAndDoLoggin());
    }

    /// <summary>
    /// Logs out only when the SDK is initialised and logged in. Otherwise error holds both flags,
    /// e.g. "Initialized FB:True Logged:False", and goes to OnError.
    /// </summary>
    public void DoLoggingOut()
    {

        if (FB.IsInitialized && FB.IsLoggedIn)
        {

            CloseSession();

            // These listeners run before data is reset and before FB.LogOut, so they can still
            // read the user and still see FB.IsLoggedIn as true.
            if (OnLoggOut != null)
                OnLoggOut(this);

            if (data != null)
                data.ResetData();

            FB.LogOut();

            // LOG_OUT is raised after the reset, so listeners see the emptied data.
            RaiseRefreshCallback(QUERY_TYPE.LOG_OUT);
        }
        else
        {
            error = "Initialized FB:" + FB.IsInitialized + " Logged:" + FB.IsLoggedIn;
            if (OnError != null)
                OnError(this, error);
        }
    }


    /// <summary>
    /// Init callback left empty; the initialised and logged-in state is checked on each call
    /// instead.
    /// </summary>
    private void OnInit()
    {

    }

    /// <summary>
    /// On resume (pauseStatus false) the app activation is logged again, provided the SDK has
    /// finished initialising.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        // Check the pauseStatus to see if we are in the foreground
        // or background
        if (!pauseStatus)
        {
            //app resume

            if (FB.IsInitialized)
            {
                FB.ActivateApp();
            }
        }

    }



    #endregion
    /// <summary>
    /// The video upload needs publish_actions. If the current token lacks it, or there is none,
    /// publish permission is requested first, and the upload continues in the callback whatever the
    /// login result was.
    /// </summary>
    public void UploadVideo(string filename)
    {
        VideoFileName = filename;

        // Logged out there is no current access token: publish permission is asked for with a login,
        // as when the token lacks it. The call is not gated on the login check used by other requests.
        AccessToken token = AccessToken.CurrentAccessToken;
        if (token != null && token.Permissions.Contains("publish_actions"))
        {
            StartCoroutine(UploadVideoCoroutine(null));
        }
        else
        {
            List<string> perms = new List<string>();
            perms.Add("publish_actions");
            FB.LogInWithPublishPermissions(perms, OnVideoPublishPermission);
        }
    }
    void OnVideoPublishPermission(IResult result)
    {
        StartCoroutine(UploadVideoCoroutine(result));
    }

    IEnumerator UploadVideoCoroutine(IResult result)
    {
        WWW video = new WWW(VideoFileName);

        yield return video;

        if (string.IsNullOrEmpty(video.error))
        {
            byte[] fileData = video.bytes;
            WWWForm fileForm = new WWWForm();

            // The file name part is taken from the path, e.g. "/tmp/clip.mp4" gives "clip.mp4".
            // The name and the bytes together form the "file" field.
            fileForm.AddBinaryData("file", fileData, Path.GetFileName(VideoFileName), "multipart/form-data");
            fileForm.AddField("title", "Game Event");
            fileForm.AddField("description", "How you doing?");

            FB.API("me/videos", HttpMethod.POST, UploadFinish, fileForm);
        }
        else
        {
            // When the file cannot be read, nothing is sent to Facebook; the WWW message goes to
            // error and OnError.
            error = video.error;
            if (OnError != null)
                OnError(this, error);
        }
    }

    /// <summary>
    /// Upload replies are not processed, so they raise no refresh event and report no error.
    /// </summary>
    void UploadFinish(IGraphResult result)
    {

    }

    /// <summary>
    /// A non-empty Error is reported first. No error but no session means the player cancelled,
    /// which fires OnCancelIn rather than OnError. Otherwise the user chain starts.
    /// </summary>
    void OnLogging(IResult result)
    {

        if (!string.IsNullOrEmpty(result.Error))
        {
            error = "Error Response:\n" + result.Error;
            if (OnError != null)
                OnError(this, error);
        }
        else if (!FB.IsLoggedIn)
        {
            error = "Login cancelled by Player";
            if (OnCancelIn != null)
                OnCancelIn(this);
        }
        else
        {
            GetUserOnLogging();
        }
    }


    #region Logging
    /// <summary>
    /// First step of the login chain once a session exists.
    /// </summary>
    void GetUserOnLogging()
    {
        GetUser(OnGetUserInLogging);
    }

    /// <summary>
    /// Second step. An error here stops the chain, so LOG_IN and OnLogged never fire for this
    /// login.
    /// </summary>
    protected void OnGetUserInLogging(IResult result)
    {
        if (!ControlError(result))
        {
            text = result.RawResult;
            // Replaces data.user with a fresh object, dropping any texture held by the previous
            // one.
            data.user = JsonUtility.FromJson<User>(result.RawResult);
            GetUserImage();
        }
    }
    #endregion Logging

    /// <summary>
    /// Third step: requests the current user's picture with the login-specific handler.
    /// </summary>
    void GetUserImage()
    {
        GetUserImg(OnGetUserImgOnLogging);
    }

    /// <summary>
    /// Last step: the picture is put on data.user, and only now does LOG_IN reach refresh listeners
    /// and OnLogged fire.
    /// </summary>
    protected void OnGetUserImgOnLogging(IGraphResult result)
    {
        if (!ControlError(result))
        {
            text = result.RawResult;
            data.user.texture = result.Texture;

            RaiseRefreshCallback(QUERY_TYPE.LOG_IN);
            if (OnLogged != null)
                OnLogged(this);
        }
    }





    #region querys

    /// <summary>
    /// First step of most handlers. Any non-null Error, even an empty one, counts as failure: error
    /// and text get the message, OnError fires and true is returned. On success, text gets the
    /// result's string form, error is cleared, and false lets the handler go on.
    /// </summary>
    bool ControlError(IResult result)
    {
        if (result.Error != null)
        {
            error = result.Error;
            if (OnError != null)
                OnError(this, error);

            text = error;
            return true;
        }
        else
        {
            text = result.ToStringNullOk();
            error = null;
            return false;
        }
    }




    /// <summary>
    /// Logs only with a live session; with none the event is silently dropped. A null name throws
    /// at ToString.
    /// </summary>
    public void LogEvent(string name, float value, Dictionary<string, object> Parameters)
    {
        if (FB.IsInitialized && FB.IsLoggedIn)
        {
            FB.LogAppEvent(name.ToString(), value, Parameters);
        }
    }

    /// <summary>
    /// Activates only with a live session, whereas OnApplicationPause calls ActivateApp on every
    /// resume without that check.
    /// </summary>
    public void PublishInstall()
    {
        if (FB.IsInitialized && FB.IsLoggedIn)
        {
            FB.ActivateApp();
        }
    }

    public void GetDeepLink()
    {

    }



    #region Main query methods
    /// <summary>
    /// Thin overloads that map read, write and erase onto FB.API GET, POST and DELETE, with
    /// WWWForm, string dictionary or no parameters. None of them checks the session, so callers
    /// that need the check make it themselves.
    /// </summary>
    protected void ReadQuery(string query, FacebookDelegate<IGraphResult> callback, WWWForm options)
    {
        FB.API(query, HttpMethod.GET, callback, options);
    }
    protected void WriteQuery(string query, FacebookDelegate<IGraphResult> callback, WWWForm options)
    {
        FB.API(query, HttpMethod.POST, callback, options);
    }
    protected void EraseQuery(string query, FacebookDelegate<IGraphResult> callback, WWWForm options)
    {
        FB.API(query, HttpMethod.DELETE, callback, options);
    }

    protected void ReadQuery(string query, FacebookDelegate<IGraphResult> callback, Dictionary<string, string> options)
    {
        FB.API(query, HttpMethod.GET, callback, options);
    }
    protected void WriteQuery(string query, FacebookDelegate<IGraphResult> callback, Dictionary<string, string> options)
    {
        FB.API(query, HttpMethod.POST, callback, options);
    }
    protected void EraseQuery(string query, FacebookDelegate<IGraphResult> callback, Dictionary<string, string> options)
    {
        FB.API(query, HttpMethod.DELETE, callback, options);
    }

    protected void ReadQuery(string query, FacebookDelegate<IGraphResult> callback)
    {
        FB.API(query, HttpMethod.GET, callback);
    }
    protected void WriteQuery(string query, FacebookDelegate<IGraphResult> callback)
    {
        FB.API(query, HttpMethod.POST, callback);
    }
    /// <summary>
    /// The no-parameter delete is named RemoveQuery; the object, request and score deletes use it.
    /// </summary>
    protected void RemoveQuery(string query, FacebookDelegate<IGraphResult> callback)
    {
        FB.API(query, HttpMethod.DELETE, callback);
    }


    #endregion
    #region Friends Query
    /// <summary>
    /// With no callback, OnGetUser handles the reply and also fetches the picture; the login chain
    /// passes its own handler instead. Nothing is sent without a live session.
    /// </summary>
    public void GetUser(FacebookDelegate<IGraphResult> funct = null)
    {
        if (FB.IsInitialized && FB.IsLoggedIn)
        {
            if (funct == null)
                ReadQuery("me/?fields=name", OnGetUser);
            else
                ReadQuery("me/?fields=name", funct);
        }
    }
    /// <summary>
    /// Picture of the current user; the default handler OnGetUserImg puts it on data.user.texture.
    /// </summary>
    public void GetUserImg(FacebookDelegate<IGraphResult> funct = null)
    {
        if (FB.IsInitialized && FB.IsLoggedIn)
        {
            if (funct == null)
                ReadQuery("/me/picture?fields=url", OnGetUserImg);
            else
                ReadQuery("/me/picture?fields=url", funct);
        }
    }

    /// <summary>
    /// Chooses the handler by reference: only the very object held in data.user goes to
    /// OnGetUserImg, and a copy with the same id is treated as a friend. The lambda captures user,
    /// so the texture lands on that instance.
    /// </summary>
    public void GetProfileImg(User user)
    {
        if (FB.IsInitialized && FB.IsLoggedIn)
        {
            FacebookDelegate<IGraphResult> callback = null;
            if (user == data.user)
            {
                callback = OnGetUserImg;

            }
            else
            {
                callback = r => OnGetFriendImg(r, user);
            }

            ReadQuery("/" + user.id + "/picture?fields=url", callback);
        }
    }
    /// <summary>
    /// Compares ids instead of references, which reads data.user.id, so data.user must be set
    /// (after login) before this is called.
    /// </summary>
    public void GetProfileImg(string userId)
    {
        if (FB.IsInitialized && FB.IsLoggedIn)
        {
            FacebookDelegate<IGraphResult> callback = null;
            if (userId == data.user.id)
            {
                callback = OnGetUserImg;

            }
            else
            {
                // The picture goes to the friend of that id in the friend lists, if any.
                User friend = data.friends.Concat(data.tageableFriends).Concat(data.invitableFriends)
                    .FirstOrDefault(f => f.id == userId);
                callback = r => OnGetFriendImg(r, friend);
            }


            ReadQuery("/" + userId + "/picture?fields=url&redirect=false", callback);
        }
    }
    #endregion
    #region Friends Query
    /// <summary>
    /// Friends who also use the app; the reply replaces data.friends.
    /// </summary>
    public void GetAppFriends()
    {
        if (FB.IsInitialized && FB.IsLoggedIn)
        {
            ReadQuery("me/friends/?fields=name,picture.fields(url)", OnFriendQuery);
        }
    }

    /// <summary>
    /// Asks for up to 5000 entries in one page through limit; the reply replaces
    /// data.tageableFriends.
    /// </summary>
    public void GetTaggeableFriends()
    {
        if (FB.IsInitialized && FB.IsLoggedIn)
        {
            ReadQuery("me/taggable_friends/?limit=5000&fields=name,id,picture.fields(url)", OnFriendTaggeableQuery);
        }
    }

    /// <summary>
    /// Reads the invitable friends list, and the reply replaces data.invitableFriends.
    /// </summary>
    public void GetUserFriends()
    {
        if (FB.IsInitialized && FB.IsLoggedIn)
        {
            ReadQuery("me/invitable_friends/?limit=5000&fields=name,id,picture.fields(url)", OnGetInvitableFriends);
        }
    }

    /// <summary>
    /// The reply is merged into data.permissions by OnReadUserPermision.
    /// </summary>
    public void ReadPermission()
    {
        if (FB.IsInitialized && FB.IsLoggedIn)
        {
            ReadQuery("me/permissions", OnReadUserPermision);
        }
    }

    #endregion
    #region FriendRequest
    /// <summary>
    /// Opens the request dialog with only a message and title, so the player picks the recipients;
    /// OnSendRequestFinish raises SEND_REQUEST.
    /// </summary>
    public void InviteToFriends(string sms, string title)
    {
        if (FB.IsInitialized && FB.IsLoggedIn)
        {
            FB.AppRequest(
            sms,
            null,
            null,
            null,
            null,
            null,
            title,
            OnSendRequestFinish);
        }
    }

    /// <summary>
    /// Same dialog, with the recipients given as a list of user ids.
    /// </summary>
    public void InviteToFriends(string sms, string title, List<string> toFriends)
    {
        if (FB.IsInitialized && FB.IsLoggedIn)
        {
            FB.AppRequest(
                sms,
                toFriends,
                null,
                null,
                null,
                null,
                title,
                OnSendRequestFinish);
        }
    }
    #endregion
    #region Write Query

    /// <summary>
    /// Opens the feed dialog addressed to data.user.id, so data.user must be set. Link and
    /// URLTexture are parsed as absolute URIs, and a malformed string throws before any dialog
    /// opens; null leaves them out.
    /// </summary>
    public void WriteInUserWall(string Link = null,
    string StoryName = null,
    string footer = null,
    string info = null,
    string URLTexture = null,
    string URLMedia = null,
    string LinkButtonName = null,
    string LinkButtonURL = null,
    string LinkButtonRef = null)
    {
        if (FB.IsInitialized && FB.IsLoggedIn)
        {
            FB.FeedShare(
            data.user.id,
            Link != null ? new System.Uri(Link) : null,
            StoryName,
            footer,
            info,
            URLTexture != null ? new System.Uri(URLTexture) : null,
            URLMedia,
            OnWriteInWallFinish);
        }
    }

    /// <summary>
    /// The Graph object type is taken from the C# class name. When the object's og.type includes
    /// a set nameSpace, the type is prefixed with "nameSpace:". For example, class Sword with nameSpace
    /// "mygame" posts to me/objects/mygame:Sword. objInGraphAPI must be a BaseObject, or graphObject is null
    /// and the call throws.
    /// </summary>
    public void CreateUserObject(object objInGraphAPI)
    {
        // Kept so OnCreateUserObject can write the returned id into this object's og and cache it.
        lastObject = objInGraphAPI;
        BaseObject graphObject = objInGraphAPI as BaseObject;

        Dictionary<string, string> objForm = new Dictionary<string, string>();
        string typeName = objInGraphAPI.GetType().Name;
        // The whole object is serialised with JsonUtility and sent as the single "object" form
        // field.
        string dataStr = JsonUtility.ToJson(objInGraphAPI);
        objForm.Add("object", dataStr);
        // An empty nameSpace (every type contains it) takes the plain path.
        if (!string.IsNullOrEmpty(nameSpace) && graphObject.og.type.Contains(nameSpace))
            WriteQuery("me/objects/" + nameSpace + ":" + typeName, OnCreateUserObject, objForm);
        else
            WriteQuery("me/objects/" + typeName, OnCreateUserObject, objForm);
    }

    /// <summary>
    /// Same as CreateUserObject but for app-owned objects. Namespaced types post to app/objects;
    /// others post to the app id path, e.g. "&lt;appid&gt;/objects/Sword". Like the other object
    /// calls, it makes no session check and needs a BaseObject.
    /// </summary>
    public void CreateAppObject(object objInGraphAPI)
    {
        lastObject = objInGraphAPI;
        BaseObject graphObject = objInGraphAPI as BaseObject;
        Dictionary<string, string> objForm = new Dictionary<string, string>();
        string typeName = objInGraphAPI.GetType().Name;
        string dataStr = JsonUtility.ToJson(objInGraphAPI);


        objForm.Add("object", dataStr);
        if (!string.IsNullOrEmpty(nameSpace) && graphObject.og.type.Contains(nameSpace))
        {
            WriteQuery("app/objects/" + nameSpace + ":" + typeName, OnCreateAppObject, objForm);
        }
        else
        {
            WriteQuery(FB.AppId + "/objects/" + typeName, OnCreateAppObject, objForm);
        }
    }

    /// <summary>
    /// objectName is used verbatim, so namespaced types need the "ns:type" form. The handler adds
    /// only ids that are not cached yet.
    /// </summary>
    public void ReadUserObjects(string objectName)
    {
        ReadQuery("me/objects/" + objectName, OnReadUserObjects);
    }

    /// <summary>
    /// Same as ReadUserObjects, but for app objects, which are merged into data.appObjects.
    /// </summary>
    public void ReadAppObjects(string objectName)
    {
        ReadQuery("app/objects/" + objectName, OnReadAppObjects);
    }

    /// <summary>
    /// Posts the serialised object to its own id path, so og.ID must already be filled, e.g. from a
    /// create reply or from ReadUserObjects. A non-BaseObject makes graphObject null and the call
    /// throws.
    /// </summary>
    public void UpdateUserObject(object objInGraphAPI)
    {
        lastObject = objInGraphAPI;
        BaseObject graphObject = lastObject as BaseObject;
        Dictionary<string, string> objForm = new Dictionary<string, string>();
        string dataStr = JsonUtility.ToJson(objInGraphAPI);
        objForm.Add("object", dataStr);
        WriteQuery(graphObject.og.ID, OnUpdateUserObject, objForm);
    }

    /// <summary>
    /// The given ID is written into the object's og before serialising, so it is both the request
    /// path and part of the JSON, and the caller's object is changed.
    /// </summary>
    public void UpdateAppObject(string ID, object objInGraphAPI)
    {
        lastObject = objInGraphAPI;
        BaseObject graphObject = lastObject as BaseObject;
        graphObject.og.ID = ID;
        Dictionary<string, string> objForm = new Dictionary<string, string>();
        string dataStr = JsonUtility.ToJson(objInGraphAPI);
        objForm.Add("object", dataStr);

        WriteQuery(graphObject.og.ID, OnUpdateAppObject, objForm);
    }

    /// <summary>
    /// Sends DELETE to the id path and remembers the id, so OnRemoveUserObject can drop it from
    /// data.userObjects.
    /// </summary>
    public void RemoveUserObject(string objectId)
    {
        lastId = objectId;
        RemoveQuery(objectId, OnRemoveUserObject);
    }

    /// <summary>
    /// Same as RemoveUserObject, but on success the id is cleared from data.appObjects.
    /// </summary>
    public void RemoveAppObject(string objectId)
    {
        lastId = objectId;
        RemoveQuery(objectId, OnRemoveAppObject);
    }

    /// <summary>
    /// The reply replaces data.userScores.
    /// </summary>
    public void ReadUserScore()
    {
        if (FB.IsInitialized && FB.IsLoggedIn)
        {
            string query = "me/scores";
            ReadQuery(query, OnReadUserScore);
        }
    }

    /// <summary>
    /// A custom type is recognized by containing a set nameSpace. For example, "mygame:sword" with
    /// nameSpace "mygame" becomes the form key "sword", and the action path becomes
    /// /me/mygame:action. userID is not used in the path.
    /// </summary>
    public void PublishAction(string userID, string action, string ObjectType, string URL)
    {
        Dictionary<string, string> objForm = new Dictionary<string, string>();
        bool isCustom = !string.IsNullOrEmpty(nameSpace) && ObjectType.Contains(nameSpace);
        // Only the "nameSpace:" prefix is removed; a type that contains the namespace without a
        // colon, e.g. "mygamesword", is used unchanged as the key.
        string formKey = isCustom ? ObjectType.Replace(nameSpace + ":", string.Empty) : ObjectType;
        objForm.Add(formKey, URL);

        string pathPost = string.Empty;

        if (isCustom)
            pathPost = "/me/" + nameSpace + ":" + action;
        else
            pathPost = "/me/" + action;

        // The reply goes to OnCustomAction, which raises CUSTOM_ACTION.
        WriteQuery(pathPost, OnCustomAction, objForm);
    }

    /// <summary>
    /// Fetches any Graph node by id. OnReadIdObject only raises READ_ID_OBJECT and stores nothing.
    /// </summary>
    public void ReadIDObject(string id)
    {
        ReadQuery(id, OnReadIdObject);
    }
    #endregion
    #region Other

    /// <summary>
    /// Posts an action to "/userID/action", with a "nameSpace:" prefix when the object's og.type
    /// contains the namespace, and carries the serialised object as the form value. The reply goes
    /// to OnCreateUserObject, which caches the object under the returned id, so objInGraphAPI must
    /// be a BaseObject.
    /// </summary>
    public void GenerateUserObjectWithAction(string userID, string action, object objInGraphAPI)
    {
        lastObject = objInGraphAPI;
        BaseObject graphObject = objInGraphAPI as BaseObject;
        Dictionary<string, string> objForm = new Dictionary<string, string>();
        string typeName = objInGraphAPI.GetType().Name;
        string formKey = typeName.Replace(nameSpace + ":", string.Empty);
        string dataStr = JsonUtility.ToJson(objInGraphAPI);

        objForm.Add(formKey, dataStr);
        string pathPost = string.Empty;

        if (!string.IsNullOrEmpty(nameSpace) && graphObject.og.type.Contains(nameSpace))
            pathPost = "/" + userID + "/" + nameSpace + ":" + action;
        else
            pathPost = "/" + userID + "/" + action;

        WriteQuery(pathPost, OnCreateUserObject, objForm);

    }
    #endregion
    #region MessageQuery
    /// <summary>
    /// Sends an app request with action type SEND for the object id in id; OnSendObject raises
    /// SEND_OBJECT. Inside this method the string parameter data hides the data field.
    /// </summary>
    public void SendItem(string message, string id, string data, string title)
    {
        if (FB.IsInitialized && FB.IsLoggedIn)
        {
            FB.AppRequest(message, OGActionType.SEND, id, null, null, null, data, title, OnSendObject);
        }
    }

    /// <summary>
    /// Same as SendItem with action type ASKFOR; OnAskForObject raises ASK_OBJECT, and the
    /// parameter data again hides the field.
    /// </summary>
    public void AskForItem(string message, string id, string data, string title)
    {
        if (FB.IsInitialized && FB.IsLoggedIn)
        {
            FB.AppRequest(message, OGActionType.ASKFOR, id, null, null, null, data, title, OnAskForObject);
        }

    }

    /// <summary>
    /// Lists the requests of the given user id with a fixed field set; the parsed list replaces
    /// data.userRequests.
    /// </summary>
    public void ReadRequests(string UserId)
    {
        if (FB.IsInitialized && FB.IsLoggedIn)
        {
            ReadQuery(UserId + "/apprequests/?fields=id,application,to,from,data,message,action_type,object,created_time", OnReadRequests);
        }
    }

    /// <summary>
    /// Deletes one request by id; data.userRequests is left unchanged.
    /// </summary>
    public void RemoveRequest(string RequestId)
    {
        if (FB.IsInitialized && FB.IsLoggedIn)
        {
            RemoveQuery(RequestId, OnRemoveRequest);
        }
    }
    #endregion
    #region Permision

    /// <summary>
    /// Asks for extra publish permissions through a login dialog, which needs an open session.
    /// OnRetrievePermissions raises PERMISSION_RETRIEVE but does not update data.permissions.
    /// </summary>
    public void RetrievePermissions(List<string> permissions)
    {
        if (FB.IsInitialized && FB.IsLoggedIn)
        {
            FB.LogInWithPublishPermissions(permissions, OnRetrievePermissions);
        }
    }

    #endregion

    /// <summary>
    /// The score is sent as decimal text in the "score" field, e.g. 1500 becomes "1500". The uint
    /// is cast to int first, so in an unchecked context 3000000000 becomes -1294967296.
    /// </summary>
    public void WriteUserScore(uint value)
    {
        if (FB.IsInitialized && FB.IsLoggedIn)
        {
            Dictionary<string, string> objForm = new Dictionary<string, string>();

            objForm.Add("score", ((int)value).ToString());
            string query = "/me/scores";
            WriteQuery(query, OnWriteUserScore, objForm);
        }

    }

    /// <summary>
    /// Deletes the user's score through DELETE on me/scores; the local data.userScores is left as
    /// it was.
    /// </summary>
    public void DeleteUserScore()
    {
        if (FB.IsInitialized && FB.IsLoggedIn)
        {
            string query = "/me/scores";
            RemoveQuery(query, OnDeleteUserScore);
        }

    }

    /// <summary>
    /// Fixed query for app-wide scores with user fields; the reply replaces data.AllScores.
    /// </summary>
    public void ReadAllAppScores()
    {
        if (FB.IsInitialized && FB.IsLoggedIn)
        {
            string query = "/app/scores?fields=score,user.limit(20)";

            ReadQuery(query, OnReadAppScores);
        }
    }

    /// <summary>
    /// Encodes the texture as PNG (Unity needs it to be readable) and posts it to me/photos in the
    /// "image" field, with the texture's name as the file name.
    /// </summary>
    public void UploadImage(Texture2D img)
    {
        if (FB.IsInitialized && FB.IsLoggedIn)
        {
            byte[] bytes = img.EncodeToPNG();
            WWWForm wwwForm = new WWWForm();
            wwwForm.AddBinaryData("image", bytes, img.name);
            WriteQuery("me/photos", OnUploadImage, wwwForm);
        }
    }


    //Result
    #region Results
    #region Request
    private void OnReadIdObject(IResult result)
    {
        if (!ControlError(result))
        {

            RaiseRefreshCallback(QUERY_TYPE.READ_ID_OBJECT);
        }
    }


    private void OnGetDeepLink(IResult result)
    {
        if (!ControlError(result))
        {

            RaiseRefreshCallback(QUERY_TYPE.GET_DEPTH_LINK);
        }
    }


    /// <summary>
    /// Reports success only; the cached requests stay unchanged.
    /// </summary>
    private void OnRemoveRequest(IResult result)
    {
        if (!ControlError(result))
        {

            RaiseRefreshCallback(QUERY_TYPE.REMOVE_REQUEST);
        }
    }

    /// <summary>
    /// Every "object" in the raw text is renamed to "obj" before parsing, because object is a C#
    /// keyword and cannot name a field for JsonUtility to fill. The rename is textual, so it also
    /// changes values that contain that word.
    /// </summary>
    void OnReadRequests(IResult result)
    {
        if (!ControlError(result))
        {
            string json = result.RawResult.Replace("object", "obj");
            RequestRespose resp = JsonUtility.FromJson<RequestRespose>(json);
            data.userRequests = resp.data;
            RaiseRefreshCallback(QUERY_TYPE.READ_REQUESTS);
        }
    }


    #endregion

    #region App Object Management
    /// <summary>
    /// lastObject must still hold the created BaseObject: the returned id is written into its og,
    /// which is then added to data.userObjects or replaces the entry with that id. lastObject is
    /// cleared afterwards.
    /// </summary>
    protected void OnCreateUserObject(IResult result)
    {
        if (!ControlError(result))
        {
            Og og = (lastObject as BaseObject).og;

            IdResponse resp = JsonUtility.FromJson<IdResponse>(result.RawResult);
            og.ID = resp.id;
            
            // ExistUserObj gives the list index, negative when the id is absent, so a duplicate id
            // replaces the entry instead of adding one.
            int pos = data.ExistUserObj(og.ID);
            if (pos < 0)
                data.userObjects.Add(og);
            else
                data.userObjects[pos] = og;

            lastObject = null;
            RaiseRefreshCallback(QUERY_TYPE.CREATE_USER_OBJECT);
        }
    }

    /// <summary>
    /// Only signals success; nothing is stored.
    /// </summary>
    protected void OnCustomAction(IResult result)
    {
        if (!ControlError(result))
        {
            RaiseRefreshCallback(QUERY_TYPE.CUSTOM_ACTION);
        }

    }

    /// <summary>
    /// Same as OnCreateUserObject, but for data.appObjects.
    /// </summary>
    protected void OnCreateAppObject(IResult result)
    {
        if (!ControlError(result))
        {
            Og og = (lastObject as BaseObject).og;

            IdResponse resp = JsonUtility.FromJson<IdResponse>(result.RawResult);
            og.ID = resp.id;

            int pos = data.ExistAppObj(og.ID);
            if (pos < 0)
                data.appObjects.Add(og);
            else
                data.appObjects[pos] = og;

            lastObject = null;
            RaiseRefreshCallback(QUERY_TYPE.CREATE_APP_OBJECT);
        }
    }

    /// <summary>
    /// The local list changes only when the reply reports success and lastId is cached.
    /// REMOVE_APP_OBJECT is raised either way once no error came back.
    /// </summary>
    protected void OnRemoveAppObject(IResult result)
    {
        if (!ControlError(result))
        {
            SuccessResponse resp = JsonUtility.FromJson<SuccessResponse>(result.RawResult);
            if (resp.success)
            {
                int pos = data.ExistAppObj(lastId);
                if (pos >= 0)
                {
                    data.appObjects.RemoveAt(pos);
                    // Shrinks the list's capacity to its new count.
                    data.appObjects.TrimExcess();
                    lastId = string.Empty;
                }
            }
            RaiseRefreshCallback(QUERY_TYPE.REMOVE_APP_OBJECT);
        }
    }

    protected void OnSendObject(IResult result)
    {
        if (!ControlError(result))
        {
            RaiseRefreshCallback(QUERY_TYPE.SEND_OBJECT);
        }
    }

    protected void OnAskForObject(IResult result)
    {
        if (!ControlError(result))
        {
            RaiseRefreshCallback(QUERY_TYPE.ASK_OBJECT);
        }
    }




    /// <summary>
    /// Mirrors OnRemoveAppObject, but for data.userObjects.
    /// </summary>
    protected void OnRemoveUserObject(IResult result)
    {
        if (!ControlError(result))
        {
            SuccessResponse resp = JsonUtility.FromJson<SuccessResponse>(result.RawResult);
            if (resp.success)
            {
                int pos = data.ExistUserObj(lastId);
                if (pos >= 0)
                {
                    data.userObjects.RemoveAt(pos);
                    data.userObjects.TrimExcess();
                    lastId = string.Empty;
                }
            }
            RaiseRefreshCallback(QUERY_TYPE.REMOVE_USER_OBJECT);
        }
    }

    /// <summary>
    /// Merges by id: new objects are appended, while objects already cached keep their local copy
    /// instead of the server's.
    /// </summary>
    protected void OnReadUserObjects(IResult result)
    {
        if (!ControlError(result))
        {
            ObjectResponse resp = JsonUtility.FromJson<ObjectResponse>(result.RawResult);
            for (int i = 0; i < resp.data.Count; i++)
            {
                Og obj = resp.data[i];
                int pos = data.ExistUserObj(obj.ID);
                if (pos < 0)
                    data.userObjects.Add(obj);
            }
            RaiseRefreshCallback(QUERY_TYPE.READ_USER_OBJECT);
        }
    }

    /// <summary>
    /// Same merge as OnReadUserObjects, but into data.appObjects.
    /// </summary>
    protected void OnReadAppObjects(IResult result)
    {
        if (!ControlError(result))
        {
            ObjectResponse resp = JsonUtility.FromJson<ObjectResponse>(result.RawResult);
            for (int i = 0; i < resp.data.Count; i++)
            {
                Og obj = resp.data[i];
                int pos = data.ExistAppObj(obj.ID);
                if (pos < 0)
                    data.appObjects.Add(obj);
            }
            RaiseRefreshCallback(QUERY_TYPE.READ_APP_OBJECT);
        }
    }

    /// <summary>
    /// The local cache is not touched; only lastObject is released.
    /// </summary>
    protected void OnUpdateUserObject(IResult result)
    {
        if (!ControlError(result))
        {
            lastObject = null;
            RaiseRefreshCallback(QUERY_TYPE.UPDATE_USER_OBJECT);
        }
    }

    protected void OnUpdateAppObject(IResult result)
    {
        if (!ControlError(result))
        {
            lastObject = null;
            RaiseRefreshCallback(QUERY_TYPE.UPDATE_APP_OBJECT);
        }
    }
    #endregion
    protected void OnPublishAction(IResult result)
    {
        if (!ControlError(result))
        {
            RaiseRefreshCallback(QUERY_TYPE.PUBLISH_ACTION);
        }
    }

    /// <summary>
    /// Cached permission state is not refreshed here; ReadPermission does that.
    /// </summary>
    protected void OnRetrievePermissions(IResult result)
    {
        if (!ControlError(result))
        {
            RaiseRefreshCallback(QUERY_TYPE.PERMISSION_RETRIEVE);
        }
    }


    /// <summary>
    /// The whole list is replaced by the reply's data.
    /// </summary>
    protected void OnGetInvitableFriends(IResult result)
    {
        if (!ControlError(result))
        {
            FriendResponse resp = JsonUtility.FromJson<FriendResponse>(result.RawResult);
            data.invitableFriends = resp.data;
            RaiseRefreshCallback(QUERY_TYPE.GET_INVITABLE_LIST);
        }
    }




    /// <summary>
    /// Shared handler for the current user's picture; data.user must exist, or the assignment
    /// throws.
    /// </summary>
    protected void OnGetUserImg(IGraphResult result)
    {
        if (!ControlError(result))
        {
            text = result.RawResult;
            data.user.texture = result.Texture;
            RaiseRefreshCallback(QUERY_TYPE.USER_IMG);
        }
    }

    /// <summary>
    /// A null friend, from an id not found in any list, leaves all textures unchanged but still
    /// raises FRIEND_IMG.
    /// </summary>
    protected void OnGetFriendImg(IGraphResult result, User friend)
    {
        if (!ControlError(result))
        {
            text = result.RawResult;
            // The picture goes to the friend it was asked for, not to the current user.
            if (friend != null)
                friend.texture = result.Texture;
            RaiseRefreshCallback(QUERY_TYPE.FRIEND_IMG);
        }
    }



    //list
    protected void OnFriendQuery(IResult result)
    {
        // The parsed list replaces data.friends, so textures set on the old friend objects are
        // lost.
        if (!ControlError(result))
        {
            text = result.RawResult;

            FriendsInGameResponse resp = JsonUtility.FromJson<FriendsInGameResponse>(result.RawResult);
            data.friends = resp.data;
            RaiseRefreshCallback(QUERY_TYPE.GET_FRIEND_LIST);
        }
    }

    protected void OnFriendTaggeableQuery(IResult result)
    {
        // Replaces data.tageableFriends in the same way, dropping textures held by the old
        // entries.
        if (!ControlError(result))
        {
            text = result.RawResult;
            FriendsInGameResponse resp = JsonUtility.FromJson<FriendsInGameResponse>(result.RawResult);
            data.tageableFriends = resp.data;
            RaiseRefreshCallback(QUERY_TYPE.GET_TAGEABLE_FRIEND_LIST);
        }
    }

    //instance
    protected void OnGetUser(IResult result)
    {
        // Stores the user, then starts the picture request. USER_INFO is raised at once, before
        // the picture arrives, and USER_IMG follows when it does.
        if (!ControlError(result))
        {
            text = result.RawResult;

            data.user = JsonUtility.FromJson<User>(result.RawResult);

            GetUserImg();
            RaiseRefreshCallback(QUERY_TYPE.USER_INFO);
        }
    }


    #region Scores


    private void OnReadUserScore(IResult result)
    {
        if (!ControlError(result))
        {
            text = result.RawResult;
            ScoreResponse resp = JsonUtility.FromJson<ScoreResponse>(result.RawResult);
            data.userScores = resp.data;
            RaiseRefreshCallback(QUERY_TYPE.USER_SCORE_READ);
        }
    }

    private void OnWriteUserScore(IResult Result)
    {
        if (!ControlError(Result))
        {
            text = Result.RawResult;
            RaiseRefreshCallback(QUERY_TYPE.USER_SCORE_WRITE);
        }
    }


    private void OnDeleteUserScore(IResult Result)
    {
        if (!ControlError(Result))
        {
            text = Result.RawResult;

            RaiseRefreshCallback(QUERY_TYPE.APP_SCORE_DELETE);
        }
    }

    /// <summary>
    /// "namespace" is renamed to "nameSpace" in the raw text so it can bind to a field, since
    /// namespace is a C# keyword. The result replaces data.AllScores.
    /// </summary>
    private void OnReadAppScores(IResult Result)
    {
        if (!ControlError(Result))
        {
            string json = Result.RawResult.Replace("namespace", "nameSpace");
            ScoreResponse resp = JsonUtility.FromJson<ScoreResponse>(json);
            data.AllScores = resp.data;
            RaiseRefreshCallback(QUERY_TYPE.APP_SCORE_READ);
        }
    }

    private void OnDeleteAppScores(IResult Result)
    {
        if (!ControlError(Result))
        {
            text = Result.RawResult;

            RaiseRefreshCallback(QUERY_TYPE.APP_SCORE_DELETE);
        }
    }

    #endregion
    #region sendObjects

    private void OnSendRequestFinish(IResult Result)
    {
        if (!ControlError(Result))
        {
            text = Result.RawResult;
            RaiseRefreshCallback(QUERY_TYPE.SEND_REQUEST);
        }
    }

    private void OnWriteInWallFinish(IResult Result)
    {
        if (!ControlError(Result))
        {
            text = Result.RawResult;
            RaiseRefreshCallback(QUERY_TYPE.WRITE_IN_WALL);
        }
    }

    #endregion



    #region Friends

    /// <summary>
    /// Adds only permissions whose name is not cached yet, so a status change from the server is
    /// not applied to an existing entry.
    /// </summary>
    private void OnReadUserPermision(IResult Result)
    {
        if (!ControlError(Result))
        {
            PermissionResponse resp = JsonUtility.FromJson<PermissionResponse>(Result.RawResult);

            for (int i = 0; i < resp.data.Count; i++)
            {
                if (!data.ContainsPermission(resp.data[i].permission))
                    data.permissions.Add(resp.data[i]);
            }

            RaiseRefreshCallback(QUERY_TYPE.USER_READ_PERMISION);
        }
    }




    protected void OnTestQuery(IResult Result)
    {
        if (!ControlError(Result))
        {
            RaiseRefreshCallback(QUERY_TYPE.UNKNOW);
        }
    }

    protected void OnUploadImage(IResult result)
    {
        if (!ControlError(result))
        {
            RaiseRefreshCallback(QUERY_TYPE.UPLOAD_IMG);
        }
    }

    private void Update()
    {
    }
    #endregion

    void OnDestroy()
    {


    }
    #endregion
    #endregion



    #region Other
    /// <summary>
    /// Shorter logout: it checks only the login state, then raises OnLoggOut and resets data like
    /// DoLoggingOut. It sends no LOG_OUT refresh and no error when logged out.
    /// </summary>
    public void DoLogOut()
    {

        if (FB.IsLoggedIn)
        {

            CloseSession();

            if (OnLoggOut != null)
                OnLoggOut(this);

            if (data != null)
                data.ResetData();

            FB.LogOut();
        }

    }

    /// <summary>
    /// Empty, but it is called before each FB.LogOut in this class, so session cleanup placed here
    /// runs on all of those paths.
    /// </summary>
    public void CloseSession()
    {
    }

    #endregion

}

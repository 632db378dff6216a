// Stand-in for the Facebook SDK for Unity (Facebook.Unity.Settings.FacebookSettings): the app id that the
// project's Facebook settings asset holds; here a placeholder, like the game's other ids.
namespace Facebook.Unity.Settings
{
    public static class FacebookSettings
    {
        public static string AppId { get { return "YOUR_FACEBOOK_APP_ID"; } }
    }
}

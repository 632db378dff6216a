// Part of the Unity engine stand-in: the host-only API for what the player's machine and build settings would tell
// the game (the build's scene list, the system language, network reachability).
namespace UnityEngine
{
    public static partial class EngineHost
    {
        // The build settings' scene list: Application.LoadLevel(int) loads names[index].
        public static void SetBuildScenes(params string[] names)
        {
            Application.BuildScenes.Clear();
            Application.BuildScenes.AddRange(names);
        }

        public static void SetSystemLanguage(SystemLanguage language) { Application.systemLanguage = language; }

        public static void SetInternetReachability(NetworkReachability reachability) { Application.internetReachability = reachability; }
    }
}

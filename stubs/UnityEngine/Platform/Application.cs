// Stand-in for UnityEngine.Application (Unity engine) and the enums it hands out (SystemLanguage, NetworkReachability,
// ThreadPriority): the folders the game writes to and reads from, quitting, opening URLs (logged), the language and
// network reachability the host set, and loading a scene by name or by build index.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Application
    {
        static string persistentPath;
        internal static bool quitRequested;
        internal static readonly List<string> BuildScenes = new List<string>();

        // A folder the host or a test set through EngineHost.Reset; a new temporary folder when none was given.
        public static string persistentDataPath
        {
            get
            {
                if (persistentPath == null)
                    persistentPath = Path.Combine(Path.GetTempPath(), "UnityStandIn-" + Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(persistentPath);
                return persistentPath;
            }
        }

        public static string streamingAssetsPath { get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); } }

        public static bool isEditor { get { return false; } }

        public static string identifier { get { return "com.example.game"; } }

        public static SystemLanguage systemLanguage { get; internal set; } = SystemLanguage.English;

        public static NetworkReachability internetReachability { get; internal set; } = NetworkReachability.NotReachable;

        public static int targetFrameRate { get; set; } = -1;

        public static bool runInBackground { get; set; }

        public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.Low;

        public static void Quit()
        {
            Debug.Log("Application.Quit()");
            quitRequested = true;
        }

        public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }

        public static void LoadLevel(string name) { SceneManager.LoadScene(name); }

        // The index is a place in the list of scenes the host registered with EngineHost.SetBuildScenes.
        public static void LoadLevel(int index)
        {
            if (index < 0 || index >= BuildScenes.Count)
            {
                Debug.LogError("Scene with build index " + index + " couldn't be loaded because it has not been added to the build settings");
                return;
            }
            SceneManager.LoadScene(BuildScenes[index]);
        }

        // A fresh start: the given persistent folder (null: a new temporary one) and every setting back to its default.
        internal static void Reset(string path)
        {
            persistentPath = path;
            quitRequested = false;
            BuildScenes.Clear();
            systemLanguage = SystemLanguage.English;
            internetReachability = NetworkReachability.NotReachable;
            targetFrameRate = -1;
            runInBackground = false;
            backgroundLoadingPriority = ThreadPriority.Low;
            PlayerPrefs.Reset();
            Screen.Reset();
            QualitySettings.Reset();
        }
    }

    // The languages the game names, with Unity's numbers (they are stored as ints in the saved settings).
    public enum SystemLanguage
    {
        English = 10,
        French = 14,
        German = 15,
        Italian = 21,
        Spanish = 34,
        Unknown = 42
    }

    public enum NetworkReachability
    {
        NotReachable = 0,
        ReachableViaLocalAreaNetwork = 2
    }

    public enum ThreadPriority
    {
        Low = 0
    }
}

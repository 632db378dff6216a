// Stand-in for UnityEngine.SceneManagement (Unity engine): scenes are built by the builders the host registered;
// loading one destroys the roots not kept by DontDestroyOnLoad, then builds the named scene.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        readonly int handle;

        internal Scene(int handle) { this.handle = handle; }

        public string name { get { return SceneManager.NameOf(handle); } }

        public GameObject[] GetRootGameObjects()
        {
            var list = new List<GameObject>();
            foreach (var go in PlayerLoop.SceneObjects())
                if (go.transform.parent == null && go.sceneHandle == handle) list.Add(go);
            return list.ToArray();
        }
    }

    public static class SceneManager
    {
        sealed class Pending
        {
            internal string Name;
            internal LoadSceneMode Mode;
            internal AsyncOperation Operation;
            internal int FramesLeft;
        }

        internal static readonly Dictionary<string, Action> Builders = new Dictionary<string, Action>();
        static readonly Dictionary<int, string> loaded = new Dictionary<int, string>();
        static readonly List<Pending> pending = new List<Pending>();
        static int nextHandle, activeHandle;

        internal static string NameOf(int handle) { return loaded.TryGetValue(handle, out var n) ? n : null; }

        internal static void Reset()
        {
            Builders.Clear();
            loaded.Clear();
            pending.Clear();
            activeHandle = 0;
        }

        public static Scene GetActiveScene() { return new Scene(activeHandle); }

        public static Scene GetSceneByName(string name)
        {
            foreach (var pair in loaded) if (pair.Value == name) return new Scene(pair.Key);
            return new Scene(0);
        }

        public static void LoadScene(string sceneName)
        {
            pending.Add(new Pending { Name = sceneName, Mode = LoadSceneMode.Single });
        }

        public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            var op = new AsyncOperation();
            // Activation waits a fixed three end-of-frame passes, with progress 0.3, then 0.6,
            // then 0.9. In Unity the wait depends on the scene being loaded.
            pending.Add(new Pending { Name = sceneName, Mode = mode, Operation = op, FramesLeft = 3 });
            return op;
        }

        // Loads what is due at the end of the frame: a plain load at once, an async one after a few frames
        // and once allowSceneActivation is set.
        internal static void EndOfFrame()
        {
            foreach (var p in pending.ToArray())
            {
                if (p.Operation != null)
                {
                    if (p.FramesLeft > 0) { p.FramesLeft--; p.Operation.progress = 0.9f * (3 - p.FramesLeft) / 3f; continue; }
                    if (!p.Operation.allowSceneActivation) continue;
                }
                pending.Remove(p);
                Load(p.Name, p.Mode);
                if (p.Operation != null) { p.Operation.progress = 1f; p.Operation.isDone = true; }
            }
        }

        internal static void Load(string sceneName, LoadSceneMode mode)
        {
            // Unity only logs this message as an error, and its LoadSceneAsync returns null at
            // once for such a name. Here the load is queued anyway, and this throws at the end of
            // the frame.
            if (!Builders.TryGetValue(sceneName, out var build))
                throw new ArgumentException("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings");
            if (mode == LoadSceneMode.Single)
            {
                PlayerLoop.UnloadSceneObjects();
                foreach (var handle in new List<int>(loaded.Keys))
                {
                    bool used = false;
                    foreach (var go in PlayerLoop.SceneObjects()) if (go.sceneHandle == handle) used = true;
                    if (!used) loaded.Remove(handle);
                }
            }
            int newHandle = ++nextHandle;
            loaded[newHandle] = sceneName;
            int previous = PlayerLoop.CurrentSceneHandle;
            PlayerLoop.CurrentSceneHandle = newHandle;
            if (mode == LoadSceneMode.Single) activeHandle = newHandle;
            using (PlayerLoop.Defer()) build();
            if (mode == LoadSceneMode.Additive) PlayerLoop.CurrentSceneHandle = previous;
        }
    }
}

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        bool done;
        // The frame from which it is done by itself (a resource request: the next one).
        internal int doneFrame = int.MaxValue;

        public bool isDone { get { return done || Time.frameCount >= doneFrame; } internal set { done = value; } }
        public float progress { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
        public int priority { get; set; }
    }
}

// Part of the Unity engine stand-in: the host-only API. The host program (example/) and the tests drive the
// engine through it: register scene builders and prefabs, load the first scene, run frames, set input and the
// layer collision matrix. Nothing in the game's scripts calls it.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static partial class EngineHost
    {
        // Forgets every object, scene, asset and input state, and starts time again: a fresh engine.
        public static void Reset(string persistentDataPath)
        {
            PlayerLoop.Reset();
            Contacts.Reset();
            SceneManager.Reset();
            Resources.Reset();
            Time.Reset();
            ResetInput();
            ResetUI();
            ResetPlugins();
            ResetNetworking();
            Application.Reset(persistentDataPath);
            Debug.unityLogger.logEnabled = true;
        }

        // Names a layer, as the project's tag manager does.
        public static void SetLayer(int layer, string name) { LayerMask.layersByName[name] = layer; }

        public static void RegisterScene(string name, Action build) { SceneManager.Builders[name] = build; }

        // Builds a prefab once, as an asset outside every scene; Resources.Load finds it under the path.
        public static GameObject RegisterPrefab(string path, Func<GameObject> build)
        {
            GameObject prefab;
            using (PlayerLoop.Asset()) prefab = build();
            Resources.Registered[path] = prefab;
            return prefab;
        }

        // Registers any other asset (a sprite, a clip, ...) under its path, for Resources.Load and LoadAll.
        public static void RegisterAsset(string path, Object asset) { Resources.Registered[path] = asset; }

        // Builds an object for a builder with its inspector values set before any message: like a scene or prefab file.
        public static T Build<T>(Func<T> build) { using (PlayerLoop.Defer()) return build(); }

        public static void LoadScene(string name) { SceneManager.Load(name, LoadSceneMode.Single); }

        public static bool HasQuit { get { return Application.quitRequested; } }

        public static void Frame() { PlayerLoop.Frame(); }

        // Ends the run as the player does on quitting: every object is destroyed, with its OnDisable and OnDestroy.
        public static void Shutdown()
        {
            foreach (var go in PlayerLoop.SceneObjects())
                if (go.transform.parent == null) PlayerLoop.DestroyNow(go);
        }

        public static void RunFrames(int frames)
        {
            for (int i = 0; i < frames && !Application.quitRequested; i++) PlayerLoop.Frame();
        }

        // Runs frames until the condition holds or the limit is reached; says whether it held.
        public static bool RunUntil(Func<bool> condition, int maxFrames)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (condition()) return true;
                if (Application.quitRequested) return false;
                PlayerLoop.Frame();
            }
            return condition();
        }
    }
}

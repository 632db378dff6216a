// Stand-in for UnityEngine.Resources, TextAsset and ResourceRequest (Unity engine): text data come from the
// Resources folder beside the program, prefabs and other assets from what the host registered; any other
// asset is a blank placeholder named after its path.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        internal static readonly Dictionary<string, Object> Registered = new Dictionary<string, Object>();
        static readonly Dictionary<(string, Type), Object> placeholders = new Dictionary<(string, Type), Object>();

        internal static string Folder { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

        internal static void Reset() { Registered.Clear(); placeholders.Clear(); }

        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

        public static Object Load(string path, Type type)
        {
            if (Registered.TryGetValue(path, out var asset) && type.IsInstanceOfType(asset)) return asset;
            if (typeof(TextAsset).IsAssignableFrom(type))
            {
                var dir = Path.GetDirectoryName(Path.Combine(Folder, path));
                if (!Directory.Exists(dir)) return null;
                foreach (var file in Directory.GetFiles(dir, Path.GetFileName(path) + ".*"))
                    return new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) };
                return null;
            }
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type)) return null;
            if (!placeholders.TryGetValue((path, type), out asset))
            {
                asset = (Object)Object.CreateInstance(type);
                asset.name = Path.GetFileName(path);
                placeholders[(path, type)] = asset;
            }
            return asset;
        }

        public static ResourceRequest LoadAsync<T>(string path) where T : Object
        {
            // Done on the next frame, as Unity's load finishes in a later step of the player loop, never within the call.
            return new ResourceRequest { asset = Load<T>(path), progress = 1f, doneFrame = Time.frameCount + 1 };
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            var list = new List<T>();
            foreach (var pair in Registered)
                if (pair.Key.StartsWith(path.TrimEnd('/') + "/") && pair.Value is T t) list.Add(t);
            return list.ToArray();
        }

        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { isDone = true, progress = 1f }; }
    }

    public class ResourceRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    public class TextAsset : Object
    {
        readonly byte[] data;

        public TextAsset() : this(new byte[0]) { }

        internal TextAsset(byte[] data) { this.data = data; }

        public string text { get { return System.Text.Encoding.UTF8.GetString(data); } }

        public byte[] bytes { get { return data; } }
    }
}

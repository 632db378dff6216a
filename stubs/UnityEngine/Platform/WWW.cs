// Stand-in for UnityEngine.WWW and WWWForm (Unity engine). There is no network: an http(s) URL finishes at once with
// the error "no network" and no data. A file:// URL, or a plain absolute path, reads the file for real.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly byte[] data = new byte[0];

        public WWW(string url)
        {
            if (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
            {
                error = "no network";
                return;
            }
            string path;
            if (url.StartsWith("file:", StringComparison.OrdinalIgnoreCase)) path = new Uri(url).LocalPath;
            else if (Path.IsPathRooted(url)) path = url;
            else
            {
                error = "unsupported URL: " + url;
                return;
            }
            if (File.Exists(path)) data = File.ReadAllBytes(path);
            else error = "file not found: " + path;
        }

        // Null when the request succeeded.
        public string error { get; }

        public byte[] bytes { get { return data; } }

        // Nothing is decoded: a blank texture.
        public Texture2D textureNonReadable { get { return new Texture2D(1, 1); } }

        // UTF-8, without a leading byte order mark.
        public string text
        {
            get
            {
                int bom = data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(data, bom, data.Length - bom);
            }
        }

        // Every request is over as soon as it is made.
        public override bool keepWaiting { get { return false; } }

        public void Dispose() { }
    }

    public class WWWForm
    {
        internal readonly Dictionary<string, string> Fields = new Dictionary<string, string>();
        internal readonly Dictionary<string, byte[]> Files = new Dictionary<string, byte[]>();

        public void AddField(string fieldName, string value) { Fields[fieldName] = value; }

        public void AddBinaryData(string fieldName, byte[] contents, string fileName = null, string mimeType = null)
        {
            Files[fieldName] = contents;
        }
    }
}

// Stand-in for UnityEngine.Shader (Unity engine): a name only. Find always finds: one shader per name.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> byName = new Dictionary<string, Shader>();

        Shader() { }

        public static Shader Find(string name)
        {
            if (name == null) return null;
            if (!byName.TryGetValue(name, out var shader) || shader == null) byName[name] = shader = new Shader { name = name };
            return shader;
        }
    }
}

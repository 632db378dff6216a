// Stand-in for UnityEngine.Material (Unity engine): the shader and the named properties as plain state.
// The properties sit in immutable maps, so a copy made by Object.Instantiate (a field copy) never shares changes.
using System.Collections.Immutable;

namespace UnityEngine
{
    public class Material : Object
    {
        Shader m_Shader;
        ImmutableDictionary<string, float> floats = ImmutableDictionary<string, float>.Empty;
        ImmutableDictionary<string, Color> colors = ImmutableDictionary<string, Color>.Empty;
        ImmutableDictionary<string, Texture> textures = ImmutableDictionary<string, Texture>.Empty;
        ImmutableDictionary<string, Vector2> textureScales = ImmutableDictionary<string, Vector2>.Empty;
        ImmutableDictionary<string, Vector2> textureOffsets = ImmutableDictionary<string, Vector2>.Empty;

        Material() { }

        public Material(Shader shader) { m_Shader = shader; }

        public Shader shader { get { return m_Shader; } set { m_Shader = value; } }

        // "_Color"; white until set.
        public Color color
        {
            get { return colors.TryGetValue("_Color", out var c) ? c : Color.white; }
            set { colors = colors.SetItem("_Color", value); }
        }

        // "_MainTex".
        public Texture mainTexture
        {
            get { return textures.TryGetValue("_MainTex", out var t) ? t : null; }
            set { SetTexture("_MainTex", value); }
        }

        public void SetTexture(string name, Texture value) { textures = textures.SetItem(name, value); }

        // null until set.
        public Texture GetTexture(string name) { return textures.TryGetValue(name, out var t) ? t : null; }

        public void SetFloat(string name, float value) { floats = floats.SetItem(name, value); }

        // 0 until set.
        public float GetFloat(string name) { return floats.TryGetValue(name, out var f) ? f : 0f; }

        public void SetTextureScale(string name, Vector2 value) { textureScales = textureScales.SetItem(name, value); }

        public void SetTextureOffset(string name, Vector2 value) { textureOffsets = textureOffsets.SetItem(name, value); }
    }
}

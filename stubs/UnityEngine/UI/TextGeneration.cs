// Stand-in for UnityEngine.TextGenerator and TextGenerationSettings (Unity engine): text is measured with a
// fixed glyph width of half the font size and lines of the font size times the line spacing.
namespace UnityEngine
{
    public struct TextGenerationSettings
    {
        public int fontSize;
        public float lineSpacing;
        public Vector2 generationExtents;
        public bool horizontalOverflowWraps;
    }

    public sealed class TextGenerator
    {
        public float GetPreferredHeight(string str, TextGenerationSettings settings)
        {
            return LineCount(str, settings) * settings.fontSize * settings.lineSpacing;
        }

        static int LineCount(string str, TextGenerationSettings settings)
        {
            if (string.IsNullOrEmpty(str)) return 0;
            float glyph = settings.fontSize * 0.5f;
            int perLine = settings.horizontalOverflowWraps && glyph > 0f ? System.Math.Max(1, (int)(settings.generationExtents.x / glyph)) : int.MaxValue;
            int lines = 0;
            foreach (var line in str.Split('\n'))
            {
                // Words wrap as a whole when they fit on a line.
                int count = 1, used = 0;
                foreach (var word in line.Split(' '))
                {
                    int len = word.Length;
                    int need = used == 0 ? len : used + 1 + len;
                    if (need <= perLine) { used = need; continue; }
                    count++;
                    used = len;
                    while (used > perLine) { count++; used -= perLine; }
                }
                lines += count;
            }
            return lines;
        }
    }
}

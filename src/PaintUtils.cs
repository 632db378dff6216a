using UnityEngine;

/// <summary>
/// Paints car skins: the material's "_SecTex" is the car's paint map, which tells for each pixel of
/// the skin which part it belongs to.
/// </summary>
public static class PaintUtils
{
    /// <summary>
    /// Returns a new texture of width x height: the source skin tinted (multiplied) with the colour of
    /// the part that the paint map marks at each pixel. The map marks a part by the channels that are
    /// above one half: red = chassis, green = bonnet, blue = bumper, red+green = exhaust,
    /// green+blue = glass, red+blue = wheels; black or white pixels are left unpainted. Source and map
    /// are sampled at the same relative position, so they need not have the result's size. The name
    /// ends in "_CREATED" so that the painted copies can be told apart and destroyed.
    /// </summary>
    public static Texture2D GenerateCarPaintedTexture(Texture2D source, int width, int height, Material mat, CarPaintData data)
    {
        Texture2D map = mat.GetTexture("_SecTex") as Texture2D;
        Color[] parts = { Color.white, data.Chasis, data.Capo, data.TuboDeEscape, data.Parachoques, data.Ruedas, data.Cristal, Color.white };

        Texture2D result = new Texture2D(width, height);
        result.name = source.name + "_CREATED";
        Color[] pixels = new Color[width * height];

        for (int y = 0; y < height; y++)
        {
            for (int x = 0; x < width; x++)
            {
                Color color = source.GetPixel(x * source.width / width, y * source.height / height);

                if (map != null)
                {
                    Color region = map.GetPixel(x * map.width / width, y * map.height / height);
                    int part = (region.r > 0.5f ? 1 : 0) + (region.g > 0.5f ? 2 : 0) + (region.b > 0.5f ? 4 : 0);
                    Color tint = parts[part];
                    color = new Color(color.r * tint.r, color.g * tint.g, color.b * tint.b, color.a);
                }

                pixels[y * width + x] = color;
            }
        }

        result.SetPixels(pixels);
        result.Apply();
        return result;
    }
}

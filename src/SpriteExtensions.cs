using UnityEngine;

public static class SpriteExtensions
{
    /// <summary>
    /// A sprite as large as its texture is returned as the texture itself, not a copy; otherwise its
    /// rectangle is copied into a new texture.
    /// </summary>
    public static Texture2D ConvertToTexture2D(this Sprite sprite)
    {
        Texture2D newTexture = null;
        try
        {
            if (sprite.rect.width != sprite.texture.width || sprite.rect.height != sprite.texture.height)
            {
                newTexture = new Texture2D((int)Mathf.Ceil(sprite.textureRect.width), (int)Mathf.Ceil(sprite.textureRect.height));
                // The rectangle is rounded up to whole pixels, so the copied block must match the
                // new texture's size for SetPixels to succeed.
                Color[] oldColors = sprite.texture.GetPixels((int)Mathf.Ceil(sprite.textureRect.x),
                                                             (int)Mathf.Ceil(sprite.textureRect.y),
                                                             (int)Mathf.Ceil(sprite.textureRect.width),
                                                             (int)Mathf.Ceil(sprite.textureRect.height));
                newTexture.SetPixels(oldColors);
                newTexture.Apply();
                return newTexture;
            }
            else
                return sprite.texture;
        }
        catch
        {
            if (newTexture != null)
                Object.Destroy(newTexture);
            return sprite.texture;
        }
    }
}

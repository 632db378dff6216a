using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A button that tints every Graphic under it, not just one target graphic: with the normal colour
/// while interactable, the disabled colour otherwise. Only active graphics are tinted, so after
/// children are switched on or off Recalculate must collect them again.
/// </summary>
public class MultiImageButton : Button
{
    public Color normalColor = Color.white;
    public Color disabledColor = new Color(0.78f, 0.78f, 0.78f, 0.5f);

    /// <summary>
    /// Each graphic's own colour, which the tint multiplies.
    /// </summary>
    Dictionary<Graphic, Color> graphics = new Dictionary<Graphic, Color>();

    void Awake()
    {
        Recalculate();
    }

    public void Recalculate()
    {
        // Graphics that are no longer collected get their own colour back.
        foreach (KeyValuePair<Graphic, Color> pair in graphics)
        {
            if (pair.Key != null)
            {
                pair.Key.color = pair.Value;
            }
        }

        Dictionary<Graphic, Color> collected = new Dictionary<Graphic, Color>();
        foreach (Graphic graphic in GetComponentsInChildren<Graphic>())
        {
            collected[graphic] = graphics.ContainsKey(graphic) ? graphics[graphic] : graphic.color;
        }
        graphics = collected;
        Tint();
    }

    void LateUpdate()
    {
        Tint();
    }

    void Tint()
    {
        Color tint = IsInteractable() ? normalColor : disabledColor;
        foreach (KeyValuePair<Graphic, Color> pair in graphics)
        {
            if (pair.Key != null)
            {
                Color own = pair.Value;
                pair.Key.color = new Color(own.r * tint.r, own.g * tint.g, own.b * tint.b, own.a * tint.a);
            }
        }
    }
}

using UnityEngine;
using UnityEngine.UI;

public static class ScrollRectExtensions
{
    /// <summary>
    /// Gets a new offset for your scrollRect content
    ///   to move a child view into a position inside its viewport,
    ///   computed from the local positions of the viewport and the child.
    /// </summary>
    /// <returns>A new offset for your scrollRect</returns>
    public static Vector2 GetSnapToPositionToBringChildIntoView(this ScrollRect instance, RectTransform child)
    {
        // Layout is rebuilt first so the local positions read below are current.
        Canvas.ForceUpdateCanvases();

        Vector2 viewportLocalPosition = instance.viewport.localPosition;
        Vector2 childLocalPosition = child.localPosition;
        // Negates the summed offsets: a viewport at (0,10) and a child at (0,-200) give (0,190),
        // ready to set as the content position.
        Vector2 result = new Vector2(
            0 - (viewportLocalPosition.x + childLocalPosition.x),
            0 - (viewportLocalPosition.y + childLocalPosition.y)
        );
        return result;
    }
}

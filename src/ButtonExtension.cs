using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Tells whether its button is held down (the turbo button: UserControl fires turbo every frame
/// while it is held) and how long it has been held.
/// </summary>
public class ButtonExtension : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    public bool isPressed;

    /// <summary>
    /// Seconds the button has been held in the current press; 0 while it is up.
    /// </summary>
    public float Intensity;

    public void OnPointerDown(PointerEventData eventData)
    {
        isPressed = true;
        Intensity = 0;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        isPressed = false;
        Intensity = 0;
    }

    /// <summary>
    /// A button switched off while held gets no pointer up, so the press ends here.
    /// </summary>
    private void OnDisable()
    {
        isPressed = false;
        Intensity = 0;
    }

    private void Update()
    {
        if (isPressed)
        {
            Intensity += Time.deltaTime;
        }
    }
}

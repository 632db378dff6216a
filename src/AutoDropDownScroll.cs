/*
 * Keeps the UI element selected by the EventSystem visible inside a vertical ScrollRect. Each
 * frame it compares the element's top and bottom with the visible band and sets normalizedPosition
 * when the element falls outside it. The element's local y is treated as a position in content
 * space.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class AutoDropDownScroll : MonoBehaviour {

	public RectTransform content;
	public ScrollRect sr;
	public float SCROLL_MARGIN = .6f;

    public void Awake()
    {
        sr = gameObject.GetComponent<ScrollRect>();
    }

    public void Update ()
    {
		if(sr == null)
			return;

		EventSystem eventSystem = EventSystem.current; 

		if(eventSystem == null || eventSystem.currentSelectedGameObject == null)
			return;

		
		float contentHeight = sr.content.rect.height;
		float viewportHeight = sr.viewport.rect.height;
		float currentPosition = eventSystem.currentSelectedGameObject.transform.localPosition.y;

		float buttonTop = currentPosition + eventSystem.currentSelectedGameObject.GetComponent<RectTransform>().rect.height / 2;
		float buttonBottom = currentPosition - eventSystem.currentSelectedGameObject.GetComponent<RectTransform>().rect.height / 2;

		// Turns the normalized position (1 at the top) into the band's lower edge, and
		// viewportBottom, despite its name, is its upper edge. For example, with content 1000 and
		// viewport 200, normalized 1 gives -200..0 and 0 gives -1000..-800.
		float scrollY = (contentHeight - viewportHeight) * sr.normalizedPosition.y - contentHeight;
		float viewportBottom = scrollY + viewportHeight;

		// A 50-tall element in 1000 of content gives 0.95, so the scroll leaves almost one element
		// height of margin.
		float marginFactor = 1.0f - (eventSystem.currentSelectedGameObject.GetComponent<RectTransform>().rect.height / content.rect.height);

		float targetScroll;
		if(buttonTop > viewportBottom)
		{
			// scrolling down ... 
			targetScroll = buttonTop - viewportHeight + eventSystem.currentSelectedGameObject.GetComponent<RectTransform>().rect.height * marginFactor;
		}
		else if(buttonBottom < scrollY)
		{
			targetScroll = buttonBottom - eventSystem.currentSelectedGameObject.GetComponent<RectTransform>().rect.height * marginFactor;
		}
		else
			return;
				
		// Reverses the mapping above, and the clamp keeps the result inside 0..1.
		float normalizedY = (targetScroll + contentHeight) / (contentHeight - viewportHeight);
		sr.normalizedPosition = new Vector2(0, Mathf.Clamp01(normalizedY));
    }
}

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DarkTonic.MasterAudio;

/// <summary>
/// Relays Unity pointer, selection and button-click events to subscribers, passing itself and its
/// GameObject.
/// </summary>
public class OnHighLighted : MonoBehaviour, IPointerEnterHandler,ISelectHandler,IPointerDownHandler
{
    public delegate void OnHighLightedCallback(OnHighLighted mgr, GameObject button);

    /// <summary>
    /// Gets called when this option is highlighted
    /// </summary>
    public event OnHighLightedCallback OnHighLightedEvt;
    /// <summary>
    /// Gets called when this option is call
    /// </summary>
    public event OnHighLightedCallback OnPressedEvt;
    /// <summary>
    /// Gets called when the mouses enters this option
    /// </summary>
    public event OnHighLightedCallback OnEnterEvt;

    public Button button;

    private void Awake()
    {
        // Without a Button component no click listener is added, so OnPressedEvt never fires for
        // this object.
        button = this.GetComponent<Button>();
        if(button!=null)
        {
            //Auto call on vclick
            button.onClick.AddListener( delegate() { OnPress(button); });
        }

    }

    void OnPress(Button button)
    {
        if(OnPressedEvt!=null)
        {
            OnPressedEvt(this,this.gameObject);
        }
    }

    /// <summary>
    /// Auto call when the mouse enters
    /// </summary>
    /// <param name="eventData"></param>
    public void OnPointerEnter(PointerEventData eventData)
    {
        if (OnEnterEvt != null)
        {
            OnEnterEvt(this, this.gameObject);
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
    }
    
    /// <summary>
    /// Gets called when highlighted this option
    /// </summary>
    /// <param name="eventData"></param>
    public void OnSelect(BaseEventData eventData)
    {
        if (OnHighLightedEvt != null)
        {
            OnHighLightedEvt(this, this.gameObject);
        }
    }
}

/*
 * A UI window that reacts to Animator state entries rather than to direct show or hide calls.
 * InitAnims binds the Animator's BehaviourCallbacks so that entering the "OnEnter", "OnIddle",
 * "OnHidden" and "OnExit" states runs the matching handlers, which raise the public events, call
 * the virtual hooks and send MessageBox notices. A static counter tracks how many windows are
 * open, guarded by each instance's IsInUse flag. At idle the window moves focus to its start
 * button and saves the previously selected button, which is restored once hiding completes.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class SystemWindow : MonoBehaviour
{
    public GameObject OnStartSelectedButton;

    public BehaviourCallbacks bh;

    public Animator animator;

    /// <summary>
    /// Shared by all instances; IsInUse makes each window add at most one while open and remove it
    /// once, on hide or destroy.
    /// </summary>
    public static int CurrentWindowNumberInUse = 0;

    public Button lastButton;
    public bool IsInUse;
    public event SystemWindow.Callback OnShowEvent;
    public event SystemWindow.Callback OnShownEvent;
    public event SystemWindow.Callback OnHiddenEvent;
    public event SystemWindow.Callback OnStartToHideEvent;
    /// <summary>
    /// When set, the next OnHidden skips the SYSTEM_SMS_OUT message; it is cleared after every
    /// hide.
    /// </summary>
    public bool CancelNextSMS;

    /// <summary>
    /// Set on the first enter and never cleared, so OnHidden does nothing for a window that has not
    /// entered yet.
    /// </summary>
    private bool shown;

    public delegate void Callback(SystemWindow sw);

    virtual protected void Awake()
    {
        animator = GetComponent<Animator>();
    }

    virtual protected void Start()
    {
        InitAnims();
    }

    //Note the difference between Enable and Start is, that Enable is always run after creation.
    virtual public void OnEnable()
    {
        if (bh == null)
            InitAnims();
    }

    virtual public void OnDisable()
    {
        // Clearing bh makes the next OnEnable bind the animator callbacks again.
        bh = null;
    }

    public void InitAnims()
    {
        // Without an animator, no callbacks are bound and none of the events fire.
        if (animator == null)
            return;
        bh = animator.GetBehaviour<BehaviourCallbacks>();
        if (bh != null)
        {
            bh.SetEventCallback(BehaviourCallbacks.EVENT.ON_ENTER, Animator.StringToHash("OnHidden"), OnHidden);
            bh.SetEventCallback(BehaviourCallbacks.EVENT.ON_ENTER, Animator.StringToHash("OnEnter"), OnEnter);
            bh.SetEventCallback(BehaviourCallbacks.EVENT.ON_ENTER, Animator.StringToHash("OnIddle"), OnIddle);
            bh.SetEventCallback(BehaviourCallbacks.EVENT.ON_ENTER, Animator.StringToHash("OnExit"), OnStartToHide);
        }
    }

    //----------------------
    //EVENTS
    //----------------------

    protected void OnStartToHide(BehaviourCallbacks bh, Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (OnStartToHideEvent != null)
            OnStartToHideEvent(this);
    }

    public static int GetCurrentWindowNumber()
    {
        return CurrentWindowNumberInUse;
    }

    protected void OnHidden(BehaviourCallbacks bh, Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (!shown)
            return;
        if (OnHiddenEvent != null)
            OnHiddenEvent(this);
        OnHidden();

        EventSystem eventSystem = EventSystem.current;

        // Gives focus back to the button saved in OnIddle, re-enabling it because OnIddle disabled
        // it.
        if (lastButton && eventSystem != null)
        {
            lastButton.enabled = true;
            lastButton.interactable = true;
            eventSystem.SetSelectedGameObject(lastButton.gameObject);
            lastButton.Select();
            lastButton.OnSelect(null);
        }
        if (IsInUse)
            CurrentWindowNumberInUse--;
        IsInUse = false;
        if (!CancelNextSMS)
        {
            MessageBox.SendEnumSMS(transform, ENUMSMS_TYPE.SYSTEM_SMS_OUT);
        }
        CancelNextSMS = false;
    }

    private void OnDestroy()
    {
        if (IsInUse)
            CurrentWindowNumberInUse--;
    }

    protected void OnEnter(BehaviourCallbacks bh, Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        shown = true;
        if (!IsInUse)
            CurrentWindowNumberInUse++;
        IsInUse = true;
        MessageBox.SendEnumSMS(transform, ENUMSMS_TYPE.SYSTEM_SMS_IN);
        if (OnShowEvent != null)
            OnShowEvent(this);
        OnEnter();
    }

    protected void OnIddle(BehaviourCallbacks bh, Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        EventSystem eventSystem = EventSystem.current;
        if (eventSystem != null && OnStartSelectedButton != null)
        {
            if (eventSystem.currentSelectedGameObject != null)
                lastButton = eventSystem.currentSelectedGameObject.GetComponent<Button>();
            else
                lastButton = null;
            // The previous button stays disabled until OnHidden enables it again.
            if (lastButton != null)
                lastButton.enabled = false;
            eventSystem.SetSelectedGameObject(null);

            Button button = OnStartSelectedButton.GetComponent<Button>();
            // Enabled and interactable are switched on only for the OnSelect call and then
            // restored, so the button gets selected without its state changing.
            bool enabled = button.enabled;
            bool interactivity = button.interactable;
            button.enabled = true;
            button.interactable = true;
            button.OnSelect(null);
            button.enabled = enabled;
            button.interactable = interactivity;
        }
        if (OnShownEvent != null)
            OnShownEvent(this);
        OnShown();
    }

    /// <summary>
    /// Overridable hooks that run after the matching public event.
    /// </summary>
    virtual protected void OnShown()
    {
    }

    virtual protected void OnHidden()
    {
    }

    virtual protected void OnEnter()
    {
    }
}

/*
 * Base behaviour for a UI screen whose visibility is driven by an Animator bool named Show. Its
 * state is reported back through BehaviourCallbacks on-enter events for the Showing, Shown,
 * Hidding and Hidden animator states. Show and Hide only set the bool, and the callbacks update
 * state, which IsShown and IsHidden expose to ScreenManager's polling loops. A static counter
 * tracks how many screens have entered Showing without yet reaching Hidden or being destroyed.
 * Time from Showing entry to Hidden entry is logged. Subclasses react to transitions by overriding
 * the parameterless virtual On...Enter methods.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIScreen : LocalizationBehaviour {

    /// <summary>
    /// UNKNOWN is the enum's zero value, so unless it is set otherwise, a new screen reports
    /// neither shown nor hidden until an animator state is entered.
    /// </summary>
    public enum STATE
    {
        UNKNOWN,
        SHOWN,
        HIDDEN,
        SHOWING,
        HIDDING,
    }
    public STATE state;

    public BehaviourCallbacks UnityBehaviour;
    public Animator animator;

    public FadeMgr FadeMgr;
    public ScreenManager ScreenMgr;

    public GameObject StartOption;
    public MessageBox SceneMail;

    public bool SendSystemSMS;

    public Button lastButton;

    /// <summary>
    /// True from Showing entry until Hidden entry or destruction, so each screen adds at most one
    /// to the counter and removes it once.
    /// </summary>
    protected bool shown;

    public float initialTime;

    /// <summary>
    /// Shared by every screen: incremented on the first Showing entry, and decremented on Hidden
    /// entry or on destroy while still counted.
    /// </summary>
    public static int CurrentWindowNumberInUse = 0;

    public string myPath;

    /// <summary>
    /// Setup runs here and reads the Animator on this GameObject, so one is expected to be present.
    /// </summary>
    protected override void Awake()
    {
        shown = false;
        base.Awake();
        FadeMgr = FindObjectOfType<FadeMgr>();

        Setup();
    }

    public static int GetCurrentWindowNumber()
    {
        return CurrentWindowNumberInUse;
    }

    protected override void Start()
    {
        base.Start();
        BaseScene baseScene = FindObjectOfType<BaseScene>();
        // A BaseScene must exist, and this screen registers with its MessageBox using its
        // transform as the key.
        SceneMail = baseScene.Mail;
        SceneMail.Register(transform, ReceiverCallBack);
    }

    protected override void OnDestroy()
    {
        // If the screen is destroyed while still shown, Hidden is never entered, so the count is
        // taken back here instead.
        if (shown)
        {
            CurrentWindowNumberInUse--;
        }
        base.OnDestroy();

        if(SceneMail != null)
            SceneMail.UnRegister(transform);
    }

    public virtual void ReceiverCallBack(MessageBox mail, Message message)
    {
        
    }


    void Setup()
    {
        animator = GetComponent<Animator>();
        // GetBehaviour returns the first BehaviourCallbacks on the controller. Without one, no
        // transitions are reported and state keeps its current value.
        UnityBehaviour = animator.GetBehaviour<BehaviourCallbacks>();
        if (UnityBehaviour != null)
        {
            // States are matched by StringToHash, so the animator state names must match these
            // strings exactly, including the spelling Hidding.
            UnityBehaviour.SetEventCallback(BehaviourCallbacks.EVENT.ON_ENTER, Animator.StringToHash("Hidden"), OnHiddenEnter);
            UnityBehaviour.SetEventCallback(BehaviourCallbacks.EVENT.ON_ENTER, Animator.StringToHash("Shown"), OnShownEnter);            
            UnityBehaviour.SetEventCallback(BehaviourCallbacks.EVENT.ON_ENTER, Animator.StringToHash("Showing"), OnShowingEnter);
            UnityBehaviour.SetEventCallback(BehaviourCallbacks.EVENT.ON_ENTER, Animator.StringToHash("Hidding"), OnHidingEnter);
        }
    }




    public delegate void OnEventDelegate(UIScreen screen);
    public event OnEventDelegate OnShown;
    public event OnEventDelegate OnHidden;


    //-------------------------------------------------------------
    //------------- VIRTUAL FUNCTIONS -----------------------------
    //-------------------------------------------------------------
    public virtual void OnHiddenEnter()
    {
         
    }
    /// <summary>
    /// The counter, timing log, override, message and OnHidden all run only after a Showing entry.
    /// Entering Hidden without a prior Showing entry just sets state.
    /// </summary>
    public void OnHiddenEnter(BehaviourCallbacks bh, Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        state = STATE.HIDDEN;
        if (shown)
        {
            CurrentWindowNumberInUse--;
            // Converts the seconds since Showing entry to milliseconds. For example, Showing at
            // 10.0 s and Hidden at 12.5 s gives 2500.
            long timeFinished = (long)((Time.unscaledTime - initialTime) * 1000.0f);
            Singletons.LogTiming("Screen:", timeFinished, name, name + "_Timer");
            shown = false;
            OnHiddenEnter();
            if(SendSystemSMS)
            {
                MessageBox.SendEnumSMS(transform, ENUMSMS_TYPE.SYSTEM_SMS_OUT);
            }
            if (OnHidden != null)
            {
                OnHidden.Invoke(this);
            }
        }
        shown = false;
    }

    public virtual void OnShownEnter() { }
    /// <summary>
    /// OnShown fires every time the Shown state is entered, and state is already SHOWN when the
    /// override and subscribers run.
    /// </summary>
    public void OnShownEnter(BehaviourCallbacks bh, Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        
        state = STATE.SHOWN;
        OnShownEnter();
       
        if (OnShown != null)
        {
            OnShown.Invoke(this);
        }

    }

    

    public virtual void OnHidingEnter() { }
    public void OnHidingEnter(BehaviourCallbacks bh, Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        state = STATE.HIDDING;
        // Unlike the SYSTEM_SMS_IN and SYSTEM_SMS_OUT messages, this message is sent whether or
        // not SendSystemSMS is set.
        MessageBox.SendEnumSMS(transform, ENUMSMS_TYPE.SYSTEM_SMS_OUTTING);
        OnHidingEnter();
    }


    /// <summary>
    /// The base version starts the timer, so an override that skips base leaves initialTime at its
    /// previous value.
    /// </summary>
    public virtual void OnShowingEnter()
    {
        initialTime = Time.unscaledTime;
        Singletons.LogTiming("Screen:", 0, name, name + "_Timer");

    }
    public void OnShowingEnter(BehaviourCallbacks bh, Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // Re-entering Showing while already shown does not raise the count a second time.
        if (!shown)
        {
            CurrentWindowNumberInUse++;
        }
        shown = true;
        if (SendSystemSMS)
        {
            MessageBox.SendEnumSMS(transform, ENUMSMS_TYPE.SYSTEM_SMS_IN);
        }
        state = STATE.SHOWING;
        OnShowingEnter();
        

    }


    public bool IsShown()
    {
        return state == STATE.SHOWN;
    }
    public bool IsHidden()
    {
        return state == STATE.HIDDEN;
    }

    //-------------------------------------------------------------
    public void Show()
    {
        // Setup is retried when no Animator is cached yet.
        if (!animator)
            Setup();

        if (animator)
        {            
            // Setting the bool only requests the transition. state changes later, when the
            // animator enters the matching states.
            animator.SetBool("Show", true);
        }
            
    }

    public void Hide()
    {
        if (!animator)
            Setup();

        if (animator)
        {
            animator.SetBool("Show", false);
        }
            
    }

    protected virtual void Update() {
    }
}

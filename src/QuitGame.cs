/*
 * Pause-and-quit confirmation window that opens when Escape is pressed, once loading is finished,
 * during the game, the main menu or loading. Init pauses time and sends PAUSE_GAME. It then finds
 * an EventSystem, swaps its submit and cancel inputs for the mapped ones and remembers the
 * selected object. Answering No waits for the hide animation. OnHiddenEvent then resumes the game,
 * restores the inputs and selection through Reactivate, and deactivates the window. Answering Yes
 * restores time and quits.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DarkTonic.MasterAudio;

public class QuitGame : SystemWindow
{
 
    public static QuitGame Singleton;

    public List<Renderer> anotherWindows;

    public bool shown = false;
	public bool activated = false;
    public GameObject SelectedOnShow;
    public LoadingScreen loading;
    public EventSystem MyOwnSystem;

    public string submitButton;
    public string cancelButton;

    /// <summary>
    /// Holds the time scale from before the pause, so leaving the window puts it back instead of
    /// forcing 1.
    /// </summary>
    public float oldTimeScale =1;
    protected override void Awake()
    {
        // Assigned before SetActive(false) so the window can be reached while it is inactive.
        Singleton = this;

        this.gameObject.SetActive(false);
        base.Awake();

        activated = false;

    }

    private void OnDestroy()
    {
        
    }

    /// <summary>
    /// Called when the option menu is called
    /// </summary>
    public void Init()
    {
        
        MessageBox.SendEnumSMS(this.transform, ENUMSMS_TYPE.PAUSE_GAME);
       
        EventSystem system = EventSystem.current;


        // The ScreenManager's system is used only when none is current and the screen number is
        // not 0. If none is found, the window's own EventSystem is turned on below.
        if (system == null && UIScreen.GetCurrentWindowNumber() != 0)
        {
            ScreenManager screenManager = FindObjectOfType<ScreenManager>();
            if (system == null &&
                screenManager != null &&
                screenManager.system != null &&
                screenManager.system.enabled)
            {
                system = screenManager.system;
            }
        }
        if (system == null)
        {
            system = MyOwnSystem;
            system.gameObject.SetActive(true);
        }
       

        oldTimeScale = Time.timeScale;
        // A time scale of 0 freezes time-based gameplay while the window is open.
        Time.timeScale = 0;

  
        if(system!=null)
        {
            var inputModule = system.GetComponent<StandaloneInputModule>();
            // The current button names are saved so Reactivate can put them back on close.
            submitButton = inputModule.submitButton;
            cancelButton = inputModule.cancelButton;

            inputModule.submitButton = MyInputScript.InputMap.InputMapping[(int)MyInputsEnum.SUBMIT_BUTTON];
            inputModule.cancelButton = MyInputScript.InputMap.InputMapping[(int)MyInputsEnum.CANCEL_BUTTON];

            SelectedOnShow = system.currentSelectedGameObject;
        }

        if(SelectedOnShow!=null)
            print("Button:" + SelectedOnShow.name);

        activated = true;
        if (animator != null)
        {
            animator.SetBool("Enter", true);
        }

    }

    /// <summary>
    /// DE activate this window gameobject
    /// </summary>
    public void Reactivate()
    {
        //In case the gameobject is desactivated after the window has being activated 
        if (MyOwnSystem.gameObject.activeInHierarchy)
        {
            // CancelNextSMS is inherited. It is set only when this window's own EventSystem was in
            // use, and that system is then switched off.
            CancelNextSMS = true;
            MyOwnSystem.gameObject.SetActive(false);

        }

        //Reactivate
        EventSystem system = EventSystem.current;     
        if (UIScreen.GetCurrentWindowNumber()!=0 && SelectedOnShow == null)
        {
            ScreenManager screenManager = FindObjectOfType<ScreenManager>();
            if (screenManager != null && screenManager.currentScreen != null)
            {
                // With no saved selection outside screen 0, the current screen's start option is
                // selected again.
                SelectedOnShow = screenManager.currentScreen.StartOption;
            }

            if (system == null)
                system = screenManager.system;
        }

        //Press on a button if needed but only
        if (SelectedOnShow != null &&
            MyOwnSystem.gameObject.activeInHierarchy==false &&
            system != null)
        {
            if(EventSystem.current!=system)
                EventSystem.current = system;

            var inputModule = system.GetComponent<StandaloneInputModule>();
            inputModule.submitButton = submitButton;
            inputModule.cancelButton = cancelButton;

            // The system is enabled only for the OnSelect call and then returned to its earlier
            // enabled state.
            bool wasEnabled = system.enabled;
            system.enabled = true;

            var selectedButton = SelectedOnShow.GetComponent<Button>();
            if(selectedButton!=null)
                selectedButton.OnSelect(null);

            system.enabled = wasEnabled;
        }
    }

    public void OnPressYes()
    {

        Debug.Log("Press yes");

        Time.timeScale = oldTimeScale;

        activated = false;
        Application.Quit();
            
        Reactivate();

        Hide();
    }

    public void OnPressNo()
    {
        // The remaining cleanup waits for the hide animation to end. The handler unsubscribes
        // itself, so it runs once per press.
        OnHiddenEvent += QuitGame_OnHiddenEvent;

        Time.timeScale = oldTimeScale;

        Debug.Log("Press No");

        Hide();

    }

    private void QuitGame_OnHiddenEvent(SystemWindow sw)
    {
        OnHiddenEvent -= QuitGame_OnHiddenEvent;

        MessageBox.SendEnumSMS(this.transform, ENUMSMS_TYPE.RESUME_GAME);
        Time.timeScale = oldTimeScale;

        activated = false;

        Reactivate();

        this.gameObject.SetActive(false);
    }

    public void ManualActivation()
    {
        this.gameObject.SetActive(true);
        activated = true;
        Init();
    }

    void Update()
    {
        if (BaseScene.game_context == BaseScene.GAMECONTEXT.GC_GAME ||
            BaseScene.game_context == BaseScene.GAMECONTEXT.GC_MAIN_MENU ||
            BaseScene.game_context == BaseScene.GAMECONTEXT.GC_LOADING)
        {       
            // The activated flag stops a second Escape from calling Init again while the window is
            // already open.
            if (activated == false &&
                loading.HasLoaded &&
                loading.hasExited &&
                Input.anyKey &&
                Input.GetKeyDown(KeyCode.Escape))
            {
                activated = true;
                Init();  
            }
        }

    }

    public void Show()
    {
        // The shown flag makes Show play the enter animation only once over this object's
        // lifetime.
        if (shown == false)
        {
            animator.SetBool("Enter", true);


            shown = true;
        }
    }

    public void Hide()
    {
        animator.SetBool("Enter", false);
    }
}

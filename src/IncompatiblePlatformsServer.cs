/*
 * A pause window with a single exit action. Init sends PAUSE_GAME and chooses an EventSystem: the
 * current one, else the ScreenManager's when a window is open, else its own MyOwnSystem. It saves
 * that system's submit/cancel axis names, replaces them with the mapped input names, remembers the
 * current selection and plays "Enter". OnExit hides the window through ManualHide. When the hide
 * completes, the handler sends RESUME_GAME, runs Reactivate to put back input names and selection,
 * and disables the component. Unlike the client window, it never leaves the scene.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

public class IncompatiblePlatformsServer : SystemWindow
{
    #region VARIABLES

    public bool shown = false;

    public bool activated = false;
    public GameObject SelectedOnShow;
    public EventSystem MyOwnSystem;
    public string submitButton;
    public string cancelButton;
    public Text text;

    public float oldTimeScale = 1f;

    #endregion

    #region UNITY FUNCTIONS

    protected override void Awake ()
	{
		base.Awake();
		activated = false;
	}

	void OnDestroy()
	{

	}

    #endregion

    public void Init()
    {
        MessageBox.SendEnumSMS(transform, ENUMSMS_TYPE.PAUSE_GAME);

        var system = EventSystem.current;

        // The ScreenManager is consulted only when nothing is current and the window number is not
        // 0. Its system is used only if enabled.
        if (system == null && UIScreen.GetCurrentWindowNumber() != 0)
        {
            ScreenManager manager = FindObjectOfType<ScreenManager>();

            if (system == null && manager != null && manager.system != null && manager.system.enabled)
            {
                system = manager.system;
            }
        }

        if (system == null)
        {
            // MyOwnSystem has to be set in the scene, since it is the final fallback. It stays
            // active until Reactivate.
            system = MyOwnSystem;
            system.gameObject.SetActive(true);
        }

        oldTimeScale = Time.timeScale;

        if (system != null)
        {
            StandaloneInputModule SI = system.GetComponent<StandaloneInputModule>();
            // These originals are what Reactivate restores, so Reactivate relies on Init having
            // run first.
            submitButton = SI.submitButton;
            cancelButton = SI.cancelButton;
            SI.submitButton = MyInputScript.InputMap.InputMapping[(int)MyInputsEnum.SUBMIT_BUTTON];
            SI.cancelButton = MyInputScript.InputMap.InputMapping[(int)MyInputsEnum.CANCEL_BUTTON];
            SelectedOnShow = system.currentSelectedGameObject;
        }

        if (SelectedOnShow != null)
        {
            Debug.Log("Button:" + SelectedOnShow.name);
        }

        activated = true;
        if (animator != null)
        {
            animator.SetBool("Enter", true);
        }
    }

    public void Reactivate()
    {
        if (MyOwnSystem.gameObject.activeInHierarchy)
        {
            // An active MyOwnSystem means Init used it, so it is turned off before the previous
            // system is restored.
            CancelNextSMS = true;
            MyOwnSystem.gameObject.SetActive(false);
        }

        var system = EventSystem.current;

        if (UIScreen.GetCurrentWindowNumber() != 0 && SelectedOnShow == null)
        {
            ScreenManager manager = FindObjectOfType<ScreenManager>();
            if (manager != null && manager.currentScreen != null)
            {
                // If Init found nothing selected and a window is open, the screen's StartOption
                // becomes the selection.
                SelectedOnShow = manager.currentScreen.StartOption;
            }

            if (system == null)
            {
                system = manager.system;
            }
        }

        // The button names that Init saved go back whether or not anything is to be selected.
        if (system != null)
        {
            StandaloneInputModule SI = system.GetComponent<StandaloneInputModule>();
            SI.submitButton = submitButton;
            SI.cancelButton = cancelButton;
        }

        // Selection is restored only when there is a target, MyOwnSystem is now off, and a system
        // was found.
        if (SelectedOnShow != null && !MyOwnSystem.gameObject.activeInHierarchy && system != null)
        {
            if (EventSystem.current != system)
            {
                EventSystem.current = system;
            }

            // The system is enabled just for OnSelect and then set back. A disabled system
            // therefore stays disabled.
            bool wasEnabled = system.enabled;
            system.enabled = true;

            Button selectedButton = SelectedOnShow.GetComponent<Button>();
            if (selectedButton != null)
            {
                selectedButton.OnSelect(null);
            }
            system.enabled = wasEnabled;
        }
    }


    public void ManualHide()
    {
        // The handler unsubscribes itself when called, so each ManualHide triggers it once.
        OnHiddenEvent += QuitGame_OnHiddenEvent;
        Hide();
    }

    void QuitGame_OnHiddenEvent(SystemWindow sw)
    {
        OnHiddenEvent -= QuitGame_OnHiddenEvent;
        MessageBox.SendEnumSMS(transform, ENUMSMS_TYPE.RESUME_GAME);
        activated = false;
        // Reactivate runs after RESUME_GAME and before the component is disabled.
        Reactivate();

        base.enabled = false;
    }

    public void ManualActivation()
    {
        activated = true;
        Init();
    }

    public void Show()
    {
        // shown is not reset anywhere here, so the enter animation plays only on the first Show.
        if (!shown)
        {
            animator.SetBool("Enter", true);
            shown = true;
        }
    }

    public void Hide()
    {
        animator.SetBool("Enter", false);
    }

    public void OnExit()
    {
        ManualHide();
    }
    
}

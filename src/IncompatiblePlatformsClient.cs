/*
 * A window that pauses the game, takes over UI input and asks a yes/no question. On yes it returns
 * to the main menu; on no it just resumes. Init sends PAUSE_GAME and picks an EventSystem: the
 * current one, else the ScreenManager's, else MyOwnSystem. It then saves that system's
 * submit/cancel names, swaps in the mapped ones, and plays the "Enter" animation. OnYes and OnNo
 * record the answer and call ManualHide. When the window is hidden, the handler resumes the game,
 * calls Reactivate to restore input and selection, and acts on the answer.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

public class IncompatiblePlatformsClient : SystemWindow
{
	#region VARIABLES

	public  bool shown = false;

	public 	bool				activated = false;
	public	GameObject			SelectedOnShow;
	public 	EventSystem			MyOwnSystem;
    public string submitButton;
    public string cancelButton;
    public	Text  				text;

	private bool 				yes = false;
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

        // The ScreenManager's system is tried only when there is no current EventSystem and the
        // window number is not 0.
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
			// MyOwnSystem must be assigned, because it is the last fallback. Reactivate turns it
			// off again.
			system = MyOwnSystem;
			system.gameObject.SetActive(true);
		}

		oldTimeScale = Time.timeScale;

		if (system != null)
		{
			StandaloneInputModule SI = system.GetComponent<StandaloneInputModule>();
            // Reactivate writes these saved names back, so Init has to run before it.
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
			// Being active here means Init fell back to MyOwnSystem, so it is switched off before
			// the restore.
			CancelNextSMS = true;
			MyOwnSystem.gameObject.SetActive(false);
		}

		var system = EventSystem.current;

		// With no remembered selection, the current screen's StartOption is selected instead.
		if (UIScreen.GetCurrentWindowNumber() != 0 && SelectedOnShow == null)
		{
			ScreenManager manager = FindObjectOfType<ScreenManager>();
			if (manager != null && manager.currentScreen != null)
			{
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

		if (SelectedOnShow != null && !MyOwnSystem.gameObject.activeInHierarchy && system != null)
		{
			if (EventSystem.current != system)
			{
				EventSystem.current = system;
			}

			// The system is enabled only for the OnSelect call, then returned to its earlier
			// state.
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
		// The handler removes itself on its first call, so it runs once for each ManualHide.
		OnHiddenEvent += QuitGame_OnHiddenEvent;
		Hide ();
	}
	
	void QuitGame_OnHiddenEvent (SystemWindow sw)
	{
		OnHiddenEvent -= QuitGame_OnHiddenEvent;
        MessageBox.SendEnumSMS(transform, ENUMSMS_TYPE.RESUME_GAME);
		activated = false;
		Reactivate();
		if (yes)
		{
			// On yes, the Singletons object is destroyed before MainMenu loads.
			Destroy(Singletons.singletons.gameObject);
			SceneManager.LoadScene("MainMenu");
		}

        base.enabled = false;
    }

	public void ManualActivation()
	{
		activated = true;
		Init ();
	}

    public void Show()
	{
        // shown is never cleared, so later Show calls do nothing.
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

    public void OnYes()
	{
		yes = true;
		ManualHide();
	}
    public void OnNo()
	{
		yes = false;
		ManualHide();
    }
}

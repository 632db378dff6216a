/*
 * Shows a loading overlay with a tip and a progress bar while a scene loads, driven by animator
 * states rather than direct calls. Load checks that no load is running, sets the animator
 * parameters, picks a tip and moves the audio listener here. Entering the OnIdle state runs
 * LoadScene: it destroys the old BaseScene, frees assets, loads the new scene and records its
 * BaseScene as MainScene. Once HasLoaded is set, OnIdle clears Enter. The optional waiting state
 * activates MainScene on a key press. OnHidden hides everything, fires OnFinish and allows the
 * next Load.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Facebook.Unity;

public class LoadingScreen : MonoBehaviour {
    public AudioSource source;
    public AudioSource pressStart;
    public Animator anim;
    BehaviourCallbacks UnityBehaviour;

    public Text loadingText;
    public Camera cam;

    public delegate void OnFinishLoading(LoadingScreen screen);
    public event OnFinishLoading OnFinish;
    public event OnFinishLoading OnLoad;

    public GameObject canvas;
    public GameObject loadingBar;

    public AudioListener listener;
    public string AudioPress = "Sounds/Pato/UI/Drok1";
    public string AudioBlinking = "Sounds/Pato/UI/Drok1";

	public Text TipsTitle;
	public Text TipsContent;
	public Text PressAnyKey;

	LocalizationMgr localization;

	public int maxTips = 3;
	public int HelpTips = 5;
	int initialHelpTip = 1;
	int initialKnowTip = 1;
	public string sceneName = string.Empty;
	public bool HasLoaded = true;
	public bool hasExited = false;
    BaseScene MainScene;

    private int menuCounter;
    private int gameCounter;

    private Image img;
	public void Awake ()
	{
		// Integer Random.Range excludes its upper bound, so this picks 1..maxTips. PrepareTip
		// increments before use, so the first tip shown is the next one, wrapping around.
		initialKnowTip = Random.Range(1, maxTips +1);
		initialHelpTip = Random.Range(1, HelpTips+1);
        localization = FindObjectOfType<LocalizationMgr>();
        UnityBehaviour = anim.GetBehaviour<BehaviourCallbacks>();
        if (source == null)
            source = GetComponent<AudioSource>();
        if (pressStart == null)
            pressStart = GetComponent<AudioSource>();

        // Each callback is bound to an animator state by its name hash, so the controller's states
        // set the order of the loading steps.
        UnityBehaviour.SetEventCallback(BehaviourCallbacks.EVENT.ON_ENTER, Animator.StringToHash("OnHidden"), OnHidden);
        UnityBehaviour.SetEventCallback(BehaviourCallbacks.EVENT.ON_ENTER, Animator.StringToHash("OnIdle"), OnIdleStarted);
        UnityBehaviour.SetEventCallback(BehaviourCallbacks.EVENT.ON_UPDATE, Animator.StringToHash("OnIdle"), OnIdle);
        UnityBehaviour.SetEventCallback(BehaviourCallbacks.EVENT.ON_UPDATE, Animator.StringToHash("OnEnter"), OnEnter);
        UnityBehaviour.SetEventCallback(BehaviourCallbacks.EVENT.ON_UPDATE, Animator.StringToHash("OnExit"), OnExit);

        UnityBehaviour.SetEventCallback(BehaviourCallbacks.EVENT.ON_ENTER, Animator.StringToHash("WaitingToUser"), OnWaitingToUserEnter);
        UnityBehaviour.SetEventCallback(BehaviourCallbacks.EVENT.ON_UPDATE, Animator.StringToHash("WaitingToUser"), OnWaitingToUserUpdate);

        img = loadingBar.GetComponent<Image>();

        listener = GetComponentInChildren<AudioListener>();

        cam = GetComponentInChildren<Camera>(true);
        // Canvas and camera stay hidden until Load shows them.
        canvas.SetActive(false);
        cam.enabled = false;
    }

    public void OnWaitingToUserEnter(BehaviourCallbacks bh, Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        PressAnyKey.text = localization.GetLocalizatedKey("waitingToUserInteraction");
        // The clip is assigned only when empty, and a key press clears it, so the blinking sound
        // starts again in every waiting phase.
        if (pressStart && pressStart.clip == null)
        {
            pressStart.clip = Resources.Load<AudioClip>(AudioBlinking);
            pressStart.Play();
        }
    }

    public void OnWaitingToUserUpdate(BehaviourCallbacks bh, Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if(Input.anyKeyDown || Input.GetMouseButtonDown(0))
        {
            // LoadScene sets MainScene when loading ends. Clearing it after activation makes later
            // key presses do nothing until the next load.
            if (MainScene != null)
            {
                source.clip = Resources.Load<AudioClip>(AudioPress);
                if(pressStart != null)
                {
                    pressStart.Stop();
                    pressStart.clip = null;
                }
                source.Play();
                anim.SetBool("waitToUser", false);
                MainScene.Activate(true);
                if (listener != null)
                    listener.enabled = false;
                MainScene = null;
            }
        }
    }

    void StopSound()
    {
        if (source.clip != null)
        {
            source.Stop();
            source.clip = null;
        }
    }

    public void OnHidden(BehaviourCallbacks bh, Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // The delay leaves the key-press sound time to finish before its clip is cleared.
        Invoke("StopSound", 2f);

        if (BaseScene.game_context == BaseScene.GAMECONTEXT.GC_GAME && !showAds)
        {
            showAds = true;

        }
        cam.enabled = false;
        canvas.SetActive(false);
        for (int i = 0; i < transform.childCount; i++)
            transform.GetChild(i).gameObject.SetActive(false);

        if(OnFinish != null)
            OnFinish(this);

        // Load does nothing while this is false, so a second load cannot start while the screen is
        // in use.
        hasExited = true;
    }

    void UpdateCommon()
    {

    }

    public void OnIdle(BehaviourCallbacks bh, Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
		// Runs every frame in the OnIdle state, and Enter stays true until LoadScene sets
		// HasLoaded.
		if (HasLoaded)
			anim.SetBool("Enter", false);
        
    }

    public void OnIdleStarted(BehaviourCallbacks bh, Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // Entering OnIdle is what starts the real scene load; Load only prepares parameters and
        // UI.
        StartCoroutine(LoadScene());

        MoneyUpdate.Singleton.Show(false);
        StarsUpdate.Singleton.Show(false);
    }

    public void OnEnter(BehaviourCallbacks bh, Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {

    }

    public void OnExit(BehaviourCallbacks bh, Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {

    }

	public void PrepareTip(string scene)
	{
		if(localization == null)
			return;
		// For Match, with Map "Levels/Snow.map", the prefix becomes "Snow" and the key becomes
		// e.g. "Snow2".
		bool mapTip = scene == "Match" || scene == "Training";
		int tipNumber = 0;
		if (mapTip) {
			initialKnowTip++;

			// With maxTips 3, a counter at 3 goes to 4 and wraps to 1.
			if (initialKnowTip > maxTips)
				initialKnowTip = 1;
			tipNumber = initialKnowTip;
		} else {
			initialHelpTip++;
			if (initialHelpTip > HelpTips)
				initialHelpTip = 1;
			tipNumber = initialHelpTip;
		}

		string keyPrefix = "Tip";

		if (scene == "Match" || scene == "Training") {
			keyPrefix = System.IO.Path.GetFileNameWithoutExtension (GameSetup.Map);
			TipsTitle.text = localization.GetLocalizatedKey ("Doyouknow").ToUpper ();
		} else {
			
			TipsTitle.text = localization.GetLocalizatedKey ("Tip").ToUpper ();
		}


		string key = keyPrefix + tipNumber.ToString ();
		TipsContent.text = localization.GetLocalizatedKey (key);
		// If the lookup returns this marker text, the tip falls back to the generic "Tip" key with
		// the same number.
		if (TipsContent.text == "Not exist in Localization") {
			TipsTitle.text = localization.GetLocalizatedKey ("Tip");
			keyPrefix = "Tip";
			key = keyPrefix + tipNumber.ToString ();
			TipsContent.text = localization.GetLocalizatedKey (key);
		}
	}
    bool showAds = false;

    public void Load(string SceneName, bool waitToUser = false)
    {
        showAds = false;
        // showAds is reset even when the call is rejected.
        if (!hasExited)
            return;

        hasExited = false;
        img.fillAmount = 0.0f;
        // Low priority keeps background loading from taking frame time, so the overlay animates
        // smoothly at the cost of a slower load.
        Application.backgroundLoadingPriority = ThreadPriority.Low;
        anim.SetBool("waitToUser", waitToUser);
        PrepareTip(SceneName);
        HasLoaded = false;
        // Stops a LoadScene coroutine still running from an earlier load before OnIdle starts a
        // new one.
        StopAllCoroutines();
        sceneName = SceneName;

        if(listener != null)
        {
            // Turns off every listener, including the outgoing scene's, and then enables only this
            // screen's, since Unity expects one active listener.
            AudioListener[] listeners = GameObject.FindObjectsOfType<AudioListener>();
            foreach (AudioListener audio in listeners)
                audio.enabled = false;

            listener.enabled = true;
        }
        for (int i = 0; i < transform.childCount; i++)
            transform.GetChild(i).gameObject.SetActive(true);

        
        canvas.SetActive(true);
        loadingText.text = localization.GetLocalizatedKey("Loading");
        GameSetup config = FindObjectOfType<GameSetup>();

        // In the eye_magic glasses mode the loading camera stays off.
        if (config.data.Settings.glassesMode == StereoscopicVision.STEREOSCOPIC_TYPE.eye_magic)
            cam.enabled = false;
        else
            cam.enabled = true;

        anim.SetBool("Enter", true);
    }

    public IEnumerator LoadScene()
    {

        string loadingWord = localization.GetLocalizatedKey("Loading");
       
        BaseScene oldScene = GameObject.FindObjectOfType<BaseScene>();
        
        if (oldScene != null)
        {
            // Destroy takes effect at the end of the frame, so waiting a frame lets the old scene
            // go before UnloadUnusedAssets can free its assets.
            Destroy(oldScene.gameObject);
        }
        yield return new WaitForEndOfFrame();
        yield return Resources.UnloadUnusedAssets();

        System.GC.Collect();
        bool additive = false;
        AsyncOperation async = null;

        if (additive)
        {
            async = SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);
        }
        else
        {
            async = SceneManager.LoadSceneAsync(sceneName);
        }
        bool waitToUser = anim.GetBool("waitToUser");

        int dotCount = 0;
        string dots= string.Empty;

        // The timer drops by 3 per second, so a dot is added about every 0.083 s, and any
        // overshoot carries into the next period.
        float timer = 0.25f;

        bool listenersChecked = false;
        while (!async.isDone)
        {
            timer -= 3.0f * Time.deltaTime;
            loadingText.text = loadingWord + dots;
            img.fillAmount = async.progress;
            // On the first pass only, if the incoming scene already has a listener, this screen's
            // listener is turned off.
            if (!listenersChecked)
            {
                AudioListener[] listeners = GameObject.FindObjectsOfType<AudioListener>();
                if(listeners.Length > 1 && listener != null)
                {
                    listener.enabled = false;
                }
                listenersChecked = true;
            }

            yield return new WaitForEndOfFrame();
            if(timer < 0.0f)
            {
                timer = 0.25f + timer;
                dots += ".";

                dotCount++;

                // The dots run "", ".", "..", "..." and back: the fourth dot is cleared in the
                // same step, before the text is redrawn.
                if(dotCount == 4)
                {
                    dotCount = 0;
                    dots = string.Empty;
                }
            }
        }

        if (OnLoad != null)
            OnLoad(this);

        img.fillAmount = 1.0f;

        if (listener != null)
        {
            listener.enabled = false;
        }

        // While waiting for the user, this screen's listener comes back if the new scene has none,
        // so the key-press sound can be heard.
        if (waitToUser)
        {
            AudioListener[] listeners = GameObject.FindObjectsOfType<AudioListener>();

            if(listeners.Length == 0 && listener != null)
                listener.enabled = true;
        }

            
        GameObject[] mainObjects = SceneManager.GetSceneByName(sceneName).GetRootGameObjects();

        foreach (GameObject obj in mainObjects)
        {
            // Includes inactive children; the first root holding a BaseScene becomes MainScene,
            // which is activated on a key press in the waiting state.
            BaseScene baseScene = obj.GetComponentInChildren<BaseScene>(true);
            if (baseScene != null)
            {

                MainScene = baseScene;
                break;
            }
        }

        // Five frames pass before HasLoaded lets OnIdle release Enter.
        for (int i = 0; i < 5; i++)
        {
            yield return new WaitForEndOfFrame();
        }

        HasLoaded = true;
    }
}

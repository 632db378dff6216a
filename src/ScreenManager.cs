/*
 * Swaps UI screen prefabs in and out as children of this object, one screen at a time. A screen
 * name maps through Screens to a Resources path, and LoadScreen starts LoadCoroutine.
 * LoadCoroutine hides and destroys the current UIScreen unless it is KeepAlive, then instantiates
 * or reuses the next screen, waits for its show animation, and gives selection back to the
 * EventSystem. At start, WaitToLoad either shows a UIScreen already in the scene or loads the
 * screen named in the NextScreen player preference. When no name is stored there, it loads the
 * first Screens entry. The coroutines poll UIScreen.IsHidden and IsShown once per frame to know
 * when a transition has finished.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.EventSystems;

/// <summary>
/// Maps screen names to the Resources paths that LoadScreen loads.
/// </summary>
[System.Serializable]
public class StringDictionary : SerializableDictionary<string, string> { }

public class ScreenManager : SceneMailer {

    public delegate void ScreenMgrDelegate(ScreenManager mgr, UIScreen screen);
    /// <summary>
    /// Raised in LoadCoroutine after the next screen is placed but before Show is called, so
    /// subscribers can set it up before it appears.
    /// </summary>
    public event ScreenMgrDelegate OnLoadScreen;

    public EventSystem system;
    public StandaloneInputModule inputModule;
    public bool BlockAnotherInputs;
    public Camera cameraMain;
    public StringDictionary Screens = new StringDictionary();
    public UIScreen currentScreen;
    public UIScreen loadedScreen;
    public UIScreen KeepAlive;
    public bool LoadOnStart = true;

    /// <summary>
    /// Filled with every ScreenManager in the scene whenever BlockAnotherInputs is set, and cleared
    /// only at the end of HideAllCoroutine.
    /// </summary>
    public List<ScreenManager> Managers = new List<ScreenManager>();    

    protected override void Start()
    {
        base.Start();
        system = EventSystem.current;
        if (LoadOnStart)
        {
            StartCoroutine(WaitToLoad());
        }
    }

    /// <summary>
    /// When this object is re-enabled, puts keyboard and gamepad selection back on the current
    /// screen's StartOption.
    /// </summary>
    void OnEnable()
    {
        system = EventSystem.current;
        if (system != null && currentScreen != null)
        {
            system.SetSelectedGameObject(currentScreen.StartOption);
        }
    }

    IEnumerator WaitToLoad()
    {
        // Waiting one frame lets other objects finish Awake and Start before the scene is searched
        // for an existing UIScreen.
        yield return null;
        currentScreen = FindObjectOfType<UIScreen>();
        if (currentScreen != null)
        {
            currentScreen.Show();            
        }
        else
        {
            string currentScreenPath = null;
            if(PlayerPrefs.HasKey("NextScreen"))
            {
                currentScreenPath = PlayerPrefs.GetString("NextScreen");
                // The key is deleted once it has been read, so a requested screen applies to the
                // next start only.
                PlayerPrefs.DeleteKey("NextScreen");
            }
            
            if (string.IsNullOrEmpty(currentScreenPath))
            {
                GameSetup.GameMode = GameSetup.GAME_MODE.NONE;

                // With no screen requested, the first key in the dictionary's enumeration order is
                // loaded.
                Dictionary<string, string>.KeyCollection.Enumerator e = Screens.Keys.GetEnumerator();
                e.MoveNext();
                string first = e.Current;
                LoadScreen(first);
            }
            else
            {
                // Before a multiplayer screen loads, any existing MyNetworkManager object is
                // destroyed.
                if(currentScreenPath == "Multiplayer_Server" || currentScreenPath == "Multiplayer_Client")
                {
                    MyNetworkManager networkManager = FindObjectOfType<MyNetworkManager>();
                    if(networkManager != null)
                    {
                        Destroy(networkManager.gameObject);
                    }
                }
                LoadScreen(currentScreenPath);
            }            
            
        }
    }

	/// <summary>
	/// Names that are not in Screens are ignored. With BlockAnotherInputs set, a MENU_OUT message
	/// is sent and every ScreenManager is recorded before loading starts.
	/// </summary>
	public void LoadScreen(string screenName)
    {
        if (Screens.ContainsKey(screenName))
        {
            if(BlockAnotherInputs)
            {
                SceneMail.SendSMS(new EnumSMS(this.transform, ENUMSMS_TYPE.MENU_OUT));
                Managers.AddRange(FindObjectsOfType<ScreenManager>());
                EnableAnotherCasters(false);
            }
            
            string path = Screens[screenName];
            StartCoroutine(LoadCoroutine(path));
        }
    }

    public void EnableAnotherCasters(bool yes)
    {
    }

    public void HideAll()
    {
        StartCoroutine(HideAllCoroutine());
    }

    /// <summary>
    /// Hides the current screen, waits until it reports Hidden, destroys it, and sends MENU_IN.
    /// Unlike LoadCoroutine, this destroys the screen even when it is KeepAlive.
    /// </summary>
    public IEnumerator HideAllCoroutine()
    {
        if (currentScreen != null)
        {
            currentScreen.Hide();            
        }
        if (currentScreen != null)
        {
            while (!currentScreen.IsHidden())
            {
                yield return new WaitForEndOfFrame();
            }
                    
            Destroy(currentScreen.gameObject);

            SceneMail.SendSMS(new EnumSMS(transform, ENUMSMS_TYPE.MENU_IN));
            Managers.Clear();
        }
    }


    public IEnumerator LoadCoroutine(string path)
    {
        // The EventSystem is switched off for the whole transition, so no input reaches either
        // screen while one hides and the other shows.
        system = EventSystem.current;
        if (system != null)
        {
            system.enabled = false;
            system.gameObject.SetActive(false);
        }


        if (currentScreen != null)
        {
            currentScreen.Hide();
        }

        
        if (currentScreen != null)
        {
            while (!currentScreen.IsHidden())
            {
                yield return new WaitForEndOfFrame();
            }
            

            // The KeepAlive screen stays in the scene so that a later load of its path can reuse
            // it.
            if (KeepAlive == currentScreen)
            {

            }
            else
            {
                Destroy(currentScreen.gameObject);
            }
            
        }

        // Reuses the kept screen when the requested path matches the myPath recorded at its load.
        // KeepAlive is then cleared, so the kept screen is reused only once.
        if (KeepAlive != null && path == KeepAlive.myPath)
        {
            currentScreen = KeepAlive;
            KeepAlive = null;
        }
        else
        {

            ResourceRequest request = Resources.LoadAsync<GameObject>(path);

            // The asynchronous load is polled once per frame until it completes.
            while (!request.isDone)
            {
                yield return null;
            }     

            GameObject screenObject = Instantiate(request.asset) as GameObject;

            // GetComponentInChildren also checks the root, so the prefab needs a UIScreen
            // somewhere in its hierarchy.
            screenObject.GetComponentInChildren<UIScreen>().ScreenMgr = this;

            Vector3 oldScale = screenObject.transform.localScale;
            Quaternion oldRotation = screenObject.transform.localRotation;
            // Setting parent keeps world position, rotation and scale, so local position is reset to
            // zero and the prefab's own scale and rotation are put back afterwards.
            screenObject.transform.parent = this.transform;
            
            
            screenObject.transform.localPosition = Vector3.zero;
            screenObject.transform.localScale = oldScale;
            screenObject.transform.localRotation = oldRotation;
            // Unlike the lookup above, this needs the UIScreen on the prefab root itself.
            currentScreen = screenObject.GetComponent<UIScreen>();
            // This path is what the KeepAlive check compares against on later loads.
            currentScreen.myPath = path;

            Canvas canvas = currentScreen.GetComponent<Canvas>();
            if (canvas != null)
            {
                // A canvas that renders through a camera is pointed at cameraMain.
                canvas.worldCamera = cameraMain;
            }

        }
        if (OnLoadScreen != null)
        {
            OnLoadScreen(this, currentScreen);
        }

        if (currentScreen != null)
        {
            currentScreen.Show();
        }

        // Waits until the animator enters the Shown state before input is enabled again.
        while (!currentScreen.IsShown())
        {
            yield return new WaitForEndOfFrame();
        }
        
        if (system != null)
        {
            system.enabled = true;
            system.gameObject.SetActive(true);
            system.firstSelectedGameObject = currentScreen.StartOption;
            system.SetSelectedGameObject(currentScreen.StartOption);
        }
        // A BaseScene is expected in the scene, because the result is used without a check. It
        // records StartOption as the last selection.
        FindObjectOfType<BaseScene>().lastSelection = currentScreen.StartOption;
    }
}

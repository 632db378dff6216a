/*
 * Shows a full-screen video advert over the game and reports how it ended. On Start a coroutine
 * downloads a JSON list of adverts, picks one at random, freezes game time and audio, and plays
 * its video. The player then moves from a first state (video running, countdown and controls that
 * appear on mouse movement) to a second state (close button and publiWindow, video hidden shortly
 * after) when the video ends, fails or is skipped. Closing in the second state starts a one-second
 * timer, after which DestroyPubli raises OnFinish with Status, restores time and sound, and
 * destroys the object. Update drives every timer with unscaled time, because the pause sets the
 * time scale to 0.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public partial class PubliPlayer : MonoBehaviour {

    /// <summary>
    /// Receives the player and its final Status; raised from DestroyPubli just before the player's
    /// object is destroyed.
    /// </summary>
    public delegate void Callback(PubliPlayer player, PubliPlayer.STATUS status);
    
    /// <summary>
    /// UNKNOW is the default value 0, so Status holds it until a load failure, video error, end or
    /// skip sets another value.
    /// </summary>
    public enum STATUS {
        UNKNOW,
        Failed,
        Finished,
        Skipped
    }

    public event Callback OnFinish;

    public Camera camera;
    public STATUS Status;
    public Image VolumenImage;
    public Sprite NoVolumenSprite;
    public Sprite VolumenSprite;
    public MediaPlayerFullScreenCtrl Controller;
    public Button SoundButton;
    public Text RemainingSeconds;
	public Button CloseButton;
    public PubliWindow publiWindow;
    public PubliDataContainer dataContainer;

	/// <summary>
	/// Becomes true once the video reports a duration and the countdown is set; until then Update
	/// only clears the remaining-seconds text.
	/// </summary>
	bool initialized;
    float countdown;
    /// <summary>
    /// Seconds left before the on-screen controls hide; Update resets it to 2 whenever the mouse
    /// moves.
    /// </summary>
    public float TimerToHideInterface;
    /// <summary>
    /// timerToHideVideo and timerToDestroy count down in Update; a value of 0 means the timer is
    /// not running.
    /// </summary>
    float timerToHideVideo;
    float timerToDestroy;

    public string ServerFile = "http://ads.example/TestFolder/AnunciosDisponibles.json";

    public List<GameObject> VideoObjects = new List<GameObject>();

    public List<AudioSource> Sources = new List<AudioSource>();

    /// <summary>
    /// True while the video is playing; SetSecondState clears it, and OnCloseVideo and the button
    /// visibility rules branch on it.
    /// </summary>
    bool FirstState = true;

    /// <summary>
    /// Time scale saved by PauseAll and put back by UnPauseAll; if PauseAll never ran, UnPauseAll
    /// restores this initial value.
    /// </summary>
    public float lastTimeScale = 1;

    Vector3 lastMouse;

    void Start()
    {
        SetFirstState();
        StartCoroutine(LoadServerData());
        // The coroutine runs up to its first yield before this line, so hiding here cannot undo
        // the ShowVideo(true) that runs after a successful download.
        ShowVideo(false);
    }
    
    void ShowVideo(bool yes)
    {
        camera.enabled = yes;

        for (int i = 0; i < VideoObjects.Count; i++)
        {
            VideoObjects[i].SetActive(yes);
        }
    }

    /// <summary>
    /// Unsubscribes VideoEnd so the controller does not call into a destroyed player.
    /// </summary>
    public void OnDestroy()
    {
        if(Controller != null && Controller.control != null)
        Controller.control.OnEnd -= VideoEnd;
    }

    public IEnumerator LoadServerData()
    {
        // The coroutine resumes at the yield once the download has finished or failed.
        WWW loader = new WWW(ServerFile);

        yield return loader;

        if (string.IsNullOrEmpty(loader.error))
        {
            ShowVideo(true);

            PubliDataContainer container = JsonUtility.FromJson<PubliDataContainer>(loader.text);
            loader.Dispose();
            // The server's file sets the countdown's share of the video (TimeForRemove) too.
            dataContainer = container;

            int count = container.AllContent.Count;
            // A list without adverts has nothing to show: the advert ends as failed.
            if (count == 0)
            {
                Status = STATUS.Failed;
                DestroyPubli();
                yield break;
            }
            // The integer overload of Random.Range excludes its upper bound, so index lies between
            // 0 and count - 1.
            int index = UnityEngine.Random.Range(0, count);
            
            publiWindow.ApplyData(container.AllContent[index], this);
            Controller.Video1URL = container.AllContent[index].VideoURL;

            Controller.control.OnEnd += VideoEnd;
            Controller.control.OnVideoError += VideoError;

            // Pausing before Play keeps the game frozen for the whole advert; with the time scale
            // at 0, only unscaled time advances.
            PauseAll();
            Controller.Play();
            SetFirstState();
        }
        else
        {
            loader.Dispose();
            Status = STATUS.Failed;
            DestroyPubli();
        }
    }

    public void PauseAll()
    {
        // Only sources found at this moment are paused and later unpaused; sources created
        // afterwards keep playing.
        GetCurrentAudioSources();
        PauseSounds(true);
        lastTimeScale = Time.timeScale;
        Time.timeScale = 0;
    }

    public void UnPauseAll()
    {
        PauseSounds(false);
        Time.timeScale = lastTimeScale;
    }

    public void GetCurrentAudioSources()
    {
        Sources.Clear();
        // FindObjectsOfType returns only active objects, so sources on inactive objects are not
        // included.
        Sources.AddRange(FindObjectsOfType<AudioSource>());
    }

    public void PauseSounds(bool yes)
    {
        foreach (AudioSource source in Sources)
        {
            // A source destroyed between pause and unpause compares equal to null in Unity and is
            // skipped.
            if (source != null)
            {
                if (yes) source.Pause();
                else source.UnPause();
            }
        }
    }

    public void VideoError(MediaPlayerCtrl.MEDIAPLAYER_ERROR errorCode, MediaPlayerCtrl.MEDIAPLAYER_ERROR errorCodeExtra)
    {
        Status = STATUS.Failed;
        SetSecondState();
    }

    public void VideoEnd()
    {
        // A seek bar value above 0.98 counts as watched to the end: at 0.99 the status is
        // Finished, at 0.5 it is Skipped.
        if (Controller.control.GetSeekBarValue() > 0.98f)
        {
            Status = STATUS.Finished;

        }
        else
        {
            Status = STATUS.Skipped;
        }
        SetSecondState();
    }

	/// <summary>
	/// Hides every control and records the mouse position, so a pointer that is already resting is
	/// not read as movement in the next Update.
	/// </summary>
	private void SetFirstState()
	{
        FirstState = true;
        CloseButton.gameObject.SetActive(false);
		RemainingSeconds.transform.parent.gameObject.SetActive(false);
        SoundButton.gameObject.SetActive(false);
		publiWindow.gameObject.SetActive(false);
        publiWindow.Show(false);
        lastMouse = Input.mousePosition;
    }

    void SetSecondState()
    {
        CloseButton.gameObject.SetActive(true);
        RemainingSeconds.transform.parent.gameObject.SetActive(false);
        SoundButton.gameObject.SetActive(false);
        publiWindow.gameObject.SetActive(true);

        publiWindow.Show(true);
        // After 0.35 seconds of unscaled time, Update hides the video objects and camera, leaving
        // publiWindow on screen.
        timerToHideVideo = 0.35f;
        FirstState = false;

    }

    public void OnPressSoundButton()
    {	
        // Toggles sound: a volume of exactly 1 becomes 0, and any other volume becomes 1.
        Controller.control.SetVolume(Controller.control.m_fVolume == 1 ? 0 : 1);
    }

    public void OnCloseVideo()
    {
        // In the first state, closing counts as a skip and switches to the second state; in the
        // second state it hides publiWindow and destroys the player after 1 second.
        if (FirstState)
        {
            Status = STATUS.Skipped;
            Controller.control.Stop();

            SetSecondState();
        }
        else
        {
            publiWindow.Show(false);
            timerToDestroy = 1;
        }
    }

    protected void DestroyPubli()
    {
        // OnFinish runs while the game is still paused and the object still exists; on a failed
        // load, UnPauseAll sets the time scale to lastTimeScale's initial value.
        if (OnFinish != null) OnFinish.Invoke(this, Status);

        UnPauseAll();

        Destroy(this.gameObject);
    }

    void Update()
    {
        if(timerToDestroy > 0)
        {
            timerToDestroy -= Time.unscaledDeltaTime;

            if (timerToDestroy <= 0)
            {
                DestroyPubli();
                // Resetting to 0 stops the timer block from running again on a later frame.
                timerToDestroy = 0;
            }
        }

        if (timerToHideVideo > 0)
        {
            timerToHideVideo -= Time.unscaledDeltaTime;

            if (timerToHideVideo <= 0)
            {
                ShowVideo(false);
                timerToHideVideo = 0;
            }
        }
		
		if(Controller != null && Controller.control != null)
		{
            // The mute sprite shows only when the volume is exactly 0.
            VolumenImage.overrideSprite = Controller.control.m_fVolume == 0 ? NoVolumenSprite : VolumenSprite;
        }
        else
        {
            VolumenImage.overrideSprite = NoVolumenSprite;
        }

        if (!initialized)
        {
            RemainingSeconds.text = string.Empty;

            // The duration reads 0 until the media is ready, and it is in milliseconds: 30000 ms
            // with TimeForRemove 0.5 gives a 15-second countdown, and with TimeForRemove -1 the
            // full 30 seconds.
            if (Controller.control.GetDuration() != 0)
            {
                if(dataContainer.TimeForRemove == -1)
                {
                    countdown = Controller.control.GetDuration() / 1000f;
                }
                else
                {
                    countdown = (Controller.control.GetDuration() / 1000f) * dataContainer.TimeForRemove;
                }

				initialized = true;
            }
        }
        else
        {
            countdown -= Time.unscaledDeltaTime;
            // Holding at 0 lets the close-button test countdown == 0 become true.
            countdown = Mathf.Clamp(countdown,0,float.MaxValue);

            // The cast truncates, so 4.7 seconds shows as "4".
            RemainingSeconds.text = ((int)countdown).ToString();

            bool mouseMoved = lastMouse != Input.mousePosition;
            
            lastMouse = Input.mousePosition;

            if (mouseMoved)
            {
                TimerToHideInterface = 2;
            }

            TimerToHideInterface -= Time.unscaledDeltaTime;
            // With 0 passed as the value and TimerToHideInterface as the minimum, the result is
            // TimerToHideInterface when it is positive and 0 otherwise.
            TimerToHideInterface = Mathf.Clamp(0, TimerToHideInterface, float.MaxValue);

            // In the first state the close button appears only once the countdown reaches 0 while
            // the controls are showing; in the second state it shows while no destruction is
            // pending.
            CloseButton.gameObject.SetActive((FirstState && (TimerToHideInterface != 0) && countdown == 0) || (!FirstState && timerToDestroy == 0));
            SoundButton.gameObject.SetActive((TimerToHideInterface != 0) && FirstState);
            RemainingSeconds.transform.parent.gameObject.SetActive(FirstState && (TimerToHideInterface != 0) && countdown != 0);
            
        }
    }
}
